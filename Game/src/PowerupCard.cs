/*
 * Board card that stands for a powerup. It takes its card value from the powerup held by
 * PowerupManager and shows that powerup's sprite instead of a font. Placing it on the board
 * attaches the powerup and adds a press-and-hold activation meter as a child, and the meter calls
 * Activate, which queues the powerup at most once per placement. Removing the card from the board
 * detaches the powerup and destroys the meter.
 */
using System.Collections;
using UnityEngine;

public class PowerupCard : Card
{
    //---------------------------------
    // Members
    //---------------------------------
	
	public int positionInInventory;
    public UISprite sprite;

    //---------------------------------
    // Members
    //---------------------------------
    public PowerupType powerupType { get; private set; }

    //---------------------------------
    // Private Members
    //---------------------------------
    private Powerup associatedPowerup;
    private GameObject activationMeter;
    private bool hasBeenActivated = false;

	//---------------------------------
    // Constructors
    //---------------------------------
    public PowerupCard(PowerupType pType) : base(PowerupManager.GetPowerup(pType).CardValue, GameManager.CardManager)
    {
        returnToDeck = false;
        Type = CardType.PowerupCard;
        powerupType = pType;
        cardFont.spriteName = string.Empty;
        cardFont.enabled = false;
        cardSprite.spriteName = PowerupManager.PowerupSprite(powerupType); 
    }

	//---------------------------------
    // Functions
    //---------------------------------
    public void Activate()
    {
        // isActivationSuspended comes from the base card; hasBeenActivated blocks repeat queues
        // until the card is placed again.
        if (!isActivationSuspended && !hasBeenActivated)
        {
            hasBeenActivated = true;
            associatedPowerup.Queue();
        }
    }

    //---------------------------------
    // Overrides
    //---------------------------------
    public override string DisplayText
    {
        get
        {
            return powerupType.ToString();
        }
    }

    protected override void HandleInit()
    {
        SetFlags((uint)(CardFlags.Unmovable | // Looks weird when moving it around
                 CardFlags.Unclearable| // Need it to keep track of powerup placed on it
                 CardFlags.IgnoreSolver // So the card solver will never try to place this powerup
        ));
        UnityObject.name = DisplayText;
        // Held at 1 so the card adds no temporary bonus of its own.
        TemporaryMultiplier = 1;
    }

    protected override void PlacedOnBoard()
    {
        // Reset here so a card placed again can be activated again.
        hasBeenActivated = false;
        
        associatedPowerup = PowerupManager.GetPowerup(powerupType);
        // AttachCard also builds the powerup's clear VFX and calls its OnAttachCard, so it must
        // run before the meter can trigger Queue.
        associatedPowerup.AttachCard(this);

        GameObject meterReference = ReferenceManager.Prefab.PowerupActivationMeter;
        activationMeter = NGUITools.AddChild(UnityObject, meterReference);
        // Must follow AddChild, because the meter refuses to show until it has a card.
        activationMeter.GetComponent<PowerupActivationMeter>().Initialize(this);
    }

    protected override void RemovedFromBoard()
    {
        // Detaches the instance fetched from PowerupManager, then drops the local reference.
        PowerupManager.GetPowerup(powerupType).DetachCard();
        associatedPowerup = null;
        // Deactivated first so the meter stops at once, since Object.Destroy only takes effect
        // later in the frame.
        activationMeter.SetActive(false);
        Object.Destroy(activationMeter);
    }
}
