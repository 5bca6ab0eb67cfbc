/*
 * Fills a challenge explanation popup with a localized description and a sample hand matching the
 * active make-a-match challenge. On enable, every card slot is hidden first, then the first active
 * challenge is read as ChallengeMakeAMatch. Any other type logs an error and leaves the slots
 * hidden. Each match type sets one description key and initializes the slots it needs through
 * CardData, which picks the suit and rank sprites and colours the rank. Slots that a hand does not
 * initialize stay hidden.
 */
using UnityEngine;

public class ExplainChallengePopup : TutorialPopup
{  	
    /// <summary>
    /// One sample card slot: root toggles the whole card, back shows the suit sprite and front
    /// shows the rank sprite.
    /// </summary>
    [System.Serializable]
    public class CardData
    {
        public GameObject root;
        public UISprite back;
        public UISprite front;

        /// <summary>
        /// Maps a rank to its sprite suffix: 14, 13, 12 and 11 become A, K, Q and J; values of 9 or
        /// less are zero-padded, so 7 gives "07", while 10 gives "10".
        /// </summary>
        string GetDisplayText(int val)
        {
            if      (val == 14) return "A";
            else if (val == 13) return "K";
            else if (val == 12) return "Q";
            else if (val == 11) return "J";
            else if (val <= 9) return "0" + val.ToString();
            return val.ToString();
        }

        public void Initialize(CardType cardType, int val)
        {
            root.SetActive(true);

            // Sprite names are built from these parts; for example, Club and 7 give "Card_Club"
            // and "Card_07".
            back.spriteName = "Card_" + cardType.ToString();
            front.spriteName = "Card_" + GetDisplayText(val);

            // Hearts and diamonds get a fixed rank colour given as byte values divided by 255;
            // clubs and spades get black.
            if (cardType == CardType.Heart || cardType == CardType.Diamond)
            {
                front.color = new Color(0x8B / 255.0f, 0x0E / 255.0f, 0x10 / 255.0f);
            }
            else
            {
                front.color = Color.black;
            }
        }

        public void TurnOff()
        {
            root.SetActive(false);
        }
    }

    public UILabel description;
    /// <summary>
    /// Slots for the sample hand; five-card hands use indices 0 to 4, so at least five entries are
    /// needed for those cases.
    /// </summary>
    public CardData[] cards;

    void OnEnable()
    {
        // All slots are turned off first so that only the slots the chosen hand initializes end up
        // visible.
        for (int i = 0; i < cards.Length; ++i)
        {
            cards[i].TurnOff();
        }

        // Only the first active challenge is read; activeChallenges must hold at least one entry,
        // and a challenge of another type yields null through the as cast.
        var challenge = ScenarioManager.activeChallenges[0] as ChallengeMakeAMatch;
        if (challenge == null)
        {
            Debug.LogError("ExplainChallengePopup::OnEnable - Invalid challenge type!");
            return;
        }

        // Match types not listed here set no description and leave every slot hidden.
        switch (challenge.Match)
        {
            case MatchType.Pair:
                
                description.text = Localization.Get("365");

                cards[0].Initialize(CardType.Club, 7);
                cards[1].Initialize(CardType.Diamond, 7);
                break;

            case MatchType.TwoPair:
               
                description.text = Localization.Get("366");

                // Hands fill slots from index 0 upward, so the visible cards are always a
                // contiguous run of slots.
                cards[0].Initialize(CardType.Club, 7);
                cards[1].Initialize(CardType.Diamond, 7);

                cards[2].Initialize(CardType.Heart, 3);
                cards[3].Initialize(CardType.Spade, 3);
                break;

            case MatchType.ThreeOfAKind:
               
                description.text = Localization.Get("367");

                cards[0].Initialize(CardType.Club, 9);
                cards[1].Initialize(CardType.Diamond, 9);
                cards[2].Initialize(CardType.Heart, 9);
                break;

            case MatchType.Flush:
                
                description.text = Localization.Get("368");

                // The flush sample mixes ranks within one suit; 14 shows as A and 11 as J.
                cards[0].Initialize(CardType.Diamond, 14);
                cards[1].Initialize(CardType.Diamond, 4);
                cards[2].Initialize(CardType.Diamond, 2);
                cards[3].Initialize(CardType.Diamond, 11);
                cards[4].Initialize(CardType.Diamond, 7);
                break;

            case MatchType.Straight:
              
                description.text = Localization.Get("369");

                cards[0].Initialize(CardType.Spade, 2);
                cards[1].Initialize(CardType.Diamond, 3);
                cards[2].Initialize(CardType.Heart, 4);
                cards[3].Initialize(CardType.Club, 5);
                cards[4].Initialize(CardType.Club, 6);
                break;

            case MatchType.FullHouse:

                description.text = Localization.Get("370");

                cards[0].Initialize(CardType.Spade, 2);
                cards[1].Initialize(CardType.Diamond, 2);
                cards[2].Initialize(CardType.Heart, 4);
                cards[3].Initialize(CardType.Spade, 4);
                cards[4].Initialize(CardType.Club, 4);
                break;

            case MatchType.StraightFlush:

                description.text = Localization.Get("370.a");

                cards[0].Initialize(CardType.Diamond, 3);
                cards[1].Initialize(CardType.Diamond, 4);
                cards[2].Initialize(CardType.Diamond, 5);
                cards[3].Initialize(CardType.Diamond, 6);
                cards[4].Initialize(CardType.Diamond, 7);
                break;

            case MatchType.RoyalFlush:

                description.text = Localization.Get("370.b");

                // The royal flush sample uses ranks 10 to 14 of one suit, displayed as 10, J, Q, K
                // and A.
                cards[0].Initialize(CardType.Spade, 10);
                cards[1].Initialize(CardType.Spade, 11);
                cards[2].Initialize(CardType.Spade, 12);
                cards[3].Initialize(CardType.Spade, 13);
                cards[4].Initialize(CardType.Spade, 14);
                break;

            case MatchType.FourOfAKind:

                description.text = Localization.Get("370.c");

                cards[0].Initialize(CardType.Spade, 8);
                cards[1].Initialize(CardType.Diamond, 8);
                cards[2].Initialize(CardType.Heart, 8);
                cards[3].Initialize(CardType.Club, 8);
                break;
        }
        
    }
}
