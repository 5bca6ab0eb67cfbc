using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a major VFX responsible for the effect that shows when cards are being removed
/// for a match. This vfx is where the Slicing, Stacking, and Burst effects are managed.
/// </summary>
public class CardStackVFX : VFXManager.VFX
{
	private enum Stages
	{
		Init,
		Slice,
		Stack,
		Burst,
		Done
	}

	private class Data
	{
		private Card card;
		private Vector3 start;
		private Vector3 end;

		private float currentTime;
		private float endTime;

		public Data( Card _card )
		{
			card = _card;
		}

		public Card Card { get { return card; } }
		public Vector3 LocalPosition { get { return card.LocalPosition; } }
		public Vector3 WorldPosition { get { return card.WorldPosition; } }

		/// <summary>
		/// Grid coordinates are truncated to int for the sort comparers.
		/// </summary>
		public int X { get { return (int)card.Position.x; } }
		public int Y { get { return (int)card.Position.y; } }

		public void Initialize()
		{
			card.Clear();
			card.RaiseCard();
		}

		public void StartLerp( Vector3 endLoc, float time )
		{
			start = card.LocalPosition;
			end = endLoc;
			endTime = time;
			currentTime = 0.0f;
		}

		public void Lerp( float deltaTime )
		{
			// Time is clamped so the card stops exactly at the end point and never overshoots.
			currentTime = Mathf.Clamp( currentTime + deltaTime, 0.0f, endTime );
			card.UnityObject.transform.localPosition = Utility.LerpVector( currentTime, 0.0f, endTime, start, end );
		}

		public void Clear()
		{
			card.LocalPosition = Vector3.zero;
			card.LowerCard();
			card.SetTransparency( 1.0f );
		}
	}

	private const float SINGLE_CARD_SLIDE_TIME = 0.05f;

	private Stages currentStage;
	private MatchBase match;
	private List<Data> data;
	private int active;
	private float currentTime;
	private bool playSfx;
	private bool isHotHand;

	private static Utility.GameObjectPool slicePool;
	private SliceSetupScript slicer;

	public CardStackVFX( MatchBase _match, bool _playSfx, bool _isHotHand = false )
	{
		match = _match;
		data = new List<Data>();
		foreach ( var card in match.MatchedCards )
		{
			data.Add( new Data( card ) );
		}
		playSfx = _playSfx;
		isHotHand = _isHotHand;
	}

	private int SortXLeftToRight( Data a, Data b )
	{
		// Descending by X; the names describe the order the cards travel, not the order of the
		// values.
		return b.X - a.X;
	}

	private int SortXRightToLeft( Data a, Data b )
	{
		return a.X - b.X;
	}

	private int SortYTopToBottom( Data a, Data b )
	{
		return b.Y - a.Y;
	}

	private int SortYBottomToTop( Data a, Data b )
	{
		return a.Y - b.Y;
	}

	#region Slice Stuff
	private void StartSlicing()
	{
		var obj = slicePool.GetFree();
		slicer = obj.GetComponentInChildren<SliceSetupScript>();

		var cards = new List<Card>();
		for ( int i = 0; i < data.Count; ++i )
		{
			cards.Add( data[ i ].Card );
		}
		slicer.Activate( match, cards, SliceAnimationTrigger );
	}

	private void SliceAnimationTrigger()
	{
		StartStage( Stages.Stack );
	}
	#endregion

	#region Stack Stuff
	private void StartStacking( int index )
	{
		active = index;
		currentTime = 0.0f;
		// All cards up to index slide onto the next card, so the stack grows one card at a time
		// toward the last entry. Needs at least two cards.
		Vector3 endLoc = data[ active + 1 ].LocalPosition;

		for ( int i = 0; i <= active; ++i )
		{
			// Each step takes 0.05 s; a five-card match finishes stacking after 3 steps, about
			// 0.15 s.
			data[ i ].StartLerp( endLoc, SINGLE_CARD_SLIDE_TIME );
		}
	}
	#endregion

	private void GotoStage( Stages stage )
	{
		EndStage( currentStage );
		currentStage = stage;
		StartStage( currentStage );
	}

	private void StartStage( Stages stage )
	{
		switch ( stage )
		{
			case Stages.Slice:
			{
				StartSlicing();
				break;
			}
			case Stages.Stack:
			{
				StartStacking( 0 );
				break;
			}
			case Stages.Burst:
			{
				break;
			}
			default: break;
		}
	}

	private void EndStage( Stages stage )
	{

	}

