using System;
using System.Collections.Generic;

/// <summary>
/// Base class for power-ups: life cycle is LoadContent, AttachCard (manual only), Queue, Start,
/// Update until End, then UnloadContent.
/// </summary>
public abstract class Powerup
{
    //---------------------------------
    // Enums
    //---------------------------------

    public enum VFXState
    {
        /// <summary>
        /// The associated VFX is still playing
        /// </summary>
        Playing,
        /// <summary>
        /// The associated VFX is no longer playing
        /// </summary>
        Complete,
        Active = Playing,
        Queueing = Playing,
    }

    public enum UseType
    {
        /// <summary>
        /// Powerup is used at the beginning of a game
        /// </summary>
        GameStart,
        /// <summary>
        /// Powerup is managed manually by the player
        /// </summary>
        Manual,
        /// <summary>
        /// The powerup is used at the end of the game
        /// </summary>
        GameEnd,
    }

    public enum Rank
    {
        Low,
        Medium,
        High,
    }

    //---------------------------------
    // Events
    //---------------------------------

    public static event Action<PowerupType> PowerupActivated;

    //---------------------------------
    // Members
    //---------------------------------

    protected float totalTime = 0;

    protected PowerupClearVFX clearVFX;
    protected PowerupTitlePopupVFX titleVFX;

    //---------------------------------
    // Constructors
    //---------------------------------

    protected Powerup(PowerupType type)
    {
        Type = type;
        IsDiscounted = false;
        UsesMajorVFX = false;
        ParticleType = GenericParticleExplosionVFX.Names.Stars;
        SingleplayerOnly = false;
    }

    //---------------------------------
    // Abstract Methods
    //---------------------------------

    /// <summary>
    /// Called when the powerup is queued to run
    /// </summary>
    protected virtual void OnQueue() { }

    /// <summary>
    /// Returns whether the powerup's associated VFX is
    /// ready to run.
    /// </summary>
    public virtual bool IsVFXReady()
    {
        // Manual power-ups wait for their card-clear effect; all others wait for the title popup.
        if (useType == UseType.Manual)
        {
            return clearVFX.IsNextInQueue;
        }
        else
        {
            return titleVFX.IsNextInQueue;
        }
    }

    /// <summary>
    /// Called when a powerup is activated.
    /// Use this to actually start whatever the powerup
    /// does.
    /// </summary>
    protected virtual void OnStart() { }

    /// <summary>
    /// Called after the powerup has completed VFX with its Title.
    /// If the powerup does not have a title VFX, this will be called 
    /// when the powerup has completed other VFX.
    /// </summary>
    protected virtual void OnTitleCentered() { }

    /// <summary>
    /// Called for each frame while a powerup is active.
    /// Use this to update your powerup.
    /// When the powerup is over, call <c>Powerup.End()</c>.
    /// 
    /// This function should return whether the powerup's
    /// associated VFX is still running or not. If the
    /// VFX it is running, the game will wait to finish
    /// VFX before progressing to the next powerup in
    /// line.
    /// </summary>
    protected virtual VFXState OnUpdate(float deltaTime)
    {
        bool someIsPlaying = false;

        if (useType == UseType.Manual)
        {
            // The null checks cover a manual power-up detached from its card or an unloaded title
            // effect.
            someIsPlaying = clearVFX != null && clearVFX.IsQueuedOrActive;
        }
        else
        {
            someIsPlaying = titleVFX != null && titleVFX.IsQueuedOrActive;
        }

        return someIsPlaying ? VFXState.Playing : VFXState.Complete;
    }

    /// <summary>
    /// Called when the powerup has finished its job.
    /// This may be called before its associated VFX
    /// have finished, or it could be called before.
    /// 
    /// You can end the powerup immediately after
    /// starting it, if you like.
    /// </summary>
    protected virtual void OnEnd() { }

    /// <summary>
    /// Called when the powerup is placed on the board
    /// </summary>
    protected virtual void OnAttachCard() { }

    /// <summary>
    /// Called when the powerup is removed from the board
    /// </summary>
    protected virtual void OnDetachCard() { }

    /// <summary>
    /// Whenever the powerup is constructed, before it is added
    /// to the card manager, LoadContent will be called.
    /// 
    /// At this point it is safe to instantiate your 
    /// powerup's assocaited VFX.
    /// </summary>
    protected virtual void OnLoadContent() { }

    /// <summary>
    /// If the powerup is constructed, then OnLoadContent
    /// will be called. Later when the powerup is removed
    /// from the game, OnUnloadContent will be called.
    /// 
    /// You can safely tear down your associated VFX at
    /// this point.
    /// </summary>
    protected virtual void OnUnloadContent() { }

    //---------------------------------
    // Getters
    //---------------------------------

    public UseType useType { get; protected set; }

    public bool UsesMajorVFX { get; protected set; }

    public PowerupType Type { get; private set; }

    public int CardValue { get; protected set; }

    public string Title { get; protected set; }

    public string Description { get; protected set; }

	public string LongDescription { get; protected set; }

    public Powerup.Rank PowRank { get; protected set; }

    public int Cost { get; protected set; }

    public string SpriteName { get; protected set; }

    public GenericParticleExplosionVFX.Names ParticleType { get; protected set; }

