/*
 * On click, asks ScreenManager to switch to the screen type set in goToScreen.
 */
using UnityEngine;

public class GoToScreen : MonoBehaviour
{
	public GameScreenType goToScreen;
	
	void OnClick()
	{
		ScreenManager.GoToScreen(goToScreen, true);
	}
}
