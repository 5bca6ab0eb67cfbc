using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drops a jester per affected card and finishes after all land and matches are rechecked.
/// </summary>
public class WildPartyVFX : VFXManager.VFX
{
	private List<Card> cards;
	private System.Action<Card> jesterLanded;

	bool isDone = false;

	List<JesterVFX> activeJesters = new List<JesterVFX>();
	List<JesterVFX> inactiveJesters = new List<JesterVFX>();
	Dictionary<JesterVFX, Card> jesterCards = new Dictionary<JesterVFX, Card>();

	public WildPartyVFX( System.Action<Card> jesterLandedCB )
	{
		this.jesterLanded = jesterLandedCB;
		IsMajor = true;
	} // end constructor

	protected override void Start()
	{
		isDone = false;

		CoroutineRunner.RunCoroutine( UpdateCoroutine() );
	} // end Start

	protected override VFXManager.VFX.Results Update(float deltaTime)
	{
		return isDone ? VFXManager.VFX.Results.Done : VFXManager.VFX.Results.Continue;
	} // end Update

	protected override void End()
	{
	} // end End

	public override void LoadContent()
	{
	} // end LoadContent

	public override void UnloadContent()
	{
		for ( int i = 0; i < activeJesters.Count; i++ )
		{
			activeJesters[i].UnloadContent();
		} // end for
		activeJesters.Clear();

		for ( int i = 0; i < inactiveJesters.Count; i++ )
		{
			inactiveJesters[i].UnloadContent();
		} // end for
		inactiveJesters.Clear();

		jesterLanded = null;
	} // end UnloadContent

	/// <summary>
	/// Must be called before Start, since the coroutine queues only jesters already in
	/// activeJesters.
	/// </summary>
	public void SetAffectedCards( List<Card> cardList )
	{
		cards = cardList;
		for ( int i = 0; i < cards.Count; i++ )
		{
			JesterVFX jester = new JesterVFX( cards[i].WorldPosition );
			jester.LoadContent();
			activeJesters.Add( jester );
			jesterCards[jester] = cards[i];
		} // end for
	} // end SetAffectedCards

	private IEnumerator UpdateCoroutine()
	{
		foreach ( JesterVFX jester in activeJesters )
		{
			GameManager.VFXManager.AddEffect( jester );
		} // end foreach.

		// Checked once per frame; an empty card list goes straight to UpdateMatches.
		while ( activeJesters.Count > 0 )
		{
			for ( int i = 0; i < activeJesters.Count; i++ )
			{
				if ( activeJesters[i].IsActive == false )
				{
					// Called once per landed jester, with the card it was dropped on.
					jesterLanded( jesterCards[activeJesters[i]] );
					inactiveJesters.Add( activeJesters[i] );
					activeJesters.RemoveAt( i );
					// Keeps the index in step after RemoveAt.
					--i;
				} // end if
			} // end for

			yield return null;
		} // end while

		// Matches are rechecked only after every jester has landed.
		GameManager.CardManager.UpdateMatches( false );

		isDone = true;

		yield break;
	} // end UpdateCoroutine
} // end class WildPartyVFX
