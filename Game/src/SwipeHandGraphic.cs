/*
 * Loops a swipe hint animation: the object scales down, slides, scales back up and starts again
 * for as long as it stays enabled. A trail object, created in Awake and kept in a static field,
 * follows the object every frame and is shown only from the end of the scale-down until the
 * scale-up finishes. Each tween's finished handler disables or resets it and starts the next one,
 * so the three tweens play one after another.
 */
using UnityEngine;

public class SwipeHandGraphic : MonoBehaviour
{
    /// <summary>
    /// Caches the spawned trail object with its transform and TrailRenderer for Update and the
    /// tween handlers.
    /// </summary>
    private struct Trail
    {
        public readonly GameObject gameObject;
        public readonly Transform transform;
        public readonly TrailRenderer renderer;

        public Trail(Object prefab)
        {
            this.gameObject = Instantiate(prefab) as GameObject;
            this.transform = this.gameObject.transform;
            // Parented to the board, so the localPosition values written in Update are in the
            // board's local space.
            this.gameObject.transform.parent = ReferenceManager.Object.BoardObject.transform;
            this.renderer = this.gameObject.GetComponent<TrailRenderer>();
        }
    }

    public TweenScale tweenScaleDown;
    public TweenScale tweenScaleUp;
    public TweenPosition tweenSlide;

    private static Trail trail;

    private void Awake()
    {
        trail = new Trail(ReferenceManager.Prefab.SwipeParticle);
        // TrailRenderer.time is how long, in seconds, each trail point stays visible.
        trail.renderer.time = 1f;

        EventDelegate.Add(this.tweenScaleDown.onFinished, TweenDownCompleteHandler);
        EventDelegate.Add(this.tweenScaleUp.onFinished, TweenUpCompleteHandler);
        EventDelegate.Add(this.tweenSlide.onFinished, TweenSlideCompleteHandler);

        // Tweens start disabled, so none plays until OnEnable starts the scale-down.
        this.tweenScaleDown.enabled = false;
        this.tweenScaleUp.enabled = false;
        this.tweenSlide.enabled = false;
    }

    private void OnEnable()
    {
        this.tweenScaleDown.enabled = true;
        this.tweenScaleDown.ResetToBeginning();
        this.tweenScaleDown.Play(true);
    }

    private void TweenDownCompleteHandler()
    {
        this.tweenScaleDown.enabled = false;
        this.tweenSlide.enabled = true;
        this.tweenSlide.ResetToBeginning();
        this.tweenSlide.Play(true);

        trail.renderer.enabled = true;
    }

    private void TweenSlideCompleteHandler()
    {
        this.tweenScaleDown.ResetToBeginning();
        this.tweenSlide.enabled = false;
        this.tweenScaleUp.enabled = true;
        this.tweenScaleUp.ResetToBeginning();
        this.tweenScaleUp.Play(true);
    }

    /// <summary>
    /// Hides the trail and resets all three tweens before replaying the scale-down, so every cycle
    /// starts from the first frame.
    /// </summary>
    private void TweenUpCompleteHandler()
    {
        this.tweenScaleUp.ResetToBeginning();
        trail.renderer.enabled = false;
        this.tweenSlide.ResetToBeginning();
        this.tweenScaleUp.enabled = false;
        this.tweenScaleDown.ResetToBeginning();
        this.tweenScaleDown.enabled = true;
        this.tweenScaleDown.Play(true);
    }

    private void Update()
    {
        trail.transform.localPosition = this.transform.localPosition;
        // Keeps the trail 276 units below the object and at z -1.
        trail.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - 276f, -1f);
    }
}
