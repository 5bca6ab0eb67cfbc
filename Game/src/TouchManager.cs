using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Reads NGUI press and drag events on the board. It turns them into a single-card select, a swap,
/// or a swipe clear. Its state is static, so only one instance can work at a time.
/// </summary>
public class TouchManager : MonoBehaviour
{
	/// <summary>
	/// This is a squared distance in board-local units. A start-to-end distance above about 22.4
	/// counts as a swipe, not a tap.
	/// </summary>
	public int						  minSqrDistanceForDrag     = 500	    ;
	public int						  swipeSensitivityValue	    = 120	    ;
	
	public static event CardsHaveBeenSelectedEventType	    CardsHaveBeenSelected;
    public static event CardsHaveBeenDeselectedEventType    CardsHaveBeenDeselected;
	
	public CardSelectionIndicator       selectionIndicator  ;
    public CardSelectionIndicator          denialIndicator  ;
	private static Camera					 LocalCamera	;
	private static CardClearSwipeDirections swipeDirection ;

    // Sweep powerup variables
    private static PowerupCard          touchedPowerup     ;

	// Singleton Instance
	private static TouchManager			 instance		  ;
	private static Trail				 trail				;
	/// <summary>
	/// Holds at most one card, which is the first card of a pending swap.
	/// </summary>
	private static List<Card>			 selectedCards		= new List<Card>();
	private static List<Card>			 swipedCards		= new List<Card>();
	/// <summary>
	/// Points of the current gesture in board-local space, from press to release.
	/// </summary>
	private static List<Vector3>		 swipeLocations		= new List<Vector3>();

	// PROPERTIES
	public static CardClearSwipeDirections SwipeDirection 
	{ 
		get{ return swipeDirection; }
	}

    public static bool AllowInteraction
    {
        get; set;
    }

    // METHODS
    private static void Drag()
    {
        // The user has directed a touch, update their action
        UpdateTrailPosition();

        // Update the users swipe
        if (trail.transform != null)
            swipeLocations.Add(trail.transform.localPosition);

        // If the user was on a powerup and left, turn off their power up widget
        if (touchedPowerup != null && touchedPowerup.UnityObject != null && trail.transform != null)
        {
            Card curCard = GetCardFromPosition(trail.transform.localPosition);
            if (curCard != touchedPowerup)
            {
                PowerupActivationMeter meter = touchedPowerup.UnityObject.GetComponentInChildren<PowerupActivationMeter>();
                if (meter != null)
                    meter.OnPress(false);
                touchedPowerup = null;
            }
        }
    }

