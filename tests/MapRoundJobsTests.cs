using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// A level played from the map, as the player plays it: the map from the saved scores, the level's details, the
// round won (complete menu, score saved, next level) or lost (out of moves, failed menu), and the pause menu.
public class MapRoundJobsTests
{
	static string levels;

	// four short levels of apples and oranges on a 5x5 board; stars at 50, 100 and out of reach; level 2 wants 3 apples
	// and 30 oranges in 2 moves, level 3 is a Scores level
	static void Start(params int[] scores)
	{
		if (levels == null)
		{
			string rows = @"""rows"": [""in in in in in"", "". . . . ."", "". . . . ."", "". . . . ."", "". . . . .""]";
			Func<int, string, int, string, string> level = (n, type, moves, tasks) => @"{""level"": " + n + @", ""type"": """ + type + @""", ""moves"": " + moves
				+ @", ""stars"": [50, 100, 100000], ""chips"": [""apple"", ""orange""], ""tasks"": [" + tasks + @"], ""boosters"": [1, 2], ""boostersLev"": [1, 2, 3], " + rows + "}";
			string apples = @"{""task"": ""apple"", ""count"": 3}";
			levels = Path.Combine(Path.GetTempPath(), "jfm-tests", "map-round-levels.json");
			Directory.CreateDirectory(Path.GetDirectoryName(levels));
			File.WriteAllText(levels, @"{""map"": {""widthMap"": 720, ""begin"": [0, -7], ""end"": [0, 21], ""chests"": [],
				""locations"": [{""number"": 1, ""name"": ""Orchard"", ""startRound"": 1, ""endRound"": 4, ""keys"": false, ""position"": [0, 0]}],
				""rounds"": [{""level"": 1, ""position"": [-1.2, -3]}, {""level"": 2, ""position"": [1.2, 0]}, {""level"": 3, ""position"": [-1.2, 3]}, {""level"": 4, ""position"": [1.2, 12]}]},
				""levels"": [" + level(1, "Simple", 3, apples) + ", " + level(2, "Simple", 2, apples + @", {""task"": ""orange"", ""count"": 30}") + ", "
				+ level(3, "Scores", 3, @"{""task"": ""scores"", ""count"": 50}") + ", " + level(4, "Simple", 3, apples) + "]}");
		}
		Game.Start(levels: levels);
		File.WriteAllText(Path.Combine(Game.Data, "Scores.xml"), "<score><levels>"
			+ string.Concat(Enumerable.Range(0, 100).Select(i => "<level>" + (i < scores.Length ? scores[i] : 0) + "</level>")) + "</levels></score>");
	}

	static XDocument Saved(string file) { return XDocument.Load(Path.Combine(Game.Data, file)); }
	static int Score(int level) { return int.Parse(Saved("Scores.xml").Descendants("level").ElementAt(level - 1).Value); }
	static GameObject Menu(string name) { return Host.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name + "(Clone)"); }
	static GameObject Child(GameObject g, string name) { return g.GetComponentsInChildren<Transform>(true).First(t => t.name == name || t.name == name + "(Clone)").gameObject; }
	static string Text(GameObject g, string name) { return Child(g, name).GetComponent<TextMesh>().text; }
	static string[] Clones(GameObject menu) { return menu.transform.Cast<Transform>().Select(t => t.name).Where(n => n.EndsWith("(Clone)") && !n.StartsWith("toplist")).Select(n => n.Replace("(Clone)", "")).ToArray(); }
	static int Stars(GameObject g, string prefix)
	{
		return Enumerable.Range(1, 3).Select(i => Child(g, prefix + i)).Count(s => s.renderer.enabled && s.transform.localScale.x > 0.5f);
	}
	static GameObject MapLevel(int n) { return Base.map().GetMapRound(n); }
	static string Mark(int n) { return MapLevel(n).GetComponent<SpriteRenderer>().sprite.name; }
	static bool PortraitAt(int n) { return (Base.map().portraitMe.portrait.transform.position - MapLevel(n).transform.position).magnitude < 0.01f; }
	static bool Playing(string music) { return Child(GameObject.Find("GameController"), music).audio.isPlaying; }

	static void Play(int level)
	{
		Game.Tap("level" + level);
		Game.Tap("b_play");
		Player.Program.Settle();
		Assert.Equal("Round", Application.loadedLevelName);
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	// level 1 won with three apples: the cat, then the complete menu
	static GameObject Win()
	{
		Play(1);
		Game.Chain(Game.Three(1));
		Assert.Equal(Phases.Complete, Base.GamePhase);
		Assert.NotNull(Menu("cat_win"));
		Host.Run(3f);
		return Menu("m_complete");
	}

	[Fact]
	public void PlayOpensTheMapWithTheSavedStarsTheOpenLevelsAndThePortrait()
	{
		Start(100, 50);
		Game.Tap("b_play");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
		Assert.Equal(new[] { 2, 1, 0, 0 }, Enumerable.Range(1, 4).Select(n => Stars(MapLevel(n), "round_star")));
		// the highest open level (a Scores level) is marked as the current one, the next is not open
		Assert.Equal(new[] { "map_round_on", "map_round_on", "map_round_active", "map_round_off" }, Enumerable.Range(1, 4).Select(Mark));
		Assert.True(PortraitAt(3));

		float y = Camera.main.transform.position.y;
		Player.Program.Run("drag 360 900 360 300");
		Assert.Equal(7.2f, Camera.main.transform.position.y - y, 3);
		Host.Run(1f);
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	[Fact]
	public void AnOpenLevelShowsItsDetailsAndPlaysALockedOneDoesNotOpen()
	{
		Start(100);
		Game.Tap("b_play");
		Game.Tap("level3");
		Assert.Null(Menu("m_level_details"));
		Assert.Equal(Phases.WaitUser, Base.GamePhase);

		Game.Tap("level1");
		GameObject details = Menu("m_level_details");
		Assert.Equal("Level 1", Text(details, "textLevel"));
		Assert.Equal(2, Stars(details, "star"));
		Assert.Equal(new[] { "task_apple", "booster_lev1", "booster_lev2", "booster_lev3" }, Clones(details));
		Game.Tap("b_close");
		Assert.Null(Menu("m_level_details"));
		Assert.Equal(Phases.WaitUser, Base.GamePhase);

		Game.Tap("level2");
		details = Menu("m_level_details");
		Assert.Equal("Level 2", Text(details, "textLevel"));
		Assert.Equal(0, Stars(details, "star"));
		Assert.Equal(new[] { "task_apple", "task_orange" }, Clones(details).Take(2));
		Game.Tap("b_play");
		Assert.Equal("Round", Application.loadedLevelName);
		Assert.Equal(2, Base.curRound);
		Assert.Equal("round2", Base.currentRound().name.Replace("(Clone)", ""));
	}

	[Fact]
	public void AWonLevelSavesItsScoreAndNextReplayAndCloseReturnToTheMap()
	{
		Start();
		Game.Tap("b_play");
		GameObject complete = Win();
		int score = int.Parse(Text(GameObject.Find("Hud_moves"), "scorestext"));
		Assert.Equal(60, score);
		Assert.Equal(score.ToString(), Text(complete, "text_score"));
		Assert.Equal("Level 1", Text(complete, "textLevel"));
		int stars = 1;
		Assert.Equal(stars, Stars(complete, "star"));
		Assert.Equal(score, Score(1));

		// next: the map opens level 2, the portrait walks there, then level 2's details open
		Game.Tap("b_next");
		Assert.Equal("Menu", Application.loadedLevelName);
		Host.Run(6f);
		Assert.Equal(stars, Stars(MapLevel(1), "round_star"));
		Assert.Equal("map_round_active", Mark(2));
		Assert.True(PortraitAt(2));
		Assert.Equal("Level 2", Text(Menu("m_level_details"), "textLevel"));

		// replay: back on the map with the same level's details; close: the map waits
		Game.Tap("b_close");
		Win();
		Game.Tap("b_replay");
		Host.Run(1f);
		Assert.Equal("Level 1", Text(Menu("m_level_details"), "textLevel"));
		Assert.True(PortraitAt(2));
		Game.Tap("b_play");
		Player.Program.Settle();
		Game.Chain(Game.Three(1));
		Host.Run(3f);
		Game.Tap("b_close");
		Host.Run(2f);
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Null(Menu("m_level_details"));
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	[Fact]
	public void AReplayForLessKeepsTheBestScoreAndItsStars()
	{
		Start(150);
		Game.Tap("b_play");
		Win();
		Assert.Equal(150, Score(1));
		Game.Tap("b_close");
		Host.Run(2f);
		Assert.Equal(2, Stars(MapLevel(1), "round_star"));
	}

	[Fact]
	public void OutOfMovesOffersMovesAndThenTheFailedMenuShowsEachTask()
	{
		Start(100);
		Game.Tap("b_play");
		Play(2);
		Game.Chain(Game.Three(1));
		Game.Chain(Game.Three(2));
		GameObject offer = Menu("m_out_of_moves");
		Assert.Equal(Phases.OutOfMoves, Base.GamePhase);

		// 5 coins, the moves cost 10: the store opens over the offer
		Game.Tap("b_buy5moves");
		Assert.NotNull(Menu("m_store"));
		Assert.Equal(0, Base.hudMoves().GetCountMoves());
		Game.Tap("b_close");
		Assert.Null(Menu("m_store"));
		Assert.NotNull(offer);

		Game.Tap("b_close");
		GameObject failed = Menu("m_failed");
		Assert.Equal("Level 2", Text(failed, "textLevel"));
		Assert.Equal("3/3", Text(Child(failed, "task_count_complete_text"), "text"));
		Assert.Equal("3/30", Text(Child(failed, "task_count_failed_text"), "text"));
		Game.Tap("b_close");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal("4", Saved("Energy.xml").Descendants("count").First().Value);
	}

	[Fact]
	public void PauseSwitchesSoundAndMusicAndQuittingTakesALife()
	{
		Start();
		Game.Tap("b_play");
		Play(1);
		Assert.True(Playing("music_round"));
		Game.Tap("b_pause");
		Assert.Equal(Phases.Pause, Base.GamePhase);
		Game.Tap("b_back_to_game");
		Assert.Null(Menu("m_pause"));
		Assert.Equal(Phases.WaitUser, Base.GamePhase);

		Game.Tap("b_pause");
		Game.Tap("b_music_off");
		Game.Tap("b_sound_off");
		Assert.False(Playing("music_round"));
		Assert.Equal("0", Saved("Settings.xml").Descendants("music").First().Value);
		Assert.Equal("0", Saved("Settings.xml").Descendants("sound").First().Value);

		// the exit menu: close keeps the pause, exit takes a life
		Game.Tap("b_quit_level");
		Game.Tap("b_close");
		Assert.Null(Menu("m_exit"));
		Assert.NotNull(Menu("m_pause"));
		Game.Tap("b_quit_level");
		Game.Tap("b_exit");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal("4", Saved("Energy.xml").Descendants("count").First().Value);
		Assert.False(Playing("music_map"));

		// music stays off in the next round until switched on again
		Play(1);
		Assert.False(Playing("music_round"));
		Game.Tap("b_pause");
		Assert.True(Child(Child(Menu("m_pause"), "b_music_off"), "bb_redline").renderer.enabled);
		Game.Tap("b_music_off");
		Assert.True(Playing("music_round"));
		Assert.Equal("1", Saved("Settings.xml").Descendants("music").First().Value);
	}
}
