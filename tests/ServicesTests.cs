using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using ChartboostSDK;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

// Ads, analytics, push notifications, screen rotation and the engagement prompts, played through the player on a
// new phone whose levels are one move long: three apples win, any other chain runs out of moves.
public class ServicesTests
{
	static void Start()
	{
		Game.Start(levels: Game.ShortLevels("one-move-levels", 1));
	}

	static void Write(string file, string text) { File.WriteAllText(Path.Combine(Game.Data, file), text); }
	static string Saved(string file, string element) { return XDocument.Load(Path.Combine(Game.Data, file)).Descendants(element).First().Value; }
	static int Open(string menu) { return Host.Objects.Count(g => g.activeInHierarchy && g.name == menu + "(Clone)"); }
	static GameObject Find(string name) { return Host.Objects.First(g => g.activeInHierarchy && (g.name == name || g.name == name + "(Clone)")); }

	static void AddParams(int advFromLevel, int engagementFromLevel)
	{
		Write("AddParams.xml", "<AddParams><paramlist><AddParam><name>adv_from_level</name><value>" + advFromLevel + "</value></AddParam>"
			+ "<AddParam><name>engagement_from_level</name><value>" + engagementFromLevel + "</value></AddParam></paramlist></AddParams>");
	}

	static void Play(int level)
	{
		Game.Tap("level" + level);
		Game.Tap("b_play");
		Player.Program.Settle();
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	static void Win() { Game.Chain(Game.Three(1)); Host.Run(4f); Assert.Equal(Phases.MenuComplete, Base.GamePhase); }
	static void OutOfMoves() { Game.Chain(Game.Three(2) ?? Game.Three(3)); Host.Run(2f); Assert.Equal(1, Open("m_out_of_moves")); }
	static void Fail() { OutOfMoves(); Game.Tap("b_close"); Game.Tap("b_close"); Assert.Equal("Menu", Application.loadedLevelName); }
	static void Exit() { Game.Tap("b_pause"); Game.Tap("b_quit_level"); Game.Tap("b_exit"); Assert.Equal("Menu", Application.loadedLevelName); }

	// ---------------------------------------------------------------- ads

	// the server's ad config: "P,operators..,weights.." per place (1 complete, 2 failed, 3 exit), ads from level 0;
	// the phone's ad files dated hoursAgo
	static void AdServer(string complete, string failed, string exit, double hoursAgo)
	{
		Write("gserv.json", "{\"ads\": {\"2\": {\"1\": \"" + complete + "\", \"2\": \"" + failed + "\", \"3\": \"" + exit + "\"}},"
			+ " \"ads_self\": {\"2\": {\"1\": \"1,100\", \"2\": \"1,100\", \"3\": \"1,100\"}},"
			+ " \"ad_urls\": {\"1\": [\"market://details?id=candy\", \"market://details?id=juice\"]}, \"ad_banners\": [\"ad_candy.png\"],"
			+ " \"params\": {\"2\": {\"adv_from_level\": \"0\", \"engagement_from_level\": \"10\"}}}");
		for (int i = 1; i <= 3; i++) Write("Adv" + i + ".xml", "<adv><param>100,4,100</param><date>" + DateTime.Now.AddHours(-hoursAgo) + "</date></adv>");
	}

	[Fact]
	public void OwnAdAfterACompleteComesFromTheServerAndOpensItsUrl()
	{
		Start();
		AdServer("100,1,100", "100,4,100", "100,4,100", 5);
		Game.Tap("b_play");
		Play(1);
		// the round load found the ad files 5 hours old and took them again from the server
		Assert.Equal("100,1,100", Saved("Adv1.xml", "param"));
		Assert.Equal("1,100", Saved("AdvSelf1.xml", "param"));
		Assert.Equal("market://details?id=juice", XDocument.Load(Path.Combine(Game.Data, "AdvUrl.xml")).Descendants("url").Last().Value);
		Assert.Equal("ad_candy.png", Saved("AdvBanners.xml", "banner"));
		Assert.Equal("0", Saved("AddParams.xml", "value"));

		Win();
		Game.Tap("b_close");
		Host.Run(8f);	// the map's new-level animations are over
		Assert.Equal(1, Open("m_ads_our"));
		Assert.Equal("https://www.bridarel.com/ad_candy.png", Find("banner").renderer.material.mainTexture.name);
		Game.Tap("banner");
		Assert.Equal(new[] { "market://details?id=candy" }, Host.Opened);
		Assert.Equal(0, Open("m_ads_our"));
		Assert.Empty(Chartboost.Shown);
		Assert.Empty(InterstitialAd.Shown);
		// the map answers taps again
		Game.Tap("level2");
		Assert.Equal(1, Open("m_level_details"));
	}

	[Fact]
	public void NetworkAdsFollowTheConfigOnlyAboveItsLevelAndTheConfigRefreshesAfterFourHours()
	{
		Start();
		AdServer("100,4,100", "100,3,100", "100,4,100", 3);
		Game.Tap("b_play");
		Play(1);
		Exit();
		// 3 hours old: not taken again; the phone's own config shows ads above level 5 only
		Assert.Equal("100,4,100", Saved("Adv2.xml", "param"));
		Assert.Empty(InterstitialAd.Shown);

		AdServer("100,4,100", "100,3,100", "100,4,100", 4);
		Play(1);
		Assert.Equal("100,3,100", Saved("Adv2.xml", "param"));
		Fail();
		Assert.Equal(new[] { "interstitial Game Over" }, Chartboost.Shown);
		Play(1);
		Exit();
		Assert.Equal(new[] { "juicefruitmania-interstitial" }, InterstitialAd.Shown);
		Assert.Equal(new[] { "interstitial Game Over" }, Chartboost.Shown);
	}

	// the video twice at once: only the one cached plays
	static void WatchTwice(string place)
	{
		GameObject ads = GameObject.Find("AdsGameController");
		ads.SendMessage(place);
		ads.SendMessage(place);
		Host.Run(0.5f);
	}

	[Fact]
	public void RewardedVideoIsCachedOnEachMapAndRoundLoadAndPaysItsCoins()
	{
		Start();
		Game.Tap("b_play");
		WatchTwice("showRewardedVideoMainManu");
		Play(1);
		WatchTwice("showRewardedVideoGameScreen");
		Exit();
		WatchTwice("showRewardedVideoMainManu");
		Assert.Equal(new[] { "rewarded video Main Menu", "rewarded video Game Screen", "rewarded video Main Menu" }, Chartboost.Shown);
		Assert.Equal("35", Saved("Vv.xml", "count"));
	}

	// ---------------------------------------------------------------- analytics

	[Fact]
	public void LevelEventsAreLoggedAndAnOpenedLevelWithAScoreIsNoNews()
	{
		Start();
		Game.Tap("b_play");
		Play(1);
		OutOfMoves();
		Game.Tap("b_close");
		Game.Tap("b_reply");
		Host.Run(2f);
		Game.Tap("b_play");
		Win();
		Game.Tap("b_close");
		Host.Run(4f);
		Game.Tap("level1");
		Assert.Equal(1, Open("m_level_details"));
		Assert.Equal(new[] { "Achievement/Unlocked/Level_001/1", "Achievement/OutMovesLevel/Level_001/1", "Achievement/FailedLevel/Level_001/1",
			"Achievement/ReplayLevel/Level_001/1", "Achievement/Unlocked/Level_001/1", "Achievement/CompleteLevel/Level_001/1" },
			GoogleAnalyticsV3.Logged.Select(e => e.ToString()));
	}

	[Fact]
	public void BoughtAndUsedBoostersMovesAndLivesAreLoggedButNotWhatWasNotPaid()
	{
		Start();
		Write("Vv.xml", "<energy><count>15</count></energy>");
		Game.Tap("b_play");
		Play(1);
		Game.Tap("booster1");
		Assert.True(Player.Program.Tap("d4"));
		Player.Program.Settle();
		Game.Tap("booster1");	// none left: the booster menu
		Game.Tap("b_buy");	// 6 coins
		OutOfMoves();
		Game.Tap("b_buy5moves");	// 10 coins, 9 left: the store
		Assert.Equal(1, Open("m_store"));
		Game.Tap("b_close");
		Game.Tap("b_close");
		Game.Tap("b_close");
		Game.Tap("b_map_plus_lives");
		Write("Vv.xml", "<energy><count>12</count></energy>");
		Game.Tap("map_m_buylives");
		Assert.Equal(new[] { "InnapsUse/Booster_1/Level_001/1", "InnapsBuy/Booster_1/Level_001/1", "InnapsBuy/Lives/Level_001/1" },
			GoogleAnalyticsV3.Logged.Select(e => e.ToString()).Where(e => e.StartsWith("Innaps")));
	}

	// ---------------------------------------------------------------- push notifications

	[Fact]
	public void EachChangeOfLivesReschedulesTheRechargeNotificationUntilLivesAreFull()
	{
		Start();
		Game.Tap("b_play");
		Play(1);
		Exit();
		var n = Assert.Single(PushNotificationsAndroid.Scheduled);
		Assert.Equal("Your lives are now recharged. Enjoy!", n.message);
		Assert.Equal(15 * 60, n.seconds);
		Play(1);
		Fail();
		Assert.Equal(30 * 60, Assert.Single(PushNotificationsAndroid.Scheduled).seconds);
		Write("Vv.xml", "<energy><count>12</count></energy>");
		Game.Tap("b_map_plus_lives");
		Game.Tap("map_m_buylives");
		Assert.Equal("5", Saved("Energy.xml", "count"));
		Assert.Empty(PushNotificationsAndroid.Scheduled);
	}

	// ---------------------------------------------------------------- screen rotation

	[Fact]
	public void TurningTheDevicePlacesCamerasHudsMenusAndTheRound()
	{
		int first = 0, second = 0;
		InterfaceController.RotateAction a = () => first++;
		InterfaceController.RotateActionSecond b = () => second++;
		InterfaceController.OnRotate += a;
		InterfaceController.OnRotateSecond += b;
		try
		{
			Start();
			Game.Tap("b_play");
			first = second = 0;
			Host.SetOrientation(DeviceOrientation.LandscapeLeft);
			Host.Run(1f);
			Assert.Equal((1, 1), (first, second));
			Camera cam = Camera.main;
			Assert.Equal(720f / (1280f / 720f) / 2 / 100, cam.orthographicSize, 3);
			foreach (string hud in new[] { "hud_top_right", "HudMapEnergy", "HudMapCoins" })
				Assert.InRange(GameObject.Find(hud).transform.position.y - cam.transform.position.y, 1f, cam.orthographicSize);
			Game.Tap("level1");
			Assert.Equal(Base.cameraHight() / 11.36f, Find("m_level_details").transform.localScale.x, 3);

			Game.Tap("b_play");
			Player.Program.Settle();
			Assert.Equal(new Vector3(0.7f, 0, 0), Base.currentRound().transform.position);
			Assert.Equal(50f, GameObject.Find("hud_target_portrait").transform.position.x);
			Assert.InRange(GameObject.Find("hud_target_landscape").transform.position.x, -Base.cameraWidth() / 2 - 0.01f, 0);
			// each booster of the bar stands on the screen, and a touch at its pixel arms it
			Vector3[] boosters = Host.Objects.Where(g => g.activeInHierarchy && g.GetComponent<Booster>() != null).Select(g => Camera.main.WorldToScreenPoint(g.transform.position)).ToArray();
			Assert.Equal(5, boosters.Length);
			Assert.All(boosters, p => Assert.True(p.x > 0 && p.x < Screen.width && p.y > 0 && p.y < Screen.height));
			Vector3 b4 = Camera.main.WorldToScreenPoint(Find("booster4").transform.position);
			Player.Program.Run(FormattableString.Invariant($"drag {b4.x} {b4.y} {b4.x} {b4.y}"));
			Assert.Equal(Phases.Booster4, Base.GamePhase);
			Game.Tap("e5");
			Assert.Equal(Phases.WaitUser, Base.GamePhase);

			first = second = 0;
			Host.SetOrientation(DeviceOrientation.FaceUp);	// lying on the table: no turn
			Host.Run(1f);
			Assert.Equal((0, 0), (first, second));
			Host.SetOrientation(DeviceOrientation.Portrait);
			Host.Run(1f);
			Assert.Equal((1, 1), (first, second));
			Assert.Equal(new Vector3(0, -0.5f, 0), Base.currentRound().transform.position);
			Assert.Equal(50f, GameObject.Find("hud_target_landscape").transform.position.x);
			Assert.Equal(0f, GameObject.Find("hud_target_portrait").transform.position.x, 3);
			Assert.Empty(Host.Errors);
		}
		finally
		{
			InterfaceController.OnRotate -= a;
			InterfaceController.OnRotateSecond -= b;
		}
	}

	// ---------------------------------------------------------------- engagement prompts

	[Fact]
	public void RateUsComesOnTheMapOncePerSixHoursPastItsLevelAndOpensTheGamesUrl()
	{
		Start();
		AddParams(5, 1);
		Write("Scores.xml", "<score><levels>" + string.Concat(Enumerable.Range(1, 100).Select(i => "<level>" + (i == 1 ? 90 : 0) + "</level>")) + "</levels></score>");
		Write("AdvUrl.xml", "<adv><urls><url>market://details?id=candy</url><url>market://details?id=juice</url></urls></adv>");
		Write("Engagement.xml", "<engagement><param /><date>" + DateTime.Now.AddHours(-7) + "</date></engagement>");
		for (int i = 0; i < 3; i++) UnityEngine.Random.Range(0, 3);	// three draws of the seeded numbers bring the rate-us prompt next
		Game.Tap("b_play");
		Assert.Equal(1, Open("m_rate_us"));
		Game.Tap("b_rateus");
		Assert.Equal(new[] { "market://details?id=juice" }, Host.Opened);
		Assert.Equal(Phases.WaitUser, Base.GamePhase);

		Play(2);
		Exit();
		Assert.Equal(0, Open("m_rate_us"));
		Assert.Empty(Base.TasksPhasesQueue);
	}
}
