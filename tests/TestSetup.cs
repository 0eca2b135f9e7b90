using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A new phone for each test: an empty data folder, the stand-ins and the game's statics as at start,
// the player's scenes, and the Load scene shown.
static class Game
{
	public static string Data;

	public static void Start(string fbProfile = null, string levels = null)
	{
		// A fresh folder for every test, so saved data from the test before is never read.
		Data = Path.Combine(Path.GetTempPath(), "jfm-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
		// With no profile given, no fb_profile.json exists at all.
		if (fbProfile != null) File.WriteAllText(Path.Combine(Data, "fb_profile.json"), fbProfile);
		Environment.SetEnvironmentVariable("JFM_DATA", Data);
		Environment.SetEnvironmentVariable("JFM_SEED", "7");
		Host.Reset();
		FB.Reset();
		OnePF.OpenIAB.Reset();
		ChartboostSDK.Chartboost.Shown.Clear();
		GoogleMobileAds.Api.InterstitialAd.Shown.Clear();
		GoogleAnalyticsV3.Logged.Clear();
		PushNotificationsAndroid.Scheduled.Clear();
		GameServer.GServ.Register();
		// Base's statics as at start: zeroed (fields the type initializer does not set, like GamePhase, would keep what the
		// test before left), then the type initializer run again (TypeInitializer.Invoke does not run it a second time)
		foreach (FieldInfo f in typeof(Base).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		// skipVisibility true lets the emitted call reach Base's private type initializer, which
		// runs again on every call.
		var init = new DynamicMethod("BaseInit", null, Type.EmptyTypes, typeof(Base).Module, true);
		ILGenerator il = init.GetILGenerator();
		il.Emit(OpCodes.Call, typeof(Base).TypeInitializer);
		il.Emit(OpCodes.Ret);
		init.Invoke(null, null);
		Player.Scenes.Install(levels);
		Host.LoadScene("Load");
		// One second of game time lets the Load scene run its start before the test acts.
		Host.Run(1f);
	}

	// a tap as the player's "tap NAME" makes it, then a second of game time
	public static void Tap(string name)
	{
		Assert.True(Player.Program.Tap(name), "no " + name + " to tap");
		Host.Run(1f);
	}

	// a chain of board cells as the player's "chain a1 b1 c1" makes it, until the round waits again
	public static void Chain(params string[] cells)
	{
		Assert.True(Player.Program.Chain(cells), "no chain " + string.Join(" ", cells));
		// Waits until the round waits again rather than a fixed time, since falls and matches take
		// varying time.
		Player.Program.Settle();
	}

	// the project's levels as 'change' leaves them, written under that name; the file's path
	public static string Levels(string name, Action<JsonNode> change)
	{
		// Outside the per-test folder: a later call with the same name overwrites the file.
		string path = Path.Combine(Path.GetTempPath(), "jfm-tests", name + ".json");
		JsonNode d = JsonNode.Parse(File.ReadAllText(Player.Scenes.DefaultLevels));
		change(d);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, d.ToJsonString());
		return path;
	}

	// the project's levels made short, written once per name: every level 'moves' long, three fruits (apple, orange,
	// banana), a task of 3 apples, no walls, crystals or throws; 'level1Row3' the third row from the top of level 1
	public static string ShortLevels(string name, int moves, string level1Row3 = ". . . . . . .")
	{
		// The move count goes into the name, so short levels of different lengths never overwrite
		// each other.
		return Levels(name + "-" + moves, d =>
		{
			foreach (JsonNode l in d["levels"].AsArray())
			{
				JsonObject o = l.AsObject();
				foreach (string k in new[] { "walls", "crystals", "bossThrowsSet", "bossThrowsRand" }) o.Remove(k);
				o["type"] = "Simple"; o["moves"] = moves;
				o["chips"] = new JsonArray("apple", "orange", "banana");
				o["tasks"] = JsonNode.Parse(@"[{""task"": ""apple"", ""count"": 3}]");
				string plain = ". . . . . . .";
				// Only level 1 takes level1Row3; every other row beyond the first is plain.
				o["rows"] = new JsonArray("in in in in in in in", plain, (int)o["level"] == 1 ? level1Row3 : plain, plain, plain, plain, plain);
			}
		});
	}

	// the cells of three neighbouring plain chips of that fruit (1 apple, 2 orange, 3 banana) with no ice on them,
	// as the player names cells; null when the board has none
	public static string[] Three(int fruit)
	{
		Round r = Base.currentRound();
		Func<int, bool> ok = i => r.cells[i].curObjLayers[1] != null && r.cells[i].curObjLayers[2] == null
			&& r.cells[i].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSimple
			&& r.cells[i].curObjLayers[1].GetComponent<ChipBehaviour>().SubtypeChip == fruit;
		// Diagonal cells count as neighbours; a cell is never its own neighbour.
		Func<int, int, bool> near = (a, b) => a != b && Math.Abs(r.cells[a].row - r.cells[b].row) <= 1 && Math.Abs(r.cells[a].column - r.cells[b].column) <= 1;
		int n = r.cells.Length;
		for (int a = 0; a < n; a++)
			for (int b = 0; b < n; b++)
				for (int c = 0; c < n; c++)
					if (a != c && ok(a) && ok(b) && ok(c) && near(a, b) && near(b, c))
						return new[] { a, b, c }.Select(i => Player.GameData.NameOf(i, r.countColumns)).ToArray();
		return null;
	}
}