	protected override void Start()
	{
		if ( playSfx )
		{
			GameManager.SoundManager.PlaySound( "CardStack", 1.0f );
		}

		// The sort picks which end the cards collapse toward; the last entry after sorting is
		// where the stack ends and the effects spawn.
		if ( match.IsVertical )
		{
			switch ( TouchManager.SwipeDirection )
			{
				case CardClearSwipeDirections.Left:
				{
					data.Sort( SortYBottomToTop );
					break;
				}
				case CardClearSwipeDirections.Right:
				{
					data.Sort( SortYTopToBottom );
					break;
				}
				case CardClearSwipeDirections.Up:
				{
					data.Sort( SortYBottomToTop );
					break;
				}
				case CardClearSwipeDirections.Down:
				{
					data.Sort( SortYTopToBottom );
					break;
				}
			}
		}
		else
		{
			switch ( TouchManager.SwipeDirection )
			{
				case CardClearSwipeDirections.Left:
				{
					data.Sort( SortXLeftToRight );
					break;
				}
				case CardClearSwipeDirections.Right:
				{
					data.Sort( SortXRightToLeft );
					break;
				}
				case CardClearSwipeDirections.Up:
				{
					data.Sort( SortXLeftToRight );
					break;
				}
				case CardClearSwipeDirections.Down:
				{
					data.Sort( SortXRightToLeft );
					break;
				}
			}
		}

		// Bring cards in the data list to Center and raise them above the rest.
		for ( int i = 0; i < data.Count; ++i )
		{
			data[ i ].Initialize();
		}

		currentStage = Stages.Init;
		// Slice is skipped; stacking starts straight away from Init.
		GotoStage( Stages.Stack );
	}

	protected override Results Update( float deltaTime )
	{
		switch ( currentStage )
		{
			case Stages.Slice:
			{
				if ( slicer.IsAnimationDone )
				{
					GotoStage( Stages.Stack );
				}
				break;
			}
			case Stages.Stack:
			{
				// Update the current position of each card. This causes them to build up
				// towards the last card in the data array.
				currentTime += deltaTime;
				for ( int i = 0; i <= active; ++i )
				{
					data[ i ].Lerp( deltaTime );
				}

				// Move to the next card once the timer has stopped.
				if ( currentTime >= SINGLE_CARD_SLIDE_TIME )
				{
					// Stops when the next target would be the last card, since it is the one
					// everyone stacks onto.
					if ( ( active + 1 ) >= data.Count - 1 )
					{
						// We should always skip the burst phase. Burst is removed 
						// in place of the PowVFX and ExplosionVFX.
						var position = data[ data.Count - 1 ].WorldPosition;

						// Only play the sound when we self-play. The swap drop mechanic can skip this sound play if
						// we spawn it from the snapshot/watch VFX.
						if ( isHotHand && HotHand.IsNegative )
						{
							// A negative hot hand plays its pop without sound.
							vfxManager.AddEffect( new PowVFX( position, match.Intensity, false ) );
						}
						else
						{
							vfxManager.AddEffect( new PowVFX( position, match.Intensity, playSfx ) );
						}
						vfxManager.AddEffect( new ExplosionVFX( position, match.Intensity, isHotHand ) );

						// Only add the card clear indicator if we are not currently playing a Pure Multiplier activation
						if ( !PureMultiplier.IsActive )
						{
							vfxManager.AddEffect( new CardClearIndicatorVFX( match, data[ data.Count - 1 ].WorldPosition ) );
						}

						GotoStage( Stages.Done );
						break;
					}
					else
					{
						StartStacking( active + 1 );
					}
				}
				break;
			}
			case Stages.Burst:
			{
				if ( slicer.IsAnimationDone )
				{
					GotoStage( Stages.Done );
				}
				break;
			}
			case Stages.Done:
			{
				return Results.Done;
			}
			default: break;
		}
		return Results.Continue;
	}

	protected override void End()
	{
		// Forces the stage to Done so a later Update reports Done, even when the effect ends
		// early.
		GotoStage( Stages.Done );
		if ( slicer != null )
		{
			var obj = slicer.gameObject;
			slicePool.Recycle( ref obj );
			slicer = null;
		}
		for ( int i = 0; i < data.Count; ++i )
		{
			// Resets each card's position, raise and transparency so pooled or reused cards look
			// normal again.
			data[ i ].Clear();
		}
	}

	// -- Static functions 

	public static void LoadContentStatic()
	{
		var obj = ReferenceManager.Prefab.SliceEffect;

		// Pool of 12 slicer objects under the major effects panel.
		slicePool = new Utility.GameObjectPool( obj, 12, ReferenceManager.Object.MajorEffectsPanel.cachedGameObject );
	}

	public static void UnloadContentStatic()
	{
		if ( slicePool != null )
		{
			slicePool.ReleaseAll();
			slicePool = null;
		}
	}
}
