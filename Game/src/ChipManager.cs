/*
 * Animates reward chips from the board or a dialog toward the on-screen chip stash and awards them
 * when they arrive. Score calls spawn chips into a static list; Update moves each one per frame
 * through UpdateCard and, on arrival, awards its amount, destroys it and drops it from the list.
 * MatchEnd awards and clears whatever is still in flight at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChipManager : MonoBehaviour
{
	private struct ChipData
	{
		public GameObject obj;
		public int amount;
	}

	private enum Results : int
	{
		Continue = 0,
		Score = 1
	}

	private const float ChipSpeed = 640f;

	public GameObject chipPrefab;
	public GameObject dialogPanel;	
	public float animationDelay = 0.5f;
	
	/// <summary>
	/// Static and shared by every instance; each entry is a spawned chip and the number of chips it
	/// is worth.
	/// </summary>
	private static List<ChipData> activeChips = new List<ChipData>();
	/// <summary>
	/// Read by the coroutine on each spawn, so a later card Score call moves where the remaining
	/// chips of an earlier call appear.
	/// </summary>
	private Vector3 cardClearedPosition;
	
	private static ChipManager instance;
	
	void Awake()
	{
		if(instance != null)
		{
			Debug.LogError("More than one ChipManager exists. This is a manager and should be a singleton.");
			return;
		}
		
		instance = this;
	}
	
	void Update()
	{
		for (int i = 0; i < activeChips.Count; i++)
		{
			Results result = UpdateCard(activeChips[i].obj, Time.deltaTime);
			
			if(result == Results.Score)
			{
				ScoreChip(activeChips[i].obj, activeChips[i].amount);
				
				Destroy(activeChips[i].obj);
				
				activeChips.RemoveAt(i);
				// Steps back after RemoveAt so the element that shifted into slot i is not
				// skipped.
				--i;				
			}
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
	/// Spawns numChipsToAdd chips worth one each, one per animationDelay; with 3 chips and 0.5 s
	/// they appear at 0, 0.5 and 1 s.
	/// </summary>
	public void Score(Card card, int numChipsToAdd)
	{
		cardClearedPosition = GameManager.GameBoard.BoardSlotPositions[card.Position];
		CoroutineRunner.RunCoroutine(ScoreCoroutine(card, numChipsToAdd));
	}
		
	public void Score(int numChipsToAdd)
	{
		Score(numChipsToAdd, new Vector3(0,0,0));
	}
		
	/// <summary>
	/// One chip worth the whole amount, labelled for example +5, placed under the dialog panel at
	/// the given world x and y.
	/// </summary>
	public void Score(int numChipsToAdd, Vector3 position)
	{
		GameObject chip = NGUITools.AddChild(dialogPanel, instance.chipPrefab);
		chip.transform.position = new Vector3(position.x, position.y, 0);

		chip.GetComponentInChildren<UILabel>().text = "+" + numChipsToAdd.ToString();

		activeChips.Add(new ChipData() { obj = chip, amount = numChipsToAdd});
	}

	private IEnumerator ScoreCoroutine(Card card, int numChipsToAdd)
	{		
		for (int i = 0; i < numChipsToAdd; ++i)
		{
			GameObject chip = NGUITools.AddChild(ReferenceManager.Object.BoardObject, instance.chipPrefab);
			chip.transform.localPosition = cardClearedPosition;
			chip.layer = LayerMask.NameToLayer("Cards");
			
			// Only direct children get the layer; deeper descendants keep theirs.
			for(int child = 0; child < chip.transform.childCount; ++child)
			{
				chip.transform.GetChild(child).gameObject.layer = LayerMask.NameToLayer("Cards");
			}
			
			chip.GetComponentInChildren<UILabel>().enabled = false;

			activeChips.Add(new ChipData() { obj = chip, amount = 1});
		
			yield return new WaitForSeconds(animationDelay);
		}
	}
	
	public static void MatchEnd()
	{
		foreach(ChipData chipData in activeChips)
		{
			ScoreChip(chipData.obj, chipData.amount);
			Destroy(chipData.obj);
		}
		
		activeChips.Clear();
	}
	
	private static Results UpdateCard(GameObject chip, float deltaTime)
	{
		Vector3 current = chip.transform.localPosition;
		// The stash point is a world position, turned into the chip's parent space; keeping z
		// means arrival depends on x and y only.
		Vector3 destination = chip.transform.parent.InverseTransformPoint(UIManager.ChipStashLocation);		
		destination.z = current.z;

		// At 640 units per second and 60 frames a second a chip moves about 10.7 units per frame.
		float delta = ChipSpeed * deltaTime;

		Vector3 newValue = Vector3.MoveTowards(current, destination, delta);
		
		chip.transform.localPosition = newValue;
		
		// MoveTowards returns the destination itself once it is within delta, so the exact
		// comparison ends the flight.
		return (newValue == destination) ? Results.Score : Results.Continue;
	}
	
	private static void ScoreChip(GameObject chip, int amount)
	{
		ScreenManager.GameplayScreen.AwardChips(true, amount);
	}
}
