/*
 * Shows an award badge on a button until this button's incentive bit is set in
 * UserData.IncentivesUsed, and on the first click while the badge is shown it grants awardAmount
 * chips, sets the bit, saves and logs an analytics event. Awake hides the badge and hooks OnEnable
 * to profile changes so the badge is re-checked when the profile changes; isActive gates the
 * click.
 */
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public class FirstPressIncentiveScript : MonoBehaviour {
	
	/// <summary>
	/// Each value is a single bit so it can be ORed into the used mask and tested with AND.
	/// </summary>
	public enum	IncentiveType	{
		QuickPlay			=	0x0001,
		LoginToFacebook		=	0x0002,
		PlaySinglePlayer	= 	0x0004,
		JoinPublicGame		= 	0x0008,
	}

	public	GameObject	awardDisplayObj;
	
	public	UILabel		awardLabel;
	
	public IncentiveType incentiveType;
    public int awardAmount = 1000;

	bool	isActive;

	void Awake	()	{
		awardDisplayObj.SetActive(false);
		isActive = false;
        UserData.ProfileChanged += OnEnable;
	}


	void	OnDestroy	()	{
        UserData.ProfileChanged -= OnEnable;
    }

	void OnEnable()	{

		// Example: JoinPublicGame is 8 and IncentivesUsed is 3, so 3 & 8 is 0 and the badge shows.
		if	( ( UserData.IncentivesUsed & (uint)incentiveType ) == 0	)	{
			awardDisplayObj.SetActive(true);
			isActive = true;
		}

		else {
			awardDisplayObj.SetActive(false);
			isActive = false;
		}


	}
	
	public void	TurnOffAllIncentives	()	{
		if	( awardDisplayObj != null )	{
			awardDisplayObj.SetActive(false);	
		}
	
		isActive = false;
	}


	void OnDisable	()	{
		
		if	( awardDisplayObj != null )	{
			
			awardDisplayObj.SetActive(false);
		}
		isActive = false;
		
	}

	void OnClick	()	{
		
		if	( isActive )	{
			
			UserData.IncentivesUsed |= (uint)incentiveType;
				
			GameManager.ChipManager.Score(awardAmount);
			UserData.SaveUserData(false);
			
			// PlaySinglePlayer has no case here, so it is awarded without an analytics event.
			switch (incentiveType) {
				case IncentiveType.LoginToFacebook:
					AnalyticsManager.LogTutorialEventReached("Login to Facebook Pressed","801");
					break;
				
				case IncentiveType.QuickPlay:
					AnalyticsManager.LogTutorialEventReached("Quickplay Pressed","802");
					break;
				
				case IncentiveType.JoinPublicGame:
					AnalyticsManager.LogTutorialEventReached("Join Public Game","803");
					break;
			}

			awardDisplayObj.SetActive(false);
			isActive = false;
			
			
		}
	}
	
	

}
