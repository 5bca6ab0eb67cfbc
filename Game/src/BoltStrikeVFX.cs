/*
 * Makes a card wiggle, then plays a bolt animation that runs from that card to the multiplier
 * meter. Each instance instantiates its own unparented copy of the prefab in LoadContent, which
 * must come before Start. Start reparents the copy under majorEffectPanel and computes its
 * rotation and scale in that panel's local space. Update ends the effect when the sprite animation
 * stops.
 */
using UnityEngine;

public class BoltStrikeVFX : VFXManager.VFX 
{
    /// <summary>
    /// Cached on the first LoadContent call and shared by all instances.
    /// </summary>
    private static GameObject particlePrefab = null;

    private GameObject gameObject = null;
    private SpriteAnimation animation = null;
    private Card card = null;
    private Vector3 strikeLocation;
    
    public BoltStrikeVFX(Card _card)
	{
        card = _card;
	}
	
	protected override void Start()
	{
        card.PlayWiggleAnimation();

        var parent = majorEffectPanel.cachedTransform;
        gameObject.transform.parent = parent;
        // Lets NGUI widgets inside the object pick up their new parent panel.
        NGUITools.MarkParentAsChanged(gameObject);

        strikeLocation = parent.InverseTransformPoint(UIManager.MultiplierMeterLocation);
        strikeLocation.z = 0;

        var cardpos = parent.InverseTransformPoint(card.WorldPosition);
        cardpos.z = 0;

        gameObject.transform.localRotation = GetRotation(cardpos);
        gameObject.transform.localScale = GetScale(cardpos);

        // Placed at the card in world space first; the local z is then forced to -3, so depth is
        // set independently of the card's.
        gameObject.transform.position = card.WorldPosition;
        var localpos = gameObject.transform.localPosition;
        localpos.z = -3;
        gameObject.transform.localPosition = localpos;
        gameObject.SetActive(true);
        animation.Play(1.0f);
	}
	protected override Results Update(float deltaTime)
	{
        if(!animation.IsPlaying)
        {
            return Results.Done;
        }
        return Results.Continue;
	}
	protected override void End()
	{
        animation.Stop();
        gameObject.SetActive(false);
	}

    public override void LoadContent()
    {
        if(particlePrefab == null)
            particlePrefab = ReferenceManager.Prefab.BoltStrike;

        this.gameObject = GameObject.Instantiate(particlePrefab) as GameObject;
        this.animation = this.gameObject.GetComponentInChildren<SpriteAnimation>();
        gameObject.SetActive(false);
    }
    public override void UnloadContent()
    {
        GameObject.Destroy(gameObject);
        gameObject = null;
    }

    private Quaternion GetRotation(Vector3 targetPosition)
    {
        // The difference points from the card to the meter, so after the minus-90 rotation the
        // sprite's +Y axis runs toward the meter.
        var diff = this.strikeLocation - targetPosition;

        var angle = Mathf.Rad2Deg * Mathf.Atan2(diff.y, diff.x);
        return Quaternion.Euler(0, 0, angle - 90.0f);
    }
    private Vector3 GetScale(Vector3 targetPosition)
    {
        var diff = this.strikeLocation - targetPosition;

        var scaley = diff.magnitude;
        return new Vector3(1.0f, scaley / 431.0f, 1.0f);
    }

}