    public int MaxNumInInventory { get; protected set; }

    public int UnlockLevel { get; protected set; }

    public bool IsClearEffectQueuedOrActive
    {
        get
        {
            // Either clear or title effect may be null depending on use type and attachment, hence
            // each is checked.
            bool isClearQueuedOrActive = clearVFX != null && clearVFX.IsQueuedOrActive;
            bool isTitleQueuedOrActive = titleVFX != null && titleVFX.IsQueuedOrActive;
            return isClearQueuedOrActive || isTitleQueuedOrActive;
        }
    }

    public Card OnBoardCard { get; protected set; }
	
	public bool IsDiscounted { get; set; }
	
	public bool SingleplayerOnly{ get; protected set; }
    //---------------------------------
    // Functions
    //---------------------------------

    /// <summary>
    /// Resets Data from the server upon logging out
    /// </summary>
    /// <param name="price"></param>
    public void ResetDataFromServer( int price )
    {
        Cost = price;
    }

    /// <summary>
    /// Queues up the Powerup to be played
    /// </summary>
    public void Queue()
    {
        // The powerup manager needs to know about it
        PowerupManager.RegisterPowerup(this);

        // Minor power-ups put their effect in the queue at once; major ones defer it to Start so
        // it plays as the single major effect.
        if (!UsesMajorVFX)
        {
            // Little powerups need to be added to the VFX queue (like popups, etc)
            if (useType == UseType.Manual)
            {
                // Manual power-ups go through clearing their card, so OnBoardCard and clearVFX
                // must be set by AttachCard.
                GameManager.CardManager.ClearWithVFX(OnBoardCard, clearVFX);
            }
            else
            {
                GameManager.VFXManager.AddEffect(titleVFX);
            }
        }

        // By default, nothing happens
        OnQueue();
    }

    /// <summary>
    /// Starts the Powerup
    /// 
    /// This will trigger its VFX and call OnStart.
    /// </summary>
    public void Start()
    {
        totalTime = 0;

        // Drops any card selection in progress so the player cannot keep dragging while the
        // power-up plays.
        GameManager.TouchManager.CancelSelection();

        // Alert any listeners
        if (PowerupActivated != null)
        {
            PowerupActivated(Type);
        }

        // Big powerups are added as the "major effect" that plays
        // and then hijacks the game while it's playing. Little
        // powerups are already all queued up, so their VFX are
        // already included in the VFX queue. We should just start
        // them up and let them play, and let the gameplay screen
        // continue.
        if (useType == UseType.Manual)
        {
            if (UsesMajorVFX)
            {
                GameManager.CardManager.ClearWithVFX(OnBoardCard, clearVFX);
            }

            clearVFX.ShouldPlay = true;
            // Using a manual power-up costs one move; game-start power-ups cost none.
            GameManager.MovesRemaining--;
        }
        else
        {
            if (UsesMajorVFX)
            {
                GameManager.VFXManager.AddEffect(titleVFX);
            }

            // titleVFX exists only for non-manual power-ups, created in LoadContent, so
            // LoadContent must precede Start.
            titleVFX.ShouldPlay = true;
        }

        OnStart();
    }

    /// <summary>
    /// Updates the Powerup every frame.
    /// 
    /// Returns whether the powerup's VFX are still playing.
    /// </summary>
    /// <param name="deltaTime"></param>
    public VFXState Update(float deltaTime)
    {
        // totalTime only counts unpaused time, while OnUpdate still gets every frame's delta.
        if(!GameManager.TimeManager.IsGamePaused)
        {
            totalTime += deltaTime;
        }

        return OnUpdate(deltaTime);
    }

    /// <summary>
    /// Ends the Powerup.
    /// 
    /// This will not terminate your VFX, so you can
    /// end the powerup and let the VFX finish on-screen
    /// before allowing updates on the powerup to start again.
    /// </summary>
    public void End()
    {
        // Unregisters before OnEnd, and leaves any effects to finish on screen.
        PowerupManager.UnregisterPowerup(this);
        OnEnd();
    }

    /// <summary>
    /// Attaches a powerup to a card
    /// </summary>
    /// <param name="card"></param>
    public void AttachCard(Card card)
    {
        OnBoardCard = card;

        // A minor power-up's clear effect starts held and is released by Start; a major one plays
        // as soon as it is queued.
        clearVFX = new PowerupClearVFX(this, OnBoardCard, ParticleType, !UsesMajorVFX, OnTitleCentered);
        clearVFX.LoadContent();
        clearVFX.ShouldPlay = UsesMajorVFX;
        OnAttachCard();
    }

    /// <summary>
    /// Detaches the powerup from the card.
    /// </summary>
    public void DetachCard()
    {
        OnBoardCard = null;
        // Dropping the clear effect makes IsClearEffectQueuedOrActive ignore it from now on.
        clearVFX = null;
        OnDetachCard();
    }

    public void LoadContent()
    {
        if (useType != UseType.Manual)
        {
            // Manual power-ups never get a title popup; their clear effect stands in for it.
            titleVFX = new PowerupTitlePopupVFX(Type, !UsesMajorVFX, OnTitleCentered, null);
        }

        OnLoadContent();
    }

    public void UnloadContent()
    {
        titleVFX = null;
        OnUnloadContent();
    }
}
