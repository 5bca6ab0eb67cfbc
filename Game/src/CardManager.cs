/******************************************************************

	CardManager

	Creates and updates all cards.  Has lists of active cards and empty slots.
	Handles the beginning state with the animated creation of the board. Deal with
	the clearing of cards from generation/deck to board as board is clearing in
	a cascading manner. Updates cards, checks for matches and updates the UI. 
  Also holds the list of cards in the player's hand.
******************************************************************/

using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class CardManager : MonoBehaviour
{
    #region Datafields

    /// <summary>
    /// Event fired when cards are being cleared to play a sound.
    /// </summary>
    public event CardsHaveBeenClearedEventType CardsAboutToBeCleared;

    /// <summary>
    /// Event fired when cards are finished being cleared.
    /// </summary>
    public event CardsHaveBeenClearedEventType CardsHaveBeenCleared;

    /// <summary>
    /// Event fired when after cards have been swapped and after the BoardChanged event.
    /// </summary>
    public event CardsHaveBeenSwappedEventType CardsHaveBeenSwapped;

    /// <summary>
    /// Event that is fired after CardsHaveBeenCleared
    /// </summary>
    public event CardsHaveBeenClearedEventType ScoreHasBeenApplied;

    /// <summary>
    /// Delegate for when cards get changed on the board.  This will get called
    /// for any card that get added, removed, or is refreshed.
    /// </summary>
    public static event Action BoardUpdated;

    /// <summary>
    /// Delegate for when the card is added to the hand
    /// </summary>
    public event Action<Card> CardAddedToActive;

    /// <summary>
    /// Delegate for when the card is turned from facedown to faceup
    /// </summary>
    public event Action<Card> CardTurnedFaceupFromFacedown;

    /// <summary>
    /// The array that house matches used for UpdateMatchOutlines
    /// </summary>
    private static List<MatchBase>[,] matchMap;

    private int maxKeys;
    private int numKeysToSpawn;
    private int spawnedKeys;
    private float keyTimeDelay;
    private int keyMoveDelay;
    private int movesUntilKeySpawn;
    private float keepPlayingKeyChanceMultiplier;

    /// <summary>
    /// The clears that are currently animating.
    /// </summary>
    private List<CardClearData> clears = new List<CardClearData>(10);

    /// <summary>
    /// The positions that were emptied by clears and need to be refilled.
    /// </summary>
    private List<Vector2> emptyPositionsToUpdate = new List<Vector2>(10);

    /// <summary>
    /// The Cards that are currently in the Player's Hand.
    /// </summary>
    public List<Card> ActiveCards { get; private set; }

    /// <summary>
    /// The Cards that are currently in the player's hand, have cleared, and that are waiting to animate.
    /// </summary>
    public List<Card> ClearedCards { get; private set; }

    /// <summary>
    /// The Matches currently on the field.
    /// </summary>
    public IList<MatchBase> Matches { get; private set; }

    /// <summary>
    /// The Cards that were matched in the last successful match.  Needed to check for board refreshes.
    /// </summary>
    public List<Card> ActiveLockCards { get; private set; }

    /// <summary>
    /// All cards that are not currently being played
    /// </summary>
    public IEnumerable<Card> InactiveCards
    {
        get
        {
            return DeckCards.Concat(SpecialDeck).Concat(ClearedCards);
        }
    }

    /// <summary>
    /// All PokerCards excluding powerups.
    /// </summary>
    public IEnumerable<Card> PokerCards
    {
        get
        {
            return ActiveCards.Concat(ClearedCards).Concat(DeckCards);
        }
    }

    /// <summary>
    /// The Cards in the deck.
    /// </summary>
    public List<Card> DeckCards { get; private set; }

    /// <summary>
    /// The special cards in the deck.
    /// </summary>
    public List<Card> SpecialDeck { get; private set; }

    public List<Card> KeyDeck { get; private set; }

    public HandManager HandManager { get; private set; }

    #endregion Datafields

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public void Initialize()
    {
        ActiveCards = new List<Card>();
        ClearedCards = new List<Card>();
        DeckCards = new List<Card>();
        SpecialDeck = new List<Card>();
        ActiveLockCards = new List<Card>();
        KeyDeck = new List<Card>();
        HandManager = new HandManager();

        int gridX = (int)GameManager.BoardDimensions.x;
        int gridY = (int)GameManager.BoardDimensions.y;
        matchMap = new List<MatchBase>[gridX, gridY];
        for (int y = 0; y < gridY; ++y)
        {
            for (int x = 0; x < gridX; ++x)
            {
                matchMap[x, y] = new List<MatchBase>();
            }
        }

        GameplayScreen.GameplayEnded -= GameplayEndedHandler;
        GameplayScreen.GameplayEnded += GameplayEndedHandler;
        GameplayScreen.UserChoseToKeepPlaying -= UserChoseToKeepPlaying;
        GameplayScreen.UserChoseToKeepPlaying += UserChoseToKeepPlaying;
        MultiplierManager.MultiplierChangedEvent -= MultiplierChangedCB;
        MultiplierManager.MultiplierChangedEvent += MultiplierChangedCB;
        GameManager.MovesDecremented -= MovesDecremented;
        GameManager.MovesDecremented += MovesDecremented;
    }

    /// <summary>
    /// Initializes the keys.
    /// </summary>
    private void InitializeKeys()
    {
        maxKeys = 0;
        numKeysToSpawn = 0;
        spawnedKeys = 0;
        keepPlayingKeyChanceMultiplier = 1.0f;

        ScenarioSettings.KeySettings keySettings = ScenarioManager.GameplaySettings.KeySystem;
        if (keySettings.enable)
        {
            maxKeys = keySettings.numNeeded;
            // The roll fails with probability 1 - chanceToGetNumNeeded and then spawns one key
            // fewer. For example, with numNeeded 3 and chance 0.7, there are 3 keys 70% of the
            // time and 2 keys otherwise.
            if (UnityEngine.Random.Range(0.0f, 1.0f) >= keySettings.chanceToGetNumNeeded)
            {
                --maxKeys;
            }

            if (PowerupManager.IsPowerupInInventory(PowerupType.KeyBoost))
            {
                maxKeys += 2;
            }

            // The spawn interval splits the game into maxKeys + 1 equal parts, so keys arrive
            // before time runs out. For example, a 120 s game with 3 keys gets one key every 30 s,
            // and 20 moves with 3 keys gives one every 5 moves (integer division).
            keyTimeDelay = ScenarioManager.GameplaySettings.Game.GameTime / (float)(maxKeys + 1);
            keyMoveDelay = ScenarioManager.GameplaySettings.MoveMode.numMoves / (maxKeys + 1);

            // This scenario doubles the time interval, so keys arrive half as often.
            if (ScenarioManager.CurrentScenario != null && ScenarioManager.CurrentScenario.GetType() == typeof(CharChal_Only60SecToPlay))
            {
                keyTimeDelay *= 2f;
            }

            Debug.Log("CardManager::InitializeKeys - Num Keys that will spawn: " + this.maxKeys);
            Debug.Log("CardManager::InitializeKeys - Time till next key: " + this.keyTimeDelay);
            Debug.Log("CardManager::InitializeKeys - Num moves till next key: " + this.keyMoveDelay);
            ResetKeyTimer();
        }
    }

    /// <summary>
    /// Resets the key timer.
    /// </summary>
    private void ResetKeyTimer()
    {
        // In move mode, keys are counted down by MovesDecremented. Otherwise a one-shot timer is
        // rearmed after each key.
        if (ScenarioManager.GameplaySettings.MoveMode.enabled)
        {
            movesUntilKeySpawn = keyMoveDelay;
        }
        else
        {
            GameManager.TimeManager.AddTimer(keyTimeDelay, null, KeyTimerDone);
        }
    }

    /// <summary>
    /// When we have waited long enough we can add a key to the number we should spawn
    /// When we have stopped playing, this will be reset.
    /// </summary>
    private void KeyTimerDone()
    {
        ++numKeysToSpawn;

        // The timer is rearmed only while more keys are still owed. This stops the timer chain
        // once queued plus spawned keys reach maxKeys.
        if (numKeysToSpawn + spawnedKeys < maxKeys)
        {
            this.ResetKeyTimer();
        }
    }

    /// <summary>
    /// Called when the gamemanager decrements moves.
    /// Decrements key timer.....
    /// </summary>
    private void MovesDecremented()
    {
        if ((KeyDeck.Count > 0) && (maxKeys > 0))
        {
            // The counter never goes below 0. Once it reaches 0 it stays there, because
            // KeyTimerDone only re-arms the timer when more keys are owed. After that, each
            // further move queues another key through KeyTimerDone.
            movesUntilKeySpawn = Mathf.Max(movesUntilKeySpawn - 1, 0);
            if (movesUntilKeySpawn <= 0)
            {
                KeyTimerDone();
            }
        }
    }

    /// <summary>
    /// If we continue playing after a gameplay has ended and that was exhausted, 
    /// this value should increment.
    /// </summary>
    private void UserChoseToKeepPlaying()
    {
        // The multiplier grows with every keep-playing choice, so the chance of an extra key rises
        // each time. For example, a base chance of 0.3 becomes 0.6 on the first continue, because
        // the multiplier starts at 1 and is now 2.
        ++keepPlayingKeyChanceMultiplier;

        if (ScenarioManager.GameplaySettings.KeySystem.enable)
        {
            // No extra key is rolled once maxKeys already meets numNeeded.
            if (ScenarioManager.GameplaySettings.KeySystem.numNeeded <= maxKeys)
            {
                return;
            }

            if (UnityEngine.Random.Range(0.0f, 1.0f) < (keepPlayingKeyChanceMultiplier * ScenarioManager.GameplaySettings.KeySystem.chanceToGetNumNeeded))
            {
                ++maxKeys;

                // At most one key is queued here, so a backlog of queued keys is not increased.
                if (numKeysToSpawn <= 0)
                {
                    ++numKeysToSpawn;
                }

            }
        }
    }

    /// <summary>
    /// Gets a card from the Key Deck.
    /// </summary>
    private Card GetKey()
    {
        // Keys come out only when the timer or move count has queued one, and never beyond
        // maxKeys.
        if ((KeyDeck.Count > 0) && (maxKeys > 0) && (numKeysToSpawn > 0) && (spawnedKeys < maxKeys))
        {
            Card key = KeyDeck[0];
            KeyDeck.RemoveAt(0);

            --numKeysToSpawn;
            ++spawnedKeys;

            return key;
        }

        return null;
    }

    private Card GetKey(BoardLayoutData.CardData data)
    {
        // Layout-placed keys skip the queue and the maxKeys cap, but they still count toward
        // spawnedKeys.
        if ((KeyDeck.Count > 0) && (data.Type == CardType.SpecialCard) && (data.CardValue == (int)SpecialCardValues.Key))
        {
            Card key = KeyDeck[0];
            KeyDeck.RemoveAt(0);
            ++spawnedKeys;

            return key;
        }

        return null;
    }

    /// <summary>
    /// Uses the IsAdjacentTo method to check if a card is anywhere next to a spawned lock and return true if it is
    /// </summary>
    /// <param name="card">The card that needs to be checked</param>
    /// <returns>True if card is next to a spawned lock, false if it isn't</returns>
    public bool IsCardLocked(Card card)
    {
        foreach (Card lockCard in ActiveLockCards)
        {
            if (lockCard.FaceDown)
            {
                continue;
            }

            if (card.IsAdjacentTo(lockCard))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the card associated with the specified gameObject.
    /// </summary>
    /// <param name="gameObject"></param>
    /// <returns>The card if it is found. Otherwise, null.</returns>
    public Card GetCardFromGameObject(GameObject gameObject)
    {
        return ActiveCards.Find(card => (card.UnityObject == gameObject));
    }

    /// <summary>
    /// Gets the next card that should come into play.
    /// When the forceFaceDown parameter is true, the card will be forced to be faceDown regardless of its type.  
    /// This is used for when the board layout says to generate a random card facedown 
    /// and for when the board is cleared, all cards flip facedown, and new cards are generated either at random or from a chain.
    /// </summary>
    /// <param name="forceFacedown">If set to <c>true</c> [force facedown].</param>
    /// <returns></returns>
    public Card GetNextCard(bool forceFacedown = false)
    {
        Card activeCard = null;

        // Queued keys take priority over every other card draw. They are added to ActiveCards
        // without raising CardAddedToActive, and StartFaceUp is not changed.
        activeCard = GetKey();
        if (activeCard != null)
        {
            ActiveCards.Add(activeCard);
            return activeCard;
        }

        // DECK
        int numActivePowerups = ActiveCards.Count(card => (card.Type == CardType.SpecialCard) && (card.CardValue != (int)SpecialCardValues.Brick));
        bool shouldGetPowerup = (SpecialDeck.Count > 0) && (numActivePowerups < ScenarioManager.GameplaySettings.Cards.MaxPickupsOnBoard);

        // First check if it should be a powerup card
        if (shouldGetPowerup)
        {
            List<int> pickUpWeights = SpecialDeck.Select((c) => ScenarioManager.GameplaySettings.GetPickUpWeight(c.CardValue)).ToList();

            // The last entry is the weight for drawing no pickup at all. It grows with the number
            // of pickups still in the deck.
            pickUpWeights.Add(pickUpWeights.Count * ScenarioManager.GameplaySettings.Cards.NoPickupWeightPerCard);

            int maxWeight = 0;
            for (int i = 0; i < pickUpWeights.Count; ++i)
            {
                maxWeight += pickUpWeights[i];

                if (i > 0)
                {
                    // The weights are turned into running totals. For example, weights [2,3,5]
                    // become [2,5,10] with maxWeight 10. A roll of 1..2 picks index 0, 3..5 picks
                    // index 1, and 6..10 picks the no-pickup slot.
                    pickUpWeights[i] += pickUpWeights[i - 1];
                }
            }

            int randomWeight = UnityEngine.Random.Range(1, maxWeight + 1);
            for (int i = 0; i < pickUpWeights.Count; ++i)
            {
                // The i < Count check makes the trailing no-pickup slot fall through to a regular
                // card.
                if ((randomWeight <= pickUpWeights[i]) && (i < SpecialDeck.Count))
                {
                    activeCard = SpecialDeck[i];
                    SpecialDeck.RemoveAt(i);
                    break;
                }
            }
        }

        // If i didn't get a powerup then get a regular card
        if (activeCard == null)
        {
            // This assumes DeckCards is not empty. Random.Range on an empty list returns 0, and
            // then indexing throws.
            int index = UnityEngine.Random.Range(0, DeckCards.Count);
            activeCard = DeckCards[index];
            DeckCards.RemoveAt(index);
        }

        if (CardAddedToActive != null)
        {
            CardAddedToActive(activeCard);
        }

        ActiveCards.Add(activeCard);

        if (forceFacedown)
        {
            activeCard.StartFaceUp = false;
        }
        else
        {
            // Special cards always start face up. Other cards go face down with probability
            // FaceDownCardSpawnRate.
            activeCard.StartFaceUp = activeCard.Type == CardType.SpecialCard || UnityEngine.Random.value > ScenarioManager.GameplaySettings.Cards.FaceDownCardSpawnRate;
        }

        return activeCard;
    }

    /// <summary>
    /// Gets the next card defined in the board layout.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public Card GetNextCard(BoardLayoutData.CardData data)
    {
        if (data.IsRandom)
        {
            return GetNextCard(data.ForceFacedown);
        }

        // Make sure there is room for the Key before pulling it from the deck
        Card activeCard = GetKey(data);
        if (activeCard != null)
        {
            ActiveCards.Add(activeCard);
            return activeCard;
        }

        // Otherwise find the card and return it
        List<Card> deckCards = data.IsRegularCard() ? DeckCards : SpecialDeck;
        activeCard = deckCards.FirstOrDefault(c => (c.Type == data.Type) && (c.CardValue == data.CardValue));

        if (activeCard != null)
        {
            deckCards.Remove(activeCard);

            if (CardAddedToActive != null)
            {
                CardAddedToActive(activeCard);
            }

            ActiveCards.Add(activeCard);

            if (data.ForceFacedown)
            {
                activeCard.StartFaceUp = false;
            }
            else
            {
                activeCard.StartFaceUp = activeCard.Type == CardType.SpecialCard || UnityEngine.Random.value > ScenarioManager.GameplaySettings.Cards.FaceDownCardSpawnRate;
            }
        }

        return activeCard;
    }

    /// <summary>
    /// Determines the matches to clear.
    /// </summary>
    /// <param name="selectedCards">The selected cards.</param>
    public void DetermineMatchesToClear(List<Card> selectedCards)
    {
        // Find which matches had exactly 2 cards selected from the match
        // If a match only has one card selected then it should be ignored.
        List<MatchBase> matchesThatCanBeSelected = new List<MatchBase>();
        // A match counts as selected only when at least two of its visible, non-moving cards are
        // among the selected cards. One selected card is not enough.
        for (int i = 0; i < Matches.Count; ++i)
        {
            MatchBase match = Matches[i];
            if (match.IsHidden)
            {
                continue;
            }
            int numCardsSelectedInMatch = 0;
            for (int j = 0; j < selectedCards.Count; ++j)
            {
                if (match.MatchedCards.Contains(selectedCards[j]) && (selectedCards[j].IsMoving == false))
                {
                    numCardsSelectedInMatch += 1;
                    if (numCardsSelectedInMatch >= 2)
                    {
                        matchesThatCanBeSelected.Add(match);
                        break;
                    }
                }
            }
        }

        if (matchesThatCanBeSelected.Count > 0)
        {
            // Only the single highest-scoring eligible match is cleared, even when several
            // qualify.
            IEnumerable<MatchBase> bestMatch = ChooseBestMatch(matchesThatCanBeSelected);
            ClearSelectedMatches(bestMatch, true);
        }
    }

    /// <summary>
    /// Removes the list of matches from the game.
    /// Optionally plays a sound.  Used to make sure only one thing is playing a sound.
    /// </summary>
    /// <param name="selectedMatches">The selected matches.</param>
    /// <param name="playSfx">Bool indicating if the match removal should play/prevent an SFX.</param>
    private void ClearSelectedMatches(IEnumerable<MatchBase> selectedMatches, bool playSfx)
    {
        List<Card> cardsBeingCleared = new List<Card>();
        // This counts the matches being cleared. Later, the sound plays only when exactly one
        // match is cleared.
        int i = 0;
        foreach (MatchBase match in selectedMatches)
        {
            ++i;
            // add logic to handle certain actions for special cards
            foreach (Card card in match.MatchedCards)
            {
                if (card.Type == CardType.WildCard)
                {
                    AnalyticsManager.LogSpecialCardActivated("Wild Card");
                }

                if (card.Type == CardType.SpecialCard)
                {
                    AnalyticsManager.LogSpecialCardActivated(card.DisplayText);
                }

                cardsBeingCleared.Add(card);

                // Loop over a temp list so matches can be removed safely
                List<MatchBase> MatchesForCard = Matches.Where(matchForCard => matchForCard.MatchedCards.Contains(card)).ToList();
                foreach (MatchBase matchForCard in MatchesForCard)
                {
                    Matches.Remove(matchForCard);
                    matchForCard.Cleanup();
                }
            }
        }

        // Adjacent cards are activated before the cleared cards are pulled off the board. The
        // CardClearData constructors below take the cards off the board and register their empty
        // positions.
        ActivateAdjacentCards(selectedMatches, cardsBeingCleared);

        if (CardsAboutToBeCleared != null)
        {
            CardsAboutToBeCleared(cardsBeingCleared, selectedMatches);
        }

        CheckFaceDownCards(selectedMatches);

        // Only play the sound when a single match is being cleared
        foreach (MatchBase match in selectedMatches)
        {
            // Building a CardClearData removes the match's cards from ActiveCards and the board
            // right away. Only the animation and the refill are deferred.
            clears.Add(new CardClearData(this, match, playSfx && (i == 1)));
            match.Cleanup();
        }

        if (CardsHaveBeenCleared != null)
        {
            CardsHaveBeenCleared(cardsBeingCleared, selectedMatches);
        }

        // Score is applied after the clear events fire and before ScoreHasBeenApplied, so
        // listeners see this order: about to clear, cleared, scored.
        ApplyScoreFromMatches(selectedMatches);

        if (ScoreHasBeenApplied != null)
        {
            ScoreHasBeenApplied(cardsBeingCleared, selectedMatches);
        }

        StatManager.AddMatches(selectedMatches);
        // Every call costs one move, including a ClearAllMatches or ClearCertainMatchType that
        // clears several matches, or none.
        GameManager.MovesRemaining -= 1;
    }

    /// <summary>
    /// Activate logic for cards adjacent to the cleared stacks.
    /// </summary>
    /// <param name="selectedMatches">The selected matches.</param>
    /// <param name="cardsBeingCleared">The cards being cleared.</param>
    private void ActivateAdjacentCards(IEnumerable<MatchBase> selectedMatches, List<Card> cardsBeingCleared)
    {
        foreach (MatchBase match in selectedMatches)
        {
            List<List<Card>> cardsAdjacent = new List<List<Card>>();

            for (int i = 0; i < match.MatchedCards.Count; i++)
            {
                cardsAdjacent.Add(new List<Card>());
            }

            GameManager.GameBoard.GetAdjacentCards(match, cardsAdjacent);

            // The adjacent lists are indexed in parallel with MatchedCards. Entry i holds the
            // neighbours of MatchedCards[i], which is why one empty list is added per matched card
            // beforehand.
            for (int i = 0; i < cardsAdjacent.Count; i++)
            {
                Card cardMatched = match.MatchedCards[i];
                for (int j = 0; j < cardsAdjacent[i].Count; j++)
                {
                    Card cardToInteract = cardsAdjacent[i][j];
                    if (cardToInteract.FaceDown)
                    {
                        // A face-down neighbour is only flipped here. Its activation is held until
                        // the next clear, so it does not fire from the same clear that revealed
                        // it.
                        cardToInteract.TurnCardFaceUp(true);
                        cardToInteract.SuspendActivationUntilNextClear();

                        if (CardTurnedFaceupFromFacedown != null)
                        {
                            CardTurnedFaceupFromFacedown(cardToInteract);
                        }
                    }
                    else if (cardToInteract.Type == CardType.SpecialCard)
                    {
                        cardToInteract.Activate(cardMatched, match, cardsBeingCleared);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the card using the VFX given.
    /// </summary>
    /// <param name="card"></param>
    /// <param name="vfx"></param>
    public void ClearWithVFX(Card card, VFXManager.VFX vfx)
    {
        clears.Add(new CardClearData(this, card, vfx));
    }

    /// <summary>
    /// Removes the cards over time.
    /// </summary>
    /// <param name="cards">The cards.</param>
    /// <param name="duration">The duration.</param>
    public IEnumerator RemoveCardsOverTime(List<Card> cards, float duration)
    {
        // Positions are captured before removal, so the refill still knows where the gaps are.
        List<Vector2> emptyPositions = cards.Select(card => card.Position).ToList();

        foreach (Card card in cards)
        {
            GameManager.VFXManager.AddEffect(new PowVFX(card.WorldPosition, CardClearIntensityTypes.Low, false));
            GameManager.SoundManager.PlaySound("FinalDrawCardExplosion", 1.0f);

            ActiveCards.Remove(card);
            GameManager.GameBoard.RemoveEntity(card);
            ClearedCards.Add(card);

            // 75% of the duration is spread over the removals and the remaining 25% is waited
            // after them. For example, 4 cards over 2 s gives 0.375 s between each, then 0.5 s
            // before the refill.
            yield return new WaitForSeconds(0.75f * duration / (float)cards.Count);
        }

        yield return new WaitForSeconds(0.25f * duration);

        UpdateGameBoard(emptyPositions);

        // All cleared cards are returned to their decks, including cards cleared elsewhere and
        // still waiting to animate.
        foreach (Card card in ClearedCards)
        {
            PutCardInCorrectDeck(card);
        }

        ClearedCards.Clear();

        yield return null;
    }

    /// <summary>
    /// Clears all valid matches on the board.
    /// </summary>
    public void ClearAllMatches(bool playBoltStrikeAnims = true)
    {
        List<MatchBase> allMatches = Matches.ToList();
        // This pairwise pass leaves no two kept matches sharing a card. On a tie the earlier match
        // wins and the later one is dropped. The index is stepped back after each removal so the
        // next entry is not skipped.
        for (int i = 0; i < allMatches.Count - 1; ++i)
        {
            MatchBase currentMatch = allMatches[i];
            for (int j = i + 1; j < allMatches.Count; ++j)
            {
                MatchBase nextMatch = allMatches[j];

                // If any card is in multiple matches only keep the best match
                if (currentMatch.MatchedCards.Intersect(nextMatch.MatchedCards).Any())
                {
                    float currentScore = currentMatch.CalculateScore();
                    float nextScore = nextMatch.CalculateScore();

                    if (currentScore >= nextScore)
                    {
                        allMatches.RemoveAt(j);
                        --j;
                    }
                    else
                    {
                        // When the current match loses, it is removed and the outer index steps
                        // back, so the entry that slid into slot i is compared again from the
                        // start.
                        allMatches.RemoveAt(i);
                        --i;
                        break;
                    }
                }
            }
        }

        if (allMatches.Count > 0)
        {
            // In the final draw, play bolt strike vfx to indicate the cards the game will clear
            if (playBoltStrikeAnims)
            {
                for (int i = 0; i < allMatches.Count; ++i)
                {
                    // The bolt starts from the last card of each match.
                    Card match = allMatches[i].MatchedCards[allMatches[i].MatchedCards.Count - 1];
                    BoltStrikeMinorVFX boltStrikeVFX = new BoltStrikeMinorVFX(match.WorldPosition, UIManager.MultiplierMeterLocation);
                    GameManager.VFXManager.AddEffect(boltStrikeVFX);
                }
            }

            ClearSelectedMatches(allMatches, false);
        }
    }

    /// <summary>
    /// Clears all matches that are of the given MatchType
    /// </summary>
    /// <param name="type"></param>
    public void ClearCertainMatchType(MatchType type)
    {
        List<MatchBase> matchesToClear = new List<MatchBase>();
        for (int i = 0; i < Matches.Count(); ++i)
        {
            if (Matches[i].Type == type)
            {
                matchesToClear.Add(Matches[i]);
            }
        }

        ClearSelectedMatches(matchesToClear, false);
    }

    /// <summary>
    /// Checks if any face down cards are next to the list of matches.  If they are, it turns them faceup.
    /// </summary>
    /// <param name="matchesBeingCleared"></param>
    private void CheckFaceDownCards(IEnumerable<MatchBase> matchesBeingCleared)
    {
        List<Card> faceDownCardsNearCleared = new List<Card>();
        foreach (MatchBase match in matchesBeingCleared)
        {
            // Cards in the top row or above are skipped. Neighbour positions past the right or top
            // edge are filtered out, but negative ones are kept.
            foreach (Card card in ActiveCards.Where(card => card.FaceDown))
            {
                if (card.Position.y < GameManager.BoardDimensions.y)
                {
                    List<Vector2> positions = new List<Vector2>
                    {
                        new Vector2(card.Position.x + 1, card.Position.y),
                        new Vector2(card.Position.x - 1, card.Position.y),
                        new Vector2(card.Position.x, card.Position.y + 1),
                        new Vector2(card.Position.x, card.Position.y - 1),
                    };

                    if (positions.FindAll(pos => pos.x < GameManager.BoardDimensions.x && pos.y < GameManager.BoardDimensions.y).Any(adjacentPosition => match.MatchedCards.Any(card2 => card2.Position == adjacentPosition)))
                    {
                        faceDownCardsNearCleared.Add(card);
                    }
                }
            }

            foreach (Card card in faceDownCardsNearCleared)
            {
                card.TurnCardFaceUp(true);

                if (CardTurnedFaceupFromFacedown != null)
                {
                    CardTurnedFaceupFromFacedown(card);
                }
            }

            // The list is emptied per match so a card flipped for one match is not flipped again
            // for the next.
            faceDownCardsNearCleared.Clear();
        }
    }

    /// <summary>
    /// Adds the cards to the board.
    /// </summary>
    public void AddCardsToBoard()
    {
        GameManager.GameBoard.BuildBoard();

        if (CardManager.BoardUpdated != null)
        {
            CardManager.BoardUpdated();
        }
    }

    /// <summary>
    /// Adds the cards to the board over time.
    /// </summary>
    /// <param name="onDone">The on done.</param>
    /// <param name="showChallengePopup">The show challenge popup.</param>
    /// <returns></returns>
    public IEnumerator DealCardsOverTime(Action onDone, bool showChallengePopup)
    {
        InitializeKeys();
        GameManager.GameBoard.UnbuildBoard();

        // Create a list of cards with positions
        List<GameBoard.BoardCellData> waitingList = new List<GameBoard.BoardCellData>();
        GameManager.GameBoard.BuildBoardMap(waitingList);

        yield return new WaitForSeconds(0.5f);

        // Add cards to board based on their waiting order. Deal them from the deal source along a path to their locations.
        Vector3 dealSource = new Vector3(-600, 0, 0);
        float angularVelocity = 720; // deg / sec
        float dealTime = 0.5f; // sec

        // Put cards at the deal source
        foreach (GameBoard.BoardCellData cell in waitingList)
        {
            GameManager.GameBoard.AddEntityToBoard(cell.coord, cell.card, cell.card.StartFaceUp);

            cell.card.LocalPosition = dealSource;

            cell.card.RaiseCard();
            cell.card.AddFlag(CardFlags.BeingDealt);

            // Random Z rotation
            cell.card.RotationZ = UnityEngine.Random.Range(-180, 180);
        }

        // List shuffle
        for (int i = 0; i < (waitingList.Count - 1); ++i)
        {
            // The upper bound of Random.Range is exclusive, so the bound is the count and any
            // remaining element can be picked.
            int swpIndex = UnityEngine.Random.Range(i, waitingList.Count);
            GameBoard.BoardCellData swpCellData = waitingList[swpIndex];
            waitingList[swpIndex] = waitingList[i];
            waitingList[i] = swpCellData;
        }

        // Cards moving along their paths
        List<GameBoard.BoardCellData> activeList = new List<GameBoard.BoardCellData>();

        float nextTime = 0;
        GameManager.SoundManager.PlaySound("CardDeal", 1.0f);

        showChallengePopup = showChallengePopup && !ScenarioManager.GameplaySettings.Game.SkipChallengePopup;
        if (showChallengePopup)
        {
            ChallengePopup.ShowPopup();
        }

        while (waitingList.Count + activeList.Count > 0)
        {
            float deltaTime = Time.deltaTime;

            if (waitingList.Count > 0)
            {
                nextTime -= deltaTime;
                // The first card is launched at once when nothing is moving. Later cards follow at
                // random gaps of 0 to 0.1 s.
                if (nextTime <= 0.0f || activeList.Count <= 0)
                {
                    activeList.Add(waitingList[0]);
                    waitingList.RemoveAt(0);
                    nextTime = UnityEngine.Random.Range(0.0f, 0.1f);
                }
            }

            for (int i = 0; i < activeList.Count; ++i)
            {
                var cell = activeList[i];
                UnityEngine.Vector3 destination = GameManager.GameBoard.BoardSlotPositions[cell.coord];
                UnityEngine.Vector3 cardLoc = cell.card.LocalPosition;
                cardLoc.z = 0;

                cell.dealTime += deltaTime;
                if (cell.dealTime >= dealTime)
                {
                    cell.card.RemoveFlag(CardFlags.BeingDealt);
                    cell.card.LocalPosition = destination;
                    cell.card.RotationZ = 0;
                    if (cell.card.StartFaceUp == false)
                    {
                        cell.card.RotationY = 180;
                    }
                    cell.card.LowerCard();
                    activeList.RemoveAt(i);
                    --i;

                    if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
                    {
                        GameManager.SoundManager.PlaySound("CardLand", 1.0f);
                    }
                }
                else
                {
                    // The card moves linearly from the deal source to its slot over dealTime while
                    // spinning.
                    cell.card.LocalPosition = Utility.LerpVector(Mathf.Clamp(cell.dealTime, 0, dealTime), 0, dealTime, dealSource, destination);
                    cell.card.RotationZ += angularVelocity * deltaTime;
                }
            }

            yield return null;
        }

        if (showChallengePopup)
        {
            while (ChallengePopup.IsShowing)
            {
                yield return null;
            }
        }

        if (CardManager.BoardUpdated != null)
        {
            CardManager.BoardUpdated();
        }

        onDone();
    }

    /// <summary>
    /// Removes all cards from the board.
    /// </summary>
    public void RemoveAllCardsFromBoard()
    {
        GameManager.GameBoard.UnbuildBoard();
        // Ongoing clears are ended before the cards are gathered. This keeps their animations from
        // adding cards back or registering gaps after the board is emptied.
        EndCardClearing();

        for (int i = 0; i < ClearedCards.Count; ++i)
        {
            ClearedCards[i].RemoveFromBoard();
            PutCardInCorrectDeck(ClearedCards[i]);
        }
        ClearedCards.Clear();

        for (int i = 0; i < ActiveCards.Count; ++i)
        {
            ActiveCards[i].RemoveFromBoard();
            PutCardInCorrectDeck(ActiveCards[i]);
        }

        ActiveCards.Clear();
        // Content is unloaded after the cards are returned to the decks and before the decks are
        // emptied. Otherwise those cards would never be unloaded.
        UnloadContent();
        DeckCards.Clear();
        SpecialDeck.Clear();
    }

    /// <summary>
    /// Removes random cards over time.
    /// </summary>
    /// <param name="numToRemove">The number to remove.</param>
    /// <param name="duration">The duration.</param>
    /// <returns></returns>
    public IEnumerator RemoveRandomCardsOverTime(int numToRemove, float duration, MonoBehaviour runOnBehaviour = null)
    {
        if (numToRemove > ActiveCards.Count)
        {
            Debug.LogError("Attempting to remove more cards from the board than currently exist.");
        }

        List<Card> cardsToRemove = new List<Card>(numToRemove);
        // Poker cards are preferred. The whole active set is used only when there are too few of
        // them.
        List<Card> pokerCards = ActiveCards.FindAll(card => card is PokerCard);

        // If the board doesn't contain enough poker cards just use whatever we have.
        if (pokerCards.Count < numToRemove)
        {
            pokerCards = ActiveCards;
        }

        int cardsLeft = pokerCards.Count;
        foreach (Card card in pokerCards)
        {
            // This is selection sampling. Each card is kept with probability (still needed / still
            // left), which picks exactly numToRemove cards when enough are present. For example,
            // needing 2 of 4 gives a 0.5 chance for the first card.
            if (UnityEngine.Random.value < ((float)numToRemove / (float)cardsLeft))
            {
                cardsToRemove.Add(card);
                numToRemove -= 1;
            }
            cardsLeft -= 1;
        }

        // Just have to give this behavior to do this if the card manager isn't enabled.
        MonoBehaviour proxy = runOnBehaviour ?? this;
        yield return proxy.StartCoroutine(RemoveCardsOverTime(cardsToRemove, duration));
    }

    /// <summary>
    /// Clears the cards from the match for use with the Discard to Move Down utility.
    /// </summary>
    /// <param name="cards">Cards to be discarded.</param>
    public void DiscardCards(List<Card> cards)
    {
        foreach (Card card in cards)
        {
            clears.Add(new CardClearData(this, card));
        }

        UpdateMatches(false);
    }

    /// <summary>
    /// Discards a single card.
    /// </summary>
    /// <param name="card">Card to be discarded.</param>
    public void DiscardCard(Card card)
    {
        clears.Add(new CardClearData(this, card));
        UpdateMatches(false);
    }

    /// <summary>
    /// Replaces a card on the board with another one.
    /// </summary>
    /// <param name="oldCard">Old.</param>
    /// <param name="newCard">New.</param>
    /// <param name="replaceCardInDeck">Whether or not the card should be replaced in the deck.</param>
    public void ReplaceActiveCard(Card oldCard, Card newCard, bool replaceCardInDeck)
    {
        // Remove old
        ActiveCards.Remove(oldCard);

        // Add new
        ActiveCards.Add(newCard);
        newCard.Position = oldCard.Position;

        // Add new card to game board
        GameManager.GameBoard.RemoveEntity(oldCard);
        GameManager.GameBoard.AddEntityToBoard(newCard.Position, newCard, newCard.StartFaceUp);
        newCard.LocalPosition = GameManager.GameBoard.BoardSlotPositions[newCard.Position];

        // Take care of the old card
        if (!replaceCardInDeck)
        {
            PutCardInCorrectDeck(oldCard);
            // The new card is marked not to return to a deck, so it is dropped later rather than
            // added to the deck pool.
            newCard.returnToDeck = false;
        }

        UpdateMatches(false);

        if (CardManager.BoardUpdated != null)
        {
            CardManager.BoardUpdated();
        }
    }

    /// <summary>
    /// Replaces a card that is not on the board with another one.
    /// </summary>
    /// <param name="oldCard">Old.</param>
    /// <param name="newCard">New.</param>
    public void ReplaceDeckCard(Card oldCard, Card newCard)
    {
        // A card found among the cleared cards is put back as a regular deck card.
        if (DeckCards.Remove(oldCard) || ClearedCards.Remove(oldCard))
        {
            DeckCards.Add(newCard);
        }
        else if (SpecialDeck.Remove(oldCard))
        {
            SpecialDeck.Add(newCard);
        }
        else
        {
            Debug.LogError("Attempting to replace a Card that either is on the board or does not exist.");
            return;
        }

        newCard.Position = oldCard.Position;
        newCard.returnToDeck = oldCard.returnToDeck;
    }

    /// <summary>
    /// Called by card swapping logic.
    /// </summary>
    /// <param name="selectedCard"></param>
    /// <param name="otherCard"></param>
    public void SwapCards(Card selectedCard, Card otherCard)
    {
        GameManager.GameBoard.SwapEntities(selectedCard, otherCard, 1.0f);
        GameManager.CardManager.UpdateMatches(false);

        if (CardsHaveBeenSwapped != null)
        {
            CardsHaveBeenSwapped(selectedCard, otherCard);
        }

        if (CardManager.BoardUpdated != null)
        {
            CardManager.BoardUpdated();
        }

        StatManager.NumOfSwaps += 1;
        GameManager.MovesRemaining -= 1;
    }


    /// <summary>
    /// Generates the full gamut of cards that could be in the deck.
    /// </summary>
    public void GenerateDeck()
    {
        // 4 suits
        // 13 values per suit
        for (int i = 2; i <= 14; i++) // For the value:  2-10 # , J=11, Q=12, K=13, A=14
        {
            for (int j = 1; j <= 4; j++) // For the suit: 1 = Spades, 2 = Hearts, 3 = Diamonds, 4 = Clubs
            {
                DeckCards.Add(new PokerCard( (CardType)j, i, this ) );
            }
        }

        int numWilds = ScenarioManager.GameplaySettings.Cards.NumWilds;
        if (PowerupManager.IsPowerupInInventory(PowerupType.WildParty))
        {
            numWilds += 3;
        }
        for (int i = 0; i < numWilds; ++i)
        {
            DeckCards.Add(new WildCard(this));
        }

        for (int i = 0; i < ScenarioManager.GameplaySettings.Cards.NumGoldPickups; ++i)
        {
            SpecialDeck.Add(new GoldCard(this));
        }
        for (int i = 0; i < (ScenarioManager.GameplaySettings.Cards.NumBatteryPickups * (PowerupManager.IsPowerupInInventory(PowerupType.BatteryBoost) ? 2 : 1)); ++i)
        {
            SpecialDeck.Add(new BatteryCard(this));
        }
        for (int i = 0; i < (ScenarioManager.GameplaySettings.Cards.NumClockPickups * (PowerupManager.IsPowerupInInventory(PowerupType.ClockCraze) ? 2 : 1)); ++i)
        {
            SpecialDeck.Add(new ClockCard(this));
        }
        for (int i = 0; i < ScenarioManager.GameplaySettings.Cards.NumLockPickups; ++i)
        {
            SpecialDeck.Add(new LockCard(this));
        }
        for (int i = 0; i < ScenarioManager.GameplaySettings.Cards.NumBombPickups; ++i)
        {
            SpecialDeck.Add(new BombCard(this));
        }
        for (int i = 0; i < ScenarioManager.GameplaySettings.Cards.NumKeyPickups; ++i)
        {
            KeyDeck.Add(new KeyCard(this));
        }
        for (int i = 0; i < ScenarioManager.GameplaySettings.Cards.NumBrickPickups; ++i)
        {
            SpecialDeck.Add(new BrickCard(this));
        }
        LoadContent();

        // Initialize Matches
        Matches = new MatchBase[] { };
    }

    /// <summary>
    /// Gets a card to refill an empty spot.
    /// </summary>
    /// <param name="startColumn">The starting column.</param>
    /// <param name="startRow">The starting row.</param>
    /// <returns></returns>
    private Card GetCardToFillSpace(int startColumn, int startRow)
    {
        int rows = (int)GameManager.GameBoard.GridDimensions.y;
        // This searches upward from the empty row for the first non-static card in the same
        // column, so cards fall down. Static cards are skipped and stay where they are. If nothing
        // above can fall, a new card is drawn from the decks.
        for (int row = startRow + 1; row < rows; ++row)
        {
            Vector2 position = new Vector2(startColumn, row);
            if (GameManager.GameBoard.BoardEntities.ContainsKey(position) && GameManager.GameBoard.BoardEntities[position].CheckFlag(CardFlags.Static) == false)
            {
                return GameManager.GameBoard.BoardEntities[position];
            }
        }

        return GetNextCard();
    }

    /// <summary>
    /// Updates the game board.
    /// </summary>
    /// <param name="emptyPositions">The empty positions.</param>
    private void UpdateGameBoard(IEnumerable<Vector2> emptyPositions)
    {
        int gridX = (int)GameManager.GameBoard.GridDimensions.x;
        int gridY = (int)GameManager.GameBoard.GridDimensions.y;

        for (int x = 0; x < gridX; x++)
        {
            int numEmpty = 0;   // Tracks the empty positions in the column
            // Rows are scanned bottom to top, so each gap is filled before the rows above it are
            // looked at. A card that moves down leaves a gap higher up, and a later pass of this
            // loop fills it.
            for (int y = 0; y < gridY; y++)
            {
                // This flag is reset for every cell, so each filled cell gets a drop-sound flag.
                bool addedDropSound = false;
                Vector2 position = new Vector2(x, y);

                if (!GameManager.GameBoard.BoardEntities.ContainsKey(position))
                {
                    Card card = GetCardToFillSpace(x, y);

                    // If there is a card to place
                    if (card != null)
                    {
                        // If it is already on the board then we have to move it.
                        if (GameManager.GameBoard.BoardEntities.ContainsValue(card))
                        {
                            GameManager.GameBoard.MoveEntity(position, card);
                        }
                        // The card must be new then
                        else
                        {
                            GameManager.GameBoard.AddEntityToBoard(position, card, card.StartFaceUp);
                            // New cards start above the grid, stacked one slot higher per new card
                            // in this column. For example, with 8 rows the first new card starts
                            // in slot row 8 and the second in row 9, so they fall in order.
                            card.LocalPosition = GameManager.GameBoard.BoardSlotPositions[new Vector2(position.x, GameManager.GameBoard.GridDimensions.y + numEmpty)];
                            ++numEmpty;
                        }

                        if (!addedDropSound)
                        {
                            card.AddFlag(CardFlags.MakeDropSound);
                            addedDropSound = true;
                        }
                    }
                    else
                    {
                        // This is reached only when GetCardToFillSpace returns null.
                        Debug.LogError("CardManager::UpdateGameBoard - Couldn't find a replacement card to fill empty position: " + position);
                    }
                }
            }
        }

        if (CardManager.BoardUpdated != null)
        {
            CardManager.BoardUpdated();
        }
    }

    /// <summary>
    /// Computes an approximate value that we can use to determine the parent match for a card that belong to multiple matches in the final draw
    /// </summary>
    /// <param name="match"></param>
    /// <returns></returns>
    private int ComputeMatchScoreForOutlines(MatchBase match)
    {
        int matchScore = match.CalculateScore();

        // Initial value.
        if (matchScore == 0)
        {
            // A zero score falls back to the card count, so zero-score matches still rank bigger
            // hands first.
            matchScore += match.MatchedCards.Count;
        }

        return matchScore;
    }

    /// <summary>
    /// Computes the total match score for the final clear for all cards. Returnes keep for the final draw to use to determine the best matc
    /// to apply an effect outline to.  Note these are not actually used to calaculate the score.
    /// 
    /// Matches are different from the computation of the match score in MatchBase:CalculateScore because it uses the FinalScore instead of 
    /// the Score (final card vs generic per card score).  Additionally it does not iterate over cards for additional score and always uses the final 1 pt per card.
    /// </summary>
    /// <param name="match"></param>
    /// <returns></returns>
    private int GetFinalMatchScoreForOutlines(MatchBase match)
    {
        int matchScore = match.FinalClearedScore;

        // Initial value.
        if (matchScore == 0)
        {
            matchScore += match.MatchedCards.Count;
        }

        return matchScore;
    }

    /// <summary>
    /// Updates the match outlines so that any card only has one hilighted outline.
    /// Doing this by computing a rough score for each match (bigger score is better) and then going to
    /// the biggest match and putting the outline there assuming it doesn't overlap with any other outlines.
    /// Then going the next biggest match and applying it to there and so on, and so on....
    /// Once for normal game play, ignores final draw
    /// </summary>
    public void UpdateMatchOutlines(bool forced = false)
    {
        // not valid outside these states, can update after the last clear before deactivation
        if (GameplayScreen.IsInGamePlayState == false && GameplayScreen.IsInFinalDrawState == false && forced == false)
        {
            return;
        }

        MatchOutlineManager.ResetOutlineColors();

        if (Matches == null)
        {
            // If we don't have matches they were removed because there are no
            // matches that can be clicked and collected.
            for (int i = 0; i < ActiveCards.Count; ++i)
            {
                ActiveCards[i].CheckMatchConnectors();
            }
        }
        else
        {
            // order the matches by rought score (biggest score) then switch the order
            Matches = Matches.OrderBy((match) => ComputeMatchScoreForOutlines(match)).ToList();
            Matches = Matches.Reverse().ToList();

            // reset the match Outlines
            int gridX = (int)GameManager.BoardDimensions.x;
            int gridY = (int)GameManager.BoardDimensions.y;
            for (int y = 0; y < gridY; ++y)
            {
                for (int x = 0; x < gridX; ++x)
                {
                    // The per-cell outline lists are rebuilt from scratch every time.
                    matchMap[x, y].Clear();
                }
            }

            // For keeping track of match outlines and applying cards
            for (int i = 0; i < Matches.Count; i++)
            {
                // A match is valid unless a card is done and the score isn't the highest or a card has an overlap in the outlines that the
                // match doesn't
                bool isValidMatch = true;

                // Determines if all the cards of this match have space for their Outlines
                for (int j = 0; j < Matches[i].MatchedCards.Count; j++)
                {
                    int cardPosX = (int)Matches[i].MatchedCards[j].Position.x;
                    int cardPosY = (int)Matches[i].MatchedCards[j].Position.y;
                    if (matchMap[cardPosX, cardPosY].Count == 0)
                    {
                        // There are no other matches sharing this position that have hightlighted intersections
                        continue;
                    }
                    // A conflict counts only when the match shares more than one card with the
                    // front outline on that cell. A single shared card is allowed.
                    if (matchMap[cardPosX, cardPosY][matchMap[cardPosX, cardPosY].Count - 1].CardsInCommon(Matches[i]) > 1)
                    {
                        // The matched cards are sharing the same space as an outline and they intersect at more than one
                        // card which means we have two different types of outlines on the same Card
                        // Make sure the score is greater for whichever match should be shown
                        if (GetFinalMatchScoreForOutlines(Matches[i]) < GetFinalMatchScoreForOutlines(matchMap[cardPosX, cardPosY][matchMap[cardPosX, cardPosY].Count - 1]))
                        {
                            Matches[i].SetHidden(true);
                            isValidMatch = false;
                        }
                    }
                }

                // If the match should be visible on the board then add it to the matchMap so other matches know to check it against theirs
                if (isValidMatch)
                {
                    for (int j = 0; j < Matches[i].MatchedCards.Count; j++)
                    {
                        int cardPosX = (int)Matches[i].MatchedCards[j].Position.x;
                        int cardPosY = (int)Matches[i].MatchedCards[j].Position.y;

                        // Determine which outline should be in front on this Card based on the score of the Matches (highest wins)
                        if (matchMap[cardPosX, cardPosY].Count > 0
                            && GetFinalMatchScoreForOutlines(Matches[i]) < GetFinalMatchScoreForOutlines(matchMap[cardPosX, cardPosY][matchMap[cardPosX, cardPosY].Count - 1]))
                        {
                            // A lower-scoring match goes behind on this cell, so the last entry
                            // stays the highest-scoring outline.
                            matchMap[cardPosX, cardPosY].Insert(0, Matches[i]);
                        }
                        else
                        {
                            matchMap[cardPosX, cardPosY].Add(Matches[i]);
                        }
                    }
                }

                // Actually update the visuals of the match to be fancy and match the Visibility we just applied
                Matches[i].UpdateOutlineProperties();
            }

            for (int p = 0; p < ActiveCards.Count; p++)
            {
                ActiveCards[p].CheckMatchConnectors();
            }
        }
    }

    /// <summary>
    /// Updates the matches.
    /// </summary>
    public void UpdateMatches(bool forced = false)
    {
        if (GameplayScreen.IsInGamePlayState || GameplayScreen.IsInFinalDrawState || forced)
        {
            CleanupOldMatches();
            // Old matches are cleaned before recomputing, so stale outlines do not linger.
            Matches = HandManager.CheckForMatches(ActiveCards);

            UpdateMatchOutlines(forced);
        }
    }

    /// <summary>
    /// Cleans up all matches and rmoves them.
    /// </summary>
    public void CleanupAllMatches()
    {
        if (Matches != null)
        {
            foreach (MatchBase match in Matches)
            {
                match.Cleanup();
            }

            Matches.Clear();
        }
    }

    /// <summary>
    ///  Cleans up the match structures
    /// </summary>
    private void CleanupOldMatches()
    {
        if (Matches != null)
        {
            foreach (MatchBase match in Matches)
            {
                match.Cleanup();
            }
        }

        // Null here is how UpdateMatchOutlines recognises that there are no matches.
        Matches = null;
    }

    /// <summary>
    /// Turns All cards facedown.
    /// </summary>
    /// <param name="onDone"></param>
    public void TurnAllCardsFaceDown(Action onDone = null)
    {
        CoroutineRunner.RunCoroutine(FacedownRippleCoroutine(onDone));
    }

    private struct DistanceCardMap
    {
        public Card card;
        public float distance;

        public DistanceCardMap(Card card)
        {
            this.card = card;
            this.distance = 0.0f;
        }
    }

    /// <summary>
    /// Turns the all cards face down coroutine.
    /// </summary>
    /// <param name="onDone">The on done.</param>
    private IEnumerator FacedownRippleCoroutine(Action onDone = null)
    {
        Vector2 originOffset = new Vector2(-2, -2);
        float propogationSpeed = 3.5f;

        List<DistanceCardMap> orderedPositionList = new List<DistanceCardMap>(13);
        for (int i = 0; i < ActiveCards.Count; ++i)
        {
            if ((ActiveCards[i] is PokerCard) || (ActiveCards[i] is WildCard))
            {
                DistanceCardMap map = new DistanceCardMap(ActiveCards[i]);
                // The ripple origin is grid cell (2,2). A card flips when elapsed time × 3.5
                // reaches its distance. For example, a card at (0,0) has squared distance 8, so it
                // flips after about 0.81 s.
                map.distance = (map.card.Position + originOffset).sqrMagnitude;
                orderedPositionList.Add(map);
            }
        }
        orderedPositionList.Sort((a, b) => a.distance.CompareTo(b.distance));

        float elapsedTime = 0;
        for (int i = 0; i < orderedPositionList.Count; ++i)
        {
            DistanceCardMap map = orderedPositionList[i];
            while ((Mathf.Pow(elapsedTime * propogationSpeed, 2) < map.distance))
            {
                yield return null;
                elapsedTime += Time.deltaTime;
            }
            map.card.TurnCardFaceDown(true);
        }
        yield return new WaitForSeconds(1.5f);

        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Puts the card in the correct deck.
    /// </summary>
    /// <param name="card">The card.</param>
    public void PutCardInCorrectDeck(Card card)
    {
        if (card.returnToDeck == true)
        {
            // Powerup cards are never returned to a deck. Cards with returnToDeck false are
            // dropped.
            if ((card is PokerCard) || (card is WildCard))
            {
                DeckCards.Add(card);
            }
            else if (card is KeyCard)
            {
                KeyDeck.Add(card);
            }
            // Don't add powerups to the deck...
            else if (!(card is PowerupCard))
            {
                SpecialDeck.Add(card);
            }
        }
    }

    /// <summary>
    /// Handler for when the game play ends.
    /// </summary>
    private void GameplayEndedHandler()
    {
        // Clean these up so they don't clutter up the final draw state.
        CleanupOldMatches();
    }


    /// <summary>
    /// Chooses the best match of all the matches.
    /// </summary>
    /// <param name="matches">The matches.</param>
    /// <returns>The best match.</returns>
    private IEnumerable<MatchBase> ChooseBestMatch(IEnumerable<MatchBase> matches)
    {
        MatchBase bestMatch = null;
        int bestScore = -1;
        foreach (MatchBase match in matches)
        {
            int currentScore = match.CalculateScore();

            // Note the greater than. If we pick the first equal one, the result is different.
            if (currentScore > bestScore)
            {
                bestMatch = match;
                bestScore = currentScore;
            }
        }

        return new MatchBase[] { bestMatch };
    }

    /// <summary>
    /// Applies any scores from the list of matches
    /// Can theoretically be 0 matches due to the forced end or
    /// because the lifespan ended but the game isn't over yet because
    /// the cleared cards are not waiting to animate away
    /// </summary>
    /// <param name="matches">The matches.</param>
    private void ApplyScoreFromMatches(IEnumerable<MatchBase> matches)
    {
        foreach (MatchBase match in matches)
        {
            AnalyticsManager.LogMatchCleared(match.Type, GameManager.TimeManager.TimeRemaining, match.FinalClearedScore, GameManager.ScoreMultiplier, GameManager.MultiplierManager.Multiplier, match.Is(HotHand.ActiveHand));

            if (!PureMultiplier.IsActive)
            {
                // While a negative hot hand is active, a matching hand subtracts its score. A pure
                // multiplier applies no score, only the multiplier update.
                if (HotHand.IsActive && match.Is(HotHand.ActiveHand) && HotHand.IsNegative)
                {
                    GameManager.GameScore -= match.CalculateScore();
                }
                else
                {
                    GameManager.GameScore += match.CalculateScore();
                }
            }

            GameManager.MultiplierManager.MatchTriggered(match);
        }

        // The consecutive-clear count rises once per call, even when no matches were cleared.
        GameManager.MultiplierManager.ConsecutiveClears += 1;
    }

    /// <summary>
    /// Gets the highest value single match that the card is in.  Used for card click logic.
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public MatchBase GetHighestMatchCardIsIn(Card card)
    {
        // Not valid for a match so return null otherwise we will match Bricks
        if (card.IsInvalidForMatch())
        {
            return null;
        }

        MatchBase bestMatch = null;

        for (int i = 0; i < Matches.Count; ++i)
        {
            if ((!Matches[i].IsHidden) && Matches[i].MatchedCards.Contains(card))
            {
                if ( (bestMatch == null) || (Matches[i].CalculateScore() > bestMatch.CalculateScore()) )
                {
                    bestMatch = Matches[i];
                }
            }
        }

        return bestMatch;
    }

    /// <summary>
    /// Gets the matches that the card is in that isn't the best match.
    /// Note that at the moment there will be no more than 2 other matches
    /// since the card clear pattern is a plus and the match can be a x max.
    /// Including the original.
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public List<MatchBase> GetOtherMatchesCardIsIn(Card card)
    {
        // Not valid for a match so return null otherwise we will match Bricks
        if (card.IsInvalidForMatch())
        {
            return null;
        }

        List<MatchBase> matchesCardIsIn = new List<MatchBase>();

        for (int i = 0; i < Matches.Count; ++i)
        {
            if ( (!Matches[i].IsHidden) && (Matches[i].MatchedCards.Contains(card)) )
            {
                matchesCardIsIn.Add(Matches[i]);
            }
        }

        return matchesCardIsIn;
    }

    /// <summary>
    /// Loads the content.
    /// </summary>
    private void LoadContent()
    {
        foreach (Card card in DeckCards)
        {
            card.LoadContent();
        }

        foreach (Card special in SpecialDeck)
        {
            special.LoadContent();
        }
    }

    /// <summary>
    /// Unloads the content.
    /// </summary>
    private void UnloadContent()
    {
        foreach (Card card in DeckCards)
        {
            card.UnloadContent();
        }

        foreach (Card special in SpecialDeck)
        {
            special.UnloadContent();
        }
    }

    /// <summary>
    /// Coroutine that does the animation for cards being flipped over.
    /// </summary>
    /// <param name="card">The card.</param>
    /// <returns></returns>
    public static IEnumerator FlipOverCardWithRandomDelay(Card card)
    {
        float randomDelay = UnityEngine.Random.Range(0.0f, 2.0f);
        yield return new WaitForSeconds(randomDelay);
        while (card.IsMoving)
        {
            yield return null;
        }

        // Don't flip over special cards
        if (card.Type != CardType.SpecialCard)
        {
            card.TurnCardFaceDown(true);
        }
    }

    /// <summary>
    /// The callback for the array of matchoutlines
    /// </summary>
    /// <param name="multiplier"></param>
    private void MultiplierChangedCB(int multiplier)
    {
        UpdateMatchOutlines(false);
    }

    /// <summary>
    /// Registers a board position as empty so it gets refilled once the clears are done.
    /// </summary>
    /// <param name="position"></param>
    private void RegisterEmpty(Vector2 position)
    {
        // Each position is registered once. A duplicate is logged and ignored.
        if (!emptyPositionsToUpdate.Contains(position))
        {
            emptyPositionsToUpdate.Add(position);
        }
        else
        {
            Debug.LogError("CardManager::RegisterEmpty - Tried to register an empty position twice.");
        }
    }

    /// <summary>
    /// Updates the clears.
    /// </summary>
    public void UpdateCardClearing()
    {
        bool clearFinished = false;
        // Clears are removed while iterating, so the index steps back after each removal. A clear
        // that reports Done is kept while a major effect state is active, so the board is not
        // refilled mid-effect.
        for (int i = 0; i < clears.Count; ++i)
        {
            if ((clears[i].Update() == CardClearData.Results.Done) && !GameplayScreen.IsInMajorEffectState)
            {
                clearFinished = true;
                clears.RemoveAt(i);
                --i;
            }
        }

        // The board is refilled only when this frame finished at least one clear and no clear is
        // left. With overlapping clears the gaps wait for the last one. The positions are then
        // rechecked for matches in one pass.
        if (clearFinished && (clears.Count == 0))
        {
            // Every empty position is refilled in a single pass so that columns cascade together,
            // not one clear at a time.
            UpdateGameBoard(emptyPositionsToUpdate);
            emptyPositionsToUpdate.Clear();
            UpdateMatches(false);
        }
    }

    /// <summary>
    /// Returns true if there are no outgonig animations.
    /// </summary>
    public bool IsClearingDone
    {
        get
        {
            return clears.Count <= 0;
        }
    }

    /// <summary>
    /// Ends all ongoing clears immediately.
    /// </summary>
    private void EndCardClearing()
    {
        for (int i = 0; i < clears.Count; ++i)
        {
            clears[i].EndPremature();
        }

        clears.Clear();
        emptyPositionsToUpdate.Clear();
    }

    /// <summary>
    /// Tracks a group of cards being cleared until their animation is done.
    /// </summary>
    private class CardClearData
    {
        private CardManager cardManager;
        private VFXManager.VFX vfx;
        private bool isDone;
        private List<Card> clearedCards = new List<Card>(5);

        public CardClearData(CardManager manager, MatchBase match, bool playSfx)
        {
            cardManager = manager;
            foreach (Card card in match.MatchedCards)
            {
                clearedCards.Add(card);
            }

            Start();

            vfx = new CardStackVFX(match, playSfx, match.Type == HotHand.ActiveHand);
            GameManager.VFXManager.AddEffect(vfx);
        }

        public CardClearData(CardManager manager, Card card, VFXManager.VFX effect)
        {
            cardManager = manager;
            clearedCards.Add(card);

            Start();

            vfx = effect;
            GameManager.VFXManager.AddEffect(vfx);
        }

        public CardClearData(CardManager manager, Card card)
        {
            cardManager = manager;
            clearedCards.Add(card);

            Start();

            card.ClearComponent.Activate(card, 0, CardClearTypes.Fall, CardClearIntensityTypes.High, CardClearSwipeDirections.Up, Vector3.zero, null);
        }

        /// <summary>
        /// Takes the cards off the board and registers their positions as empty.
        /// </summary>
        private void Start()
        {
            isDone = false;
            for (int i = 0; i < clearedCards.Count; ++i)
            {
                clearedCards[i].Clear();
                cardManager.ActiveCards.Remove(clearedCards[i]);
                cardManager.ClearedCards.Add(clearedCards[i]);
                // The board entry is removed by position, so the slot reads as empty to
                // UpdateGameBoard.
                GameManager.GameBoard.BoardEntities.Remove(clearedCards[i].Position);
                cardManager.RegisterEmpty(clearedCards[i].Position);
            }
        }

        private void End()
        {
            for (int i = 0; i < clearedCards.Count; ++i)
            {
                clearedCards[i].ClearAnimationDone();
            }
        }

        public void EndPremature()
        {
            if ((vfx != null) && vfx.IsActive)
            {
                GameManager.VFXManager.EndVFX(vfx);
            }

            isDone = true;
        }

        public Results Update()
        {
            if (isDone)
            {
                return Results.Done;
            }

            // Clears with a VFX finish when the effect ends. Clears without one finish when all
            // their cards have left the board.
            if (vfx != null)
            {
                if (!vfx.IsActive)
                {
                    End();
                    isDone = true;
                    return Results.Done;
                }

                return Results.Continue;
            }

            for (int i = 0; i < clearedCards.Count; ++i)
            {
                if (clearedCards[i].IsOnBoard)
                {
                    return Results.Continue;
                }
            }

            isDone = true;
            return Results.Done;
        }

        public enum Results
        {
            Continue = 0,
            Done = 1,
        }
    }
}
