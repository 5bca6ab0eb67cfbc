using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Facebook App Events for AnalyticsManager. The Facebook plug-in in use has no app-event call,
/// so the events go to the log.
/// </summary>
public static class FacebookInterface
{
	public static void LogAppEvent(string eventName, Dictionary<string, string> parameters = null)
	{
		string text = "FacebookInterface::LogAppEvent - " + eventName;
		if (parameters != null)
		{
			text += " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray());
		}
		Debug.Log(text);
	}

	public static void LogPurchase(double amount, string currency)
	{
		Debug.Log("FacebookInterface::LogPurchase - " + amount + " " + currency);
	}
}
