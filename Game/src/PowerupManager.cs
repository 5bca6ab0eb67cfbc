/*
 * Holds the player's powerup inventory, pricing and the per-frame scheduling of activated
 * powerups, all in static state reached through the one scene instance that Awake claims. Buying
 * checks scenario purchase limits, the per-type cap and free room, takes the chips and appends to
 * the owned list. Refunding reverses that, and each inventory change raises InventoryChanged with
 * a copy of the list. Activated powerups register into a buffer; Update applies the buffers,
 * starts one VFX-bearing powerup at a time once it reports ready, moves it to the active list when
 * its VFX completes, and disables the component when idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;

public class PowerupManager : MonoBehaviour
{
    [Tooltip("Price of powerups in single player according to the level of the powerup.")]
    public int[] powerupChipPricesForSinglePlayer = new int[3] { 40, 60, 80 };
    [Tooltip("Maximum number of powerups the player can have in their inventory. Overridden during scenarios.")]
    public int maxPowerupInventorySize = 3;
    [Tooltip( "Discount percentage for powerups that get the daily server discount." )]
    public float powerupDiscount = 0.1f;

    /// <summary>
    /// The single powerup whose VFX is playing right now; the others wait in order in
    /// queuedPowerupsWithVFX until this slot is null.
    /// </summary>
    private static Powerup activePowerupWithVFX = null;
    private static PowerupManager instance = null;
    private static List<Powerup> queuedPowerupsWithVFX = new List<Powerup>();
    private static List<Powerup> activePowerups = new List<Powerup>();
    /// <summary>
    /// Registration and unregistration are buffered here and applied at the start of Update, so
    /// calls made while Update iterates activePowerups change only these buffers.
    /// </summary>
    private static List<Powerup> registerQueue = new List<Powerup>();
    private static List<Powerup> unregisterQueue = new List<Powerup>();
    /// <summary>
    /// Created in Awake, so the static accessors that read it throw until a manager has woken. It
    /// may hold the same type more than once.
    /// </summary>
    private static List<PowerupType> powerupsOwned;
    /// <summary>
    /// Filled once in Awake and kept across manager instances because it is static; lookups for a
    /// type with no entry, such as Num, throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<PowerupType, Powerup> Powerups = new Dictionary<PowerupType, Powerup>( 16 );
    /// <summary>
    /// Marks are per type, not per copy: RefundPowerup removes one matching entry and skips the
    /// chip refund for that call.
    /// </summary>
    private static List<PowerupType> scenarioMarkedFreePowerups = new List<PowerupType>();
    private static Func<PowerupType, Powerup> pf;
    
    public static float Discount
    {
        get
        {
            // Reads the live instance, so it throws NullReferenceException when no manager exists.
            return instance.powerupDiscount;
        }
    }

    public static event Action<PowerupType[]> InventoryChanged;

    public static Powerup GetPowerup(PowerupType type)
    {
        return Powerups[type];
    }

    public static PowerupType[] PowerupInventory
    {
        get
        {
            // Returns a copy, so callers cannot change the inventory through it.
            return powerupsOwned.ToArray();
        }
    }

    public static string PowerupTitle(PowerupType type)
    {
        return Powerups[type].Title;
    }

    public static string PowerupDescription(PowerupType type)
    {
        return Powerups[type].Description;
    }

    public static string PowerupLongDescription(PowerupType type)
    {
        return Powerups[type].LongDescription;
    }

    public static string PowerupSprite(PowerupType type)
    {
        return Powerups[type].SpriteName;
    }

    public static int PowerupCost(PowerupType type)
    {
        //if the powerup was requested handle the cost calc when the request is accepted
        if (UserData.IsPowerupFreeFromRequests(type))
        {
            return 0;
        }

        // Scenario pricing applies when there is no current table or a scenario is running.
        // Example: Allowed = {HotSuit, TimeFreeze} and type TimeFreeze matches index 1, giving the
        // default price 60.
        if (GameManager.CurrentTable == null || ScenarioManager.CurrentScenario != null )
        {
            if (ScenarioManager.GameplaySettings.Powerups.ForceAllToBeFree)
            {
                return 0;
            }

            PowerupType[] allowed = ScenarioManager.GameplaySettings.Powerups.Allowed;
            if (allowed != null)
            {
                for (int x = 0; x < allowed.Length; x++)
                {
                    if (allowed[x] == type)
                    {
                        // Allowed positions map straight to entries of
                        // powerupChipPricesForSinglePlayer, so Allowed must not be longer than
                        // that array.
                        return instance.powerupChipPricesForSinglePlayer[x];
                    }
                }
            }
        }

        // Types not in Allowed, and every type outside scenarios, fall through to the server-set
        // Cost, with the discount applied when flagged.
        if (Powerups[type].IsDiscounted)
        {
            // The price is powerupDiscount times Cost, rounded by Convert.ToInt32: with 0.1 and
            // Cost 500 the result is 50.
            return Convert.ToInt32(instance.powerupDiscount * Powerups[type].Cost);
        }

        return Powerups[type].Cost;
    }
        
    public static void ReceivedRequestPowerupNotification(string facebookId, int itemId)
    {
        if (FriendRequestedPowerup != null)
        {
            // The numeric item id is cast straight to PowerupType. With no subscribers the
            // notification is dropped.
            FriendRequestedPowerup(GetPowerup((PowerupType)itemId), facebookId);
        }
    }

    public static event Action<Powerup, string> FriendRequestedPowerup;

    public static void ReceivedGrantRequestPowerupNotification(string facebookId, int itemId)
    {
        if (FriendGrantedPowerup != null)
        {
            FriendGrantedPowerup(GetPowerup((PowerupType)itemId), facebookId);
        }
    }

    public static event Action<Powerup, string> FriendGrantedPowerup;

    public static bool PowerupIsDiscounted(PowerupType type)
    {
        // Scenarios never show a discount, whatever the server flagged.
        if (ScenarioManager.CurrentScenario != null )
        {
            return false;
        }

        return Powerups[type].IsDiscounted;
    }

    public static List<Powerup> GetOwnedPowerupsOfUseType(Powerup.UseType useType)
    {
        // Keeps inventory order and duplicates, so two owned copies of a type give two entries.
        return powerupsOwned.Select( pUp => Powerups[ pUp ] ).Where( pUp => pUp.useType == useType ).ToList();
    }
    
    public static bool IsPowerupSingleplayerOnly( PowerupType pow )
    {
        // Num serves as the "no powerup" value elsewhere in this class and has no dictionary
        // entry, so it returns false before any lookup.
        if ( pow == PowerupType.Num )
            return false;
        
        return Powerups[ pow ].SingleplayerOnly;
    }
    public static void RemoveOwnedPowerupsOfUseType( Powerup.UseType useType )
    {
        // Removes every owned copy of each matching type and raises no InventoryChanged.
        powerupsOwned.RemoveAll( (PowerupType pUp) => { return Powerups[ pUp ].useType == useType; } );
    }
    public static int PowerupInventoryCount
    {
        get
        {
            return powerupsOwned.Count;
        }
    }

    public static bool IsPowerupInventoryRoomAvailable()
    {
        int amount = instance.maxPowerupInventorySize;

        if (ScenarioManager.GameplaySettings.Powerups.LimitPurchaseAmount)
        {
            // A scenario limit replaces the default cap rather than adding to it.
            amount = ScenarioManager.GameplaySettings.Powerups.PurchaseLimit;
        }

        return powerupsOwned.Count < amount;
    }

    public static bool IsPowerupInInventory(PowerupType pow)
    {
        return powerupsOwned.Contains(pow);
    }
    
    /// <summary>
    /// Adds without any room or cap check; BuyPowerup performs those checks before calling it.
    /// </summary>
    public static void AddPowerup(PowerupType type, bool scenarioFree = false)
    {
        powerupsOwned.Add( type );

        if ( scenarioFree )
        {
            scenarioMarkedFreePowerups.Add( type );
        }

        if ( InventoryChanged != null )
        {
            InventoryChanged( powerupsOwned.ToArray() );
        }
    }
    public static void RemovePowerup( int i )
    {
        // Throws ArgumentOutOfRangeException for an index outside the list.
        powerupsOwned.RemoveAt( i );

        if ( InventoryChanged != null )
        {
            InventoryChanged( powerupsOwned.ToArray() );
        }
    }
    public static void ClearPowerups()
    {
        powerupsOwned.Clear();

        if ( InventoryChanged != null )
        {
            InventoryChanged( powerupsOwned.ToArray() );
        }
    }
    public static void SetupPowerupsFromServer( List<GetGameDataResponse.PowData> powData, List<int> discounted )
    {
        // Server entries are matched against each powerup's Title; entries with no matching title
        // are ignored.
        foreach ( GetGameDataResponse.PowData powerup in powData )
        {
            foreach ( Powerup pow in Powerups.Values )
            {
                if ( pow.Title == powerup.id )
                {
                    pow.ResetDataFromServer( powerup.price );
                    break;
                }
            }
        }

        // Walks every enum value from AutoMatchClear up to Num, so each value in that range must
        // have a dictionary entry. Types missing from discounted are cleared, not left as they
        // were.
        for ( PowerupType powerupType = PowerupType.AutoMatchClear; powerupType < PowerupType.Num; ++powerupType )
        {
            Powerup pow = GetPowerup( powerupType );

            pow.IsDiscounted = discounted.Contains( (int) powerupType );
        }
    }
    /// <summary>
    /// Consumes one name from the front of the ref string. Trace of "1AutoMatchClear, HotSuit": the
    /// leading non-letter '1' is skipped, the 14 letters are read, 15 characters are removed,
    /// leaving ", HotSuit"; the next call skips ", " and reads HotSuit. The string must not be
    /// null.
    /// </summary>
    public static bool ExtractPowerupFromString( ref string powerupsUsedString, out PowerupType powerup )
    {
        if ( powerupsUsedString == string.Empty || powerupsUsedString.ToLower() == "none" )
        {
            powerup = PowerupType.Num;
            return false;
        }

        //strip off prepended digits such as in "1AutoMatchClear"
        int start = 0;
        int increment = 0;

        // Skips any leading non-letters, not only digits, which also consumes the ", " separator
        // written by CreatePowerupUsedString.
        for ( int i = 0; i < powerupsUsedString.Length; ++i )
        {
            if ( char.IsLetter( powerupsUsedString[ i ] ) )
                break;

            start = i + 1;
            ++increment;
        }

        string pow = string.Empty;

        for ( int i = start; i < powerupsUsedString.Length; ++i )
        {
            if ( char.IsLetter( powerupsUsedString[ i ] ) )
            {
                pow += powerupsUsedString[ i ];
                ++increment;
            }
            else
            {
                break;
            }
        }

        // The name is removed before it is validated, so an unparseable or "none" name is still
        // consumed.
        powerupsUsedString = powerupsUsedString.Remove( 0, increment );

        if ( pow == string.Empty || pow.ToLower() == "none" )
        {
            powerup = PowerupType.Num;
            return false;
        }

        try
        {
            // Parsing ignores case; an unknown name logs an error and returns false with Num.
            powerup = (PowerupType) System.Enum.Parse( typeof ( PowerupType ), pow, true );
        }
        catch ( Exception e )
        {
            Debug.LogError( e.Message + ", Invalid powerup string retrieved from server: " + pow );
            powerup = PowerupType.Num;
            return false;
        }

        return true;
    }

    public static bool GetRandomDiscountedPowerup( out PowerupType pow )
    {
        List<PowerupType> discountedPows = new List<PowerupType>();

        foreach ( Powerup powerup in Powerups.Values )
        {
            if ( powerup.IsDiscounted )
            {
                discountedPows.Add( powerup.Type );
            }
        }

        if ( discountedPows.Count > 0 )
        {
            // The int overload of Random.Range excludes its upper bound, so each discounted type
            // is equally likely.
            pow = discountedPows[ UnityEngine.Random.Range( 0, discountedPows.Count ) ];
            return true;
        }

        pow = PowerupType.Num;
        return false;
    }
    public static string CreatePowerupUsedString( PowerupType[] pows )
    {
        if ( pows == null || pows.Length == 0 )
        {
            // "none" is the value ExtractPowerupFromString reads back as no powerup.
            return "none";
        }

        string powsUsed = string.Empty;
        for ( int i = 0; i < pows.Length; ++i )
        {
            powsUsed += pows[ i ].ToString();

            if ( i + 1 < pows.Length )
            {
                powsUsed += ", ";
            }
        }

        return powsUsed;
    }
    public static void BuyPowerup( PowerupType powerupType )
    {
        // Any of three cases returns silently: the scenario purchase limit is reached, the
        // per-type MaxNumInInventory is reached (for example one owned copy when the cap is 1), or
        // no inventory room remains.
        if ( (ScenarioManager.GameplaySettings.Powerups.LimitPurchaseAmount && PowerupInventoryCount >= ScenarioManager.GameplaySettings.Powerups.PurchaseLimit)
            || PowerupInventory.Count( pUp => pUp == powerupType ) >= GetPowerup( powerupType ).MaxNumInInventory || !IsPowerupInventoryRoomAvailable() )
        {
            return;
        }
        int cost = PowerupCost( powerupType );
        // When chips run short, the chip purchase popup opens on its Coins tab and nothing is
        // bought.
        if ( cost > UserData.Chips )
        {
            AnalyticsManager.LogNotEnoughChipsPowerup( UserData.TotalGamesPlayed, powerupType );
            ReferenceManager.Object.PurchaseChipsPopup.defaultTab = PurchaseChipsPopup.Tabs.Coins;
            ReferenceManager.Object.PurchaseChipsPopup.Show();
            return;
        }

        if (ScenarioManager.CurrentScenario != null)
        {
            AnalyticsManager.LogSingleplayerPowerUpPurchase(powerupType, cost, UserData.Chips, ScenarioManager.CurrentScenarioNumber);
        }
        else
        {
            AnalyticsManager.LogMultiplayerPowerUpPurchase(powerupType, cost, UserData.Chips);
        }

        // Chips are taken before AddPowerup raises InventoryChanged, so listeners see the updated
        // balance.
        UserData.Chips -= cost;
        UserData.CoinsSpent += cost;
        AddPowerup(powerupType);

        GameManager.SoundManager.PlaySound( "PowerupSelected", 1f );
    }
    public static void RefundPowerup( PowerupType powerupType )
    {
        // Nothing happens when the inventory is empty, the scenario disables undo, or the scenario
        // forces this type.
        if ( PowerupInventoryCount > 0 && !ScenarioManager.GameplaySettings.Powerups.DisablePurchaseUndo && !ScenarioManager.GameplaySettings.IsPowerupForced( powerupType ) )
        {
            if ( scenarioMarkedFreePowerups.Contains( powerupType ) )
            {
                scenarioMarkedFreePowerups.Remove( powerupType );
            }
            else
            {
                // The refund is recomputed from PowerupCost at refund time, not stored from the
                // purchase.
                UserData.Chips += PowerupCost( powerupType );
            }

            powerupsOwned.Remove( powerupType );

            if ( InventoryChanged != null )
            {
                InventoryChanged( powerupsOwned.ToArray() );
            }

            GameManager.SoundManager.PlaySound( "PowerupDeselected", 1f );
        }
    }
    public static void RefundAllPowerups()
    {
        if ( powerupsOwned != null && powerupsOwned.Count > 0 )
        {
            // Iterates over a copy because RefundPowerup removes from powerupsOwned.
            PowerupType[] powerupsOwnedArray = powerupsOwned.ToArray();

            for ( int i = 0; i < powerupsOwnedArray.Length; ++i )
            {
                RefundPowerup( powerupsOwnedArray[ i ] );
            }
        }
    }

    private void Awake()
    {
        // Only the first manager claims the static state; later ones log an error but are not
        // destroyed.
        if ( instance == null )
        {
            instance = this;

            // The argument only sets the list's starting capacity; it does not cap the list.
            powerupsOwned = new List<PowerupType>( maxPowerupInventorySize );

            //the editor can't serialize MonoBehaviours with mono scripts, so init the powerups dictionary manually
            if ( Powerups.Count == 0 )
            {
                Powerups.Add( PowerupType.AutoMatchClear, new AutoMatchClear() );
                Powerups.Add( PowerupType.BatteryBoost, new BatteryBoost() );
                Powerups.Add( PowerupType.CardgasmExtender, new CardgasmExtender() );
                Powerups.Add( PowerupType.ClockCraze, new ClockCraze() );
                Powerups.Add( PowerupType.DeucesWild, new DeucesWild() );
                Powerups.Add( PowerupType.HotSuit, new HotSuit() );
                Powerups.Add( PowerupType.HotterHand, new HotterHand() );
                Powerups.Add( PowerupType.MultiplierDoubler, new MultiplierDoubler() );
                Powerups.Add( PowerupType.PowerMeterFreeze, new PowerMeterFreeze() );
                Powerups.Add( PowerupType.PureMultiplier, new PureMultiplier() );
                Powerups.Add( PowerupType.RapidFire, new RapidFire() );
                Powerups.Add( PowerupType.ReverseScoring, new ReverseScoring() );
                Powerups.Add( PowerupType.SuitDestroyer, new SuitDestroyer() );
                Powerups.Add( PowerupType.TimeFreeze, new TimeFreeze() );
                Powerups.Add( PowerupType.WildParty, new WildParty() );
                Powerups.Add( PowerupType.KeyBoost, new KeyBoost() );
            }

            // Paired with the unsubscribe in OnDestroy.
            GameplayScreen.GameplayEnded += GameEndingHandler;
        }
        else
        {
            Debug.LogError( "Multiple instances of the " + GetType() + " created. There can be only one." );
        }
    }

    public static void RegisterPowerup( Powerup powerup )
    {
        registerQueue.Add( powerup );
        // Re-enables the component so Update runs; Update switches it off again when nothing is
        // pending.
        instance.enabled = true;
    }
    public static void UnregisterPowerup( Powerup powerup )
    {
        // Unlike RegisterPowerup, this does not enable the component, so the removal is applied on
        // the next Update that runs.
        unregisterQueue.Add( powerup );
    }

    public static bool IsFrontOfQueue( Powerup powerup )
    {
        return queuedPowerupsWithVFX.Count > 0 && queuedPowerupsWithVFX[ 0 ] == powerup;
    }

    /// <summary>
    /// Order per frame: apply removals, move new registrations to the back of the VFX queue, start
    /// the queue head if the slot is free, then update active powerups.
    /// </summary>
    void Update()
    {
        while ( unregisterQueue.Count > 0 )
        {
            Powerup powerup = unregisterQueue[ 0 ];
            bool removed = false;

            if ( powerup == activePowerupWithVFX )
            {
                removed = true;
                activePowerupWithVFX = null;
            }
            else
            {
                // The || short-circuits, so activePowerups is searched only when the powerup was
                // not in the VFX queue.
                removed = queuedPowerupsWithVFX.Remove( powerup ) || activePowerups.Remove( powerup );
            }

            if ( !removed )
            {
                Debug.LogError( "An unregistered Powerup was not found. This likely indicates a bug." );
            }

            unregisterQueue.RemoveAt( 0 );
        }

        while ( registerQueue.Count > 0 )
        {
            queuedPowerupsWithVFX.Add( registerQueue[ 0 ] );
            registerQueue.RemoveAt( 0 );
        }

        // Strict first-in-first-out: a head that is not VFX-ready blocks every powerup behind it.
        if ( queuedPowerupsWithVFX.Count > 0 && activePowerupWithVFX == null && queuedPowerupsWithVFX[ 0 ].IsVFXReady() )
        {
            activePowerupWithVFX = queuedPowerupsWithVFX[ 0 ];
            queuedPowerupsWithVFX.RemoveAt( 0 );
            activePowerupWithVFX.Start();
        }

        // While this flag is false, no powerup is updated, so their timers and VFX state do not
        // advance.
        if ( GameplayScreen.shouldPowerupsUpdate )
        {
            for ( int i = 0; i < activePowerups.Count; ++i )
            {
                activePowerups[ i ].Update( Time.deltaTime );
            }

            if ( activePowerupWithVFX != null )
            {
                Powerup.VFXState state = activePowerupWithVFX.Update( Time.deltaTime );

                // On Complete the powerup moves to activePowerups, freeing the slot so the next
                // queued powerup can start on a later frame.
                if ( state == Powerup.VFXState.Complete )
                {
                    activePowerups.Add( activePowerupWithVFX );
                    activePowerupWithVFX = null;
                }
            }
        }

        // The register and unregister buffers need no check here because both were emptied above.
        instance.enabled = activePowerups.Count > 0 || activePowerupWithVFX != null || queuedPowerupsWithVFX.Count > 0;
    }

    void OnDestroy()
    {
        // Clearing the reference lets a new manager claim the static state; the static lists and
        // dictionary stay as they are.
        instance = null;
        GameplayScreen.GameplayEnded -= GameEndingHandler;
    }

    void GameEndingHandler()
    {
        // Only powerups whose VFX has finished get End; the one playing and the queued ones are
        // dropped without it. Any UnregisterPowerup call made by End lands in unregisterQueue,
        // which is cleared below, so the foreach is not disturbed.
        foreach ( Powerup powerup in activePowerups )
        {
            powerup.End();
        }

        activePowerupWithVFX = null;
        queuedPowerupsWithVFX.Clear();
        activePowerups.Clear();
        registerQueue.Clear();
        unregisterQueue.Clear();
    }
}
