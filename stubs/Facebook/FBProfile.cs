// Stands in for the Facebook account behind the Facebook Unity SDK 6 stand-in (FB.cs): the user of this phone,
// their friends, invitable friends, app requests and feed, kept in <data folder>/fb_profile.json
// (Application.persistentDataPath). FB reads it on every call (so it may be edited while the game runs) and
// writes back what the player does (login, permissions, requests sent, requests deleted, posts).
//
// Seeding: write <data folder>/fb_profile.json yourself. No file, or a file without "player": every login is refused.
// Format (every key optional):
// {
//   "player": {"id": "100001", "name": "Ann Smith"},          // the phone's Facebook user
//   "refuse_login": false,                                    // true: the login dialog is refused (FBResult.Error)
//   "decline": ["user_friends"],                              // permissions the user declines when asked
//   "cancel_dialogs": false,                                  // true: app request and feed dialogs are cancelled
//   "graph_fails": false,                                     // true: Graph requests (FB.API) fail as without a network
//   "friends": [{"id": "100002", "name": "Bob Brown"}],       // friends who play (me/friends)
//   "invitable_friends": [{"id": "AVinv1", "name": "Cat Cole", "picture": "https://graph.facebook.com/AVinv1/picture"}],
//   "apprequests": [{"from": {"id": "100002", "name": "Bob Brown"},
//                    "message": "I give you life for beat a rounds"}]      // requests sent to the player
// }
// Written by FB: "logged_in", "access_token", "permissions" {name: "granted"|"declined"}, "sent_requests",
// "feed", ids of requests ("<n>_<player id>") and "next_id".
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Facebook
{
	public class FBUser
	{
		public string id, name, picture;
	}

	public class FBRequest
	{
		public string id, message, action_type, object_id, data, title;
		public FBUser from;
		public List<string> to;
	}

	public class FBPost
	{
		public string id, to, link, name, caption, description, picture, source, action_name, action_link, reference;
		public Dictionary<string, string[]> properties;
	}

	public class FBProfile
	{
		public FBUser player;
		public bool refuse_login, cancel_dialogs, graph_fails, logged_in;
		public List<string> decline = new List<string>();
		public string access_token;
		public Dictionary<string, string> permissions = new Dictionary<string, string>();
		public List<FBUser> friends = new List<FBUser>();
		public List<FBUser> invitable_friends = new List<FBUser>();
		public List<FBRequest> apprequests = new List<FBRequest>();
		public List<FBRequest> sent_requests = new List<FBRequest>();
		public List<FBPost> feed = new List<FBPost>();
		public int next_id = 1;

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true,
			ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly JsonSerializerOptions wire = new JsonSerializerOptions { IncludeFields = true,
			DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Path { get { return System.IO.Path.Combine(Application.persistentDataPath, "fb_profile.json"); } }

		// The stored profile, or null when there is none.
		public static FBProfile Load()
		{
			string path = Path;
			if (!File.Exists(path)) return null;
			FBProfile p = JsonSerializer.Deserialize<FBProfile>(File.ReadAllText(path), options);
			bool changed = false;
			foreach (FBRequest r in p.apprequests)
				if (string.IsNullOrEmpty(r.id))
				{
					r.id = p.NewId();
					changed = true;
				}
			if (changed) p.Save();
			return p;
		}

		public void Save() { File.WriteAllText(Path, JsonSerializer.Serialize(this, options)); }

		public string NewId() { return (next_id++) + "_" + (player != null ? player.id : "0"); }

		public bool Granted(string permission)
		{
			string status;
			return permissions.TryGetValue(permission, out status) && status == "granted";
		}

		public FBUser Person(string id)
		{
			if (player != null && player.id == id) return player;
			foreach (List<FBUser> list in new[] { friends, invitable_friends })
				foreach (FBUser u in list) if (u.id == id) return u;
			foreach (FBRequest r in apprequests) if (r.from != null && r.from.id == id) return r.from;
			return null;
		}

		public static string Json(object o) { return JsonSerializer.Serialize(o, wire); }
		public static string Error(string message) { return Json(new { error = message }); }

		// Answers the Graph API calls the game makes, from the stored profile, with the keys the game reads.
		// Returns the body; error is set when the body is an error.
		public string Graph(string query, HttpMethod method, out string error)
		{
			error = null;
			string path = query.Split('?')[0].Trim('/');
			if (path.StartsWith("me/")) path = player.id + path.Substring(2);
			string[] parts = path.Split('/');
			// Only these four GET edges of the player and DELETE of a stored app request are
			// answered. Any other query gets an error body, while the Graph API serves many more
			// paths.
			if (method == HttpMethod.GET && parts.Length == 2 && parts[0] == player.id)
			{
				var data = new List<object>();
				switch (parts[1])
				{
					case "permissions":
						foreach (var kv in permissions) data.Add(new { permission = kv.Key, status = kv.Value });
						return Json(new { data = data });
					case "friends":
						// Graph v2 lists only friends who use the app, and only with user_friends granted.
						if (Granted("user_friends"))
							foreach (FBUser u in friends) data.Add(new { id = u.id, name = u.name });
						return Json(new { data = data });
					case "invitable_friends":
						if (Granted("user_friends"))
							foreach (FBUser u in invitable_friends)
								data.Add(new { id = u.id, name = u.name, picture = new { data = new {
									url = u.picture ?? "https://graph.facebook.com/" + u.id + "/picture" } } });
						return Json(new { data = data });
					case "apprequests":
						foreach (FBRequest r in apprequests)
							data.Add(new { id = r.id, from = r.from == null ? null : new { id = r.from.id, name = r.from.name },
								message = r.message });
						return Json(new { data = data });
				}
			}
			if (parts.Length == 1 && method == HttpMethod.DELETE)
			{
				FBRequest req = apprequests.Find(r => r.id == path);
				if (req != null)
				{
					apprequests.Remove(req);
					Save();
					return Json(new { deleted = req.id });
				}
			}
			error = "The stand-in has no answer for " + method + " " + query;
			return Error(error);
		}
	}
}
