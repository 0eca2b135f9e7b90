// Stands in for the Facebook Unity SDK 6: FB, FBResult, the delegates, HttpMethod and OGActionType. It answers
// from the Facebook account stored in <data folder>/fb_profile.json (see FBProfile.cs for the format and how to
// seed it) and keeps there what the player does. Callbacks run on a later frame, as the SDK's do. Profile
// pictures (https://graph.facebook.com/<id>/picture) are answered through WebHosts for the people in the profile.
using System;
using System.Collections.Generic;
using System.IO;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod { GET, DELETE }

	// A class, not an enum: callers pass null for a plain request (an invite).
	public class OGActionType
	{
		public static readonly OGActionType Send = new OGActionType("send");
		public static readonly OGActionType AskFor = new OGActionType("askfor");
		readonly string name;
		OGActionType(string name) { this.name = name; }
		public override string ToString() { return name; }
	}
}

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
	public string Text { get; private set; }
	public string Error { get; private set; }
}

public sealed class FB
{
	const string GraphUrl = "https://graph.facebook.com/";
	static readonly byte[] blankPicture = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
	static FBProfile cached;
	static string cachedKey;

	public static bool IsInitialized { get; private set; }

	// Logged in once FB.Init ran and the stored profile holds a session (kept between runs, as the SDK keeps it).
	public static bool IsLoggedIn
	{
		get
		{
			FBProfile p = IsInitialized ? Profile() : null;
			return p != null && p.player != null && p.logged_in;
		}
	}
	public static string UserId { get { return IsLoggedIn ? Profile().player.id : ""; } }
	public static string AccessToken { get { return IsLoggedIn ? Profile().access_token : ""; } }

	static FBProfile Profile()
	{
		string path = FBProfile.Path;
		string key = File.Exists(path) ? path + File.GetLastWriteTimeUtc(path).Ticks + "/" + new FileInfo(path).Length : null;
		if (key == null || key != cachedKey)
		{
			cached = FBProfile.Load();
			cachedKey = cached == null ? null : path + File.GetLastWriteTimeUtc(path).Ticks + "/" + new FileInfo(path).Length;
		}
		return cached;
	}

	static void Save(FBProfile p)
	{
		p.Save();
		cachedKey = null;
	}

	static string Json(object o) { return FBProfile.Json(o); }

	static void Answer(FacebookDelegate callback, FBResult result, string what)
	{
		Debug.Log("[Facebook] " + what + ": " + (result.Error ?? result.Text));
		if (callback != null) callback(result);
	}

	// The game looks for "error_code" in a dialog's answer.
	static FBResult DialogError(string message)
	{
		return new FBResult(Json(new { error_code = 1, message = message }), message);
	}

