// Stands in for the database of the game's server "gserv" (GServ.cs): <data folder>/gserv.json
// (Application.persistentDataPath). Seeding: write that file. Without it, the store starts with the values the game
// itself writes on its first run (DataController.createAdv*Xml, createAddParams...). Format (game id "2" = Juice Fruit
// Mania; every key optional):
// {
//   "ads":        {"2": {"1": "100,4,100", "2": "100,4,100", "3": "100,4,100"}},  // op 1: per ad place, "P,ops..,weights.."
//   "ads_self":   {"2": {"1": "1,100", "2": "1,100", "3": "1,100"}},              // op 12: own ads "game ids..,weights.."
//   "ad_urls":    {"1": ["market://details?id=...", "..."]},                      // op 13: store url per game id (index id-1)
//   "ad_banners": ["ad_candy.png"],                                               // op 14
//   "params":     {"2": {"adv_from_level": "5", "engagement_from_level": "10"}},  // op 18
//   "scores":     {"2": {"<fb id>": {"<level>": 1234}}},                          // ops 2/7 keep, 4 reads, 5/6 rank
//   "invites":    {"2": {"<fb id>": ["<name as Base.GetUnicodeString>", ...]}}    // op 23 keeps, 24 reads
// }
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServer
{
	public class GServStore
	{
		public Dictionary<string, Dictionary<string, string>> ads = new Dictionary<string, Dictionary<string, string>>();
		public Dictionary<string, Dictionary<string, string>> ads_self = new Dictionary<string, Dictionary<string, string>>();
		public Dictionary<string, List<string>> ad_urls = new Dictionary<string, List<string>>();
		public List<string> ad_banners = new List<string>();
		public Dictionary<string, Dictionary<string, string>> @params = new Dictionary<string, Dictionary<string, string>>();
		public Dictionary<string, Dictionary<string, Dictionary<string, int>>> scores = new Dictionary<string, Dictionary<string, Dictionary<string, int>>>();
		public Dictionary<string, Dictionary<string, List<string>>> invites = new Dictionary<string, Dictionary<string, List<string>>>();

		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true,
			ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Path { get { return System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "gserv.json"); } }

		public static GServStore Load()
		{
			string path = Path;
			if (!File.Exists(path)) FirstRun().Save();
			return JsonSerializer.Deserialize<GServStore>(File.ReadAllText(path), options);
		}

		// The game's own first-run values (DataController: Adv{n}.xml, AdvSelf{n}.xml, AdvUrl.xml, AdvBanners.xml,
		// AddParams.xml); the second store url is the game's own Play page (InterfaceController.createWebEnvironment).
		static GServStore FirstRun()
		{
			var s = new GServStore();
			s.ads["2"] = new Dictionary<string, string> { { "1", "100,4,100" }, { "2", "100,4,100" }, { "3", "100,4,100" } };
			s.ads_self["2"] = new Dictionary<string, string> { { "1", "1,100" }, { "2", "1,100" }, { "3", "1,100" } };
			s.ad_urls["1"] = new List<string> { "market://details?id=com.belvanor.candysplashmaniase",
			                                    "market://details?id=com.belvanor.juicefruitmania" };
			s.ad_banners.Add("ad_candy.png");
			s.@params["2"] = new Dictionary<string, string> { { "adv_from_level", "5" }, { "engagement_from_level", "10" } };
			return s;
		}

		public void Save() { File.WriteAllText(Path, JsonSerializer.Serialize(this, options)); }

		public string Get(Dictionary<string, Dictionary<string, string>> table, string game, string key)
		{
			Dictionary<string, string> row;
			string value;
			return table.TryGetValue(game, out row) && row.TryGetValue(key, out value) ? value : "";
		}

		static V Entry<V>(Dictionary<string, V> d, string key) where V : new()
		{
			V v;
			if (!d.TryGetValue(key, out v)) d[key] = v = new V();
			return v;
		}

		// kept: created when missing; read: an empty one when missing, not stored
		public Dictionary<string, int> Scores(string game, string fbid) { return Entry(Entry(scores, game), fbid); }
		public Dictionary<string, int> ScoresRead(string game, string fbid) { return Read(scores, game, fbid); }
		public List<string> Invited(string game, string fbid) { return Entry(Entry(invites, game), fbid); }
		public List<string> InvitedRead(string game, string fbid) { return Read(invites, game, fbid); }

		static V Read<V>(Dictionary<string, Dictionary<string, V>> d, string game, string fbid) where V : new()
		{
			Dictionary<string, V> row;
			V v;
			return d.TryGetValue(game, out row) && row.TryGetValue(fbid, out v) ? v : new V();
		}
	}
}