    /// <summary>
    /// A release counts as a swipe only when its start and end points are farther apart than
    /// minSqrDistanceForDrag. Otherwise it counts as a tap on the card under the finger.
    /// </summary>
    private static void Press(bool isDown)
    {
        // Because touch down also calls OnPress from the UICamera, exit early if we shouldn't have trail
        if (trail.transform == null)
            return;

        if (isDown)
        {
			// The user has begun pressing down
			UpdateTrailPosition();

            // Check to see if the user was on a powerup
            touchedPowerup = GetCardFromPosition(trail.transform.localPosition) as PowerupCard;
            if (touchedPowerup != null && GameplayScreen.IsInGamePlayState && !GameManager.TimeManager.IsGamePaused && TouchManager.AllowInteraction)
                touchedPowerup.UnityObject.GetComponentInChildren<PowerupActivationMeter>().OnPress(true);

            // Turn the trail on and clear the list
			trail.renderer.enabled = true;
			// The list is cleared before Drag records the press point, so that point becomes the
			// first point of the gesture.
			swipeLocations.Clear ();
			
			// Update the user's drag
			TouchManager.Drag();
		}
		else
		{
            // Don't even bother if the game's ended...
            if (GameplayScreen.IsInGamePlayState && !GameManager.TimeManager.IsGamePaused)
            {
                // Turn off the power up widget
                if (touchedPowerup != null)
                {
                    touchedPowerup.UnityObject.GetComponentInChildren<PowerupActivationMeter>().OnPress(false);
                    touchedPowerup = null;
                }

                // Check for a swipe
                if (swipeLocations.Count > 1 &&
				   (Mathf.Pow(swipeLocations[0].x - swipeLocations[swipeLocations.Count-1].x,2) + Mathf.Pow(swipeLocations[0].y - swipeLocations[swipeLocations.Count-1].y,2) > instance.minSqrDistanceForDrag))
                {
                    if (ScenarioManager.GameplaySettings.Game.DisableSwipe == false)
                    {
                        // Check for a group clear
                        TouchManager.GetSwipedCards();

                        // First, find the hexagon type we intend to clear, based on their tendancy to swipe cards off
                        // the previous selection
                        if (selectedCards.Count > 0 && TouchManager.AllowInteraction)
                        {
                            // A swipe always cancels any pending selection.
                            TouchManager.HighlightSelected(selectedCards[0], false);
                            selectedCards.Clear();
                        }

                        // Check to see if any cards were actually swiped
                        if (swipedCards.Count > 0 && TouchManager.AllowInteraction)
                        {
                            // Send an edited list into the card manager to check for combos
                            GameManager.CardManager.DetermineMatchesToClear(swipedCards);
                            swipedCards.Clear();
                        }
                    }
					
					// Clear out the list for next round, and nothing more needs to be done
					swipeLocations.Clear ();
				}
                else
                {
                    // Stop connecting backtogether
                    trail.renderer.enabled = false;

                    // Check for a single card touch and clear the list for next round (optional if statement)
                    swipeLocations.Clear();

                    // Update the user's drag
                    TouchManager.UpdateTrailPosition();

                    // Swap cards (if valid)
                    Card currentTouchedCard = TouchManager.GetCardFromPosition(trail.transform.localPosition);
                    // Taps do nothing unless interaction is allowed.
                    if (currentTouchedCard != null && AllowInteraction)
                    {
                        if ( ScenarioManager.GameplaySettings.Game.DisableSwap)
                        {
                            instance.denialIndicator.Deactivate();
                            instance.denialIndicator.Deny(currentTouchedCard);
                        }
                        else if (selectedCards.Count == 0 && !currentTouchedCard.IsInvalidForSwapping())
                        {
                            selectedCards.Add(currentTouchedCard);
                            TouchManager.HighlightSelected(currentTouchedCard, true);

                            // Trigger card selected delegate
                            if (CardsHaveBeenSelected != null)
                                CardsHaveBeenSelected();
                        }
                        else if (selectedCards.Count > 0 && !currentTouchedCard.IsInvalidForSwapping())
                        {
                            // Check for adjacency if this specific game mode requires it
                            if (ScenarioManager.GameplaySettings.Game.AdjacentSwap && !currentTouchedCard.IsAdjacentTo(selectedCards[0]))
                            {
                                instance.denialIndicator.Deactivate();
                                instance.denialIndicator.Deny(currentTouchedCard);
                                // Returns early so the selection stays, and the player can pick an
                                // adjacent card instead.
                                return;
                            }

                            // Swap the current card with that selection
                            if (!selectedCards.Contains(currentTouchedCard))
                            {
                                GameManager.CardManager.SwapCards(selectedCards[0], currentTouchedCard);

                            }
                            else if (CardsHaveBeenDeselected != null)
                            {
                                CardsHaveBeenDeselected();
                            }

                            TouchManager.HighlightSelected(selectedCards[0], false);
                            selectedCards.Clear();
                        }
                        else if (currentTouchedCard.IsInvalidForSwapping())
                        {
                            instance.denialIndicator.Deactivate();
                            instance.denialIndicator.Deny(currentTouchedCard);
                        }
                    }
                }
            }
        }
    }
	
	private static void HighlightSelected(Card card, bool highlight)
	{
		// Destroy any references to old highlights
		instance.selectionIndicator.Deactivate();
		
		if (highlight)
		{
			// Create a new highlight around the selected card
            instance.selectionIndicator.Select(card);

			// Play the selection sound
			GameManager.SoundManager.PlaySound("CardSelect", 1f);
		}
	}

	private static void LogSwipedCards()
	{
		string cardString = "";
		swipedCards.ForEach((Card card) => {
			cardString += card.ToString() + ",";
		});
		Debug.Log ("Swiped: " + cardString);
	}
	
	/// <summary>
	/// Cards are kept in the order the swipe first crossed them, with no duplicates. The direction
	/// comes from only the first and last points.
	/// </summary>
	private static void GetSwipedCards()
	{
		// Check there's at least 2 swipe locations (assuming it started from an actual starting point...), if not leave
		if (swipeLocations.Count >= 2)
		{
			// Check if the direction is Left, Right, Up or Down. Only 1 direction can be chosen at a time
			swipeDirection = TouchManager.DetermineCardClearDirection ();
			
			// Give the list of cards to a the CardManager
			swipedCards.Clear ();
			for (int c = 0; c < swipeLocations.Count; c++) {
				Card cardTouched = GetCardFromPosition (swipeLocations [c]);
                if (cardTouched != null && !swipedCards.Contains(cardTouched))
					swipedCards.Add (cardTouched);
			}
		}
	}
	
