// Stands in for the game's own server "gserv" (the GameManager web API the code posts to at
// https://alrotrogames.com/serv/api/gserv (Base.SMGurl), https://bridarel.com/serv/api/gserv and
// https://api-host.example/serv/api/gserv). GServ.Register() answers them through WebHosts on this machine.
// Every request is a form with one field "paramstr": "<op>,<idGame>,..." (see Answer). The answer is the body
// Base.respDeserialize reads: {"resp":"<string>"} as application/json, or, with JFM_GSERV_FORMAT=xml,
// <getmodel xmlns="http://schemas.datacontract.org/2004/07/GameManager.Controllers"><resp>..</resp></getmodel>.
// Everything is answered from and kept in the store <data folder>/gserv.json (GServStore.cs).
// It also serves the own-ad banners the store lists, at https://www.bridarel.com/<banner> (Banner).
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace GameServer
{
	public static class GServ
	{
		public static readonly string[] Urls = {
			"https://alrotrogames.com/serv/api/gserv",
			"https://bridarel.com/serv/api/gserv",
			"https://api-host.example/serv/api/gserv" };

		public static void Register()
		{
			foreach (string url in Urls) WebHosts.Register(url, Handle);
			WebHosts.Register(BannerUrl, Banner);
		}

		// the own-ad banners (MenuAdsOur loads BannerUrl + a name of AdvBanners.xml): a blank picture for each name
		// the store lists (op 14), 404 for any other
		public const string BannerUrl = "https://www.bridarel.com/";

		static WebReply Banner(string url, WWWForm form)
		{
			string name = url.Substring(BannerUrl.Length);
			if (!GServStore.Load().ad_banners.Contains(name))
			{
				Debug.Log("[gserv] banner " + name + " -> 404 Not Found");
				return new WebReply { error = "404 Not Found", text = "" };
			}
			Debug.Log("[gserv] banner " + name);
			var reply = new WebReply { bytes = new byte[64 * 64 * 4] };
			reply.headers["CONTENT-TYPE"] = "image/png";
			return reply;
		}

		public static WebReply Handle(string url, WWWForm form)
		{
			string paramstr;
			if (form == null || !form.fields.TryGetValue("paramstr", out paramstr))
				return new WebReply { error = "400 Bad Request", text = "no paramstr" };
			GServStore store = GServStore.Load();
			string resp;
			try { resp = Answer(store, paramstr.Split(',')); }
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is OverflowException) { resp = null; }
			if (resp == null)
			{
				Debug.Log("[gserv] " + paramstr + " -> 400 Bad Request");
				return new WebReply { error = "400 Bad Request", text = "bad paramstr" };
			}
			store.Save();
			Debug.Log("[gserv] " + paramstr + " -> " + resp);
			return Reply(resp);
		}

		static WebReply Reply(string resp)
		{
			bool xml = Environment.GetEnvironmentVariable("JFM_GSERV_FORMAT") == "xml";
			string text = xml
				? "<getmodel xmlns=\"http://schemas.datacontract.org/2004/07/GameManager.Controllers\"><resp>"
				  + SecurityElement.Escape(resp) + "</resp></getmodel>"
				: JsonSerializer.Serialize(new { resp = resp });
			var reply = new WebReply { text = text, bytes = Encoding.UTF8.GetBytes(text) };
			reply.headers["CONTENT-TYPE"] = xml ? "application/xml; charset=utf-8" : "application/json; charset=utf-8";
			return reply;
		}

		static int HighestLevel(Dictionary<string, int> scores)
		{
			int best = 0;
			foreach (var kv in scores) if (kv.Value > 0) best = Math.Max(best, int.Parse(kv.Key));
			return best;
		}

		static void KeepScore(Dictionary<string, int> scores, int level, int score)
		{
			int old;
			scores.TryGetValue(level.ToString(), out old);
			if (score > old) scores[level.ToString()] = score;
		}

		// One operation; returns the resp string, or null for an op this server does not know.
		public static string Answer(GServStore store, string[] p)
		{
			string game = p.Length > 1 ? p[1] : "";
			switch (p[0])
			{
				case "1":  // 1,game,place -> ad config "P,op1..opk,w1..wk"
					return store.Get(store.ads, game, p[2]);
				case "12": // 12,game,place -> own ads "id1..idk,w1..wk"
					return store.Get(store.ads_self, game, p[2]);
				case "13": // 13,list -> store urls of the games, by game id
					List<string> urls;
					return store.ad_urls.TryGetValue(p[1], out urls) ? string.Join(",", urls) : "";
				case "14": // 14 -> own ad banners
					return string.Join(",", store.ad_banners);
				case "18": // 18,game -> "name:value,..."
					var pairs = new List<string>();
					Dictionary<string, string> prm;
					if (store.@params.TryGetValue(game, out prm)) foreach (var kv in prm) pairs.Add(kv.Key + ":" + kv.Value);
					return string.Join(",", pairs);
				case "2":  // 2,game,fbid,level,score -> keep the best score
					KeepScore(store.Scores(game, p[2]), int.Parse(p[3]), int.Parse(p[4]));
					return "true";
				case "4":  // 4,game,part,fbid -> the 100 scores of levels (part-1)*100+1 ..
				{
					int first = (int.Parse(p[2]) - 1) * 100;
					Dictionary<string, int> scores = store.ScoresRead(game, p[3]);
					var list = new List<string>();
					for (int i = 1; i <= 100; i++)
					{
						int s;
						scores.TryGetValue((first + i).ToString(), out s);
						list.Add(s.ToString());
					}
					return string.Join(",", list);
				}
				case "7":  // 7,game,part,fbid,s1..s100 -> keep the best of each
				{
					int first = (int.Parse(p[2]) - 1) * 100;
					Dictionary<string, int> scores = store.Scores(game, p[3]);
					for (int i = 4; i < p.Length; i++) KeepScore(scores, first + i - 3, int.Parse(p[i]));
					return "true";
				}
				case "5":  // 5,game,level,id1..idk,fbid -> the best of them on that level: "ids..,scores.."
				{
					string level = int.Parse(p[2]).ToString();
					var ranked = new List<KeyValuePair<string, int>>();
					for (int i = 3; i < p.Length; i++)
					{
						int s;
						if (p[i] != "" && !ranked.Exists(r => r.Key == p[i]) && store.ScoresRead(game, p[i]).TryGetValue(level, out s) && s > 0)
							ranked.Add(new KeyValuePair<string, int>(p[i], s));
					}
					ranked.Sort((a, b) => b.Value.CompareTo(a.Value));
					// the top list shows four places (FBMenuTopList fills 4 - count with invites)
					if (ranked.Count > 4) ranked.RemoveRange(4, ranked.Count - 4);
					var ids = ranked.ConvertAll(r => r.Key);
					ids.AddRange(ranked.ConvertAll(r => r.Value.ToString()));
					return string.Join(",", ids);
				}
				case "6":  // 6,game,part,fbid,id1..idk -> the highest level each friend passed: "ids..,levels.."
				{
					var ids = new List<string>();
					var levels = new List<string>();
					for (int i = 4; i < p.Length; i++)
					{
						int level = p[i] == "" || ids.Contains(p[i]) ? 0 : HighestLevel(store.ScoresRead(game, p[i]));
						if (level > 0) { ids.Add(p[i]); levels.Add(level.ToString()); }
					}
					ids.AddRange(levels);
					return string.Join(",", ids);
				}
				case "23": // 23,game,fbid,name1;name2.. -> remember whom the player invited
				{
					List<string> invited = store.Invited(game, p[2]);
					foreach (string name in p[3].Split(';')) if (name != "" && !invited.Contains(name)) invited.Add(name);
					return "true";
				}
				case "24": // 24,game,fbid,name1;name2.. -> "name1:0;name2:1" (1 = already invited)
				{
					List<string> invited = store.InvitedRead(game, p[2]);
					var marks = new List<string>();
					foreach (string name in p[3].Split(';')) marks.Add(name + ":" + (invited.Contains(name) ? 1 : 0));
					return string.Join(";", marks);
				}
			}
			return null;
		}
	}
}
