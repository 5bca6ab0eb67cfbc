// Stand-in for Prime31's Facebook Graph client (Facebook.instance.graphRequest): answers from the sign-in settings.
using System;
using System.Collections.Generic;
using P31RestKit;

namespace Prime31
{
	public class Facebook
	{
		static Facebook shared;

		public static Facebook instance { get { return shared ?? (shared = new Facebook()); } }

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Action<string, object> completionHandler)
		{
			graphRequest(graphPath, httpMethod, null, completionHandler);
		}

		/// <summary>
		/// The handler gets (error, result) a frame later; without a signed-in session every call fails
		/// as the Graph API does without an access token.
		/// </summary>
		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			string error = null;
			object result = null;
			if (!FacebookAndroid.isSessionValid())
				error = "(#2500) An active access token must be used to query information about the current user.";
			else
				result = GraphData.Answer(graphPath, httpMethod, parameters, out error);

			UnityEngine.Debug.Log("Facebook.graphRequest " + httpMethod + " '" + graphPath + "' - " + (error ?? "answered"));
			PluginCallbacks.Post(() => completionHandler(error, result));
		}
	}
}
