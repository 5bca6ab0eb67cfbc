using UnityEngine;
using System.Collections;
 
/// <summary>
/// Shows the starting moves or time, then after totalTime pops it as text with clock particles near
/// the digital clock.
/// </summary>
public class Countdown : MonoBehaviour 
{
	/// <summary>
	/// This a time that we should display in format {n} or introduction
	/// </summary>
	public UILabel amountLabel;
	public float totalTime = 2;
	public int yOffset = 10;
	
	private Vector3 position;
	private string time;
	
	public bool IsDone { get; private set; }
	
	private void OnEnable()
	{
		if(ScenarioManager.GameplaySettings.MoveMode.enabled)
		{
			GameManager.SoundManager.PlaySound("MovesCountdown");
			
			time = ScenarioManager.GameplaySettings.MoveMode.numMoves.ToString();
			amountLabel.text = time;
		}
		else if(ScenarioManager.GameplaySettings.Game.InfiniteTimeMode)
		{
			GameManager.SoundManager.PlaySound("TickTock");
			amountLabel.text = time = Localization.Get("818");
		}
		else
		{
			GameManager.SoundManager.PlaySound("TickTock");
			time = ScenarioManager.GameplaySettings.Game.GameTime.ToString();
			amountLabel.text = time;
		}
 
		position = ScreenManager.GameplayScreen.digitalClockObject.transform.position;
		// Adds yOffset, taken in the clock parent's space, to the clock's world position, placing
		// the effect relative to the clock.
		Transform clockParent = ScreenManager.GameplayScreen.digitalClockObject.transform.parent;
		position += clockParent.TransformPoint(0, yOffset, 0) - clockParent.position;
		StartCoroutine(CountdownCoroutine());	
	}
 
	private IEnumerator CountdownCoroutine()
	{
		// Reset on every enable so callers wait for this run, not a previous one.
		IsDone = false;
		yield return new WaitForSeconds(totalTime);
		
		GameManager.VFXManager.AddEffect(new BonusPopupTextVFX(position, time));
		GameManager.VFXManager.AddEffect(
			new GenericParticleExplosionVFX(GenericParticleExplosionVFX.Names.Clocks,position));
 
		GameManager.SoundManager.PlaySound("Clock");
		IsDone = true;
	}
}
