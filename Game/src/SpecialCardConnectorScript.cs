using UnityEngine;

/// <summary>
/// Shows arrow sprites on a card toward each neighbouring ordinary card.
/// </summary>
public class SpecialCardConnectorScript : MonoBehaviour {
	public UISprite left;
	public UISprite right;
	public UISprite up;
	public UISprite down;

	private UISprite[] arrows;

	public bool Left
	{
		get
		{
			return left.enabled;
		} // end get
		set
		{
			left.enabled = value;
		} // end set
	} // end Left

	public bool Right
	{
		get
		{
			return right.enabled;
		} // end get
		set
		{
			right.enabled = value;
		} // end set
	} // end Right

	public bool Up
	{
		get
		{
			return up.enabled;
		} // end get
		set
		{
			up.enabled = value;
		} // end set
	} // end Up

	public bool Down
	{
		get
		{
			return down.enabled;
		} // end get
		set
		{
			down.enabled = value;
		} // end set
	} // end Down

	void Awake()
	{
		// Fixed order left, right, up, down; Init turns all four off.
		arrows = new UISprite[] {left, right, up, down};
	} // end Awake

	void Update() {

	} // end Update

	public void Init()
	{
		for ( int i = 0; i < arrows.Length; ++i )
		{
			arrows[ i ].enabled = false;
		} // end for
	} // end Init
} // end class SpecialCardConnectorScript
