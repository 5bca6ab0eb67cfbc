// Stand-in for Prime31's Facebook Android plug-in events (FacebookManager).
using System;

namespace Prime31
{
	/// <summary>
	/// The plug-in's events; FacebookAndroid raises them a frame after the call, as the native side did.
	/// </summary>
	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;
		public static event Action<P31Error> dialogFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;

		internal static void RaiseSessionOpened()
		{
			if (sessionOpenedEvent != null)
				sessionOpenedEvent();
		}

		internal static void RaiseLoginFailed(P31Error error)
		{
			if (loginFailedEvent != null)
				loginFailedEvent(error);
		}

		internal static void RaiseDialogFailed(P31Error error)
		{
			if (dialogFailedEvent != null)
				dialogFailedEvent(error);
		}

		internal static void RaiseDialogCompletedWithUrl(string url)
		{
			if (dialogCompletedWithUrlEvent != null)
				dialogCompletedWithUrlEvent(url);
		}
	}
}
