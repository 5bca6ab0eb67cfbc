using UnityEngine;
 
public class CharacterPopup : ScalingPopup {
	/// <summary>
	/// Quote indices of the characters, in this order; callers pick from ranges of them.
	/// </summary>
	public enum Character { HAL, BOB, TONY, JILL, OLINA, BOTH }

	public UISprite icon;
	public UILabel description;
	public float activeTimeInSec; 
	
	private static CharacterPopup instance;
	
	public static CharacterPopup Instance { get { return instance; } }
 
	//returns true if the popup is currently open, or is waiting to hide (is open for how ever long).
	//This method will return false if it's about to vanish, OR if there is no popup to close.
	public static bool isVisible()
	{
		return instance.IsPopupActive || instance.IsHiding;		
		
	}
	
	// Use this for initialization
	private void Awake () 
	{
		if( instance != null )
		{
			Debug.LogError("CharacterPopup::Awake - More than 1 instance of this in the hierarchy, should only be 1.");
		}
		instance = this;
	}
	
	private void ActivateInternal(int qouteIndex)
	{
		if( ScenarioManager.CurrentScenario != null && 
			ScenarioManager.CurrentScenario.Character != null
			&& !IsPopupActive )
		{
			icon.spriteName = ScenarioManager.CurrentScenario.IconSpriteName; 
			description.text = Localization.Get(ScenarioManager.CurrentScenario.Character.qoutes[qouteIndex]);
			
			Show();
		
			// Auto-hide after activeTimeInSec; EarlyHide cancels this pending call so Hide does
			// not run twice.
			Invoke("Hide", activeTimeInSec);
		}
	}
	
	public override void Hide()
	{
		if(destroyOnHide)
		{
			// One-shot handlers so repeated hides do not stack callbacks on the tweener.
			EventDelegate.Add(this.Tweener.onFinished, this.Destroy, true);
		}
		else
		{
			EventDelegate.Add(this.Tweener.onFinished, this.HideComplete, true);
		}
		
		IsPopupActive = false;
		IsHiding = true;
		
		Tweener.Play(false);
	}
	
	protected override void HideComplete()
	{
		IsHiding = false;
		
		NGUITools.SetActiveChildren(this.gameObject, false);
	}
	
	public static void Activate(int qouteIndex)
	{
		instance.ActivateInternal(qouteIndex);
	}

	public static void Activate(Character character)
	{
		Activate((int)character);
	}
	
	public static void ActivateRandom()
	{
		if( ScenarioManager.CurrentScenario != null && 
			ScenarioManager.CurrentScenario.Character != null)
		{
			// Range with an int upper bound excludes it, so the index is always valid; an empty
			// quote list throws.
			instance.ActivateInternal(Random.Range(0
				,ScenarioManager.CurrentScenario.Character.qoutes.Length));
		}
	}
	
	public void EarlyHide()
	{
		CancelInvoke("Hide");
		Hide();
	}
}
