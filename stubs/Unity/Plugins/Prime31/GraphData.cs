// Stand-in for the Facebook Graph API behind Prime31's REST kit (P31RestKit): the signed-in user, friends and app requests, from the settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace P31RestKit
{
	/// <summary>
	/// Graph answers in the shape Prime31's JSON parser returned (Dictionary&lt;string, object&gt;,
	/// List&lt;object&gt;). The user is SWAPDROP_FB_USER (id) named SWAPDROP_FB_NAME; the friends are
	/// SWAPDROP_FB_FRIENDS, a comma-separated "id:name" list.
	/// </summary>
	public static class GraphData
	{
		static readonly Dictionary<string, Dictionary<string, object>> appRequests = new Dictionary<string, Dictionary<string, object>>();
		static int counter;

		public static string UserId { get { return Environment.GetEnvironmentVariable("SWAPDROP_FB_USER") ?? string.Empty; } }

		public static string UserName
		{
			get
			{
				string name = Environment.GetEnvironmentVariable("SWAPDROP_FB_NAME");
				return string.IsNullOrEmpty(name) ? UserId : name;
			}
		}

		/// <summary>Friend id to name, in the order the setting lists them.</summary>
		public static List<KeyValuePair<string, string>> Friends
		{
			get
			{
				var friends = new List<KeyValuePair<string, string>>();
				string setting = Environment.GetEnvironmentVariable("SWAPDROP_FB_FRIENDS") ?? string.Empty;
				foreach (string entry in setting.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = entry.Split(new[] { ':' }, 2);
					string id = parts[0].Trim();
					if (id.Length > 0)
						friends.Add(new KeyValuePair<string, string>(id, parts.Length > 1 ? parts[1].Trim() : id));
				}
				return friends;
			}
		}

		internal static int NextNumber() { return ++counter; }

		/// <summary>Answers one Graph call; error is null on success.</summary>
		internal static object Answer(string path, Prime31.HTTPVerb verb, Dictionary<string, object> parameters, out string error)
		{
			error = null;
			path = (path ?? string.Empty).Trim('/');
			if (path == "me" && verb == Prime31.HTTPVerb.GET)
				return User(UserId, UserName);

			if (path == "me/friends" && verb == Prime31.HTTPVerb.GET)
				return new Dictionary<string, object> { { "data", Friends.Select(f => (object)User(f.Key, f.Value)).ToList() } };

			if (path == string.Empty && verb == Prime31.HTTPVerb.GET && parameters != null && parameters.ContainsKey("ids"))
			{
				// Ids that are neither the user nor a friend are unknown here and left out.
				var known = Friends;
				known.Add(new KeyValuePair<string, string>(UserId, UserName));
				var result = new Dictionary<string, object>();
				foreach (string id in parameters["ids"].ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim()))
				{
					var match = known.FirstOrDefault(k => k.Key == id);
					if (match.Key != null && !result.ContainsKey(id))
						result[id] = User(match.Key, match.Value);
				}
				return result;
			}

			if (verb == Prime31.HTTPVerb.GET && appRequests.ContainsKey(path))
				return appRequests[path];

			// An app request is deleted for one recipient as "<request id>_<user id>".
			if (verb == Prime31.HTTPVerb.DELETE && path.EndsWith("_" + UserId) && appRequests.Remove(path.Substring(0, path.Length - UserId.Length - 1)))
				return true;

			error = "(#803) Unknown path or object: " + path;
			return null;
		}

		/// <summary>Keeps an app request sent by a dialog, so it can be read and deleted later.</summary>
		internal static string AddAppRequest(string message, List<string> recipients)
		{
			string id = (1000000 + NextNumber()).ToString();
			appRequests[id] = new Dictionary<string, object>
			{
				{ "id", id },
				{ "message", message ?? string.Empty },
				{ "from", User(UserId, UserName) },
				{ "to", recipients.Cast<object>().ToList() },
			};
			return id;
		}

		static Dictionary<string, object> User(string id, string name)
		{
			string[] names = name.Split(new[] { ' ' }, 2);
			return new Dictionary<string, object>
			{
				{ "id", id },
				{ "first_name", names[0] },
				{ "last_name", names.Length > 1 ? names[1] : string.Empty },
				{ "name", name },
			};
		}
	}
}
