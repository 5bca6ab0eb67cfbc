using UnityEngine;

/// <summary>
/// Stretches and rotates a slice sprite from the first to the last card of a match.
/// </summary>
public class SliceSetupScript : MonoBehaviour {
	public UISprite sprite;

	public SpriteAnimation animator;

	private System.Action triggerStack;

	private float width;

	void Awake()
	{
		// The sprite's x scale at Awake is taken as its unscaled length.
		width = sprite.gameObject.transform.localScale.x;
	} // end Awake

	private Vector3 Location
	{
		get
		{
			return gameObject.transform.localPosition;
		} // end get
		set
		{
			gameObject.transform.localPosition = value;
		} // end set
	} // end Location

	private Quaternion Rotation
	{
		get
		{
			return gameObject.transform.localRotation;
		} // end get
		set
		{
			gameObject.transform.localRotation = value;
		} // end set
	} // end Rotation

	private Vector3 Scale
	{
		get
		{
			return gameObject.transform.localScale;
		} // end get
		set
		{
			gameObject.transform.localScale = value;
		} // end set
	} // end Scale

	public void Activate(MatchBase match, System.Collections.Generic.List<Card> cards, System.Action stackTrigger )
	{
		// Fewer than two cards give no direction or length, so nothing is set up.
		if(cards.Count <= 1)
		{
			Debug.LogError("SliceSetupScript::Activate - Cannot setup the animation properly with 1 or frewer cards");
			return;
		} // end if

		triggerStack = stackTrigger;

		Vector3 firstPos = cards[0].LocalPosition;
		Vector3 lastPos = cards[cards.Count-1].LocalPosition;
		Vector3 distance = lastPos - firstPos;

		// Raised 38 units above the first card.
		Location = new Vector3(firstPos.x, firstPos.y + 38.0f, 0.0f);

		float angle = Mathf.Rad2Deg * Mathf.Atan2 (distance.y, distance.x);
		Rotation = Quaternion.Euler (new Vector3(0,0,angle) );

		// Stretches so the length matches the first-to-last distance, e.g. 300 apart over a width
		// of 100 gives scale 3.
		Scale = new Vector3 ( (distance.magnitude / width), 1, 1 );

		animator.Play (1.0f);
	} // end Activate

	public bool IsAnimationDone
	{
		get
		{
			return !animator.IsPlaying;
		} // end get
	} // end IsAnimationDone

	/// <summary>
	/// Calls the action stored by Activate; throws if Activate was never run or returned early.
	/// </summary>
	public void TriggerStacking()
	{
		triggerStack ();
	} // end TriggerStacking
} // end class SliceSetupScript
