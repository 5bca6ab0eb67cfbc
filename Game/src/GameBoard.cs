/*
 * Keeps the game's card grid: BoardEntities maps each cell coordinate to the Card in it, and the
 * constructor precomputes local and world positions for every slot. BuildBoard asks BuildBoardMap
 * for a list of cells and cards, drawn from owned manual powerups, a scenario's custom layout or
 * the card manager, then places each card and snaps it to its slot. Swap, move and remove keep the
 * dictionary keys in step with each card's Position, and the neighbour queries read that same
 * dictionary. BoardStateCrashReport captures the board as text for crash reports.
 */
using System;
using JsonFx.Json;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class GameBoard
{
    /// <summary>
    /// Crash report that records the current screen, the gameplay debug text, and each board card's
    /// DisplayText keyed by cell, as strings rather than Card references.
    /// </summary>
    public class BoardStateCrashReport : CrashReport
    {
        public Dictionary<Vector2, string> boardEntities;
        public string currentScreen = string.Empty;
        public string gameplayDebug = string.Empty;
        public string additionalInformation = string.Empty;

        public BoardStateCrashReport(string exceptionText)
            : base(exceptionText)
        {
            title = "Board State Crash Report";

            currentScreen = ScreenManager.CurrentScreen.ToString();
            gameplayDebug = GameplayScreen.DebugInformation;

            if (GameManager.GameBoard.BoardEntities == null)
            {
                additionalInformation += "The board hasn't been initialized properly, dictionary of entities is null.";
            }

            boardEntities = new Dictionary<Vector2, string>();

            foreach (var key in GameManager.GameBoard.BoardEntities.Keys)
            {
                boardEntities[key] = GameManager.GameBoard.BoardEntities[key].DisplayText;
            }
        }
    }

    /// <summary>
    /// Cells reserved for manual powerups, chosen by powerup count minus one: one powerup uses
    /// (0,0), two add (4,0), and three add (0,4); a count above three would index past this table.
    /// </summary>
    private Vector2[][] powerupGridSlots = new Vector2[][]{
            new Vector2[]{
                    new Vector2(0,0),
            },
            new Vector2[]{
                    new Vector2(0,0),
                    new Vector2(4,0),
            },
            new Vector2[]{
                    new Vector2(0,0),
                    new Vector2(4,0),
                    new Vector2(0,4),
            }
    };

    public class BoardCellData
    {
        public Vector2 coord;
        public Card card;
        public float dealTime;
    }

    public Vector2 GridDimensions { get; private set; }
    public GameObject BoardObject { get; private set; }
    public UISprite GridSprite { get; private set; }
    public Dictionary<Vector2, Card> BoardEntities { get; private set; }
    /// <summary>
    /// Slot centres in the board object's local space, with world-space copies in the next
    /// property; both hold twice as many rows as GridDimensions.y.
    /// </summary>
    public Dictionary<Vector2, Vector3> BoardSlotPositions { get; private set; }
    public Dictionary<Vector2, Vector3> GlobalBoardSlotPositions { get; private set; }
    public Vector2 CellPixelSize { get; private set; }

    /// <summary>
    /// Depends on ReferenceManager.Object for the board object and the grid sprite, and starts with
    /// empty dictionaries, so no cards are on the board.
    /// </summary>
    public GameBoard(Vector2 dimensions)
    {
        GridDimensions = dimensions;

        BoardEntities = new Dictionary<Vector2, Card>();
        BoardSlotPositions = new Dictionary<Vector2, Vector3>();
        GlobalBoardSlotPositions = new Dictionary<Vector2, Vector3>();

        BoardObject = ReferenceManager.Object.BoardObject;
        GridSprite = ReferenceManager.Object.GridSprite;
        Vector3 localSize = GridSprite.localSize;
        // Splits the sprite's size evenly among the cells; a 640 by 640 sprite with an 8 by 8 grid
        // gives 80 by 80 cells.
        CellPixelSize = new Vector2(localSize.x / GridDimensions.x,
                                    localSize.y / GridDimensions.y);

        // Offset is -0.5 times the sprite size minus one cell; in the example above it is
        // (-280,-280), so column 0 sits at -280 and column 7 at 280, symmetric about the origin.
        Vector3 gridOffset = (-0.5f) * (localSize - (Vector3)CellPixelSize);
        Vector3 slotPos = Vector3.zero;

        for (int col = 0; col < GridDimensions.x; col++)
        {
            // Runs to 2 * GridDimensions.y, so rows above the playable area also get slot
            // positions, even though IsPositionOnBoard rejects them.
            for (int row = 0; row < 2f * GridDimensions.y; row++)
            {
                slotPos = new Vector3(col * CellPixelSize.x,
                                      row * CellPixelSize.y,
                                      0.0f) + gridOffset;

                BoardSlotPositions.Add(new Vector2(col, row), slotPos);

                // World positions are computed once here and do not follow later moves or scaling
                // of BoardObject.
                GlobalBoardSlotPositions.Add(new Vector2(col, row), BoardObject.transform.TransformPoint(slotPos));
            }
        }
    }

    public void SwapEntities(Card entityA, Card entityB, float animTimeModifier = 1.0f)
    {
        // Both positions are read before either SetPosition call, because each call changes what
        // Position returns.
        Vector2 posA = entityA.Position;
        Vector2 posB = entityB.Position;

        entityA.SetPosition(posB);
        entityB.SetPosition(posA);

        // Both keys are removed before either Add so Dictionary.Add does not throw on a key that
        // is still present.
        BoardEntities.Remove(posA);
        BoardEntities.Remove(posB);

        BoardEntities.Add(entityA.Position, entityA);
        BoardEntities.Add(entityB.Position, entityB);

        // Each card is passed its old slot first and its new slot second, using the positions
        // already swapped above.
        entityA.PlaySwapAnimation(BoardSlotPositions[entityB.Position],
                                  BoardSlotPositions[entityA.Position], animTimeModifier);
        entityB.PlaySwapAnimation(BoardSlotPositions[entityA.Position],
                                  BoardSlotPositions[entityB.Position], animTimeModifier);

        GameManager.SoundManager.PlaySound("CardSwap");
    }

    public void MoveEntity(Vector2 coords, Card entity)
    {
        // Frees the card's old key if present; Add then throws if another card already holds
        // coords.
        if (BoardEntities.ContainsKey(entity.Position))
        {
            BoardEntities.Remove(entity.Position);
        }

        BoardEntities.Add(coords, entity);
        entity.SetPosition(coords);
    }

    public void AddEntityToBoard(Vector2 coord, Card entity, bool faceUp)
    {
        // Add throws ArgumentException on an occupied cell, so the board must be cleared before it
        // is rebuilt.
        BoardEntities.Add(coord, entity);

        entity.PlaceOnBoard(coord, faceUp);
    }

    /// <summary>
    /// Appends one BoardCellData per cell to map, column by column from row 0 upward; the size
    /// comes from GameManager.BoardDimensions, not GridDimensions.
    /// </summary>
    public void BuildBoardMap(List<BoardCellData> map)
    {
        List<Powerup> powerups = PowerupManager.GetOwnedPowerupsOfUseType(Powerup.UseType.Manual);
        int powerupTracker = 0;

        Vector2 cell;
        for (int col = 0; col < GameManager.BoardDimensions.x; col++)
        {
            cell.x = col;
            for (int row = 0; row < GameManager.BoardDimensions.y; row++)
            {
                cell.y = row;

                Card card;
                // The count check comes first, so the slot table is never indexed with -1 when no
                // powerups are owned. With three powerups, (0,0) gets the first, (0,4) the second
                // and (4,0) the third, because column 0 is finished before column 4.
                if (powerupTracker < powerups.Count && powerupGridSlots[powerups.Count - 1].Contains(cell))
                {
                    card = new PowerupCard(powerups[powerupTracker++].Type);
                    GameManager.CardManager.ActiveCards.Add(card);
                }
                else if (ScenarioManager.GameplaySettings.Cards.CustomBoardLayout != null)
                {
                    BoardLayoutData.CardData desired = ScenarioManager.GameplaySettings.Cards.CustomBoardLayout.GetCard(col, row);

                    // Null means the card manager could not supply the requested card.
                    card = GameManager.CardManager.GetNextCard(desired);
                    if (card == null)
                    {
                        // Falls back to taking a matching card from a cell planned earlier in this
                        // pass, then refills that cell.
                        BoardCellData cellData = map.FirstOrDefault(c => c.card.Type == desired.Type
                                                                      && c.card.CardValue == desired.CardValue);
                        if (cellData != null)
                        {
                            // Keeps the taken card's original StartFaceUp, because it is
                            // overwritten below and the refill request passes its negation.
                            bool faceUp = cellData.card.StartFaceUp;
                            card = cellData.card;
                            if (desired.ForceFacedown == true)
                            {
                                card.StartFaceUp = false;
                            }
                            else
                            {
                                // Unless forced face down, special cards start face up; other
                                // cards start face up when the random value exceeds the spawn
                                // rate, so a rate of 0.3 leaves about 70% face up.
                                card.StartFaceUp = desired.Type == CardType.SpecialCard || UnityEngine.Random.value > ScenarioManager.GameplaySettings.Cards.FaceDownCardSpawnRate;
                            }

                            cellData.card = GameManager.CardManager.GetNextCard(!faceUp);
                        }
                        else
                        {
                            Debug.LogError("GameBoard::BuildBoardMap - Unable to find card from layout: " + desired.Type.ToString() + ", " + desired.CardValue);
                            // With no match anywhere, logs an error and uses the next default card
                            // so the cell is still filled.
                            card = GameManager.CardManager.GetNextCard();
                        }
                    }
                }
                else
                {
                    card = GameManager.CardManager.GetNextCard();
                }

                BoardCellData newCell = new BoardCellData()
                {
                    coord = cell,
                    card = card
                };

                map.Add(newCell);
            }
        }

        // Owned manual powerups are consumed once the board has been planned.
        PowerupManager.RemoveOwnedPowerupsOfUseType(Powerup.UseType.Manual);
    }

    /// <summary>
    /// Plans the whole board, then registers each card and snaps it to its local slot position; the
    /// board must be empty, or AddEntityToBoard throws on the first occupied cell.
    /// </summary>
    public void BuildBoard()
    {
        List<BoardCellData> map = new List<BoardCellData>();

        BuildBoardMap(map);

        foreach (var cellData in map)
        {
            AddEntityToBoard(cellData.coord, cellData.card, cellData.card.StartFaceUp);
            cellData.card.LocalPosition = BoardSlotPositions[cellData.coord];
        }
    }

    public void UnbuildBoard()
    {
        // Copies the cards first, because RemoveEntity changes BoardEntities and changing a
        // dictionary while enumerating it throws InvalidOperationException.
        List<Card> currentCards = BoardEntities.Select(item => item.Value).ToList();
        foreach (var card in currentCards)
        {
            RemoveEntity(card);
        }
    }

    public void RemoveEntity(Card entity)
    {
        // Does nothing when no entry exists at the card's Position, so RemoveFromBoard is skipped
        // in that case.
        if (BoardEntities.ContainsKey(entity.Position))
        {
            BoardEntities.Remove(entity.Position);

            entity.RemoveFromBoard();
        }
    }

    /// <summary>
    /// Covers only the GridDimensions rows, not the extra slot rows; on an 8 by 8 grid, (7,7) is on
    /// the board and (7,8) is not.
    /// </summary>
    public bool IsPositionOnBoard(float column, float row)
    {
        return column >= 0 && column < GridDimensions.x
               && row >= 0 && row < GridDimensions.y;
    }

    public bool IsCardAtPosition(Vector2 pos)
    {
        return BoardEntities.ContainsKey(pos);
    }

    /// <summary>
    /// Vector2 is a struct, so these helpers change only their own copy; y grows upward, matching
    /// the row order of the slot positions.
    /// </summary>
    public Vector2 PosLeftOf(Vector2 pos)
    {
        pos.x--;

        return pos;
    }

    public Vector2 PosRightOf(Vector2 pos)
    {
        pos.x++;

        return pos;
    }

    public Vector2 PosAbove(Vector2 pos)
    {
        pos.y++;

        return pos;
    }

    public Vector2 PosBelow(Vector2 pos)
    {
        pos.y--;

        return pos;
    }

    /// <summary>
    /// Appends, without clearing, the cards to the left, right, above and below, in that order;
    /// empty or off-board cells are skipped by the dictionary check.
    /// </summary>
    public void GetAdjacentCards(Vector2 position, List<Card> adjacent)
    {
        if (IsCardAtPosition(PosLeftOf(position)))
        {
            adjacent.Add(BoardEntities[PosLeftOf(position)]);
        }

        if (IsCardAtPosition(PosRightOf(position)))
        {
            adjacent.Add(BoardEntities[PosRightOf(position)]);
        }

        if (IsCardAtPosition(PosAbove(position)))
        {
            adjacent.Add(BoardEntities[PosAbove(position)]);
        }

        if (IsCardAtPosition(PosBelow(position)))
        {
            adjacent.Add(BoardEntities[PosBelow(position)]);
        }
    }

    /// <summary>
    /// Sorts match.MatchedCards in place, so callers see the new order. adjacentCards needs at
    /// least one list per matched card, and list i gets the neighbours of sorted card i; the cells
    /// past each end go to the first and last lists.
    /// </summary>
    public void GetAdjacentCards(MatchBase match, List<List<Card>> adjacentCards)
    {
        if (match.IsVertical)
        {
            // If the sort leaves the cards in ascending y, a match at (2,3),(2,4),(2,5) fills list
            // 0 with (2,2),(1,3),(3,3), list 1 with (1,4),(3,4), and list 2 with
            // (1,5),(3,5),(2,6), for whichever of those cells hold cards.
            Utility.SortCardsByY(match.MatchedCards, true);
            Card card = match.MatchedCards[0];
            if (IsCardAtPosition(PosBelow(card.Position)))
            {
                adjacentCards[0].Add(BoardEntities[PosBelow(card.Position)]);
            }
            for (int i = 0; i < match.MatchedCards.Count; ++i)
            {
                card = match.MatchedCards[i];
                if (IsCardAtPosition(PosLeftOf(card.Position)))
                {
                    adjacentCards[i].Add(BoardEntities[PosLeftOf(card.Position)]);
                }
                if (IsCardAtPosition(PosRightOf(card.Position)))
                {
                    adjacentCards[i].Add(BoardEntities[PosRightOf(card.Position)]);
                }
            }
            int index = match.MatchedCards.Count - 1;
            card = match.MatchedCards[index];
            if (IsCardAtPosition(PosAbove(card.Position)))
            {
                adjacentCards[index].Add(BoardEntities[PosAbove(card.Position)]);
            }
        }
        else
        {
            // Same scheme along x: the first card also gets its left neighbour, each card gets its
            // neighbours above and below, and the last card gets its right neighbour.
            Utility.SortCardsByX(match.MatchedCards, true);
            Card card = match.MatchedCards[0];
            if (IsCardAtPosition(PosLeftOf(card.Position)))
            {
                adjacentCards[0].Add(BoardEntities[PosLeftOf(card.Position)]);
            }
            for (int i = 0; i < match.MatchedCards.Count; ++i)
            {
                card = match.MatchedCards[i];
                if (IsCardAtPosition(PosAbove(card.Position)))
                {
                    adjacentCards[i].Add(BoardEntities[PosAbove(card.Position)]);
                }
                if (IsCardAtPosition(PosBelow(card.Position)))
                {
                    adjacentCards[i].Add(BoardEntities[PosBelow(card.Position)]);
                }
            }
            int index = match.MatchedCards.Count - 1;
            card = match.MatchedCards[index];
            if (IsCardAtPosition(PosRightOf(card.Position)))
            {
                adjacentCards[index].Add(BoardEntities[PosRightOf(card.Position)]);
            }
        }
    }
}
