/*
 * A static class that offers three events for toast payloads and tile channel URI results, along
 * with two parameterless methods and an object id property.
 */
using System;
using System.Collections.Generic;

namespace BradaNo.WindowsPhone
{
    public static class WindowsPhoneInterface
    {
        public static event Action<IDictionary<string, string>> ToastNotificationReceived;

        public static event Action<string> TileChannelUriReceived;

        public static event Action<string> TileChannelUriError;

        public static void InitializeParse()
        {
        }

        public static void RegisterForTileNotifications()
        {
        }

        public static string ParseObjectId
        {
            get
            {
                // Every call returns null, so callers must check for null before using the id.
                return null;
            }
        }
    }
}
