/*
 * Holds the per-scenario tuning set in the Inspector. Each area sits in its own serializable
 * nested class: powerup rules, button toggles, card and pickup counts and weights, match scoring
 * data, multiplier values, hot hand weights, move mode, post-game extensions and key settings. The
 * component methods use these groups to enforce the powerup rules on the PowerupManager inventory,
 * look up match data, draw a weighted random hot hand and report pickup weights by card value. Two
 * helpers copy hot hand weights or allowed powerups from the ScenarioSettings listed just before
 * this one under the same parent. MakeBasicGame overwrites a few fields to give a plain timed
 * game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioSettings : MonoBehaviour
{
    /// <summary>
    /// Each group is created with its field defaults, so a new component starts with usable values;
    /// values saved on the component replace them when Unity deserializes it.
    /// </summary>
    public PowerupSettings Powerups = new PowerupSettings();
    public ScreenTraversalSettings ScreenTraversal = new ScreenTraversalSettings();
    public CardSettings Cards = new CardSettings();
    public GameplaySettings Game = new GameplaySettings();
    public HotHandSettings HotHand = new HotHandSettings();
    public MoveBasedModeSettings MoveMode = new MoveBasedModeSettings();
    public PostGameSettings PostGame = new PostGameSettings();
    public KeySettings KeySystem = new KeySettings();

    [Serializable]
    public class PowerupSettings
    {
        public bool DisablePurchaseUndo = false;
        /// <summary>
        /// PurchaseLimit only matters while LimitPurchaseAmount is set, and going over it makes
        /// RestrictPowerups refund the whole inventory, not just the excess.
        /// </summary>
        public bool LimitPurchaseAmount = false;
        public int PurchaseLimit = 3;

        /// <summary>
        /// A null or empty list means no powerup is allowed: RestrictPowerups then refunds every
        /// owned powerup.
        /// </summary>
        public PowerupType[] Allowed;
        /// <summary>
        /// ForcePowerups adds these only when missing and when the inventory has room;
        /// UnforcePowerups removes them again.
        /// </summary>
        public PowerupType[] Forced;

        public bool DisableNewPowerupPopup = false;
        public bool ForceAllToBeFree = false;

        public bool TeachingBuyPowerups = false;

        /// <summary>
        /// Builds a new array and copies each element, so later edits to either list leave the
        /// other alone; a null source makes this list null too.
        /// </summary>
        public void CopyAllowed(PowerupSettings other)
        {
            if (other.Allowed != null)
            {
                Allowed = new PowerupType[other.Allowed.Length];
                for (int i = 0; i < Allowed.Length; i++)
                {
                    Allowed[i] = other.Allowed[i];
                }
            }
            else
            {
                Allowed = null;
            }
        }
    }

    [Serializable]
    public class ScreenTraversalSettings
    {
        public bool DisableFacebookButton = false;
        public bool DisablePauseButton = false;
    }

    [Serializable]
    public class CardSettings
    {
        // Draw Settings
        public int MaxPickupsOnBoard = 3;
        public float FaceDownCardSpawnRate = 0f;

        public int NumGoldPickups = 1;
        public int NumBatteryPickups = 1;
        public int NumClockPickups = 1;
        public int NumLockPickups = 1;
        public int NumBombPickups = 0;
        public int NumKeyPickups = 0;
        public int NumBrickPickups = 0;
        public int NumWilds = 0;

        // Draw Settings
        public int GoldPickupWeightPerCard = 1;
        public int BatteryPickupWeightPerCard = 1;
        public int LockPickupWeightPerCard = 1;
        public int ClockPickupWeightPerCard = 1;
        public int NoPickupWeightPerCard = 12;
        public int BombPickupWeightPerCard = 0;
        public int KeyPickupWeightPerCard = 0;
        public int BrickPickupWeightPerCard = 0;

        public float BombPickupTimeInSec = 6.0f;
        public int BombPickupMoves = 8;

        public bool NegativeBattery = false;
        public bool NegativeClock = false;
        public bool NegativeLock = false;
        
        public BoardLayoutData CustomBoardLayout;

        public bool IceCards = false;
        public float IceCardsChance = 0.2f;
    }

    [Serializable]
    public class GameplaySettings
    {
        public bool InfiniteTimeMode;

        public bool DisableMultiplierMeter;
        public bool SpecialMultiplierBehaviorA = false;

        public bool DisableSwipe;
        public bool AdjacentSwap = false;
        public bool DisableSwap;

        public bool SplitMatches;
        public bool AutoClearMatches;
        public float SplitMatchesTime = 2f;
        public float AutoClearTime = 2f;

        /// <summary>
        /// One entry per match type. GetMatchData returns the first entry whose Type matches, so a
        /// repeated type hides any later entry.
        /// </summary>
        public MatchHeuristicsData[] MatchHeuristicData = new MatchHeuristicsData[]
        {
            new MatchHeuristicsData(MatchType.Pair, 50, 0.1f, 1),
            new MatchHeuristicsData(MatchType.TwoPair, 100, 0.2f, 2),
            new MatchHeuristicsData(MatchType.ThreeOfAKind, 200, 0.3f, 3),
            new MatchHeuristicsData(MatchType.Flush, 300, 0.4f, 4),
            new MatchHeuristicsData(MatchType.FullHouse, 400, 0.5f, 5),
            new MatchHeuristicsData(MatchType.Straight, 600, 0.6f, 6),
            new MatchHeuristicsData(MatchType.FourOfAKind, 800, 0.7f, 7),
            new MatchHeuristicsData(MatchType.StraightFlush, 1000, 0.8f, 8),
            new MatchHeuristicsData(MatchType.RoyalFlush, 2000, 0.9f, 9),
            new MatchHeuristicsData(MatchType.FiveOfAKind, 4000, 1f, 10),
        };

        public int MaxMultiplier = 10;
        public bool AllowCombos = true;
        public float MultiplierDecayRateModifier = 1f;
        public float NewMultiplierDecayTime = 4f;

        public bool AllowHints = false;
        public bool SkipChallengePopup = false;
        public bool SkipCountdown = false;
        public bool SkipChartboostAd = false;

        public float GameTime = 90f;
    }

    [Serializable]
    public class HotHandWeight
    {
        [SerializeField]
        private MatchType type;

        [SerializeField]
        private int weight = 1;

        /// <summary>
        /// Parameterless constructor keeps the field defaults, so weight starts at 1.
        /// </summary>
        public HotHandWeight() { }

        public HotHandWeight(MatchType type, int weight)
        {
            this.type = type;
            this.weight = weight;
        }

        /// <summary>
        /// Copy constructor used by CopyWeights so a copied array holds its own objects.
        /// </summary>
        public HotHandWeight(HotHandWeight other)
        {
            this.type = other.type;
            this.weight = other.weight;
        }

        public MatchType Type { get { return this.type; } }
        public int Weight { get { return this.weight; } }
    }

    [Serializable]
    public class HotHandSettings
    {
        public bool disable = false;
        /// <summary>
        /// Qualified type: this is the HotHandSettings nested in HotHand, not the enclosing
        /// ScenarioSettings.HotHandSettings.
        /// </summary>
        public HotHand.HotHandSettings customSettings;

        /// <summary>
        /// Default draw weights for GetRandomHotHand; a weight of 0 means that hand is never drawn.
        /// </summary>
        public HotHandWeight[] weights = new HotHandWeight[]
        {
            new HotHandWeight(MatchType.Pair, 0),
            new HotHandWeight(MatchType.TwoPair, 0),
            new HotHandWeight(MatchType.ThreeOfAKind, 0),
            new HotHandWeight(MatchType.Flush, 4),
            new HotHandWeight(MatchType.FullHouse, 4),
            new HotHandWeight(MatchType.Straight, 4),
            new HotHandWeight(MatchType.FourOfAKind, 3),
            new HotHandWeight(MatchType.StraightFlush, 2),
            new HotHandWeight(MatchType.RoyalFlush, 1),
            new HotHandWeight(MatchType.FiveOfAKind, 0),
        };

        /// <summary>
        /// Replaces the array with fresh copies of each entry, so the two settings share no
        /// HotHandWeight objects; other.weights must be non-null.
        /// </summary>
        public void CopyWeights(HotHandSettings other)
        {
            this.weights = new HotHandWeight[other.weights.Length];

            for (int i = 0; i < this.weights.Length; ++i)
            {
                this.weights[i] = new HotHandWeight(other.weights[i]);
            }
        }
    }

    [Serializable]
    public class MoveBasedModeSettings
    {
        public bool enabled;
        public int numMovesPerHotHand = 5;
        public int numMoves = 50;
        public float multiplierDecayRatePerMove = 0.25f;
    }

    [Serializable]
    public class PostGameSettings
    {
        public float KeepPlayingTime = 15f;
        public int KeepPlayingMoves = 10;
    }

    [Serializable]
    public class KeySettings
    {
        public bool enable = false;

        public int numNeeded = 0;
        public float chanceToGetNumNeeded = 0.25f;
    }

    /// <summary>
    /// Linear search of Forced; a null list means nothing is forced.
    /// </summary>
    public bool IsPowerupForced(PowerupType pow)
    {
        if (this.Powerups.Forced != null)
        {
            for (int i = 0; i < this.Powerups.Forced.Length; ++i)
            {
                if (this.Powerups.Forced[i] == pow)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Adds each forced powerup the player lacks, but only while the inventory has room, so on a
    /// full inventory the later forced entries are skipped.
    /// </summary>
    private void ForcePowerups()
    {
        if (this.Powerups.Forced != null)
        {
            for (int i = 0; i < this.Powerups.Forced.Length; ++i)
            {
                if ((PowerupManager.IsPowerupInInventory(this.Powerups.Forced[i]) == false) && PowerupManager.IsPowerupInventoryRoomAvailable())
                {
                    PowerupManager.AddPowerup(this.Powerups.Forced[i], true);
                }
            }
        }
    }

    /// <summary>
    /// For each forced type still owned, removes the slot found by Array.IndexOf, which is the
    /// first slot holding that type.
    /// </summary>
    public void UnforcePowerups()
    {
        if (this.Powerups.Forced != null)
        {
            for (int i = 0; i < this.Powerups.Forced.Length; ++i)
            {
                if (PowerupManager.IsPowerupInInventory(this.Powerups.Forced[i]))
                {
                    PowerupManager.RemovePowerup(Array.IndexOf(PowerupManager.PowerupInventory, this.Powerups.Forced[i]));
                }
            }
        }
    }

    private void RestrictPowerups()
    {
        // With a non-empty allow list, every enum value that is owned but not listed is refunded;
        // a null or empty list refunds everything.
        if (this.Powerups.Allowed != null && this.Powerups.Allowed.Length > 0)
        {
            foreach (PowerupType pow in Enum.GetValues(typeof(PowerupType)))
            {
                if (Array.IndexOf(this.Powerups.Allowed, pow) < 0 && PowerupManager.IsPowerupInInventory(pow))
                {
                    PowerupManager.RefundPowerup(pow);
                }
            }
        }
        else
        {
            PowerupManager.RefundAllPowerups();
        }

        // Runs after the allow-list pass, so it counts what survived it. Example: with a limit of
        // 3 and 4 allowed powerups owned, all 4 are refunded.
        if (this.Powerups.LimitPurchaseAmount && PowerupManager.PowerupInventoryCount > this.Powerups.PurchaseLimit)
        {
            PowerupManager.RefundAllPowerups();
        }
    }

    /// <summary>
    /// Restricting first means the refunds cannot remove the forced powerups added right after, and
    /// the forced adds can use any room the refunds freed.
    /// </summary>
    public void EnforcePowerupSettings()
    {
        this.RestrictPowerups();
        this.ForcePowerups();
    }

    /// <summary>
    /// Returns null after logging an error when no entry has the type, so callers must handle null.
    /// </summary>
    public MatchHeuristicsData GetMatchData(MatchType type)
    {
        for (int i = 0; i < this.Game.MatchHeuristicData.Length; ++i)
        {
            if (this.Game.MatchHeuristicData[i].Type == type)
            {
                return this.Game.MatchHeuristicData[i];
            }
        }

        UnityEngine.Debug.LogError("ScenarioSettings::GetMatchData - Couldn't find match data for type: " + type.ToString());
        return null;
    }

    /// <summary>
    /// Weighted draw: the weights become running totals, and a random integer from 1 to the last
    /// total picks the first entry whose total reaches it. With the defaults the totals are
    /// 0,0,0,4,8,12,15,17,18,18, and a cutoff of 9 stops at 12, giving Straight. A zero-weight
    /// entry never wins, because the entry before it reaches the same total first.
    /// </summary>
    public MatchType GetRandomHotHand()
    {
        if (this.HotHand.weights == null)
        {
            UnityEngine.Debug.LogError("ScenarioSettings::GetRandomHotHand - hot hand weights aren't set in these scenario settings: " + ScenarioManager.CurrentScenarioNumber);
            return MatchType.Pair;
        }

        List<int> weights = new List<int>();

        for (int i = 0; i < this.HotHand.weights.Length; ++i)
        {
            weights.Add(this.HotHand.weights[i].Weight);
        }

        // Turns each weight into the sum of itself and every earlier weight.
        for (int i = 1; i < weights.Count; ++i)
        {
            weights[i] += weights[i - 1];
        }

        // Unity's integer Range excludes its upper bound, so the +1 makes the last total
        // reachable. When every weight is 0, Range(1, 1) returns 1, no total reaches it, and the
        // method falls through to the error and returns Pair.
        int cutoff = UnityEngine.Random.Range(1, weights[weights.Count - 1] + 1);

        for (int i = 0; i < weights.Count; ++i)
        {
            if (cutoff <= weights[i])
            {
                return this.HotHand.weights[i].Type;
            }
        }

        UnityEngine.Debug.LogError("ScenarioSettings::GetRandomHotHand - Somehow couldn't find a random hand. How'd this happen?");
        return MatchType.Pair;
    }

    /// <summary>
    /// Collects the ScenarioSettings components under this object's parent in hierarchy order;
    /// GetComponentsInChildren also includes the parent itself and deeper objects. Copies weights
    /// from the component just before this one, and the first in the list has nothing to copy, so
    /// it only logs an error.
    /// </summary>
    public void CopyHotHandWeightsFromAbove()
    {
        Transform parent = this.gameObject.transform.parent;
        ScenarioSettings[] settings = parent.GetComponentsInChildren<ScenarioSettings>();

        if (settings != null)
        {
            for (int i = 0; i < settings.Length; ++i)
            {
                if (settings[i] == this)
                {
                    if (i > 0)
                    {
                        this.HotHand.CopyWeights(settings[i - 1].HotHand);
                        Debug.Log("ScenarioSettings::CopyHotHandSettingsFromAbove - Copy successful.");
                    }
                    else
                    {
                        Debug.LogError("ScenarioSettings::CopyHotHandSettingsFromAbove - No settings above to copy from.");
                    }

                    return;
                }
            }

            Debug.LogError("ScenarioSettings::CopyHotHandSettingsFromAbove - Couldn't find self in settings list.");
        }
        else
        {
            Debug.LogError("ScenarioSettings::CopyHotHandSettingsFromAbove - Couldn't find any settings components.");
        }
    }

    /// <summary>
    /// Same lookup as CopyHotHandWeightsFromAbove, but copies the Allowed powerup list instead.
    /// </summary>
    public void CopyAllowedPowerupsFromAbove()
    {
        Transform parent = this.gameObject.transform.parent;
        ScenarioSettings[] settings = parent.GetComponentsInChildren<ScenarioSettings>();

        if (settings != null)
        {
            for (int i = 0; i < settings.Length; ++i)
            {
                if (settings[i] == this)
                {
                    if (i > 0)
                    {
                        this.Powerups.CopyAllowed(settings[i - 1].Powerups);
                        Debug.Log("ScenarioSettings::CopyAllowedPowerupsFromAbove - Copy successful.");
                    }
                    else
                    {
                        Debug.LogError("ScenarioSettings::CopyAllowedPowerupsFromAbove - No settings above to copy from.");
                    }

                    return;
                }
            }

            Debug.LogError("ScenarioSettings::CopyAllowedPowerupsFromAbove - Couldn't find self in settings list.");
        }
        else
        {
            Debug.LogError("ScenarioSettings::CopyAllowedPowerupsFromAbove - Couldn't find any settings components.");
        }
    }

    /// <summary>
    /// Sets a 60 second game with the hot hand off and no gold, battery, clock, lock or wild
    /// pickups; bomb, key and brick counts and all pickup weights keep their values.
    /// </summary>
    public void MakeBasicGame()
    {
        this.Game.GameTime = 60f;

        this.HotHand.disable = true;

        this.Cards.NumBatteryPickups = 0;
        this.Cards.NumClockPickups = 0;
        this.Cards.NumGoldPickups = 0;
        this.Cards.NumLockPickups = 0;
        this.Cards.NumWilds = 0;
    }

    /// <summary>
    /// Casts the card value to SpecialCardValues and returns that pickup's per-card weight; any
    /// other value logs a warning and returns 0. NoPickupWeightPerCard is never returned here.
    /// </summary>
    public int GetPickUpWeight(int cardValue)
    {
        switch ((SpecialCardValues)cardValue)
        {
            case SpecialCardValues.Battery:
                return this.Cards.BatteryPickupWeightPerCard;
            case SpecialCardValues.Clock:
                return this.Cards.ClockPickupWeightPerCard;
            case SpecialCardValues.Gold:
                return this.Cards.GoldPickupWeightPerCard;
            case SpecialCardValues.Lock:
                return this.Cards.LockPickupWeightPerCard;
            case SpecialCardValues.Bomb:
                return this.Cards.BombPickupWeightPerCard;
            case SpecialCardValues.Key:
                return this.Cards.KeyPickupWeightPerCard;
            case SpecialCardValues.Brick:
                return this.Cards.BrickPickupWeightPerCard;
            default:
                UnityEngine.Debug.LogWarning("ScenarioSettings::GetPickUpRandomRate - Trying to get random rate of a card that isn't a pickup: " + cardValue);
                return 0;
        }
    }
}
