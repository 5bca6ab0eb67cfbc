/*
 * Leaves the TrailRenderer unchanged for the first 0.1 seconds after Awake, then enables it and
 * sets its time to 2 seconds on every LateUpdate.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailRenderHelper : MonoBehaviour
{
    private TrailRenderer trail;

    private float awakeTime;

    private void Awake()
    {
        trail = GetComponent<TrailRenderer>();

        awakeTime = Time.time;
    }

    private void LateUpdate()
    {
        if (Time.time - awakeTime > 0.1)
        {
            trail.enabled = true;

            trail.time = 2;
        }
    }
}
