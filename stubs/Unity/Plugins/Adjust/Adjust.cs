// Stand-in for the Adjust attribution plug-in (Adjust): logs the events it would send.
using UnityEngine;

public static class Adjust
{
	public static void trackEvent(string eventToken)
	{
		Debug.Log("Adjust: event " + eventToken);
	}

	public static void trackRevenue(double cents, string eventToken)
	{
		Debug.Log("Adjust: revenue " + cents + " for event " + eventToken);
	}
}