	/// <summary>
	/// onHideUnity and authResponse are ignored here, while the SDK calls onHideUnity when its
	/// dialogs cover or uncover the game.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		RegisterGraph();
		SdkCallbacks.Later(delegate {
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		});
	}

	// The login dialog: it grants the asked permissions the profile does not decline.
	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		SdkCallbacks.Later(delegate {
			FBProfile p = Profile();
			FBResult result;
			if (!IsInitialized) result = new FBResult("", "FB.Init has not run");
			else if (p == null || p.player == null) result = new FBResult("", "No Facebook account on this phone (" + FBProfile.Path + ")");
			else if (p.refuse_login) result = new FBResult(Json(new { cancelled = true }), "The player refused the login");
			else
			{
				foreach (string s in (scope ?? "").Split(','))
					if (s.Trim() != "") p.permissions[s.Trim()] = p.decline.Contains(s.Trim()) ? "declined" : "granted";
				p.logged_in = true;
				if (string.IsNullOrEmpty(p.access_token)) p.access_token = Guid.NewGuid().ToString("N");
				Save(p);
				result = new FBResult(Json(new { id = p.player.id }));
			}
			Answer(callback, result, "login");
		});
	}

	public static void Logout()
	{
		FBProfile p = Profile();
		if (p == null || !p.logged_in) return;
		p.logged_in = false;
		p.access_token = null;
		Save(p);
		Debug.Log("[Facebook] logout");
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		FBResult result;
		string error;
		if (!IsLoggedIn)
		{
			error = "Not logged in to Facebook";
			result = new FBResult(FBProfile.Error(error), error);
		}
		else if (Profile().graph_fails)
		{
			error = "No network";
			result = new FBResult(null, error);
		}
		else
		{
			FBProfile p = Profile();
			string text = p.Graph(query, method, out error);
			if (method == HttpMethod.DELETE) cachedKey = null;
			result = new FBResult(text, error);
		}
		SdkCallbacks.Later(delegate { Answer(callback, result, method + " " + query); });
	}

	// The request dialog, sent to the given friends (a plain invite, actionType null, may go to invitable friends).
	public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to,
	                              string data = "", string title = "", FacebookDelegate callback = null)
	{
		if (actionType != null && string.IsNullOrEmpty(objectId))
			throw new ArgumentNullException("objectId", "An ask or a gift (actionType) needs the id of what it is about (objectId)");
		SdkCallbacks.Later(delegate {
			FBProfile p = Profile();
			FBResult result = null;
			if (!IsLoggedIn) result = DialogError("Not logged in to Facebook");
			else if (p.cancel_dialogs) result = new FBResult(Json(new { cancelled = true }));
			else if (to == null || to.Length == 0) result = DialogError("Nobody to send the request to");
			else
				foreach (string id in to)
					if (!p.friends.Exists(u => u.id == id) && (actionType != null || !p.invitable_friends.Exists(u => u.id == id)))
						result = DialogError(id + " is not among the player's friends");
			if (result == null)
			{
				var req = new FBRequest { id = p.NewId(), message = message, action_type = actionType == null ? null : actionType.ToString(),
					object_id = objectId, data = data, title = title, to = new List<string>(to) };
				p.sent_requests.Add(req);
				Save(p);
				result = new FBResult(Json(new { id = req.id }));
			}
			Answer(callback, result, "request \"" + message + "\" to " + (to == null ? "" : string.Join(",", to)));
		});
	}

	// The share dialog: the post goes to the player's feed.
	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
	                        string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
	                        string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
	                        FacebookDelegate callback = null)
	{
		SdkCallbacks.Later(delegate {
			FBProfile p = Profile();
			FBResult result;
			if (!IsLoggedIn) result = DialogError("Not logged in to Facebook");
			else if (p.cancel_dialogs) result = new FBResult(Json(new { cancelled = true }));
			else
			{
				var post = new FBPost { id = p.player.id + "_" + (p.next_id++), to = toId, link = link, name = linkName,
					caption = linkCaption, description = linkDescription, picture = picture, source = mediaSource,
					action_name = actionName, action_link = actionLink, reference = reference, properties = properties };
				p.feed.Add(post);
				Save(p);
				result = new FBResult(Json(new { id = post.id }));
			}
			Answer(callback, result, "feed \"" + linkName + "\"");
		});
	}

	// Host side (not the SDK's): serves https://graph.facebook.com/<id>/picture for people in the profile.
	public static void RegisterGraph()
	{
		WebHosts.Register(GraphUrl, delegate(string url, WWWForm form) {
			string[] parts = url.Substring(GraphUrl.Length).Split('?')[0].Trim('/').Split('/');
			FBProfile p = Profile();
			if (parts.Length == 2 && parts[1] == "picture" && p != null && p.Person(parts[0]) != null)
				return new WebReply { bytes = blankPicture, text = "" };
			return new WebReply { error = "404 Not Found", text = "" };
		});
	}

	// Host side (not the SDK's): forget FB.Init, as a new start of the app does (tests).
	public static void Reset()
	{
		IsInitialized = false;
		cached = null;
		cachedKey = null;
	}
}
