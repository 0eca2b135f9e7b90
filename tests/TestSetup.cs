using System;
using System.IO;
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
		Data = Path.Combine(Path.GetTempPath(), "jfm-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
		if (fbProfile != null) File.WriteAllText(Path.Combine(Data, "fb_profile.json"), fbProfile);
		Environment.SetEnvironmentVariable("JFM_DATA", Data);
		Host.Reset();
		UnityEngine.Random.seed = 7;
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
		var init = new DynamicMethod("BaseInit", null, Type.EmptyTypes, typeof(Base).Module, true);
		ILGenerator il = init.GetILGenerator();
		il.Emit(OpCodes.Call, typeof(Base).TypeInitializer);
		il.Emit(OpCodes.Ret);
		init.Invoke(null, null);
		Player.Scenes.Install(levels);
		Host.LoadScene("Load");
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
		Player.Program.Settle();
	}
}
