#if UNITY_EDITOR || DEBUG_ENABLED
#define COMBO_QUICK_MATCH_DEBUG
#endif

using UnityEngine;

/// <summary>
/// Quick Match!
/// Complete a Match in less than 0.5 sections from the last Match
/// Gives an extra 20 points a match after the first one.
/// </summary>
public class Combo_QuickMatch : ComboWatcher
{
    public float timer = 0.5f;
	private float lastMatchTime = 0;
	
	public float scoreBoost = 20; 
	private int combo = 0;
	
	/// <summary>
	/// Initializes the combo watcher
	/// </summary>
	protected override void Initialize()
	{
		lastMatchTime = float.MinValue;
	}
	
	/// <summary>
	/// Deinitializes the ComboWatcher
	/// </summary>
	protected override void Deinitialize()
	{
		lastMatchTime = float.MinValue;
	}
	
	/// <summary>
	/// Checks for combo.
	/// </summary>
	/// <param name='match'>
	/// Match.
	/// </param>
	protected override void CheckForCombo(MatchBase match)
	{
		if ((Time.time - lastMatchTime) <= timer)
		{
			++combo;
			this.TriggerDisplay(match, "QUICK MATCH", 
			                    string.Format(Localization.Get("738"), (int)(combo * scoreBoost))); //You score {0} Bonus Points!
		}
		else
		{
			combo = 0;
		}
		
		lastMatchTime = Time.time;
    }
	
	/// <summary>
	/// Immediately scores points for that combo
	/// </summary>
	protected override void Score()
	{
		GameManager.GameScore += (int)(combo * scoreBoost);
	}
}
