/*
 * On click, starts linking a Facebook account unless scenario settings disable the button, the
 * player is online, or user data is downloading.
 */
using UnityEngine;

public class ConnectToFacebook : MonoBehaviour
{
	void OnClick()
	{
		if (!ScenarioManager.GameplaySettings.ScreenTraversal.DisableFacebookButton && !UserData.IsOnlinePlayer && !UserData.IsUserDataDownloading)
		{
			AnalyticsManager.LogConnectToFacebookClicked();
			UserData.LinkFacebookAccount(true);
		}
	}
}
