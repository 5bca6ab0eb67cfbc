/*
 * Draws a short bolt sprite animation from one point to another, rotated and stretched to span
 * them. All instances share a static pool that LoadContentStatic must create before any Start.
 * Start takes an object from the pool and End returns it. The constructors convert both world
 * points into the major effects panel's local space once.
 */
using UnityEngine;

public class BoltStrikeMinorVFX : VFXManager.VFX 
{
    private static Utility.GameObjectPool objPool = null;

    private GameObject gameObject = null;
    private SpriteAnimation animation = null;
    private Vector3 source;
    private Vector3 destination;
    private Color tintColor;

    /// <summary>
    /// Read when the class is first used, so the panel reference must already exist by then.
    /// </summary>
    private static UIPanel parentPanel = ReferenceManager.Object.MajorEffectsPanel;
	public BoltStrikeMinorVFX(Vector3 source, Vector3 destination)
	{
        this.source = parentPanel.cachedTransform.InverseTransformPoint(source);
        // Both endpoints get the same fixed depth, so the rotation and length are computed in the
        // panel's plane only.
        this.source.z = -1;
        this.destination = parentPanel.cachedTransform.InverseTransformPoint(destination);
        this.destination.z = -1;
        this.tintColor = Color.white;
        IsMajor = false;
	}
	public BoltStrikeMinorVFX(Vector3 source, Vector3 destination, Color tint)
	{
        this.source = parentPanel.cachedTransform.InverseTransformPoint(source);
        this.source.z = -1;
        this.destination = parentPanel.cachedTransform.InverseTransformPoint(destination);
        this.destination.z = -1;
        this.tintColor = tint;
        IsMajor = false;
	}

	protected override void Start()
	{
        // The pool creates a new object when all five are in use, so overlapping bolts never wait.
        this.gameObject = objPool.GetFree();
        this.gameObject.transform.parent = parentPanel.cachedTransform;
        this.gameObject.transform.localPosition = source;
        this.animation = this.gameObject.GetComponent<SpriteAnimation>();
        this.gameObject.transform.localRotation = GetRotation();
        this.gameObject.transform.localScale = GetScale();
        this.gameObject.SetActive(true);
        this.animation.sprite.color = this.tintColor;
        this.animation.Play(1.0f);
	}
	protected override Results Update(float deltaTime)
	{
        if (!this.animation.IsPlaying)
        {
            return Results.Done;
        }
        return Results.Continue;
	}
	protected override void End()
	{
        this.animation.Stop();
        this.animation = null;
        // Nulls this.gameObject through the ref parameter, so the instance no longer holds the
        // pooled object.
        objPool.Recycle(ref this.gameObject);
	}

    public static void LoadContentStatic()
    {
        GameObject objPrefab = ReferenceManager.Prefab.BoltStrike;
        objPool = new Utility.GameObjectPool(objPrefab, 5, parentPanel.cachedGameObject);
    }
    public static void UnloadContentStatic()
    {
        objPool.ReleaseAll();
        objPool = null;
    }

    private Quaternion GetRotation()
    {
        var diff = destination - source;

        var angle = Mathf.Rad2Deg * Mathf.Atan2(diff.y, diff.x);
        // Subtracting 90 turns the sprite's local +Y axis toward the destination. For a difference
        // of (100, 0), Atan2 gives 0, the z rotation is -90, and +Y maps onto +X.
        return Quaternion.Euler(0, 0, angle - 90.0f);
    }
    private Vector3 GetScale()
    {
        var diff = destination - source;

        var scaley = diff.magnitude;
        // Only the y axis stretches with distance; a span of 862 units gives a y scale of 2.
        return new Vector3(1.0f, scaley / 431.0f, 1.0f);
    }
}
