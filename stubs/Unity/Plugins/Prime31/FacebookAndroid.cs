// Stand-in for Prime31's Facebook Android plug-in (FacebookAndroid): sign-in as the user named by SWAPDROP_FB_USER, dialogs that report sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using P31RestKit;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Login succeeds as SWAPDROP_FB_USER and fails with a P31Error when that setting is empty;
	/// results are raised through FacebookManager a frame after the call.
	/// </summary>
	public static class FacebookAndroid
	{
		static string accessToken;

		public static void init(bool printDebugLogs)
		{
			Debug.Log("FacebookAndroid.init");
		}

		public static bool isSessionValid()
		{
			return accessToken != null;
		}

		public static void login()
		{
			string userId = GraphData.UserId;
			Debug.Log("FacebookAndroid.login as '" + userId + "'");
			PluginCallbacks.Post(() =>
			{
				if (string.IsNullOrEmpty(userId))
				{
					accessToken = null;
					FacebookManager.RaiseLoginFailed(new P31Error("No Facebook user is signed in on this device (SWAPDROP_FB_USER is not set).", "com.facebook.sdk", 2));
					return;
				}
				accessToken = "token-" + userId + "-" + GraphData.NextNumber();
				FacebookManager.RaiseSessionOpened();
			});
		}

		public static void logout()
		{
			Debug.Log("FacebookAndroid.logout");
			accessToken = null;
		}

		/// <summary>The app is never opened from a Facebook link here.</summary>
		public static string getAppLaunchUrl()
		{
			return string.Empty;
		}

		/// <summary>
		/// The user sends every dialog. An app request goes to the "to" or "suggestions" ids given, or to
		/// every friend when none are given, and completes with the URL Facebook returned
		/// ("...?request=ID&amp;to%5B0%5D=ID..."); a feed post completes with "...?post_id=USER_N".
		/// </summary>
		public static void showDialog(string dialogType, Dictionary<string, string> parameters)
		{
			Debug.Log("FacebookAndroid.showDialog " + dialogType + ": " + string.Join(", ", (parameters ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)));
			if (!isSessionValid())
			{
				PluginCallbacks.Post(() => FacebookManager.RaiseDialogFailed(new P31Error("The dialog needs a signed-in session.", "com.facebook.sdk", 2)));
				return;
			}

			string url;
			if (dialogType == "apprequests")
			{
				string given = null;
				if (parameters != null && !parameters.TryGetValue("to", out given))
					parameters.TryGetValue("suggestions", out given);
				List<string> recipients = (given ?? string.Empty).Split(',').Select(id => id.Trim()).Where(id => id.Length > 0).Distinct().ToList();
				if (recipients.Count == 0)
					recipients = GraphData.Friends.Select(f => f.Key).ToList();

				string message = null;
				if (parameters != null)
					parameters.TryGetValue("message", out message);
				var builder = new StringBuilder("fbconnect://success?request=" + GraphData.AddAppRequest(message, recipients));
				for (int i = 0; i < recipients.Count; i++)
					builder.Append("&to%5B" + i + "%5D=" + recipients[i]);
				url = builder.ToString();
			}
			else
			{
				url = "fbconnect://success?post_id=" + GraphData.UserId + "_" + GraphData.NextNumber();
			}
			PluginCallbacks.Post(() => FacebookManager.RaiseDialogCompletedWithUrl(url));
		}
	}
}
