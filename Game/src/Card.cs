/*
 * Represents one playing card on a grid board. It wraps a Unity GameObject built from a card
 * prefab, whose CardPrefabData supplies the sprites, labels and animation components. The
 * constructor instantiates the prefab, parents it to the board panel and leaves it Inactive.
 * PlaceOnBoard, the flip methods, Clear and RemoveFromBoard then drive a small state machine:
 * GotoState runs EndState for the old state and StartState for the new one, then raises
 * CardStateChanged. Subclasses supply HandleInit and override the empty hooks and Activate, while
 * flag bits and the validity checks decide whether the card may be matched, swapped or flipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base class for cards.
/// </summary>
public abstract class Card
{
    /// <summary>
    /// Card lifecycle states. Inactive and Cleared count as off the board for IsOnBoard, and the
    /// two "To" states last while the flip component animates.
    /// </summary>
    public enum State
    {
        Inactive,
        FaceUp,
        FaceUpToFaceDown,
        FaceDown,
        FaceDownToFaceUp,
        Cleared
    }

	/// <summary>
	/// Pairs a card effect with a reference count, so that several callers can enable the same
	/// effect while it is started only once.
	/// </summary>
	private class EffectState
	{
		public VFXManager.VFX effect;
		public int numTimesEnabled;
		public EffectState(VFXManager.VFX _effect)
		{
			effect = _effect;
			numTimesEnabled = 0;
		}
	}
    public event System.Action<bool> MoveStateChanged;
    public event System.Action<Card, State> CardStateChanged;

    /// <summary>
    /// Static, so one subscriber hears about special cards triggered by every card instance.
    /// </summary>
    public static System.Action<Card> SpecialCardTriggeredEvent = null;

    public int sortIndex;

    public CardManager Manager { get; private set; }
    public GameBoard Board { get; private set; }
	public Vector2 Position { get; set; }
    public GameObject UnityObject { get; private set; }
	public CardType Type { get; protected set; }
    public virtual string DisplayText { get { return "Card"; } }
    public uint Flags { get { return (flags); } }
    public bool IsMoving { get { return activeMovers != 0; } }
    public bool IsSwapping { get { return prefabData.swapComponent.enabled; } }
    public Vector3 LocalPosition { get { return UnityObject.transform.localPosition; } set { UnityObject.transform.localPosition = value; } }
    public Vector3 WorldPosition { get { return UnityObject.transform.position; } set { UnityObject.transform.position = value; } }
    public float RotationZ { get { return UnityObject.transform.localRotation.eulerAngles.z; } set { UnityObject.transform.localRotation = Quaternion.Euler(0, 0, value); } }
    public float RotationY { get { return UnityObject.transform.localRotation.eulerAngles.y; } set { UnityObject.transform.localRotation = Quaternion.Euler(0, value, 0); } }

    /// <summary>
    /// A wild card, whether by type or through the ConsiderWild flag, reports WildCard.Value
    /// instead of its stored value; the stored value only changes through UpdateValue.
    /// </summary>
    public int CardValue
    {
        get
        {
            return (IsWild ? WildCard.Value : cardValue);
        }
        private set
        {
            cardValue = value;
        }
    }

    /// <summary>
    /// The shown multiplier is the temporary plus the permanent part; for example, temp 1 and perm
    /// 0 give 1, which hides the label, while perm 2 shows "x3".
    /// </summary>
    public short TemporaryMultiplier
    {
        get { return _tempMultiplier; }
        set
        {
            _tempMultiplier = value;
            // Values below -1 are clamped to -1, so the combined multiplier can never drop below
            // perm - 1.
            if (_tempMultiplier < -1)
            {
                _tempMultiplier = -1;
            }

            prefabData.multiplierLabel.enabled = (_tempMultiplier + _permMultiplier) != 1;
            prefabData.multiplierLabel.text = "x" + (_tempMultiplier + _permMultiplier);
        }
    }

    public short PermanentMultiplier
    {
        get { return _permMultiplier; }
        set
        {
            _permMultiplier = value;
            prefabData.multiplierLabel.enabled = (_tempMultiplier + _permMultiplier) != 1;
            prefabData.multiplierLabel.text = "x" + (_tempMultiplier + _permMultiplier);
        }
    }

    /// <summary>
    /// The sum is cast back to short, so two large shorts can wrap around.
    /// </summary>
    public short Multiplier { get { return (short)(_tempMultiplier + _permMultiplier); } }

    public UISprite cardSprite { get { return prefabData.CardFrontSprite; } }
    public UISprite cardBackSprite { get { return prefabData.CardBackSprite; } }
    public UISprite cardFont { get { return prefabData.CardFont; } }
    public Color cardTextColor { get { return prefabData.CardTextColor; } set { prefabData.CardTextColor = value; } }
    public UILabel multiplierLabel { get { return prefabData.multiplierLabel; } }
    public SpriteAnimation boltAnimator { get { return prefabData.boltAnimator; } }
    public SpriteAnimation coinAnimator { get { return prefabData.coinAnimator; } }
    public SpriteAnimation clockAnimator { get { return prefabData.clockAnimator; } }

    public WiggleComponent WiggleComponent { get { return prefabData.wiggleComponent; } }
    public FlipComponent FlipComponent { get { return prefabData.flipComponent; } }
    public CardDropComponent DropComponent { get { return prefabData.dropComponent; } }
    public CardSwapComponent SwapComponent { get { return prefabData.swapComponent; } }
    public CardClearComponent ClearComponent { get { return prefabData.clearComponent; } }

    /// <summary>
    /// Both fields are public and are not read anywhere in this class.
    /// </summary>
    public bool returnToDeck = true;
    public bool StartFaceUp = true;
    /// <summary>
    /// Keyed by effect kind. Only Flame is filled, by LoadContent, so EnableVisualEffect throws
    /// KeyNotFoundException for any other key or before LoadContent has run.
    /// </summary>
    private Dictionary<CardVFX, EffectState> vfxState = new Dictionary<CardVFX, EffectState>();
    /// <summary>
    /// Widget depth step for each card raised at the same time; see RaiseCard.
    /// </summary>
    private int raiseOffset = 12;
	private int cardValue;
    /// <summary>
    /// Depth this card added in RaiseCard, remembered so that LowerCard undoes exactly that amount.
    /// </summary>
    private int raisedAmount;
    
    private CardPrefabData prefabData;

    private State currentState, previousState;

    /// <summary>
    /// Bit set of CardFlags values, read through CheckFlag and replaced wholesale by SetFlags and
    /// PlaceOnBoard.
    /// </summary>
    private uint flags;

    protected bool isActivationSuspended;
    protected MatchOutline[] connectorOutlines;

    /// <summary>
    /// Effects started through AddVisualEffect; they are ended when the card leaves the FaceUp
    /// state.
    /// </summary>
    private List<VFXManager.VFX> matchEffects = new List<VFXManager.VFX>();

    /// <summary>
    /// The order matters here: the prefab must be instantiated before it is parented, and
    /// prefabData must be set up before any GotoState call, because StartState for Inactive uses
    /// prefabData and the movement components.
    /// </summary>
    public Card(int cardval, CardManager manager)
    {
        cardValue = cardval;
        Manager = manager;
        Board = GameManager.GameBoard;

        Type = CardType.None;

        UnityObject = UnityEngine.Object.Instantiate(ReferenceManager.Prefab.Card) as GameObject;

        PlaceOnBoardPanel();

        prefabData = UnityObject.GetComponent<CardPrefabData>();
        prefabData.Setup();
        prefabData.dropComponent.Initialize(this);

        // Each movement component reports true when it starts and false when it ends, which
        // IsMovingHandler counts.
        DropComponent.DropComponentActive += IsMovingHandler;
        SwapComponent.SwapComponentActive += IsMovingHandler;
        ClearComponent.ClearComponentActive += IsMovingHandler;

        // currentState starts at its default value, Inactive. EndState therefore activates the
        // object and enables its parts, and StartState for Inactive hides them again and resets
        // the transform.
        GotoState(State.Inactive);
    }

    /// <summary>
    /// Leaves every field at its default value, including a null UnityObject and prefabData, so
    /// members that touch the prefab fail on such an instance.
    /// </summary>
    public Card()
    {
    }

    /// <summary>
    /// Shared by all cards. It counts raised cards so that each new raise lifts further than the
    /// ones before it.
    /// </summary>
    private static int cardsBeingRaised = 0;
    private short _permMultiplier;
    /// <summary>
    /// Starts at 1 while the permanent part starts at 0, so a fresh card has a combined multiplier
    /// of 1 and a hidden label.
    /// </summary>
    private short _tempMultiplier = 1;
    /// <summary>
    /// Number of movement components currently running; IsMoving is true while this is above zero.
    /// </summary>
    private int activeMovers;

    /// <summary>
    /// Subclass setup, called by PlaceOnBoard on every placement and again by
    /// UndoTemporaryWildcard.
    /// </summary>
    protected abstract void HandleInit();

    /// <summary>
    /// A card counts as face down as soon as a downward flip starts, and as face up as soon as an
    /// upward flip starts.
    /// </summary>
    public bool FaceDown
    {
        get
        {
            return currentState == State.FaceDown || currentState == State.FaceUpToFaceDown;
        }
    }

    public bool IsFlipAnimating
    {
        get
        {
            return currentState == State.FaceDownToFaceUp || currentState == State.FaceUpToFaceDown;
        }
    }

    public bool IsWild { get { return (Type == CardType.WildCard) || CheckFlag(CardFlags.ConsiderWild); } }
    public bool IsOnBoard { get { return (currentState != State.Inactive && currentState != State.Cleared); } }

    /// <summary>
    /// A card that is off the board, wiggling, swapping or still being dealt never drops. Otherwise
    /// it reports true when its local position has drifted away from the board slot stored for its
    /// grid Position.
    /// </summary>
    public bool ShouldCardDrop()
    {
        if (!IsOnBoard || this.WiggleComponent.enabled || this.SwapComponent.enabled || this.CheckFlag(CardFlags.BeingDealt))
        {
            return (false);
        }
        try
        {
            Vector3 dist = this.LocalPosition - this.Board.BoardSlotPositions[this.Position];

            // Squared distance in the XY plane, with z ignored. It is compared with half the cell
            // width, not half squared: with a cell width of 100, any squared distance over 50
            // (about 7.07 units) counts as a drop.
            float mag2 = dist.x * dist.x + dist.y * dist.y;
            if (mag2 > this.Board.CellPixelSize.x / 2)
                return (true);
            else
                return (false);
        }
        catch (Exception ex)
        {
            // A failed lookup, for example a Position missing from BoardSlotPositions, is reported
            // as a board-state crash, and the method then returns false.
            GameManager.ReportCrash(new GameBoard.BoardStateCrashReport(ex.Message), true);
        }

        return false;
    }

    /// <summary>
    /// Empty hooks for subclasses. PlaceOnBoard, RemoveFromBoard, SetPosition and the two Turn
    /// methods call them after, or in RemoveFromBoard before, the state change.
    /// </summary>
    protected virtual void PlacedOnBoard() { }
    protected virtual void RemovedFromBoard() { }
    protected virtual void PositionChanged() { }
    protected virtual void TurnedFaceUp() { }
    protected virtual void TurnedFaceDown() { }

    public virtual void Activate(Card triggeringCard, MatchBase match, List<Card> cardsBeingCleared)
    {

    }


    /// <summary>
    /// Reference-counted toggle: the effect starts only when the count goes from 0 to 1 and ends
    /// only when it drops back to 0. For example, enable, enable, disable leaves it running with a
    /// count of 1.
    /// </summary>
    public void EnableVisualEffect(CardVFX effectType, bool isEnabled)
    {
        if (isEnabled)
        {
            if (vfxState[effectType].numTimesEnabled == 0)
            {
                GameManager.VFXManager.AddEffect(vfxState[effectType].effect);
            }
            vfxState[effectType].numTimesEnabled += 1;
        }
        else
        {
            vfxState[effectType].numTimesEnabled -= 1;
            if (vfxState[effectType].numTimesEnabled == 0)
            {
                GameManager.VFXManager.EndVFX(vfxState[effectType].effect);
            }
        }
    }

    virtual protected void LoadContentPrivate()
    {
    }

    virtual protected void UnloadContentPrivate()
    {
    }

    /// <summary>
    /// Starts the effect at once and tracks it, so that ClearVisualEffects can end it when the card
    /// leaves FaceUp.
    /// </summary>
    public void AddVisualEffect(VFXManager.VFX effect)
    {
        GameManager.VFXManager.AddEffect(effect);
        matchEffects.Add(effect);
    }

    /// <summary>
    /// Only effects that are still active are ended; finished ones are just dropped from the list.
    /// </summary>
    protected void ClearVisualEffects()
    {
        foreach (var effect in matchEffects)
        {
            if (effect.IsActive)
            {
                GameManager.VFXManager.EndVFX(effect);
            }
        }
        matchEffects.Clear();
    }

    /// <summary>
    /// Records the card in the stats before notifying the static event's subscriber.
    /// </summary>
    protected void SpecialCardTriggered()
    {
        StatManager.AddSpecialCard(this);

        if(SpecialCardTriggeredEvent != null)
            SpecialCardTriggeredEvent(this);
    }

	/// <summary>
	/// Replaces every bit, unlike AddFlag and RemoveFlag, which change one flag and keep the rest.
	/// </summary>
	public void SetFlags(uint f)
	{
		this.flags = f;
	}

	public void AddFlag(CardFlags f)
	{
		flags |= (uint)f;
	}

    public void RemoveFlag(CardFlags f)
    {
        flags &= ~(uint)f;
    }

    /// <summary>
    /// True if any bit of f is set, so a mask of several flags matches when any one of them is
    /// present.
    /// </summary>
    public bool CheckFlag(CardFlags f)
    {
        return ((flags & (uint) f) != 0);
    }

    /// <summary>
    /// Builds a fresh Flame effect each time, replacing any earlier entry; UnloadContent needs this
    /// to have run first.
    /// </summary>
    public void LoadContent()
    {
		vfxState[CardVFX.Flame] = new EffectState(new FlameVFX(this));
		vfxState[CardVFX.Flame].effect.LoadContent();
        LoadContentPrivate();
    }

    public void UnloadContent()
    {
		vfxState[CardVFX.Flame].effect.UnloadContent();
        vfxState.Clear();
        UnloadContentPrivate();
    }
    
	public void PlacedInMatch(MatchBase match)
    {
    }

	/// <summary>
	/// Every listed match type is accepted without action; only a type outside the list logs an
	/// error.
	/// </summary>
	public void RemovedFromMatch(MatchBase match)
    {
        switch (match.Type)
        {
			case MatchType.None:
                break;

			case MatchType.Pair:
				break;

			case MatchType.TwoPair:
                break;

			case MatchType.ThreeOfAKind:
                break;

			case MatchType.FourOfAKind:
                break;

			case MatchType.FiveOfAKind:
                break;

			case MatchType.Flush:
                break;

			case MatchType.Straight:
                break;

			case MatchType.FullHouse:
                break;

			case MatchType.StraightFlush:
                break;

			case MatchType.RoyalFlush:
                break;

            default:
                Debug.LogError("Unhandled match type.");
                break;
        }
    }

	/// <summary>
	/// Fades the back sprite, the front sprite and the font sprite; the multiplier label keeps its
	/// alpha.
	/// </summary>
	public void SetTransparency(float alpha)
    {
        cardSprite.alpha = alpha;
        cardBackSprite.alpha = alpha;
        cardFont.alpha = alpha;
    }

    /// <summary>
    /// Depth is shifted by 12 times the number of cards raised so far. The first card raised is
    /// lifted by 12, and a second card raised before the first is lowered is lifted by 24, so it
    /// draws above the first.
    /// </summary>
    public void RaiseCard()
    {
        raisedAmount = raiseOffset * ++cardsBeingRaised;
        foreach(var widget in prefabData.widgets)
        {
            widget.depth += raisedAmount;
        }
    }

    /// <summary>
    /// Subtracts this card's own raise from whatever the widget list holds now and frees one slot
    /// in the shared counter. Calling it without a matching RaiseCard still decrements the counter.
    /// </summary>
    public void LowerCard()
    {
        foreach(var widget in prefabData.widgets)
        {
            widget.depth -= raisedAmount;
        }
        raisedAmount = 0;
        cardsBeingRaised--;
    }

	public void SetPosition(Vector2 coords)
    {
        Position = coords;
        PositionChanged();
    }

	/// <summary>
	/// Clears all flags, runs the subclass setup, sets the face state, stores the grid position and
	/// finally calls the PlacedOnBoard hook. The hook therefore sees the card fully placed.
	/// </summary>
	public void PlaceOnBoard(Vector2 coords, bool faceUp)
    {
        flags = 0;
        HandleInit();
        // Prefixes the coordinates to the current name. A card reused after going Inactive is
        // named "EmptyObject", so placing it at (2,5) gives "[2,5]-EmptyObject".
        UnityObject.name = string.Format("[{0},{1}]-{2}", coords.x, coords.y, UnityObject.name);
        UnityObject.transform.localScale = Vector3.one;
        if (faceUp)
            GotoState(State.FaceUp);
        else
            GotoState(State.FaceDown);
        SetPosition(coords);
        PlacedOnBoard();
    }

    /// <summary>
    /// Calls the RemovedFromBoard hook while the card is still in its on-board state, then goes
    /// Inactive, which hides the object and stops the movement components.
    /// </summary>
    public void RemoveFromBoard()
    {
        // Clears the lowest seven flag bits and keeps every higher bit.
        flags &= 0xFFFFFF80u;
        RemovedFromBoard();
        GotoState(State.Inactive);
    }
    
    /// <summary>
    /// Goes Inactive first, so running movement components are deactivated while the card is still
    /// subscribed to them. The counter is then forced to zero, and any connector outlines are
    /// handed back to their manager before the GameObject is destroyed.
    /// </summary>
    public void Destroy()
    {
        RemoveFromBoard();
        DropComponent.DropComponentActive -= IsMovingHandler;
        SwapComponent.SwapComponentActive -= IsMovingHandler;
        ClearComponent.ClearComponentActive -= IsMovingHandler;
        activeMovers = 0;
        if(connectorOutlines != null)
        {
            for(int i = 0; i < connectorOutlines.Length; ++i)
            {
                MatchOutlineManager.ReleaseConnectorOutline(connectorOutlines[i].gameObject);
            }

            connectorOutlines = null;
        }

        GameObject.Destroy(UnityObject);
    }

    /// <summary>
    /// Transitions through the relevant logic for the current state to the new state.
    /// </summary>
    /// <param name="newState">New state.</param>
    private void GotoState(State newState)
    {
        // EndState runs while currentState still holds the old state, so the teardown always
        // matches the state being left.
        EndState();

        previousState = currentState;
        currentState = newState;
        // Mirrors the state names onto the prefab component; this is skipped while prefabData is
        // not yet set.
        if (prefabData != null)
        {
            prefabData.CurrentState = currentState.ToString();
            prefabData.PreviousState = previousState.ToString();
        }

        StartState();

        // The event fires after StartState, so listeners see the new state already applied.
        if (CardStateChanged != null)
            CardStateChanged(this, newState);
    }

    private void StartState()
    {
        switch (currentState)
        {
            case State.Inactive:
                UnityObject.transform.localPosition = Vector3.zero;
                UnityObject.transform.localRotation = Quaternion.identity;
                // Parks the grid position at the board's GridDimensions value and resets the
                // transform, so that the next placement starts from a known pose.
                Position = GameManager.GameBoard.GridDimensions;
                UnityObject.name = "EmptyObject";
                UnityObject.SetActive(false);
                prefabData.DisableAll();
                if (DropComponent.enabled)
                    DropComponent.Deactivate();
                if (SwapComponent.enabled)
                    SwapComponent.Deactivate();
                if (ClearComponent.enabled)
                    ClearComponent.Deactivate(false);
                DeactivateMatchConnectors();
                break;

            case State.FaceUp:
                UnityObject.transform.localRotation = Quaternion.identity;
                SetSpritesForFaceup();
                break;

            // The flip animation runs from the face-up pose; TurnAnimationHit90Degrees swaps the
            // sprites halfway and TurnAnimationDone finishes the state change.
            case State.FaceUpToFaceDown:
                prefabData.flipComponent.Activate(this);
                SetSpritesForFaceup();
                break;
            
            case State.FaceDown:
                UnityObject.transform.localRotation = Quaternion.Euler(0, 180, 0);
                SetSpritesForFacedown();
                break;

            case State.FaceDownToFaceUp:
                prefabData.flipComponent.Activate(this);
                SetSpritesForFacedown();
                break;

            case State.Cleared:
                DeactivateMatchConnectors();
                break;

            default:
                Debug.LogError("Unhandled state type.");
                break;
        }
    }

    /// <summary>
    /// Teardown for the state being left. Leaving a flip state stops the flip component and snaps
    /// the rotation to its end pose, so an interrupted flip never stays half-turned.
    /// </summary>
    private void EndState()
    {
        switch (currentState)
        {
            case State.Inactive:
                // Leaving Inactive is the only place that shows the object again, which
                // PlaceOnBoard relies on.
                UnityObject.SetActive(true);
                prefabData.EnableAll();
                break;

            case State.FaceUp:
                // Match effects added through AddVisualEffect last only while the card stays
                // FaceUp, including a FaceUp-to-FaceUp re-entry from TurnAnimationDone.
                ClearVisualEffects();
                break;

            case State.FaceUpToFaceDown:
                if (prefabData.flipComponent.enabled)
                    prefabData.flipComponent.Deactivate(false);
                UnityObject.transform.localRotation = Quaternion.Euler(0, 180, 0);
                break;

            case State.FaceDown:
                break;

            case State.FaceDownToFaceUp:
                if (prefabData.flipComponent.enabled)
                    prefabData.flipComponent.Deactivate(false);
                UnityObject.transform.localRotation = Quaternion.identity;
                // The flip sound plays whenever FaceDownToFaceUp ends, whether the animation
                // finished or was cut short by another state change.
                GameManager.SoundManager.PlaySound("CardFlip", 1f);
                break;

            case State.Cleared:
                break;

            default:
                Debug.LogError("Unhandled state type.");
                break;
        }
    }

    protected void UpdateValue(int value)
    {
        CardValue = value;
    }

    #region Sprite Stuff
    /// <summary>
    /// Always hides the back. Special and powerup cards show only their front sprite, wild cards
    /// add the multiplier label, and other cards show the front, the font and the label, which
    /// appears only when the combined multiplier is not 1.
    /// </summary>
    private void SetSpritesForFaceup()
    {
        prefabData.CardBackSprite.enabled = false;

        if (Type == CardType.SpecialCard || Type == CardType.PowerupCard)
        {
            prefabData.CardFrontSprite.enabled = true;
            // We need to keep it at the color at which it was created, so don't change the color.
        }
        else if (Type == CardType.WildCard)
        {
            prefabData.CardFrontSprite.enabled = true;
            prefabData.multiplierLabel.enabled = (_tempMultiplier + _permMultiplier) != 1;
        }
        else
        {
            prefabData.CardFrontSprite.enabled = true;
            prefabData.CardFont.enabled = true;
            prefabData.multiplierLabel.enabled = (_tempMultiplier + _permMultiplier) != 1;
        }
    }

    /// <summary>
    /// Hides every front-side element, including the multiplier label.
    /// </summary>
    private void SetSpritesForFacedown()
    {
        prefabData.CardBackSprite.enabled = true;
        prefabData.CardFrontSprite.enabled = false;
        prefabData.CardFont.enabled = false;
        prefabData.multiplierLabel.enabled = false;
    }
    #endregion

    #region Flip Animations
    /// <summary>
    /// With animation, the call is ignored if the card is already down or flipping down. Without
    /// animation, the card jumps straight to FaceDown even mid-flip, and EndState snaps the flip to
    /// its end. The hook is called in both cases.
    /// </summary>
    public void TurnCardFaceDown(bool doAnimation)
    {
        if (doAnimation && currentState != State.FaceDown && currentState != State.FaceUpToFaceDown)
        {
            GotoState(State.FaceUpToFaceDown);
            TurnedFaceDown();
        }
        else if (!doAnimation && currentState != State.FaceDown)
        {
            GotoState(State.FaceDown);
            TurnedFaceDown();
        }
    }

    /// <summary>
    /// Same rules as TurnCardFaceDown, mirrored: an animated call is ignored if the card is already
    /// up or flipping up.
    /// </summary>
    public void TurnCardFaceUp(bool doAnimation)
    {
        if (doAnimation && currentState != State.FaceUp && currentState != State.FaceDownToFaceUp)
        {
            GotoState(State.FaceDownToFaceUp);
            TurnedFaceUp();
        }
        else if (!doAnimation && currentState != State.FaceUp)
        {
            GotoState(State.FaceUp);
            TurnedFaceUp();
        }
    }

    /// <summary>
    /// Suspension lasts until the manager next raises CardsHaveBeenCleared, when the handler
    /// unsubscribes itself and clears the flag.
    /// </summary>
    public void SuspendActivationUntilNextClear()
    {
        isActivationSuspended = true;
        Manager.CardsHaveBeenCleared += SuspendCompleteHandler;
    }

    private void SuspendCompleteHandler(List<Card> cards, IEnumerable<MatchBase> matches)
    {
        Manager.CardsHaveBeenCleared -= SuspendCompleteHandler;
        isActivationSuspended = false;
    }

    /// <summary>
    /// Places the card on board panel.
    /// </summary>
    public void PlaceOnBoardPanel()
    {

        // Reparents to the board object and switches to the Cards layer; MarkParentAsChanged lets
        // the NGUI widgets pick up their new panel.
        UnityObject.transform.parent = Board.BoardObject.transform;
        UnityObject.transform.localScale = Vector3.one;
        NGUITools.SetLayer(UnityObject, LayerMask.NameToLayer("Cards"));
        NGUITools.MarkParentAsChanged(UnityObject);
    }

    /// <summary>
    /// Places the card into the fade panel. Primarily used to have the card render above everything.
    /// </summary>
    public void PlaceOnFadePanel()
    {
        UIPanel fadePanel = ReferenceManager.Object.MajorEffectsPanel;

        UnityObject.transform.parent = fadePanel.cachedTransform;
        // Setting transform.parent keeps the world position, so the local x and y are kept in the
        // new panel's space and only z is pushed to -15.
        UnityObject.transform.localPosition = new Vector3(LocalPosition.x, LocalPosition.y, -15);
        UnityObject.transform.localScale = Vector3.one;
        NGUITools.SetLayer(UnityObject, LayerMask.NameToLayer("Default"));
        NGUITools.MarkParentAsChanged(UnityObject);
    }

    /// <summary>
    /// Gets called by the swap component after it has animated 90 degrees.
    /// </summary>
    public void TurnAnimationHit90Degrees()
    {
        // The sprite sets are chosen from the flip direction, so the hidden face is swapped in
        // while the card is edge-on.
        if (currentState == State.FaceUpToFaceDown)
            SetSpritesForFacedown();
        else if (currentState == State.FaceDownToFaceUp)
            SetSpritesForFaceup();
    }

    /// <summary>
    /// Gets called when the swap component finishes its animation.
    /// </summary>
    public void TurnAnimationDone()
    {
        // FaceUp and FaceDown are re-entered rather than ignored, which reruns EndState and
        // StartState. For FaceUp, this ends any match effects and resets the rotation.
        if (currentState == State.FaceDownToFaceUp)
            GotoState(State.FaceUp);
        else if (currentState == State.FaceUpToFaceDown)
            GotoState(State.FaceDown);
        else if (currentState == State.FaceUp)
            GotoState(State.FaceUp);
        else if (currentState == State.FaceDown)
            GotoState(State.FaceDown);
        else
            Debug.LogWarning("Ended an animation while in Init state.");
    }

    /// <summary>
    /// Initiates the Clear sequence for the card.
    /// </summary>
    public void Clear()
    {
        GotoState(State.Cleared);
    }

    /// <summary>
    /// The card goes Inactive first; it is returned to a deck only if it was still listed in the
    /// manager's ClearedCards, so a card missing from that list is not put back twice.
    /// </summary>
    public void ClearAnimationDone()
    {
        RemoveFromBoard();

        if (Manager.ClearedCards.Remove(this))
        {
            Manager.PutCardInCorrectDeck(this);
        }
    }
    #endregion

    public void PlaySwapAnimation(Vector3 start, Vector3 end, float timeModifier)
    {
        prefabData.swapComponent.Activate(this, start, end, timeModifier);
    }

    public void PlayWiggleAnimation()
    {
        prefabData.wiggleComponent.Activate();
    }

    public void Darken()
    {
        prefabData.Darken();
    }

    public void Lighten()
    {
        prefabData.Lighten();
    }

    /// <summary>
    /// With the flag set, IsWild turns true, so CardValue returns WildCard.Value and
    /// IsInvalidForMatch only checks whether the card is face down.
    /// </summary>
    public void TurnIntoTemporaryWildcard()
    {
        AddFlag(CardFlags.ConsiderWild);
        cardSprite.spriteName = "Card_Wild";
    }

    public void UndoTemporaryWildcard()
    {
        RemoveFlag(CardFlags.ConsiderWild);
        // HandleInit rebuilds the card's normal look. The temporary multiplier is saved and
        // written back afterwards, and the write also refreshes the label.
        short saveTemp = TemporaryMultiplier;
        HandleInit();
        TemporaryMultiplier = saveTemp;
    }

    public void PlayStandardSpecialClearAnimations(GenericParticleExplosionVFX.Names burstName)
    {
        PlayWiggleAnimation();
        GameManager.VFXManager.AddEffect(new GenericParticleExplosionVFX(burstName, WorldPosition));
        // The clear waits on a 0.4 second VFX, which gives the wiggle and the burst time to show.
        Manager.ClearWithVFX(this, new WaitSomeTimeVFX(0.4f));
    }

    /// <summary>
    /// Orthogonal neighbours only: (2,3) is adjacent to (3,3) and (2,4), but not to (3,4). Equal
    /// positions also count, so a card is adjacent to itself.
    /// </summary>
    public bool IsAdjacentTo(Card card)
    {
        float xDiff = Mathf.Abs(Position.x - card.Position.x);
        float yDiff = Mathf.Abs(Position.y - card.Position.y);
        return (xDiff == 0 && yDiff <= 1) || (xDiff <= 1 && yDiff == 0);
    }

    public bool IsAdjacentToAny(List<Card> cards)
    {
        foreach (var card in cards)
        {
            if (IsAdjacentTo(card))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first adjacent card in list order; for an empty list or no neighbour, it returns
    /// false and sets triggeringCard to null.
    /// </summary>
    public bool IsAdjacentToAny(List<Card> cards, out Card triggeringCard)
    {
        foreach (var card in cards)
        {
            if (IsAdjacentTo(card))
            {
                triggeringCard = card;
                return true;
            }
        }

        triggeringCard = null;
        return false;
    }

    /// <summary>
    /// The ConsiderWild flag is checked before Unclearable and FallingIntoPlace, so a temporary
    /// wild can match even while it carries those flags.
    /// </summary>
    public bool IsInvalidForMatch()
    {
        // Wild cards are always valid for matching, unless they are face down.
        if (CheckFlag(CardFlags.ConsiderWild))
        {
            return FaceDown;
        }

        // "Unclearable" cards can't be matched.
        // Cards in the process of falling into place cannot be matched.
        if (CheckFlag(CardFlags.Unclearable) ||
            CheckFlag(CardFlags.FallingIntoPlace))
        {
            return true;
        }

        return FaceDown ||
        Type == CardType.None ||
        Type == CardType.SpecialCard ||
        Type == CardType.PowerupCard;
    }

    /// <summary>
    /// Adds to the flip rules the Unmovable flag and the manager's lock check. A card that is
    /// mid-swap or mid-flip down is rejected.
    /// </summary>
    public bool IsInvalidForSwapping()
    {
        if (CheckFlag(CardFlags.Unmovable) || CheckFlag(CardFlags.FallingIntoPlace) || SwapComponent.enabled)
        {
            return true;
        }

        return FaceDown ||
        Type == CardType.None ||
        Type == CardType.SpecialCard ||
        Type == CardType.PowerupCard ||
        Manager.IsCardLocked(this);
    }

    /// <summary>
    /// Like IsInvalidForSwapping, but without the Unmovable flag and the lock check.
    /// </summary>
    public bool IsInvalidForFlipping()
    {
        if (CheckFlag(CardFlags.FallingIntoPlace) || SwapComponent.enabled)
        {
            return true;
        }

        return FaceDown ||
        Type == CardType.None ||
        Type == CardType.SpecialCard ||
        Type == CardType.PowerupCard;
    }

    /// <summary>
    /// RaiseCard and LowerCard shift whatever this list holds at the time of each call.
    /// </summary>
    public void AddWidgets(UIWidget[] newWidgets)
    {
        prefabData.widgets.AddRange(newWidgets);
    }

    public void RemoveWidgets(UIWidget[] oldWidgets)
    {
        for(int i = 0; i < oldWidgets.Length; ++i)
            prefabData.widgets.Remove(oldWidgets[i]);
    }

    protected void IsMovingHandler(bool moverIsActive)
    {
        // Counts starts and ends from the three movement components; listeners get the combined
        // IsMoving value after every change.
        activeMovers += (moverIsActive ? 1 : -1);

        if(MoveStateChanged != null)
            MoveStateChanged(IsMoving);
    }

    protected void CreateMatchConnectors()
    {
        // Index 0 is above, 1 left, 2 below and 3 right, matching the order used in
        // CheckMatchConnectors. Each outline starts hidden.
        connectorOutlines = new MatchOutline[4];

        for(int i = 0; i < connectorOutlines.Length; ++i)
        {
            var connector = MatchOutlineManager.CreateNewOutlineConnector(this, i);
            connectorOutlines[i] = connector.GetComponent<MatchOutline>();
            connectorOutlines[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the connector only when pos is on the board, holds a card and that card is in a match.
    /// The match's score then sets the outline thickness, and SetActive is called only when the
    /// visibility actually changes.
    /// </summary>
    private void CheckMatchConnector(Vector2 pos, MatchOutline connector)
    {
        bool hasCard = true;
        if(!GameManager.GameBoard.IsPositionOnBoard(pos.x, pos.y))
        {
            hasCard = false;
        }

        if(hasCard && !GameManager.GameBoard.IsCardAtPosition(pos))
        {
            hasCard = false;
        }

        if(hasCard)
        {
            var match = GameManager.CardManager.GetHighestMatchCardIsIn(GameManager.GameBoard.BoardEntities[pos]);
            if(match != null)
            {
                MatchOutlineManager.ResetThicknessOfConnectorFromScore(connector, match, this);
            }
            else
            {
                hasCard = false;
            }
        }

        if(hasCard && !connector.gameObject.activeSelf)
        {
            connector.gameObject.SetActive(true);
        }
        else if(!hasCard && connector.gameObject.activeSelf)
        {
            connector.gameObject.SetActive(false);
        }
    }

    public void CheckMatchConnectors()
    {
        if(connectorOutlines != null)
        {
            // Neighbour positions come from the board helpers and may lie off the grid;
            // CheckMatchConnector treats those as empty.
            CheckMatchConnector(GameManager.GameBoard.PosAbove(this.Position), connectorOutlines[0]);
            CheckMatchConnector(GameManager.GameBoard.PosLeftOf(this.Position), connectorOutlines[1]);
            CheckMatchConnector(GameManager.GameBoard.PosBelow(this.Position), connectorOutlines[2]);
            CheckMatchConnector(GameManager.GameBoard.PosRightOf(this.Position), connectorOutlines[3]);
        }
    }

    /// <summary>
    /// Hides the outlines but keeps them; only Destroy releases them to MatchOutlineManager.
    /// </summary>
    public void DeactivateMatchConnectors()
    {
        if (connectorOutlines != null)
        {
            for (int i = 0; i < connectorOutlines.Length; ++i)
            {
                connectorOutlines[i].gameObject.SetActive(false);
            }
        }
    }
}
