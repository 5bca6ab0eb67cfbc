/*
 * Lays out instantiated NGUI items in a column at itemSpacing intervals, scrolls a clipped panel
 * to bring an item into view, and animates moving one item to a new index. A move runs as a
 * coroutine with these steps: scroll to the item, lift it onto movingItemPanel, and tween it
 * (optionally scaling it up and back) while each item it passes shifts one slot. The coroutine
 * then reorders animatedItemList and scrolls to the new slot. When the item's tween finishes, its
 * callback puts the item back under this object, clears isMovingItem and calls the caller's
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatedList : MonoBehaviour
{
	/// <summary>
	/// A struct, so reading an element of animatedItemList gives a copy; the Add helpers take it by
	/// ref so the tween fields land on the instance that is then added.
	/// </summary>
	private struct AnimatedItem
	{
		private GameObject _gameObject;
		private UIWidget[] _widgets;

		public GameObject gameObject
		{
			get { return _gameObject; }
			// Setting the object also caches its Transform, so gameObject must be assigned before
			// transform is read.
			set {
				_gameObject = value;
				transform = _gameObject.GetComponent<Transform>();
			}
		}

		public Transform transform { get; private set; }

		public UIWidget[] widgets
		{
			get {
				if(_widgets == null)
				{
					_widgets = _gameObject.GetComponentsInChildren<UIWidget>();
				}
				return _widgets;
			}
			private set { _widgets = value; }
		}

		public TweenPosition twnPos;
		public TweenScale twnScale;
	}

	public enum ListStyle
	{
		Vertical,
		Horizontal
	}

	public enum PrimaryAnimationType
	{
		ConstantTime,
		ConstantSpeed
	}

	[SerializeField] PrimaryAnimationType primaryAnimationType;
	[SerializeField] int itemSpacing = 100;
	[SerializeField] UIPanel mainPanel;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIPanel movingItemPanel;

	[SerializeField] AnimationCurve primaryMoveAnimationCurve = new AnimationCurve(	new Keyframe(0, 0, 0, 1),
																					new Keyframe(1, 1, 1, 0));
	[SerializeField] UITweener.Method primaryAnimationMethod = UITweener.Method.EaseInOut;
	[SerializeField] float primaryMoveDuration = 1.0f;

	[SerializeField] AnimationCurve secondaryMoveAnimationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1),
																					  new Keyframe(1, 1, 1, 0));
	[SerializeField] UITweener.Method secondaryAnimationMethod = UITweener.Method.EaseInOut;
	[SerializeField] float secondaryMoveDuration = 0.3f;

	[SerializeField] float primaryScaleFactor = 1.15f;
	[SerializeField] float primaryScaleDuration = 0.4f;

	private List<AnimatedItem> animatedItemList = new List<AnimatedItem>();
	/// <summary>
	/// Index the moving item will hold after the list is reordered, or -1 while no move is active;
	/// MoveItemComplete reads it.
	/// </summary>
	private int movingItemNewPosition = -1;

	/// <summary>
	/// Scroll offset at which the last slot reaches the bottom of the clip area; 10 items, spacing
	/// 100 and clip height 400 give 600.
	/// </summary>
	private float maxScrollPosition { get { return animatedItemList.Count * itemSpacing - mainPanel.finalClipRegion.w; } }

	private bool isMovingItem;
	public bool IsMovingItem { get { return isMovingItem; } }
	public float ItemSpacing { get { return itemSpacing; } }

	/// <summary>
	/// Each slot holds one action; setting it again before it fires replaces the earlier one.
	/// </summary>
	private Action MoveItemCompleteCallback;
	private Action ScrollCompleteCallback;
	/// <summary>
	/// Move time for the current move, shared with ScaleUpComplete to time the scale back down.
	/// </summary>
	private float adjustedPrimaryMoveDuration;

	public GameObject GetItem(int position)
	{
		return animatedItemList[position].gameObject;
	}

	public GameObject AddItem(GameObject prefab)
	{
		AnimatedItem newItem = new AnimatedItem();
		newItem.gameObject = NGUITools.AddChild(gameObject, prefab);
		// New items take the next free slot, so index 3 with spacing 100 sits at y = -300.
		newItem.transform.localPosition = animatedItemList.Count * itemSpacing * Vector3.down;

		AddTweenPosition(ref newItem);
		AddTweenScale(ref newItem);

		animatedItemList.Add(newItem);

		return newItem.gameObject;
	}

	public void RemoveAllItems()
	{
		foreach(AnimatedItem animItem in animatedItemList)
		{
			GameObject.Destroy(animItem.gameObject);
		}
		animatedItemList.Clear();

		// The list is emptied at once even though Unity destroys the objects later in the frame.
		SetScrollPosition(0.0f);
	}

	private void AddTweenPosition(ref AnimatedItem animatedItem)
	{
		animatedItem.twnPos = animatedItem.gameObject.AddComponent<TweenPosition>();
		animatedItem.twnPos.enabled = false;
		animatedItem.twnPos.ignoreTimeScale = false;
	}

	private void AddTweenScale(ref AnimatedItem animatedItem)
	{
		// A scale tween exists only if the factor was not 1 when the item was added;
		// MoveItemCoroutine checks the same condition before using it.
		if(primaryScaleFactor != 1)
		{
			animatedItem.twnScale = animatedItem.gameObject.AddComponent<TweenScale>();
			animatedItem.twnScale.enabled = false;
			animatedItem.twnScale.duration = primaryScaleDuration;
			animatedItem.twnScale.ignoreTimeScale = false;
		}
	}

	public void MoveItem(GameObject itemToMove, int newIndex)
	{
		int currentIndex = animatedItemList.FindIndex(item => item.transform == itemToMove.transform);

		StartCoroutine(MoveItemCoroutine(itemToMove, currentIndex, newIndex));
	}

	public void MoveItem(GameObject itemToMove, int newIndex, Action callback)
	{
		MoveItemCompleteCallback = callback;
		MoveItem(itemToMove, newIndex);
	}

	public void MoveItem(int oldIndex, int newIndex)
	{
		GameObject itemToMove = animatedItemList[oldIndex].gameObject;

		StartCoroutine(MoveItemCoroutine(itemToMove, oldIndex, newIndex));
	}

	public void MoveItem(int oldIndex, int newIndex, Action callback)
	{
		MoveItemCompleteCallback = callback;
		MoveItem(oldIndex, newIndex);
	}

	IEnumerator MoveItemCoroutine(GameObject itemToMove, int oldIndex, int newIndex)
	{
		// Only one move runs at a time, and an overlapping request is logged and dropped. A
		// callback passed with that request has still replaced the stored one.
		if(isMovingItem)
		{
			Debug.Log("Attempting to move an item on an AnimatedRankList, but something is already being moved.");
			yield break;
		}
		isMovingItem = true;

		movingItemNewPosition = newIndex;

		// Steps the scroll inline each frame so the move waits for it; any pending
		// ScrollCompleteCallback fires at its end.
		IEnumerator scroll = ScrollToItemCoroutine(oldIndex, 0.75f);
		while(scroll.MoveNext())
		{
			yield return null;
		}

		// Reparenting keeps the world position, so localPosition is now in movingItemPanel's
		// space. Its z is zeroed and NGUI is told the parent changed so the widgets pick up the
		// new panel.
		animatedItemList[oldIndex].transform.parent = movingItemPanel.cachedTransform;
		Vector3 pos = animatedItemList[oldIndex].transform.localPosition;
		pos.z = 0;
		animatedItemList[oldIndex].transform.localPosition = pos;
		NGUITools.MarkParentAsChanged(animatedItemList[oldIndex].gameObject);

		yield return new WaitForSeconds(0.1f);

		// Positive when moving toward index 0; moving from 7 to 3 gives 4 and plays the rank-up
		// sound.
		int deltaPosition = oldIndex - newIndex;
		if(deltaPosition > 0)
		{
			GameManager.SoundManager.PlaySound("RankUp", 1.0f);
		}

		// With ConstantSpeed the time scales with slots travelled, so 1 s per slot over 4 slots
		// gives 4 s. ConstantTime keeps 1 s for any distance.
		adjustedPrimaryMoveDuration = (primaryAnimationType == PrimaryAnimationType.ConstantSpeed) ? primaryMoveDuration * Mathf.Abs(deltaPosition) : primaryMoveDuration;
		animatedItemList[oldIndex].twnPos.method = primaryAnimationMethod;
		animatedItemList[oldIndex].twnPos.animationCurve = primaryMoveAnimationCurve;
		animatedItemList[oldIndex].twnPos.from = itemToMove.transform.localPosition;
		animatedItemList[oldIndex].twnPos.to = newIndex * itemSpacing * Vector3.down;
		animatedItemList[oldIndex].twnPos.delay = 0.0f;
		animatedItemList[oldIndex].twnPos.duration = adjustedPrimaryMoveDuration;
		// One-shot handler, so MoveItemComplete runs once when this tween finishes.
		EventDelegate.Add(animatedItemList[oldIndex].twnPos.onFinished, MoveItemComplete, true);
		animatedItemList[oldIndex].twnPos.ResetToBeginning();
		animatedItemList[oldIndex].twnPos.Play(true);

		// The scale grows over primaryScaleDuration, then ScaleUpComplete waits and shrinks it so
		// both tweens finish together. With a 1 s move and 0.4 s scale, the item grows until 0.4
		// s, waits 0.2 s, and is back to size at 1.0 s.
		if(primaryScaleFactor != 1)
		{	
			animatedItemList[oldIndex].twnScale.from = Vector3.one;
			animatedItemList[oldIndex].twnScale.to = primaryScaleFactor * Vector3.one;
			animatedItemList[oldIndex].twnScale.delay = 0;
			EventDelegate.Add(animatedItemList[oldIndex].twnScale.onFinished, ScaleUpComplete, true);
			animatedItemList[oldIndex].twnScale.ResetToBeginning();
			animatedItemList[oldIndex].twnScale.Play(true);
		}

		// Walks from oldIndex's neighbour through newIndex, shifting each item one slot toward
		// oldIndex; a move from 7 to 3 shifts items 6, 5, 4 and 3. When oldIndex equals newIndex
		// the loop body never runs.
		int deltaSign = (int)Mathf.Sign(deltaPosition);
		for(int i = oldIndex - deltaSign; i != newIndex - deltaSign; i -= deltaSign)
		{
			animatedItemList[i].twnPos.method = secondaryAnimationMethod;
			animatedItemList[i].twnPos.animationCurve = secondaryMoveAnimationCurve;
			animatedItemList[i].twnPos.from = animatedItemList[i].transform.localPosition;
			animatedItemList[i].twnPos.to = animatedItemList[i].transform.localPosition + itemSpacing * deltaSign * Vector3.down;
			// Delays grow with distance from oldIndex, so neighbours shift in turn. For a 4 s move
			// with a 0.3 s secondary duration, item 6 starts at 0.895 s and item 3 at 3.58 s,
			// finishing 0.12 s before the primary tween.
			animatedItemList[i].twnPos.delay = (adjustedPrimaryMoveDuration - 1.4f * secondaryMoveDuration) * Mathf.Abs((float)(i - oldIndex) / (float)deltaPosition);
			animatedItemList[i].twnPos.duration = secondaryMoveDuration;
			animatedItemList[i].twnPos.ResetToBeginning();
			animatedItemList[i].twnPos.Play(true);
		}

		// The list is reordered only after every tween is set, because those steps address items
		// by their old indexes; movingItemNewPosition now points at the moved item.
		AnimatedItem animItem = animatedItemList[oldIndex];
		animatedItemList.RemoveAt(oldIndex);
		animatedItemList.Insert(newIndex, animItem);

		yield return new WaitForSeconds(0.5f * primaryScaleDuration);

		// Uses the unadjusted primaryMoveDuration, so this scroll does not lengthen with distance.
		scroll = ScrollToItemCoroutine(newIndex, 0.75f * primaryMoveDuration);
		while(scroll.MoveNext())
		{
			yield return null;
		}
	}

	void MoveItemComplete()
	{
		animatedItemList[movingItemNewPosition].transform.parent = gameObject.transform;
		Vector3 pos = animatedItemList[movingItemNewPosition].transform.localPosition;
		pos.z = 0;
		animatedItemList[movingItemNewPosition].transform.localPosition = pos;
		NGUITools.MarkParentAsChanged(animatedItemList[movingItemNewPosition].gameObject);

		// Cleared when the primary tween ends, which can be while MoveItemCoroutine's closing
		// scroll is still running.
		movingItemNewPosition = -1;
		isMovingItem = false;

		// Callback
		if(MoveItemCompleteCallback != null)
		{
			// The field is cleared before the call so the callback can start another move with a
			// fresh callback.
			Action cachedCallback = MoveItemCompleteCallback;
			MoveItemCompleteCallback = null;
			cachedCallback();
		}
	}

	void ScaleUpComplete()
	{
		// UITweener.current is the tween whose onFinished is firing, so the same TweenScale is
		// reused to shrink back to 1.
		TweenScale scale = (TweenScale)UITweener.current;
		scale.delay = adjustedPrimaryMoveDuration - 2 * primaryScaleDuration;
		scale.from = primaryScaleFactor * Vector3.one;
		scale.to = Vector3.one;
		scale.ResetToBeginning();
		scale.Play(true);
	}

	public void ScrollToItem(GameObject item, float duration)
	{
		int itemIndex = animatedItemList.FindIndex(listItem => listItem.gameObject == item);
		
		StartCoroutine(ScrollToItemCoroutine(itemIndex, duration));
	}

	public void ScrollToItem(GameObject item, float duration, Action callback)
	{
		ScrollCompleteCallback = callback;

		int itemIndex = animatedItemList.FindIndex(listItem => listItem.gameObject == item);
		
		StartCoroutine(ScrollToItemCoroutine(itemIndex, duration));
	}

	public void ScrollToItem(int itemIndex, float duration)
	{
		StartCoroutine(ScrollToItemCoroutine(itemIndex, duration));
	}

	public void ScrollToItem(int itemIndex, float duration, Action callback)
	{
		ScrollCompleteCallback = callback;

		StartCoroutine(ScrollToItemCoroutine(itemIndex, duration));
	}

	IEnumerator ScrollToItemCoroutine(int itemIndex, float duration)
	{
		// The target is computed once, from the scroll offset at the start.
		float finalScrollPosition = CalculateScrollPosition(itemIndex);

		// Create CAC for the ease in out
		float scrollEndTime = Time.time + duration;
		// Curve keys use absolute Time.time, so sampling with Time.time each frame runs from the
		// current offset to the target over duration seconds.
		AnimationCurve curve = AnimationCurve.EaseInOut(Time.time, mainPanel.cachedTransform.localPosition.y, scrollEndTime, finalScrollPosition);

		// Ends once the curve's end time has passed, then settles exactly on the end value.
		while(Time.time < scrollEndTime)
		{
			SetScrollPosition(curve.Evaluate(Time.time));
			yield return null;
		}
		SetScrollPosition(finalScrollPosition);

		if(ScrollCompleteCallback != null)
		{
			Action cachedCallback = ScrollCompleteCallback;
			ScrollCompleteCallback = null;
			cachedCallback();
		}
	}

	public void SnapToItem(GameObject item)
	{
		int itemIndex = animatedItemList.FindIndex(listItem => listItem.gameObject == item);
		
		float scrollPosition = CalculateScrollPosition(itemIndex);

		SetScrollPosition(scrollPosition);
	}

	public void SnapToItem(int itemIndex)
	{
		float scrollPosition = CalculateScrollPosition(itemIndex);

		SetScrollPosition(scrollPosition);
	}

	private float CalculateScrollPosition(int itemIndex)
	{
		// Moves only as far as needed to show the item. With spacing 100, clip height 400 and
		// index 5, offsets above 500 drop to 500 and offsets below 300 rise to 300, capped at
		// maxScrollPosition; offsets in between are kept.
		float topItemPosition = itemIndex * itemSpacing;
		float bottomItemPosition = (itemIndex + 2) * itemSpacing -  mainPanel.finalClipRegion.w;

		if(mainPanel.cachedTransform.localPosition.y > topItemPosition)
		{
			return topItemPosition;
		}
		else if(mainPanel.cachedTransform.localPosition.y < bottomItemPosition)
		{
			return Mathf.Min(bottomItemPosition, maxScrollPosition);
		}
		else
		{
			return mainPanel.cachedTransform.localPosition.y;
		}
	}

	private void SetScrollPosition(float scrollPosition)
	{
		// Raising the panel by the offset while lowering its clip centre by the same amount leaves
		// the visible window fixed and slides the content under it.
		mainPanel.cachedTransform.localPosition = Vector3.up * scrollPosition;
		Vector4 clipRegion = mainPanel.finalClipRegion;
		clipRegion.y = -scrollPosition;
		mainPanel.baseClipRegion = clipRegion;
	}
}
