// Stand-in for the Unity engine (UnityEngine.dll): WWW and WWWForm. No request leaves this machine: a request goes
// to the handler registered in WebHosts (host side, not Unity's) with the longest matching URL prefix, and is done
// at the start of the next frame; without a handler it ends with error "no network".
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		public readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
		public void AddField(string fieldName, int i) { fields[fieldName] = i.ToString(); }
		public byte[] data
		{
			get
			{
				var parts = new List<string>();
				foreach (var kv in fields) parts.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value ?? ""));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}

	// host side: a stand-in server's answer
	public sealed class WebReply
	{
		public string text;
		public byte[] bytes;
		public string error;
		public Dictionary<string, string> headers = new Dictionary<string, string>();
	}

	// host side: the stand-in servers by URL prefix
	public static class WebHosts
	{
		static readonly Dictionary<string, Func<string, WWWForm, WebReply>> handlers = new Dictionary<string, Func<string, WWWForm, WebReply>>();

		public static void Register(string urlPrefix, Func<string, WWWForm, WebReply> handler) { handlers[urlPrefix] = handler; }

		internal static WebReply Answer(string url, WWWForm form)
		{
			string best = null;
			foreach (string p in handlers.Keys)
				if (url.StartsWith(p, StringComparison.Ordinal) && (best == null || p.Length > best.Length)) best = p;
			if (best == null) return new WebReply { error = "no network" };
			try { return handlers[best](url, form) ?? new WebReply { error = "empty reply" }; }
			catch (Exception e) { Debug.LogException(e); return new WebReply { error = "500 Internal Server Error" }; }
		}
	}

	public sealed class WWW : IDisposable
	{
		readonly WWWForm form;
		WebReply reply;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			this.form = form;
			Engine.web.Add(this);
		}

		internal void Complete()
		{
			if (reply != null) return;
			WebReply r = WebHosts.Answer(url, form);
			if (r.bytes == null) r.bytes = Encoding.UTF8.GetBytes(r.text ?? "");
			if (r.text == null) r.text = Encoding.UTF8.GetString(r.bytes);
			reply = r;
		}

		public string url { get; private set; }
		public bool isDone { get { return reply != null; } }
		public string error { get { return reply == null ? null : reply.error; } }
		public string text { get { return reply == null ? null : reply.text; } }
		public byte[] bytes { get { return reply == null ? null : reply.bytes; } }
		public Dictionary<string, string> responseHeaders
		{
			get { return reply == null ? new Dictionary<string, string>() : new Dictionary<string, string>(reply.headers); }
		}
		// a blank placeholder picture
		public Texture2D texture { get { return new Texture2D(64, 64) { name = url }; } }
		public void Dispose() { }
	}
}
