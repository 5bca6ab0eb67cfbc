using System;
using UnityEngine;

/// <summary>
/// Android wrapper over the Parse push plug-in: the installation id, the payload of the push that
/// opened the game, and NotificationReceived for a push that arrives while it runs.
/// </summary>
public class AndroidParseInterface : MonoBehaviour
{
    public static event Action NotificationReceived;

    private string pushNotificationPayload;

    public void Initialize()
    {
        ParsePlugin.Initialize();
        ParsePlugin.NotificationReceived += PluginNotificationReceived;
    }

    private void OnDestroy()
    {
        ParsePlugin.NotificationReceived -= PluginNotificationReceived;
    }

    /// <summary>
    /// Null until the plug-in has an installation.
    /// </summary>
    public string GetObjectId()
    {
        return ParsePlugin.ObjectId;
    }

    /// <summary>
    /// Takes the pending payload from the plug-in, so GetPushNotificationPayload answers it until
    /// ClearNotifications.
    /// </summary>
    public void CheckForPushNotificationData()
    {
        pushNotificationPayload = ParsePlugin.TakePayload();
    }

    public string GetPushNotificationPayload()
    {
        return pushNotificationPayload;
    }

    public void ClearNotifications()
    {
        pushNotificationPayload = null;
        ParsePlugin.Clear();
    }

    private void PluginNotificationReceived(string payload)
    {
        if (NotificationReceived != null)
        {
            NotificationReceived();
        }
    }
}
