/*
 * Runs the Facebook features through player taps on a profile written as JSON into the data
 * folder. Each test checks three things: what the map and menus show, the sent requests, feed and
 * remaining requests as FBProfile.Load reads them back, and the server store that GServStore.Load
 * reads from gserv.json. Profile holds the player, two friends, two invitable friends and four
 * requests. With and string edits vary it per test, and Server seeds the store before the first
 * tap. Most tests log in on the load screen and then act on the map.
 */
using System;
using System.IO;
using System.Linq;
using Facebook;
using UnityEngine;
using Xunit;

// The Facebook features and the game's server, played through the player on a seeded Facebook profile
// (fb_profile.json) and server store (gserv.json) in the new phone's data folder.
public class FacebookTests
{
	/// <summary>
	/// The four requests are a life given, a life asked for, a key asked for and a key given, one
	/// of each kind the mail list shows.
	/// </summary>
	const string Profile = @"{""player"": {""id"": ""100001"", ""name"": ""Ann Smith""},
		""friends"": [{""id"": ""100002"", ""name"": ""Bob Brown""}, {""id"": ""100003"", ""name"": ""Dan Dale""}],
		""invitable_friends"": [{""id"": ""AVinv1"", ""name"": ""Cat Cole""}, {""id"": ""AVinv2"", ""name"": ""Eve East""}],
		""apprequests"": [
			{""from"": {""id"": ""100002"", ""name"": ""Bob Brown""}, ""message"": ""I give you life for beat a rounds""},
			{""from"": {""id"": ""100003"", ""name"": ""Dan Dale""}, ""message"": ""I need more lives for beat a rounds, help""},
			{""from"": {""id"": ""100002"", ""name"": ""Bob Brown""}, ""message"": ""I need key for open location, help""},
			{""from"": {""id"": ""100003"", ""name"": ""Dan Dale""}, ""message"": ""I give you key for open a location""}]}";

	// the profile with one more key in front of "player" (e.g. "refuse_login": true)
	static string With(string key) { return "{" + key + ", " + Profile.Substring(1); }

	static FBProfile Fb() { return FBProfile.Load(); }

	static void Server(string json) { File.WriteAllText(Path.Combine(Game.Data, "gserv.json"), json); }

	static GameServer.GServStore Store() { return GameServer.GServStore.Load(); }

	static string Sent(int i)
	{
		FBRequest r = Fb().sent_requests[i];
		// Formats as message > ids action object; an invite has an empty action and object, which
		// leaves the two trailing spaces expected in InvitedFriendsEarnCoinsOnlyWhenNew.
		return r.message + " > " + string.Join(",", r.to) + " " + r.action_type + " " + r.object_id;
	}

	static int Open(string menu) { return Host.Objects.Count(g => g.activeInHierarchy && g.name == menu + "(Clone)"); }

	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

	// the names shown in the rows of that kind, top to bottom (left to right)
	static string Rows(string row)
	{
		return string.Join(",", Host.Objects.Where(g => g.activeInHierarchy && g.name == "name" && g.transform.parent != null
			&& g.transform.parent.name == row + "(Clone)").Select(g => g.GetComponent<TextMesh>().text));
	}

	// the map level a portrait stands on
	static int Level(Component portrait)
	{
		// Matches the map round within 0.1 units of the portrait (squared distance under 0.01);
		// First throws if none stands there.
		return Host.Objects.Select(g => g.GetComponent<MapRound>())
			.First(m => m != null && (m.transform.position - portrait.transform.position).sqrMagnitude < 0.01f).numRound;
	}

	// logs in on the load screen and goes to the map (the invitations open there at once: closed)
	static void LogInAndPlay()
	{
		// Connect, confirm the connected menu, play, then close the invite menu that opens on the
		// map after login.
		Game.Tap("b_connect");
		Game.Tap("b_ok");
		Game.Tap("b_play");
		Game.Tap("b_close");
	}

	static void Lives(int count)
	{
		// Lives are saved with the current time, so none come back during the test.
		File.WriteAllText(Path.Combine(Game.Data, "Energy.xml"), "<energy><count>" + count + "</count><date>" + DateTime.Now + "</date></energy>");
	}

	const string Passed3 = @"""100001"": {""1"": 900, ""2"": 800, ""3"": 700}";

	[Fact]
	public void ConnectFromTheLoadScreenAndLogoutFromSettings()
	{
		Game.Start(Profile);
		Assert.True(Player.Program.Tap("b_connect"));
		bool connecting = false;
		// The connecting menu is up only for some frames, so 30 frames are polled and any frame
		// with it open counts.
		for (int i = 0; i < 30; i++) { Host.Frame(); connecting |= Open("m_connecting") == 1; }
		Assert.True(connecting);
		Assert.Equal(0, Open("m_connecting"));
		Assert.Equal(1, Open("m_connected"));
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("granted", Fb().permissions["user_friends"]);
		Game.Tap("b_ok");
		Game.Tap("b_play");
		Game.Tap("b_close");
		Game.Tap("b_settings");
		// Logging out shows the disconnected menu, and level details then show the top list's
		// logged-out form.
		Game.Tap("fb_b_disconnect");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(1, Open("m_disconnected"));
		Game.Tap("b_ok");
		Game.Tap("b_close");
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
		Game.Tap("level1");
		Assert.Equal(1, Open("toplist_off"));
	}

	[Fact]
	public void ARefusedLoginShowsOneDisconnectedMenuAndGivesTheMapBack()
	{
		Game.Start(With(@"""refuse_login"": true"));
		Game.Tap("b_play");
		Game.Tap("b_invitefriends");
		// The profile refuses login, so connecting from the invite menu leaves the player logged
		// out with one disconnected menu, and ok returns the map.
		Game.Tap("b_connect");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(1, Open("m_disconnected"));
		Game.Tap("b_ok");
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	[Fact]
	public void DeclinedFriendsAreAskedAgain()
	{
		Game.Start(With(@"""decline"": [""user_friends""]"));
		Game.Tap("b_connect");
		Game.Tap("b_ok");
		Game.Tap("b_play");
		Game.Tap("b_invitefriends");
		Assert.Equal(1, Open("m_permission_friends_off"));
		Assert.False(Base.isPermissionFriends);
		// Removing the decline from the saved profile lets the next connect grant user_friends and
		// fill the invite list.
		FBProfile p = Fb();
		p.decline.Clear();
		p.Save();
		Game.Tap("b_connect");
		Assert.True(Base.isPermissionFriends);
		Game.Tap("b_ok");
		Assert.Equal("Cat,Eve", Rows("fb_friend_row"));
	}

	[Fact]
	public void InvitedFriendsEarnCoinsOnlyWhenNew()
	{
		Game.Start(Profile);
		// The server already lists one of the two invitable friends as invited by the player. The
		// name goes through Base.GetUnicodeString and its backslashes are doubled so the JSON
		// stays valid.
		Server(@"{""invites"": {""2"": {""100001"": [""" + Base.GetUnicodeString("Eve East").Replace("\\", "\\\\") + @"""]}}}");
		Game.Tap("b_connect");
		Game.Tap("b_ok");
		Game.Tap("b_play");
		Assert.Equal("Cat,Eve", Rows("fb_friend_row"));
		// The invite menu is already open after login.
		Game.Tap("b_send");	// none ticked: nothing sent
		Assert.Equal(0, Open("m_earned_coins"));
		Game.Tap("b_invitefriends");
		Game.Tap("Cat");
		Game.Tap("Eve");
		// Of the two invited, only one is new, so 1 coin is earned, 5 to 6, and the store then
		// lists both.
		Game.Tap("b_send");
		Assert.Equal("you got free 1", Text("text_earned"));
		Game.Tap("b_ok");
		Assert.Equal("6", Text("textCoins"));
		Assert.Equal("Join to Juice Fruit Mania adventures with me > AVinv1,AVinv2  ", Sent(0));
		Assert.Equal(2, Store().invites["2"]["100001"].Count);
	}

	[Fact]
	public void ACancelledInviteDialogEarnsNothing()
	{
		Game.Start(With(@"""cancel_dialogs"": true"));
		Game.Tap("b_connect");
		Game.Tap("b_ok");
		Game.Tap("b_play");
		Game.Tap("Cat");
		// Dialogs are cancelled, so no request is recorded and coins stay at 5.
		Game.Tap("b_send");
		Assert.Equal("you got free 0", Text("text_earned"));
		Game.Tap("b_ok");
		Assert.Equal("5", Text("textCoins"));
		Assert.Empty(Fb().sent_requests);
	}

	static void GraphFails(bool fails)
	{
		FBProfile p = Fb();
		// Saved so the next friends or mail fetch the game makes sees the flag.
		p.graph_fails = fails;
		p.Save();
	}

	[Fact]
	public void AFailedFriendsOrMailRequestLeavesTheMenuToOpenAgain()
	{
		Game.Start(Profile);
		LogInAndPlay();
		// While fetches fail, each menu still opens and closes; once the flag is cleared both
		// fill: two invitable friends and four mail rows.
		GraphFails(true);
		Game.Tap("b_invitefriends");
		Assert.Equal(1, Open("m_invite"));
		Game.Tap("b_close");
		Game.Tap("b_mail");
		Assert.Equal(1, Open("m_mail"));
		Game.Tap("b_close");
		GraphFails(false);
		Game.Tap("b_invitefriends");
		Assert.Equal("Cat,Eve", Rows("fb_friend_row"));
		Game.Tap("b_close");
		Game.Tap("b_mail");
		Assert.Equal(4, GameObject.Find("rows_pivot").GetComponentsInChildren<FBMessageRow>().Length);
	}

	[Fact]
	public void AsksAndGiftsReachFriendsWithTheirTexts()
	{
		// Removes both invitable friends, so the send-lives rows come only from the friends list,
		// which must raise no error.
		Game.Start(Profile.Replace(@"{""id"": ""AVinv1"", ""name"": ""Cat Cole""}, {""id"": ""AVinv2"", ""name"": ""Eve East""}", ""));
		Server(@"{""scores"": {""2"": {" + Passed3 + "}}}");
		Lives(2);
		LogInAndPlay();
		Game.Tap("b_sendlives");
		Assert.Empty(Host.Errors);	// rows of friends who are not in the invitation list
		Assert.Equal("Bob,Dan", Rows("fb_friend_row"));
		// Checkboxes on friend rows start unticked.
		Assert.All(Host.Objects.Where(g => g.name == "b_checkbox_on" && g.transform.parent.name == "fb_friend_row(Clone)"),
			g => Assert.False(g.renderer.enabled));
		Game.Tap("Bob");
		Game.Tap("b_send");
		Game.Tap("b_map_plus_lives");
		Game.Tap("fb_b_askfriends");
		Game.Tap("b_select_all");
		Game.Tap("b_send");
		Game.Tap("location2");
		Game.Tap("b_askfriends");
		Game.Tap("Dan");
		Game.Tap("b_send");
		// The three requests are saved in tap order: a life given to one friend, a life asked of
		// both, and a key for location 2 asked of one.
		Assert.Equal("I give you life for beat a rounds > 100002 send life", Sent(0));
		Assert.Equal("I need more lives for beat a rounds, help > 100002,100003 askfor life", Sent(1));
		Assert.Equal("I need key for open location, help > 100003 askfor key", Sent(2));
	}

	[Fact]
	public void MailIsListedByKindAndAcceptingAddsLivesKeysAndReplies()
	{
		// the game's own invite among them is no mail
		const string invite = @"{""from"": {""id"": ""100003"", ""name"": ""Dan Dale""}, ""message"": ""Join to Juice Fruit Mania adventures with me""}";
		// Inserts the game's invite after the first request, the only one ending in rounds"},. The
		// map then counts 5 requests, while the mail list has one row per kind.
		Game.Start(Profile.Replace("rounds\"},", "rounds\"}, " + invite + ","));
		Server(@"{""scores"": {""2"": {" + Passed3 + "}}}");
		Lives(2);
		LogInAndPlay();
		Assert.Equal("5", Text("mail_text"));
		Game.Tap("b_mail");
		Assert.Equal("fb_message_send,fb_message_ask,fb_message_ask_key,fb_message_send_key",
			string.Join(",", GameObject.Find("rows_pivot").GetComponentsInChildren<FBMessageRow>().Select(r => r.name.Replace("(Clone)", ""))));
		// The given life raises lives from 2 to 3, the given key fills location 2's first key
		// place with the giver's id, and each ask is answered with a matching gift; only the
		// invite remains.
		Game.Tap("b_acceptall");
		Assert.Equal(3, Base.count_energy);
		Base.dataController().GetLocation(2, d => Assert.Equal("100003,0,0", d.location_key1 + "," + d.location_key2 + "," + d.location_key3));
		Assert.Equal("I give you life for beat a rounds > 100003 send life", Sent(0));
		Assert.Equal("I give you key for open a location > 100002 send key", Sent(1));
		Assert.Equal("Join to Juice Fruit Mania adventures with me", Fb().apprequests.Single().message);
		Assert.Equal("", Text("mail_text"));
	}

	[Fact]
	public void AFriendsSecondKeyTakesNoSecondPlace()
	{
		const string key = @"{""from"": {""id"": ""100003"", ""name"": ""Dan Dale""}, ""message"": ""I give you key for open a location""}";
		// Keeps the profile up to its requests and replaces them with the same key gift twice;
		// accepting both must fill only the first key place.
		Game.Start(Profile.Substring(0, Profile.IndexOf(@"""apprequests""")) + @"""apprequests"": [" + key + "," + key + "]}");
		Server(@"{""scores"": {""2"": {" + Passed3 + "}}}");
		LogInAndPlay();
		Game.Tap("b_mail");
		Game.Tap("b_acceptall");
		Base.dataController().GetLocation(2, d => Assert.Equal("100003,0,0", d.location_key1 + "," + d.location_key2 + "," + d.location_key3));
	}

	[Fact]
	public void TopListsRankFriendsByServerScoreAndTheHeartSendsALife()
	{
		Game.Start(Profile);
		// Friend 100002 passed levels 1 and 2 and stands on level 3, friend 100003 passed level 1
		// and stands on level 2; level 1's list ranks 1500, the player's 900, then 300.
		Server(@"{""scores"": {""2"": {""100001"": {""1"": 900}, ""100002"": {""1"": 1500, ""2"": 600}, ""100003"": {""1"": 300}}}}");
		LogInAndPlay();
		// Each portrait's numRow indexes Base.topfriendLevelId, which gives the friend's id.
		Assert.Equal("100002 at 3,100003 at 2", string.Join(",", Host.Objects.Select(g => g.GetComponent<FBFriendTopLevelPortrait>())
			.Where(f => f != null).Select(f => Base.topfriendLevelId[f.numRow] + " at " + Level(f))));
		Game.Tap("level1");
		Assert.Equal("Bob,me,Dan", Rows("fb_top_row"));
		Assert.Equal(1, Open("fb_top_row_invite"));
		Game.Tap("me");	// the player's own row has no heart to give
		Game.Tap("Bob");
		Game.Tap("b_share");	// no share from the level details
		// Only the heart on the friend's row sent anything, and nothing reached the feed.
		Assert.Equal(new[] { "I give you life for beat a rounds > 100002 send life" }, Enumerable.Range(0, Fb().sent_requests.Count).Select(Sent));
		Assert.Empty(Fb().feed);
	}

	[Fact]
	public void ScoresSyncOnLoginKeepingTheHigherOnes()
	{
		Game.Start(Profile);
		Server(@"{""scores"": {""2"": {""100001"": {""1"": 100, ""2"": 2000}}}}");
		// The server has 100 for level 1 and 2000 for level 2, the phone 840 for level 1. After
		// login each side keeps the higher: the phone reads 840 and 2000, and the server's level 1
		// becomes 840.
		Base.dataController().SetScoreXml(1, 840);
		Game.Tap("b_connect");
		Assert.Equal(840, Base.dataController().GetScoreXml(1));
		Assert.Equal(2000, Base.dataController().GetScoreXml(2));
		Assert.Equal(840, Store().scores["2"]["100001"]["1"]);
	}

	[Fact]
	public void ACompletedLevelIsSentAndShared()
	{
		Game.Start(Profile);
		LogInAndPlay();
		Game.Tap("level1");
		Game.Tap("b_play");
		// Up to 20 moves while the round takes input: an apple chain of three or more when there
		// is one, else the longest orange, banana or grape chain.
		for (int i = 0; i < 20 && Base.GamePhase == Phases.WaitUser; i++)
		{
			string[] chain = Longest(Base.currentRound(), 1);
			Game.Chain(chain.Length >= 3 ? chain : new[] { 2, 3, 4 }.Select(f => Longest(Base.currentRound(), f)).OrderBy(c => -c.Length).First());
		}
		// Ten seconds lets the round end and the complete menu open; its score must match the
		// server's, with the player alone in the top list.
		Host.Run(10f);
		Assert.Equal(1, Open("m_complete"));
		int score = int.Parse(Text("text_score"));
		Assert.Equal(score, Store().scores["2"]["100001"]["1"]);
		Assert.Equal("me", Rows("fb_top_row"));
		Game.Tap("b_share");
		FBPost post = Fb().feed.Single();
		Assert.Equal("Level 1 Complete!", post.name);
		Assert.Contains("with a score of " + score, post.description);
	}

	// the longest chain of one fruit (1 apple, 2 orange, 3 banana, 4 grape) on the board (at most 8), as cell names
	static string[] Longest(Round r, int fruit)
	{
		// Depth-first search over chains of adjacent cells, diagonals included, using each cell
		// once per chain; best keeps the longest so far.
		int[] best = new int[0];
		Action<int[]> grow = null;
		grow = path =>
		{
			if (path.Length > best.Length) best = path;
			// Once a chain of eight is found, every later call returns at once, which ends the
			// search.
			if (best.Length >= 8) return;
			Cell last = r.cells[path[path.Length - 1]];
			for (int c = 0; c < r.cells.Length; c++)
				if (!path.Contains(c) && Is(r, c, fruit) && Math.Abs(r.cells[c].row - last.row) <= 1 && Math.Abs(r.cells[c].column - last.column) <= 1)
					grow(path.Concat(new[] { c }).ToArray());
		};
		for (int c = 0; c < r.cells.Length; c++) if (Is(r, c, fruit)) grow(new[] { c });
		// The column letter comes from the remainder and the row number from the quotient plus
		// one; with 7 columns, index 9 is c2.
		return best.Select(c => ((char)('a' + c % r.countColumns)).ToString() + (c / r.countColumns + 1)).ToArray();
	}

	static bool Is(Round r, int c, int fruit)
	{
		// Only simple chips count, matched by subtype number; empty cells and other chips never
		// join a chain.
		GameObject chip = r.cells[c].curObjLayers[1];
		return chip != null && chip.GetComponent<ChipSimple>() != null && chip.GetComponent<ChipBehaviour>().SubtypeChip == fruit;
	}
}