	private static void UpdateTrailPosition()
	{
        if (trail.transform != null && LocalCamera != null)
        {
            // Get point on camera then translate to world space (and negate second part of touch)
            trail.transform.position = LocalCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);

            // Set Z axis as -1 as trail's objects must always be on an invisible area on the camera, 
            // and setting it to exactly the board makes it appear clipped
            trail.transform.localPosition = new Vector3(trail.transform.localPosition.x, trail.transform.localPosition.y, -1f);
        }
    }
	
	/// <summary>
	/// Maps a board-local point to a cell. The board is centred on the origin, so adding half its
	/// size in pixels makes the coordinates zero-based. For example, on a 4 by 4 board with 100
	/// pixel cells, the point (-150, 50) becomes (50, 250), which is cell (0, 2). Points off the
	/// board or on empty cells return null.
	/// </summary>
	private static Card GetCardFromPosition(Vector3 touchPosition)
	{
        Vector3 renderingOffset = new Vector3(
            -GameManager.BoardDimensions.x * GameManager.GameBoard.CellPixelSize.x * 0.5f,
            -GameManager.BoardDimensions.y * GameManager.GameBoard.CellPixelSize.y * 0.5f);

        // Remove rendering offset from touch position
        touchPosition -= renderingOffset;

        // Calculate hexagon card position
        int posCoordX = (int)Mathf.FloorToInt(touchPosition.x / GameManager.GameBoard.CellPixelSize.x);
        int posCoordY = (int)Mathf.FloorToInt(touchPosition.y / GameManager.GameBoard.CellPixelSize.y);

        // Is the card on our board?
        if (posCoordX >= 0 && posCoordX < (int)GameManager.BoardDimensions.x &&
            posCoordY >= 0 && posCoordY < (int)GameManager.BoardDimensions.y &&
            GameManager.GameBoard.BoardEntities.ContainsKey(new Vector2(posCoordX, posCoordY)))
        {
            return GameManager.GameBoard.BoardEntities[new Vector2(posCoordX, posCoordY)];
        }

		// No card was selected...
		return null;
	}

    private static CardClearSwipeDirections DetermineCardClearDirection()
    {
        // Get the starting location, then the last, then get the vector of those points
        Vector3 start = swipeLocations[0];
        Vector3 end = swipeLocations[swipeLocations.Count - 1];

        // Find vector from direction
        Vector3 direction = end - start;

        // Return the greatest direction
        if (Math.Abs(direction.x) >= Math.Abs(direction.y))
        {
            if (direction.x >= 0f)
                return CardClearSwipeDirections.Right;
            return CardClearSwipeDirections.Left;
        }

        if (direction.y >= 0f)
            return CardClearSwipeDirections.Up;
        return CardClearSwipeDirections.Down;
    }

    // FUNCTIONS
    public bool IsCardSelected(Card card)
    {
        return selectedCards != null ? selectedCards.Contains(card) : false;
    }

    /// <summary>
    /// No validity or count check is made here, so a card added this way joins any card already
    /// selected.
    /// </summary>
    public void ForceSelect(Card card)
    {
        selectedCards.Add(card);
        TouchManager.HighlightSelected(card, true);

        // Trigger card selected delegate
        if (CardsHaveBeenSelected != null)
            CardsHaveBeenSelected();
    }

    public void Reset()
    {
        swipedCards.Clear();
        selectedCards.Clear();
    }

    public void CancelSelection()
    {
        foreach (var card in selectedCards)
            TouchManager.HighlightSelected(card, false);
        Reset();
    }

	#region NGUI
    void OnDrag(Vector2 delta)
    {
        if (AllowInteraction)
            TouchManager.Drag();
    }
	
	void OnPress(bool isDown)
	{
        // Anything goes, the game depends on it
		TouchManager.Press(isDown);
	}
	#endregion

	#region MonoBehaviour methods
	/// <summary>
	/// A second instance logs an error and leaves the static state untouched. Its own OnDestroy
	/// still clears instance.
	/// </summary>
	private void Awake()
	{
        // Setup Singleton
		if (instance != null)
		{
			Debug.LogError ("More than one TouchManager exists. This is a manager and should be a singleton.");
			return;
		}
        instance = this;

        // Setup references
		trail = new Trail(ReferenceManager.Prefab.SwipeParticle);
		LocalCamera = UICamera.mainCamera;
	}

    void OnEnable()
    {
        GameplayScreen.InteractiveGameplayEnded += this.InteractiveGameplayEndedHandler;
    }

    void OnDisable()
    {
        GameplayScreen.InteractiveGameplayEnded -= this.InteractiveGameplayEndedHandler;
    }

	void OnDestroy()
	{
        // Clear Singleton
		instance = null;
	}
    #endregion

	#region Private Methods
    private struct Trail
    {
        // VARIABLES
        public readonly GameObject          gameObject  ;
        public readonly Transform           transform   ;
        public readonly TrailRenderer       renderer    ;

        // METHODS
        public Trail(UnityEngine.Object prefab)
        {
            // Instantiate the parameterized game object under the board
            this.gameObject  = UnityEngine.Object.Instantiate(prefab) as GameObject;
            this.transform = gameObject.transform;
            this.gameObject.transform.parent = ReferenceManager.Object.BoardObject.transform;
            this.renderer    = gameObject.GetComponent<TrailRenderer>();
        }
    }

    private void InteractiveGameplayEndedHandler()
    {
        // Deselect (highlight false) all the cards
        foreach (var card in selectedCards)
            TouchManager.HighlightSelected(card, false);
    }
	#endregion
}
