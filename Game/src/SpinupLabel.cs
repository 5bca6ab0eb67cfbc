/*
 * Shows a label, restarts its alpha and scale tweens, spins it numRotations turns plus finalAngle
 * degrees, then destroys its GameObject. Activate resets the text, tweens, rotation and start
 * time.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
[RequireComponent(typeof(TweenAlpha))]
[RequireComponent(typeof(TweenScale))]
public class SpinupLabel : MonoBehaviour
{
    public TweenAlpha tweenAlpha;

    public TweenScale tweenScale;

    public UILabel label;

    public float rotationRate = 3;

    public float numRotations = 3;

    public float finalAngle = 20;

    private float timeActivated;

    private void Update()
    {
        // The spin lasts numRotations / rotationRate seconds, which is 3 / 3 = 1 with the
        // defaults. Lerp clamps after that, holding 360 × 3 + 20 = 1100 degrees until the object
        // is destroyed 2 seconds later.
        float timeToSpinFor = (numRotations / rotationRate);

        if(Time.time - timeActivated < timeToSpinFor + 2)
        {
            label.cachedTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, 360 * numRotations + finalAngle, (Time.time - timeActivated) / timeToSpinFor));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Activate(string inText)
    {
        enabled = true;
        label.text = inText;
        label.enabled = true;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.enabled = true;
        label.cachedTransform.localRotation = Quaternion.identity;
        tweenScale.ResetToBeginning();
        tweenScale.enabled = true;
        timeActivated = Time.time;
    }
}
