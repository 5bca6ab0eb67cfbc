/*
 * During a game, shows the local user's rank on the current table as a horizontal strip: the
 * user's own row in the middle and up to two neighbours on each side, ordered by high score, which
 * slides when the user's score passes other players. Awake builds six slot states (positions,
 * visibility, rank offsets) and five row items held in a ring buffer. OnEnable snapshots the
 * table's users, sorts them and fills the slots. Each GameScoreUpdated raises the user's score,
 * re-sorts and, if the rank changed, starts a step. MoveRight tweens every row one slot to the
 * right, and MoveComplete moves the user up one place, rotates the buffer and calls StartMove
 * until the destination rank is reached; a rank drop only logs an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class TableRankBar : MonoBehaviour {

    [SerializeField]
    private TableRankBarItem            userItem;               // The local user's row
    [SerializeField]
    private FlashLabel                  userRankLabel;          // The local user's rank
    [SerializeField]
    private UISprite                    background;             // Background sprite
    [SerializeField]
    private TweenPosition               backgroundTween;        // Background tween
    [SerializeField]
    private GameObject                  otherUserParent;        // Parent gameobject of the other users' rows
    [SerializeField]
    private GameObject                  multiplayerBarItemPrefab;
    [SerializeField]
    private int                         itemSpacingOne = 100;   // First spacing
    [SerializeField]
    private int                         itemSpacingTwo = 80;    // Second spacing
    [SerializeField]
    private float                       moveDuration = 1f;      // Movement duration
    [SerializeField]
    private int                         easingFactor = 2;       // Easing factor
    [SerializeField]
    private AnimationCurve              singleAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
    [SerializeField]
    private AnimationCurve              startingAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
    [SerializeField]
    private AnimationCurve              interimAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
    [SerializeField]
    private AnimationCurve              endingAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));          
    /// <summary>
    /// Six slots for five rows: slots 0 and 5 are hidden spares and item i sits in slot i, so a
    /// one-step move tweens item i into slot i + 1.
    /// </summary>
    private TableRankBarItemState[]     itemStates = new TableRankBarItemState[6];
    private TableRankBarItemRingBuffer  itemArray = new TableRankBarItemRingBuffer(USERS_SHOWN);

    private TableRankBarState state;

    private const int                   USERS_SHOWN = 5;    // Number of rows shown (excluding the local user)
    private const int                   Z_OFFSET = 0;

	private void Awake() {
        // Position values
        Vector3 startPos = userItem.transform.localPosition;
        startPos.z = Z_OFFSET;
        // Example with the default spacings 100 and 80: slot x offsets from the user's row are
        // -260, -180, -100, 100, 180 and 260.
        itemStates[0].position = startPos + new Vector3(-(itemSpacingOne + 2 * itemSpacingTwo), 0, 0);
        itemStates[1].position = startPos + new Vector3(-(itemSpacingOne + itemSpacingTwo), 0, 0);
        itemStates[2].position = startPos + new Vector3(-(itemSpacingOne), 0, 0);
        itemStates[3].position = startPos + new Vector3((itemSpacingOne), 0, 0);
        itemStates[4].position = startPos + new Vector3((itemSpacingOne + itemSpacingTwo), 0, 0);
        itemStates[5].position = startPos + new Vector3((itemSpacingOne + 2 * itemSpacingTwo), 0, 0);

        // Scale values
        itemStates[0].scale = Vector3.one;
        itemStates[1].scale = Vector3.one;
        itemStates[2].scale = Vector3.one;
        itemStates[3].scale = Vector3.one;
        itemStates[4].scale = Vector3.one;
        itemStates[5].scale = Vector3.one;

        // Active values
        itemStates[0].isActive = false;
        itemStates[1].isActive = true;
        itemStates[2].isActive = true;
        itemStates[3].isActive = true;
        itemStates[4].isActive = true;
        itemStates[5].isActive = false;

        // Relative rank values
        itemStates[0].relativeRank = -3;
        itemStates[1].relativeRank = -2;
        itemStates[2].relativeRank = -1;
        itemStates[3].relativeRank = 1;
        itemStates[4].relativeRank = 2;
        itemStates[5].relativeRank = 3;

        // Intantiate the user rows       
        for (int i = 0; i < itemArray.Length; i++) {
            GameObject newItem = NGUITools.AddChild(otherUserParent, multiplayerBarItemPrefab);
            itemArray[i] = newItem.GetComponent<TableRankBarItem>();
        }
    }

    private void OnEnable() {
        // Two separate lists: currentUserRanks is re-sorted on every score change, while
        // previousUserRanks keeps the order on display and is only changed one step at a time in
        // MoveComplete.
        state.previousUserRanks = GameManager.CurrentTable.Users.ToList();
        state.currentUserRanks = GameManager.CurrentTable.Users.ToList();

        for (int i = 0; i < state.previousUserRanks.Count; i++) {
            if (state.previousUserRanks[i].UserId == UserData.UserID) {
                // The local entry is replaced by a new object placed in both lists, so
                // SetUserScore's HighScore changes reach the sort, and DetermineUserRank can find
                // the user with ==.
                userItem.user = new PokerTableUserResponse {
                    UserId = state.previousUserRanks[i].UserId,
                    HighScore = state.previousUserRanks[i].HighScore,
                    FacebookId = state.previousUserRanks[i].FacebookId,
                    LastPlayedDate = state.previousUserRanks[i].LastPlayedDate,
                    PowerupsUsed = state.previousUserRanks[i].PowerupsUsed,
                    NumWins = state.previousUserRanks[i].NumWins,
                    Alias = state.previousUserRanks[i].Alias
                };
                state.previousUserRanks[i] = userItem.user;
                state.currentUserRanks[i] = userItem.user;
                break;
            }
        }

        // Setting destination equal to current makes deltaPosition 0, so nothing moves until the
        // score changes.
        state.currentPosition = DetermineUserRank();
        state.destinationPosition = state.currentPosition;
        userItem.SetProfilePicture();
        SetUserScore();

        // Slot 0 always starts empty and hidden, ready for the first move.
        itemArray[0].user = null;
        SetItemState(itemArray[0], itemStates[0]);

        for (int i = 1; i < itemArray.Length; i++) {
            // Example: the user at index 4 on a five-player table; slot 1 (offset -2) shows index
            // 2, and slot 3 (offset +1) wants index 5, which is out of range, so it is left empty.
            int userRank = state.currentPosition + itemStates[i].relativeRank;
            if (userRank >= 0 && userRank < state.currentUserRanks.Count) {
                itemArray[i].user = state.currentUserRanks[userRank];
            } else {
                itemArray[i].user = null;
            }

            SetItemState(itemArray[i], itemStates[i]);
            itemArray[i].SetProfilePicture();
            SetItemLabel(itemArray[i]);
        }

        SetRankLabels(false);

        if (background != null) {
            // Example: 4 users with the default spacings give 100 + (8 + 3) * 80 + 35 = 1015.
            background.width = itemSpacingOne + (2 * state.currentUserRanks.Count + 3) * itemSpacingTwo + 35;
            background.cachedTransform.localPosition = DetermineBackgroundPosition(state.currentPosition);
        }

        GameManager.GameScoreUpdated += GameScoreUpdatedHandler;
    }
    
    private void OnDisable() {
        GameManager.GameScoreUpdated -= GameScoreUpdatedHandler;
    }

    private int DetermineUserRank() {
        StableSort(state.currentUserRanks);
        // FindIndex returns -1 if the local entry is not in the list.
        return state.currentUserRanks.FindIndex(fbUser => fbUser == userItem.user);
    }

    /// <summary>
    /// Runs one step toward destinationPosition; MoveComplete calls it again after each step, so a
    /// multi-rank jump is played as a chain of single steps.
    /// </summary>
    private void StartMove() {
        MoveDirection moveDirection = MoveDirection.None;

        // A negative delta means the destination index is lower, i.e. the user climbed, so the
        // rows slide right.
        if (state.deltaPosition < 0) {
            moveDirection = MoveDirection.Right;
        } else if (state.deltaPosition > 0) {
            moveDirection = MoveDirection.Left;
        } else {
            return;
        }

        // state.moveDirection starts as None and is only ever set to Right, so this is true only
        // for the first move in the component's life.
        bool isMoveDirectionChanged = state.moveDirection != moveDirection;

        if (isMoveDirectionChanged) {
            if (Mathf.Abs(state.deltaPosition) == 1) {
                state.animationCurve = singleAnimationCurve;
                state.duration = moveDuration;
            } else {
                state.animationCurve = startingAnimationCurve;
                // Example with easingFactor 2 and moveDuration 1 for a three-rank climb: the first
                // step takes 2 / (3 + 2) = 0.4 s, the middle one 1 / (2 + 2) = 0.25 s, and the
                // last 2 / (1 + 2) ≈ 0.67 s; a lone single step takes the full 1 s.
                state.duration = (easingFactor * moveDuration) / (Mathf.Abs(state.destinationPosition - state.currentPosition) + 2 * easingFactor - 2);
            }
        } else {
            if (Mathf.Abs(state.deltaPosition) == 1) {
                state.animationCurve = endingAnimationCurve;
                state.duration = (easingFactor * moveDuration) / (Mathf.Abs(state.destinationPosition - state.currentPosition) + 2 * easingFactor - 2);
            } else {
                state.animationCurve = interimAnimationCurve;
                state.duration = moveDuration / (Mathf.Abs(state.destinationPosition - state.currentPosition) + 2 * easingFactor - 2);
            }
        }

        if (moveDirection == MoveDirection.Right) {
            MoveRight();
        } else if (moveDirection == MoveDirection.Left) {
            MoveLeft();
        }
    }

    private void MoveLeft() {
        Debug.LogError("The user's rank on the table has decreased. This is not implemented within the TableRankBar.");
    }

    private void MoveRight() {
        state.moveDirection = MoveDirection.Right;

        for (int i = 0; i < itemArray.Length; i++) {
            // Item 0 is the hidden spare: it is given the player three places above the user in
            // the displayed order, shown, and slid into slot 1.
            if (i == 0) {
                // Incorrect from value if tweens have interupted eachother
                if (itemArray[i].twnPos.from == itemStates[i].position) {
                    itemArray[i].twnPos.from = itemArray[i].transform.localPosition;
                } else {
                    itemArray[i].twnPos.from = itemStates[i].position;
                }

                int userRank = state.currentPosition + itemStates[i].relativeRank;
                // previousUserRanks is used because the strip still shows the order from before
                // this step.
                if (userRank >= 0 && userRank < state.previousUserRanks.Count) {
                    itemArray[i].user = state.previousUserRanks[userRank];
                }
                itemArray[i].gameObject.SetActive(itemStates[i + 1].isActive);
                itemArray[i].SetProfilePicture();

            } else {
                // The other rows start from where they are now, so a move that begins mid-tween
                // continues without a jump.
                itemArray[i].twnPos.from = itemArray[i].transform.localPosition;
                itemArray[i].twnScale.to = itemStates[i + 1].scale;
                itemArray[i].twnScale.duration = state.duration;
                itemArray[i].twnScale.method = state.animationMethod;
                itemArray[i].twnScale.animationCurve = state.animationCurve;
                itemArray[i].twnScale.Play(true);
            }

            itemArray[i].twnPos.to = itemStates[i + 1].position;
            itemArray[i].twnPos.duration = state.duration;
            itemArray[i].twnPos.method = state.animationMethod;
            itemArray[i].twnPos.animationCurve = state.animationCurve;
            itemArray[i].twnPos.ResetToBeginning();
            itemArray[i].twnPos.Play(true);

            itemArray[i].twnScale.from = itemArray[i].transform.localScale;
            itemArray[i].twnScale.ResetToBeginning();
                        
            SetItemLabel(itemArray[i]);
        }

        if (background != null) {
            backgroundTween.duration = state.duration;
            backgroundTween.method = state.animationMethod;
            backgroundTween.animationCurve = state.animationCurve;
            backgroundTween.from = background.cachedTransform.localPosition;
            backgroundTween.to = DetermineBackgroundPosition(state.currentPosition - 1);
            backgroundTween.ResetToBeginning();
            backgroundTween.Play(true);
        }

        // Added as a one-shot on the last row only; all rows share the same duration, so that
        // row's finish marks the end of the step.
        EventDelegate.Add(itemArray[itemArray.Length - 1].twnPos.onFinished, MoveComplete, true);
    }

    private void SetUserScore() {
        // The displayed score never goes below the stored high score. Example: high score 12000
        // and game score 9500 keep 12000; writing it back also updates the shared entry used by
        // the sort.
        int score = Mathf.Max(GameManager.GameScore, userItem.user.HighScore);
        userItem.user.HighScore = score;
        userItem.scoreLabel.text = score.ToString("N0");
    }

    private void SetRankLabels(bool shouldAnimate) {
        //Rank is zero-indexed
        int userRank = state.currentPosition + 1;

        // Example: index 3 shows as rank 4, the slot with offset -1 shows 3, and the slot with
        // offset +2 shows 6.
        userRankLabel.Activate(userRank.ToString(), shouldAnimate);

        // Labels are read by buffer index, which matches slot numbers because MoveComplete has
        // already rotated the buffer.
        for (int i = 0; i < itemArray.Length; i++) {
            bool isUserDisplayed = itemArray[i].user != null;
            itemArray[i].rankLabel.enabled = isUserDisplayed;

            if (isUserDisplayed) {
                itemArray[i].rankLabel.text = (userRank + itemStates[i].relativeRank).ToString();
            }
        }
    }

    private void SetItemState(TableRankBarItem item, TableRankBarItemState itemState) {
        // Tweens are disabled first so a running tween does not overwrite the position and scale
        // set here.
        item.twnPos.enabled = false;
        item.twnScale.enabled = false;

        item.transform.localPosition = itemState.position;
        item.transform.localScale = itemState.scale;
        item.gameObject.SetActive(itemState.isActive);
    }

    private void SetItemLabel(TableRankBarItem item) {
        if (item.user != null) {
            item.scoreLabel.enabled = true;
            item.scoreLabel.text = item.user.HighScore.ToString("N0");
        } else {
            item.scoreLabel.enabled = false;
        }
    }

    private void StableSort(List<PokerTableUserResponse> list) {
        // Sorts by score descending; users with equal scores keep their existing order.
        List<PokerTableUserResponse> sorted = list.OrderByDescending(user => user.HighScore).ToList();
        // Refilled in place so the state keeps the same list instance.
        list.Clear();
        list.AddRange(sorted);
    }

    private Vector3 DetermineBackgroundPosition(int atRank) {
        Vector3 newPosition = background.cachedTransform.localPosition;
        // Example with the default spacings: rank 0 gives x = -100 - 80 - 30 = -210, and rank 1
        // gives -370.
        newPosition.x = -itemSpacingOne - (2 * atRank + 1) * itemSpacingTwo - 30;
        return newPosition;
    }

    private void GameScoreUpdatedHandler() {
        SetUserScore();

        // Compared with the previous destination rather than the current position, so a new step
        // starts only when the target rank actually changes.
        int previousGameRank = state.destinationPosition;

        state.destinationPosition = DetermineUserRank();

        if (state.destinationPosition != previousGameRank) {
            GameManager.SoundManager.PlaySound("RankChange", 1f);
            StartMove();
        }
    }

    private void MoveComplete() {
        // Removing the user and reinserting them one place higher moves the player they passed
        // down by one. Example: [A, B, U, C] at index 2 becomes [A, U, B, C] at index 1.
        state.previousUserRanks.RemoveAt(state.currentPosition);
        if (state.moveDirection == MoveDirection.Left) {
            state.currentPosition++;            
            itemArray.ShiftLeft();
        } else if (state.moveDirection == MoveDirection.Right) {
            // Using the setter also recomputes deltaPosition, which the following StartMove reads.
            state.currentPosition--;            
            // After this, index 0 maps to the row that just slid into hidden slot 5, and it is
            // recycled as the new left spare below.
            itemArray.ShiftRight();
        }
        state.previousUserRanks.Insert(state.currentPosition, userItem.user);

        // Activate the rank labels
        SetRankLabels(true);
            
        // Disables the item inactive at the left
        itemArray[0].user = null;
        itemArray[0].gameObject.SetActive(itemStates[0].isActive);
        itemArray[0].SetProfilePicture();
        
        StartMove();
    }

    private enum MoveDirection {
        None = 0,
        Left = 1,
        Right = 2
    }

    private struct TableRankBarItemState {
        public Vector3 position;    // Position value in Unity Units
        public Vector3 scale;       // Scale value
        public bool isActive;       // Active value
        public int relativeRank;    // Relative rank value
    }

    private struct TableRankBarState {
        public List<PokerTableUserResponse> currentUserRanks; // The complete ranking of all participating users ordered by their score
        public List<PokerTableUserResponse> previousUserRanks;// The complete ranking of all participating users ordered by their last score

        private int _currentPosition;
        private int _destinationPosition;
        public int deltaPosition;		  // The difference between the current position and the destination position

        public float duration;            // Duration of last movement
        public MoveDirection moveDirection;      // Direction of last movement
        public UITweener.Method animationMethod; // Animation Method used for last movement
        public AnimationCurve animationCurve;    // Animation Curve used for last movement

        /// <summary>
        /// Both setters recompute deltaPosition, so positions must be changed through these
        /// properties for the delta to stay correct.
        /// </summary>
        public int currentPosition {
            get { return _currentPosition; }
            set { 
                _currentPosition = value;
                deltaPosition = _destinationPosition - _currentPosition;
            }
        }
        public int destinationPosition {
            get { return _destinationPosition; }
            set {
                _destinationPosition = value;
                deltaPosition = _destinationPosition - _currentPosition;
            }
        }
    }

    private struct TableRankBarItemRingBuffer {
        public TableRankBarItem[] array;
        private int start;
               
        /// <summary>
        /// start is the physical index of logical slot 0.
        /// </summary>
        public TableRankBarItemRingBuffer(int size) : this() {
            array = new TableRankBarItem[size];
            start = 0;
            Length = size;
        }

        public TableRankBarItem this[int pos] { 
            get {
                if (start + pos >= 0) {
                    // Wraps by USERS_SHOWN while the shifts wrap by array.Length; the two agree
                    // because the buffer is built with USERS_SHOWN.
                    return array[(start + pos) % USERS_SHOWN];
                } else {
                    return array[array.Length + ((start + pos) % USERS_SHOWN)];
                }
            }
            set {
                if (start + pos >= 0) {
                    array[(start + pos) % USERS_SHOWN] = value;
                } else {
                    array[array.Length + ((start + pos) % USERS_SHOWN)] = value;
                }
            }
        }    
	
        public int Length { get; private set; }          

        public void ShiftLeft() {
            start = (start + 1) % array.Length;
        }
        public void ShiftRight() {
            // Example: start 0 becomes 4, so this[0] is array[4] and this[1] is array[0], and
            // every item moves up one logical slot.
            start = (start + array.Length - 1) % array.Length;
        }
    }
}
