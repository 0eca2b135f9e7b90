/*
 * Drives the game the way a player would, through Game and Host taps and frames. It checks the
 * economy by reading back the XML files the game saves in Game.Data and the text shown on the map
 * and menus. Helpers write saved state (coins, lives with a timestamp, scores, a searched
 * location) before the screen that reads it, and read counts and keys back from the same files.
 * Open, Child, Text and Shown find live objects by name, where clones carry the "(Clone)" suffix.
 * Play, Lose and Win run whole round steps and assert the phase each ends in, so the next taps
 * start from a known screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// Lives, coins, the store, boosters, locations with keys, chests and settings, played through the player on a new
// phone whose data folder holds the saved state a test needs (lives, coins, scores, locations).
public class EconomyTests
{
	// a new phone on the project's map with every level made short: 3 moves, 3 apples to collect, three fruits;
	// level 1 has a stone on b5 and an iced chip on f5
	static void StartEasy()
	{
		// Each level has exactly 3 moves, so Lose's three chains use up the moves, and Win's
		// single chain of three apples meets the goal.
		Game.Start(levels: Game.ShortLevels("easy-levels", 3, ". stone . . . ice ."));
	}

	/// <summary>
	/// Tests call these after Game.Start and before the screen that reads the file, so the written
	/// state is what the game loads there.
	/// </summary>
	static void Write(string file, string xml) { File.WriteAllText(Path.Combine(Game.Data, file), xml); }
	static XDocument Saved(string file) { return XDocument.Load(Path.Combine(Game.Data, file)); }
	/// <summary>
	/// Takes the first &lt;count&gt; element, the format these tests use for the lives, coin and
	/// booster files.
	/// </summary>
	static int Count(string file) { return int.Parse(Saved(file).Descendants("count").First().Value); }
	/// <summary>
	/// Reads the first element with that name in Locations.xml, which is location 2's value when
	/// Searching wrote the only record. After a search the tests expect keys to read "-1", and
	/// after a purchase "-2".
	/// </summary>
	static string Key(string name) { return Saved("Locations.xml").Descendants(name).First().Value; }

	/// <summary>
	/// Vv.xml is the file the tests read the coin total from.
	/// </summary>
	static void Coins(int n) { Write("Vv.xml", "<energy><count>" + n + "</count></energy>"); }
	static void Lives(int n, double minutesAgo = 0)
	{
		// The date is local time minus minutesAgo, written in the current culture's format, which
		// DateTime.Parse reads back in LivesComeBackAsTimePasses.
		Write("Energy.xml", "<energy><count>" + n + "</count><date>" + DateTime.Now.AddMinutes(-minutesAgo) + "</date></energy>");
	}
	static void Passed(int levels)
	{
		// Always writes 100 level entries: a score of 90 for levels 1 to levels and 0 for the
		// rest, so Passed(2) leaves level 3 as the next one.
		Write("Scores.xml", "<score><levels>" + string.Concat(Enumerable.Range(1, 100).Select(i => "<level>" + (i <= levels ? 90 : 0) + "</level>")) + "</levels></score>");
	}
	static void Searching(double minutesAgo)
	{
		// Writes a single record for location 2, with its search started minutesAgo and no key
		// found; 61 and 181 minutes are just past one and three hours.
		Write("Locations.xml", "<Locations><locationsData><LocationData><num>2</num><active>true</active><dateopen>" + DateTime.Now.AddMinutes(-minutesAgo)
			+ "</dateopen><key1>0</key1><key2>0</key2><key3>0</key3></LocationData></locationsData></Locations>");
	}

	/// <summary>
	/// Counts active clones with that name: 0 means closed and 1 means open once; a duplicate copy
	/// would fail an equality with 1.
	/// </summary>
	static int Open(string menu) { return Host.Objects.Count(g => g.activeInHierarchy && g.name == menu + "(Clone)"); }
	static GameObject Child(string parent, string name)
	{
		// Searches inactive children too and matches a plain or a cloned name; First throws if
		// nothing matches.
		return GameObject.Find(parent).GetComponentsInChildren<Transform>(true).First(t => t.name == name || t.name == name + "(Clone)").gameObject;
	}
	static string Text(string parent, string name) { return Child(parent, name).GetComponent<TextMesh>().text; }
	/// <summary>
	/// An object counts as hidden when its renderer is off, even while the object is active.
	/// </summary>
	static bool Shown(string parent, string name) { return Child(parent, name).renderer.enabled; }

	static string Chip(string cell)
	{
		Round r = Base.currentRound();
		// Layer 1 of a cell holds its chip, while the ice checks below read layer 2. CellOf turns
		// a name such as b5 into an index using the round's column count.
		GameObject g = r.cells[Player.GameData.CellOf(cell, r.countColumns)].curObjLayers[1];
		return g == null ? null : g.name.Replace("(Clone)", "");
	}

	/// <summary>
	/// Fails at once if the tap hits no cell, then lets the board settle before the next check.
	/// </summary>
	static void TapCell(string cell) { Assert.True(Player.Program.Tap(cell)); Player.Program.Settle(); }

	static void Play(int level)
	{
		// Taps the level on the map and then play in its details; settling waits until the round
		// takes input.
		Game.Tap("level" + level);
		Game.Tap("b_play");
		Player.Program.Settle();
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	// three chains of oranges or bananas: out of moves
	static void Lose()
	{
		// Each chain is three oranges, or three bananas when Three finds no orange chain and gives
		// null. Three chains spend all 3 moves.
		for (int i = 0; i < 3; i++) Game.Chain(Game.Three(2) ?? Game.Three(3));
		// Two seconds lets the last chain resolve and the out-of-moves menu open.
		Host.Run(2f);
		Assert.Equal(1, Open("m_out_of_moves"));
	}

	// the level won with three apples, then "next" on the complete menu and the map's animations
	static void Win(int level)
	{
		Play(level);
		Game.Chain(Game.Three(1));
		Host.Run(4f);
		Assert.Equal(Phases.MenuComplete, Base.GamePhase);
		Game.Tap("b_next");
		// Eight seconds covers the map's animations after next, such as a location or chest
		// opening.
		Host.Run(8f);
	}

	// ---------------------------------------------------------------- lives

	[Fact]
	public void ExitTakesALifeAndTheLivesMenuBuysARefill()
	{
		Game.Start();
		Game.Tap("b_play");
		Game.Tap("level1");
		Game.Tap("b_play");
		Game.Tap("b_pause");
		Game.Tap("b_quit_level");
		Game.Tap("b_exit");
		Assert.Equal("Menu", Application.loadedLevelName);
		// Quitting a started level costs one of the five lives, and the lives timer restarts just
		// under 15 minutes, hence "14:5".
		Assert.Equal(4, Count("Energy.xml"));
		Assert.Equal("4", Text("HudMapEnergy", "textEnergy"));
		Assert.StartsWith("14:5", Text("HudMapEnergy", "textTimerEnergy"));

		// With 20 coins the refill costs 12: lives go from 4 to 5, coins from 20 to 8, and the
		// energy menu gives way to its confirmation.
		Coins(20);
		Game.Tap("b_map_plus_lives");
		Assert.Equal(1, Open("m_energy"));
		Game.Tap("map_m_buylives");
		Assert.Equal(5, Count("Energy.xml"));
		Assert.Equal(8, Count("Vv.xml"));
		Assert.Equal("Full", Text("HudMapEnergy", "textTimerEnergy"));
		Assert.Equal("8", Text("HudMapCoins", "textCoins"));
		Assert.Equal(0, Open("m_energy"));
		Assert.Equal(1, Open("m_energy_added"));
		Host.SetOrientation(DeviceOrientation.LandscapeLeft);	// a turn while it is shown: closing still gives the map back
		Host.Run(1f);
		Game.Tap("b_close");
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	[Fact]
	public void ClosingTheFailedMenuAndReplayingEachTakeALife()
	{
		StartEasy();
		Game.Tap("b_play");
		Play(1);
		Lose();
		// Closing out of moves opens the failed menu, and closing that leaves 4 lives and returns
		// the map.
		Game.Tap("b_close");
		Assert.Equal(1, Open("m_failed"));
		Game.Tap("b_close");
		Assert.Equal(4, Count("Energy.xml"));
		Assert.Equal(Phases.WaitUser, Base.GamePhase);

		Play(1);
		Lose();
		Game.Tap("b_close");
		// Replay from the failed menu takes the next life, 4 to 3, and opens the level details
		// again.
		Game.Tap("b_reply");
		Host.Run(1f);
		Assert.Equal(3, Count("Energy.xml"));
		Assert.Equal("3", Text("HudMapEnergy", "textEnergy"));
		Assert.Equal(1, Open("m_level_details"));
	}

	[Theory]
	[InlineData(2, 31, 4)]		// a life per 15 minutes
	[InlineData(4, 120, 5)]		// never more than five
	public void LivesComeBackAsTimePasses(int lives, int minutesAgo, int now)
	{
		Game.Start();
		// Lives(2, 31): 31 minutes at one life per 15 adds two, so 2 becomes 4. Lives(4, 120)
		// would add eight, but the count stops at 5. In both cases the saved date must end within
		// a minute of now.
		Lives(lives, minutesAgo);
		Game.Tap("b_play");
		Host.Run(1f);
		Assert.Equal(now, Count("Energy.xml"));
		Assert.Equal(now.ToString(), Text("HudMapEnergy", "textEnergy"));
		Assert.True(DateTime.Now - DateTime.Parse(Saved("Energy.xml").Descendants("date").First().Value) < TimeSpan.FromMinutes(1));
	}

	[Fact]
	public void WithoutLivesPlayOpensTheLivesMenuAndTooFewCoinsTheStore()
	{
		Game.Start();
		Lives(0);
		Game.Tap("b_play");
		Game.Tap("level1");
		Game.Tap("b_play");
		// Play with no lives stays in the Menu scene and opens the lives menu instead of the
		// level.
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(1, Open("m_energy"));
		// The default 5 coins fall short of the refill's 12, so buying opens the store and changes
		// neither count.
		Game.Tap("map_m_buylives");
		Assert.Equal(1, Open("m_store"));
		Assert.Equal(0, Count("Energy.xml"));
		Assert.Equal(5, Count("Vv.xml"));
		Game.Tap("b_close");
		Assert.Equal(0, Open("m_store"));
		// Closing the store returns to the lives menu's phase, not to the map.
		Assert.Equal(Phases.Energy, Base.GamePhase);
	}

	// ---------------------------------------------------------------- coins and store

	[Fact]
	public void CoinsAreShownOnTheMapAndPayForFiveMoreMoves()
	{
		StartEasy();
		Coins(23);
		Game.Tap("b_play");
		Assert.Equal("23", Text("HudMapCoins", "textCoins"));
		Play(1);
		Lose();
		// With the 3 moves spent, five more cost 10 coins, 23 to 13, and the moves then read 5.
		Game.Tap("b_buy5moves");
		Assert.Equal(13, Count("Vv.xml"));
		Assert.Equal(5, Base.hudMoves().GetCountMoves());
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	[Fact]
	public void TheStoreAddsCoinsOnlyForAPaidPack()
	{
		Game.Start();
		Game.Tap("b_play");
		Game.Tap("b_map_plus_coins");
		Assert.Equal(Phases.Store, Base.GamePhase);
		// An unpaid pack adds nothing; SetPaid marks coins2 as paid, so only b_buy2 adds its 25
		// coins, 5 to 30.
		Game.Tap("b_buy1");
		Assert.Equal(5, Count("Vv.xml"));
		OnePF.OpenIAB.SetPaid("coins2");
		Game.Tap("b_buy2");
		Assert.Equal(5 + 25, Count("Vv.xml"));
		Assert.Equal("30", Text("HudMapCoins", "textCoins"));
		Game.Tap("b_close");
		Assert.Equal(0, Open("m_store"));
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	// ---------------------------------------------------------------- in-round boosters

	[Fact]
	public void ABoosterIsArmedByATapUsedByTheNextAndBoughtWhenNoneIsLeft()
	{
		StartEasy();
		Game.Tap("b_play");
		Play(1);
		// The booster tap only arms it; the next cell tap uses it, scoring 20 on a1 and leaving
		// the saved count at 0.
		Game.Tap("booster1");
		Assert.Equal(Phases.Booster1, Base.GamePhase);
		TapCell("a1");
		Assert.Equal(20, Base.hudTarget().GetScore());
		Assert.Equal(0, Count("Booster1.xml"));
		Assert.Equal("0", Text("booster1(Clone)", "text"));

		// With none left, the tap opens the booster's menu with a timer under 24 hours. Buying
		// with 5 coins opens the store, while 10 coins buy one for 6, leaving 4.
		Game.Tap("booster1");
		Assert.Equal(1, Open("m_booster1"));
		Assert.StartsWith("23:59:", Text("m_booster1(Clone)", "textTime"));
		Game.Tap("b_buy");
		Assert.Equal(1, Open("m_store"));
		Game.Tap("b_close");
		Coins(10);
		Game.Tap("b_buy");
		Assert.Equal(0, Open("m_booster1"));
		Assert.Equal(1, Count("Booster1.xml"));
		Assert.Equal(4, Count("Vv.xml"));
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	[Fact]
	public void EachInRoundBoosterDoesItsWork()
	{
		StartEasy();
		Game.Tap("b_play");
		Play(1);
		Game.Tap("booster6");
		// Booster 6 acts without a cell tap: 3 moves become 8.
		Assert.Equal(8, Base.hudMoves().GetCountMoves());

		// Picks the first of b1 to g1 whose chip differs from a1 so the swap is visible; First
		// throws if the whole row matches a1.
		string other = "bcdefg".Select(c => c + "1").First(c => Chip(c) != Chip("a1"));
		string a = Chip("a1"), b = Chip(other);
		// Booster 2 swaps the chips of the two tapped cells.
		Game.Tap("booster2");
		TapCell("a1");
		TapCell(other);
		Assert.Equal(b, Chip("a1"));
		Assert.Equal(a, Chip(other));

		// Booster 4 tapped on the stone at b5 removes every stone chip on the board.
		Game.Tap("booster4");
		TapCell("b5");
		Round r = Base.currentRound();
		Assert.DoesNotContain(r.cells, c => c.curObjLayers[1] != null && c.curObjLayers[1].GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipStone);

		int score = Base.hudTarget().GetScore();
		// Booster 3 on d4 adds 300 points. Boosters 2, 3, 4 and 6 were each used once, so each
		// saved count ends at 0.
		Game.Tap("booster3");
		TapCell("d4");
		Assert.Equal(score + 300, Base.hudTarget().GetScore());
		foreach (int n in new[] { 2, 3, 4, 6 }) Assert.Equal(0, Count("Booster" + n + ".xml"));
	}

	[Fact]
	public void ABoosterTappedOnAChipItCannotTakeIsNotSpent()
	{
		StartEasy();
		Game.Tap("b_play");
		Play(1);
		// Booster 1 on the stone and booster 4 on a plain chip leave the board, the phase and both
		// counts as they were.
		Game.Tap("booster1");
		TapCell("b5");
		Assert.Equal("stone", Chip("b5"));
		Game.Tap("booster4");
		TapCell("a1");
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
		Assert.Equal(1, Count("Booster1.xml"));
		Assert.Equal(1, Count("Booster4.xml"));

		// on an iced chip, booster 4 takes every iced chip
		Game.Tap("booster4");
		TapCell("f5");
		Assert.DoesNotContain(Base.currentRound().cells, c => c.curObjLayers[2] != null);
		Assert.Equal(0, Count("Booster4.xml"));
	}

	// ---------------------------------------------------------------- pre-level boosters

	[Fact]
	public void BoughtPreLevelBoostersAreMarkedAndStartTheRound()
	{
		StartEasy();
		Coins(20);
		Game.Tap("b_play");
		Game.Tap("level1");
		// Each pre-level booster is bought from its own menu and ticked. They cost 4, 5 and 6,
		// leaving 20 - 15 = 5 coins.
		for (int i = 1; i <= 3; i++)
		{
			Game.Tap("booster_lev" + i);
			Game.Tap("b_buy");
			Assert.True(Shown("booster_lev" + i + "(Clone)", "b_checkbox_on"));
		}
		Assert.Equal(20 - 4 - 5 - 6, Count("Vv.xml"));
		Game.Tap("b_play");
		Player.Program.Settle();
		// Chip names on the board, with empty cells as empty strings; the round must start with
		// the three bought chips and five extra moves, 3 + 5 = 8.
		string[] chips = Base.currentRound().cells.Select(c => c.curObjLayers[1] == null ? "" : c.curObjLayers[1].name).ToArray();
		Assert.Contains("hdin5(Clone)", chips);
		Assert.Contains("vdin6(Clone)", chips);
		Assert.Contains("sandwich(Clone)", chips);
		Assert.Equal(3 + 5, Base.hudMoves().GetCountMoves());
	}

	[Fact]
	public void TooFewCoinsForAPreLevelBoosterOpenTheStoreAndMarkNothing()
	{
		StartEasy();
		Game.Tap("b_play");
		Game.Tap("level1");
		// The default 5 coins cannot pay the 6 this booster costs. The store opens, closing it
		// returns to the booster menu and then to level details, with nothing ticked, no coins
		// spent and still 3 moves.
		Game.Tap("booster_lev3");
		Game.Tap("b_buy");
		Assert.Equal(1, Open("m_store"));
		Game.Tap("b_close");
		Assert.Equal(1, Open("m_booster_lev3"));
		Game.Tap("b_close");
		Assert.Equal(Phases.LevelDetails, Base.GamePhase);
		Assert.False(Shown("booster_lev3(Clone)", "b_checkbox_on"));
		Assert.Equal(5, Count("Vv.xml"));
		Game.Tap("b_play");
		Player.Program.Settle();
		Assert.Equal(3, Base.hudMoves().GetCountMoves());
	}

	// ---------------------------------------------------------------- locations

	[Fact]
	public void FinishingALocationOpensTheNextOnesKeysAndBoughtKeysOpenIt()
	{
		StartEasy();
		// With levels 1 and 2 passed, winning level 3 finishes the first location and opens
		// location 2's menu with no search started.
		Passed(2);
		Game.Tap("b_play");
		Win(3);
		Assert.Equal(1, Open("m_location"));
		Assert.Equal("false", Key("active"));
		Assert.Equal("0", Key("key1"));
		Assert.DoesNotContain("2099", Key("dateopen"));	// the key places stay open

		// Search starts a one-hour timer. Buying the keys with 12 coins spends them all and opens
		// location 2, key3 reading "-2"; after 6 seconds its clouds are gone and level 4 opens.
		Game.Tap("b_search");
		Assert.Equal("true", Key("active"));
		Assert.Equal("Searching...", Text("m_location(Clone)", "textRecharge"));
		Assert.StartsWith("00:59:", Text("m_location(Clone)", "textTime"));

		Coins(12);
		Game.Tap("b_buy");
		Assert.Equal(0, Count("Vv.xml"));
		Assert.Equal("opened", Key("active"));
		Assert.Equal("-2", Key("key3"));
		Host.Run(6f);
		Assert.Empty(Child("location2", "clouds").GetComponentsInChildren<MapCloud>());
		Game.Tap("level4");
		Assert.Equal("Level 4", Text("m_level_details(Clone)", "textLevel"));
	}

	[Fact]
	public void AnHourOfSearchFindsAKeyAndTheRestCostLess()
	{
		StartEasy();
		Passed(3);
		// A search started 61 minutes ago has found the first key by the time the map loads, and
		// the price falls from 12 to 8. Then 5 coins are too few, while 9 pay and leave 1.
		Searching(61);
		Game.Tap("b_play");
		Assert.Equal("-1", Key("key1"));
		Assert.Equal("0", Key("key2"));
		Game.Tap("location2");
		Assert.Equal("8", Text("m_location(Clone)", "price"));
		Game.Tap("b_buy");
		Assert.Equal(1, Open("m_store"));
		Assert.Equal(5, Count("Vv.xml"));
		Assert.Equal("0", Key("key2"));
		Game.Tap("b_close");
		Coins(9);
		Game.Tap("b_buy");
		Assert.Equal(1, Count("Vv.xml"));
		Assert.Equal("-2", Key("key2"));
	}

	[Fact]
	public void AnHourOfSearchEndedWithTheMapShownGivesTheKeyInTheLocationMenu()
	{
		StartEasy();
		Passed(3);
		Searching(30);
		Game.Tap("b_play");
		// The search was under an hour when the map loaded; moving its start back to 61 minutes
		// while the map is shown means the key is given when the location menu opens, still at
		// price 8.
		Searching(61);
		Game.Tap("location2");
		Assert.Equal("-1", Key("key1"));
		Assert.Equal("8", Text("m_location(Clone)", "price"));
	}

	[Fact]
	public void ThreeHoursOfSearchOpenTheLocationOnTheMap()
	{
		StartEasy();
		Passed(3);
		// After three hours the location opens on the map by itself, with its third key marked
		// "-1", and 6 seconds later its clouds are gone.
		Searching(181);
		Game.Tap("b_play");
		Host.Run(6f);
		Assert.Equal("opened", Key("active"));
		Assert.Equal("-1", Key("key3"));
		Assert.Empty(Child("location2", "clouds").GetComponentsInChildren<MapCloud>());
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	[Fact]
	public void AFirstLocationOpenedByKeysLeavesTheOthersSetUp()
	{
		// Makes the first location of the project's map need keys as well; the map must load with
		// no logged error and with location 2's first key place scaled to zero.
		Game.Start(levels: Game.Levels("first-location-keys", d => d["map"]["locations"][0]["keys"] = true));
		Game.Tap("b_play");
		Assert.Empty(Host.Errors);
		Assert.Equal(Vector3.zero, Child("location2", "key_place1").transform.localScale);
	}

	// ---------------------------------------------------------------- chests

	[Fact]
	public void PassingAChestsLevelOpensItOnTheMapWithItsMenu()
	{
		StartEasy();
		Passed(1);
		Game.Tap("b_play");
		Assert.NotEqual("chest_open", Child("chest1", "sprite").GetComponent<SpriteRenderer>().sprite.name);
		// With level 1 passed, Win(2) passes the level that holds chest 1: its sprite turns open
		// and its menu shows, and ok leads to level 3's details.
		Win(2);
		Assert.Equal("chest_open", Child("chest1", "sprite").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(1, Open("m_chest_booster1"));
		Game.Tap("b_ok");
		Host.Run(1f);
		Assert.Equal(0, Open("m_chest_booster1"));
		Assert.Equal("Level 3", Text("m_level_details(Clone)", "textLevel"));
	}

	// ---------------------------------------------------------------- settings

	[Fact]
	public void SettingsSwitchSoundAndMusicAndGoBackToTheLoadScreen()
	{
		Game.Start();
		Game.Tap("b_play");
		Game.Tap("b_settings");
		// The Facebook disconnect button is inactive while not logged in.
		Assert.False(Child("m_settings(Clone)", "fb_b_disconnect").activeSelf);
		// Each off button toggles. Music 0 stops the map music and a second tap sets 1 and plays
		// it again; the values persist across the Load scene, where the red line then marks only
		// sound as off.
		Game.Tap("b_music_off");
		Game.Tap("b_sound_off");
		Assert.Equal("0", Saved("Settings.xml").Descendants("music").First().Value);
		Assert.Equal("0", Saved("Settings.xml").Descendants("sound").First().Value);
		Assert.False(Child("GameController", "music_map").audio.isPlaying);
		Game.Tap("b_music_off");
		Assert.Equal("1", Saved("Settings.xml").Descendants("music").First().Value);
		Assert.True(Child("GameController", "music_map").audio.isPlaying);
		Game.Tap("b_mainmenu");
		Assert.Equal("Load", Application.loadedLevelName);
		Game.Tap("b_play");
		Game.Tap("b_settings");
		Assert.True(Shown("b_sound_off", "bb_redline"));
		Assert.False(Shown("b_music_off", "bb_redline"));
	}
}
