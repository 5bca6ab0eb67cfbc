// Stand-in for the ELAN Android local-notification plug-in (ELANNotification, EnumTimeType): logs and keeps what would be scheduled.
using System.Collections.Generic;
using UnityEngine;

public enum EnumTimeType { second, minute, hour, day }

public class ELANNotification : MonoBehaviour
{
	/// <summary>Every notification sent, as "title: message (in N unit, every M unit)".</summary>
	public static readonly List<string> Scheduled = new List<string>();

	public string fullClassName;
	public string title;
	public string message;
	public EnumTimeType delayTypeTime;
	public int delay;
	public EnumTimeType repetitionTypeTime;
	public int repetition;
	public bool useSound;
	public bool useVibration;

	public void send()
	{
		string entry = string.Format("{0}: {1} (in {2} {3}, every {4} {5})", title, message, delay, delayTypeTime, repetition, repetitionTypeTime);
		Scheduled.Add(entry);
		Debug.Log("ELAN: notification scheduled - " + entry + (useSound ? ", sound" : string.Empty) + (useVibration ? ", vibration" : string.Empty));
	}
}
