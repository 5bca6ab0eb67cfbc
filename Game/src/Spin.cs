/*
 * Spins the object at rate degrees per second about one local axis. The angle is set from
 * Time.time each frame instead of being accumulated, so rate 180 on Y reaches 360 after 2 seconds.
 * X maps to Vector3.left, so its angle runs negative unless reversed.
 */
using UnityEngine;

public class Spin : MonoBehaviour
{
    [SerializeField]
    private bool reverseDirection;

    private Vector3 axis;

    public enum Axis
    {
        X,
        Y,
        Z
    }
    [SerializeField]
    private float rate = 180;

    [SerializeField]
    private Axis rotationAxis = Axis.Y;

    private void Awake()
    {
        switch (rotationAxis)
        {
            case Axis.X: axis = Vector3.left; break;
            case Axis.Y: axis = Vector3.up; break;
            case Axis.Z: axis = Vector3.forward; break;
        }

        if(reverseDirection)
        {
            axis *= -1;
        }
    }

    public void Update()
    {
        transform.localRotation = Quaternion.Euler(Time.time * rate * axis);
    }
}
