// The prefabs the scripts' public fields name, built in code with blank placeholder art: menus with the children,
// tags and colliders their scripts use, chips, specials, obstacles, cell backs, lines, task icons, boosters,
// portraits, the cat and the dragon, particles; and one Round prefab per level of the level file.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Builds every prefab once, at construction, and keeps each under the name of its parentless
	/// root object; rounds are built last because their cells, tasks, walls and boosters look up
	/// the chips and icons built before them.
	/// </summary>
	public class Prefabs
	{
		/// <summary>
		/// Keyed by each root object's name. Root writes through the indexer, so a second root with
		/// the same name replaces the earlier entry.
		/// </summary>
		public readonly Dictionary<string, GameObject> all = new Dictionary<string, GameObject>();
		public readonly HashSet<string> menus = new HashSet<string>();
		/// <summary>
		/// One Round object per level of the file, sorted by ascending level number.
		/// </summary>
		public GameObject[] rounds;
		GameData data;

		/// <summary>
		/// Throws KeyNotFoundException for a name no root was built under.
		/// </summary>
		public GameObject this[string name] { get { return all[name]; } }

		public static readonly string[] Fruits = { "apple", "orange", "banana", "grape", "kiwi", "plum" };

		public Prefabs(GameData data)
		{
			this.data = data;
			// Building is true only while BuildAll runs, and the finally resets it even when a bad
			// spec or level throws. Host.Prefab runs afterwards on every root, once the whole set
			// and its cross references exist.
			Host.Building = true;
			try { BuildAll(); }
			finally { Host.Building = false; }
			foreach (GameObject g in all.Values) Host.Prefab(g);
		}

		/// <summary>
		/// Unity's overloaded == makes a destroyed object compare equal to null, so this turns
		/// false once the first stored root is destroyed. It is also false when nothing was stored.
		/// </summary>
		public bool Alive { get { return all.Count > 0 && all.Values.First() != null; } }

		GameObject Root(string name)
		{
			// A parentless object at the origin, registered in all under its own name.
			GameObject g = B.Obj(name, null);
			all[name] = g;
			return g;
		}

		// ---------------------------------------------------------------- menus
		// spec: "kind path[=text][@x,y]"; kinds: obj, spr, txt, btn, mesh, pivot (a button pivot: Animator
		// "StateButton" with a click clip ending in ClickAnimEnd, and MenuButton sending OnClickedEnd to the menu)
		GameObject Menu<T>(string name, string tag, params string[] spec) where T : Component
		{
			// Order: the back sprite first, then the script through B.Add, so its serialized
			// fields get defaults, then the spec children. A null tag leaves Unity's default tag.
			GameObject root = Root(name);
			if (tag != null) root.tag = tag;
			B.Spr("back", root, 0, 0, 0.1f);
			B.Add<T>(root);
			menus.Add(name);
			Children(root, spec);
			return root;
		}

		/// <summary>
		/// Example: "txt b_play/b_play_pivot/text=Play" gives kind txt, parent b_play/b_play_pivot,
		/// name text and text "Play". '@' is cut off before '=' is looked for, so "txt
		/// title=Targets@0,1.4" gives text "Targets" at (0, 1.4), and a text cannot contain '@'.
		/// </summary>
		public static void Children(GameObject root, params string[] spec)
		{
			int nbtn = 0, nother = 0;
			foreach (string s in spec)
			{
				// The kind is everything before the first space. A spec with no space makes
				// Substring throw.
				string kind = s.Substring(0, s.IndexOf(' '));
				string rest = s.Substring(kind.Length + 1);
				float? px = null, py = null;
				int at = rest.IndexOf('@');
				if (at >= 0)
				{
					string[] xy = rest.Substring(at + 1).Split(',');
					px = float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture);
					py = float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture);
					rest = rest.Substring(0, at);
				}
				string text = null;
				int eq = rest.IndexOf('=');
				if (eq >= 0) { text = rest.Substring(eq + 1); rest = rest.Substring(0, eq); }
				string[] path = rest.Split('/');
				GameObject parent = root;
				// Every intermediate name must already exist, made by an earlier spec entry or by
				// code. A missing one makes Find return null and throws, so a parent's entry has
				// to come before its children's.
				for (int i = 0; i < path.Length - 1; i++) parent = parent.transform.Find(path[i]).gameObject;
				string n = path[path.Length - 1];
				bool top = parent == root;
				float x, y;
				// Default layout for children of the root. Buttons go three to a row: numbers 0, 1
				// and 2 at x -1.6, 0 and 1.6 with y -1.5, and number 3 wraps to (-1.6, -2.4).
				// Other kinds stack down from y 3.5 in steps of 0.45. Nested children sit on their
				// parent.
				if (kind == "btn" && top) { x = -1.6f + (nbtn % 3) * 1.6f; y = -1.5f - (nbtn / 3) * 0.9f; nbtn++; }
				else if (top) { x = 0; y = 3.5f - 0.45f * nother++; }
				else { x = 0; y = 0; }
				// An explicit position replaces the default one, but the counters have already
				// moved on, so later default entries still skip that slot.
				if (px.HasValue) { x = px.Value; y = py.Value; }
				switch (kind)
				{
					case "obj": B.Obj(n, parent, x, y); break;
					case "spr": B.Spr(n, parent, x, y, -0.05f); break;
					case "txt": B.Txt(n, parent, text ?? "", x, y); break;
					case "mesh": B.Obj(n, parent, x, y, -0.05f).AddComponent<MeshRenderer>(); break;
					case "btn": B.Btn(n, parent, x, y); break;
					// Pivot takes no position, so any x, y worked out or given here is dropped and
					// the pivot sits at its parent's origin.
					case "pivot": Pivot(n, parent, root); break;
					default: throw new ArgumentException("bad spec " + s);
				}
			}
		}

		/// <summary>
		/// State 0 of StateButton holds an idle clip. State 1 holds a click clip whose only event,
		/// ClickAnimEnd, sits at 0.25 s, its last moment. MenuButton is pointed at the menu root,
		/// not at the direct parent.
		/// </summary>
		public static GameObject Pivot(string name, GameObject parent, GameObject menu)
		{
			GameObject p = B.Obj(name, parent, 0, 0, -0.05f);
			Animator an = p.AddComponent<Animator>();
			an.AddState("StateButton", 0, B.Clip("button_idle", 1f));
			an.AddState("StateButton", 1, B.Clip("button_click", 0.25f, (0.25f, "ClickAnimEnd")));
			B.Add<MenuButton>(p).parentMenu = menu;
			return p;
		}

		/// <summary>
		/// Six pivots: one for one task, two for two, three for three, all at y 0.6. x = -1.5 +
		/// 1.5i + (3 - n)·0.75 centres each group: n = 1 gives 0, n = 2 gives -0.75 and 0.75, n = 3
		/// gives -1.5, 0 and 1.5.
		/// </summary>
		static string[] Tasks()
		{
			var l = new List<string>();
			for (int n = 1; n <= 3; n++)
				for (int i = 0; i < n; i++) l.Add("obj pivot_task_" + n + "_" + i + "@" + (-1.5f + 1.5f * i + (3 - n) * 0.75f).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",0.6");
			return l.ToArray();
		}

		/// <summary>
		/// Entries of a come first, then those of b.
		/// </summary>
		static string[] With(string[] a, params string[] b) { return a.Concat(b).ToArray(); }

		void BuildMenus()
		{
			// top lists of friends inside level details, complete and failed (FBMenuTopList)
			GameObject row = Row("fb_top_row"); B.Add<FBFriendTopRow>(row);
			// Both row prefabs are built before the top lists that hold them.
			GameObject rowinv = Row("fb_top_row_invite"); B.Add<FBFriendTopRowInvite>(rowinv);
			GameObject toff = Menu<FBMenuTopList>("toplist_off", null, "txt text=Connect to Facebook to see your friends", "btn b_connect");
			GameObject ton = Menu<FBMenuTopList>("toplist_on", null, "btn b_invite", "btn b_share");
			FBMenuTopList on = ton.GetComponent<FBMenuTopList>();
			on.listOn = true; on.friendTopRow = row; on.friendTopRowInvite = rowinv;
			GameObject tperm = Menu<FBMenuTopList>("toplist_permission_off", null, "txt text=Allow friends to see them here", "btn b_connect");
			// The three top lists are built like menus but dropped from the menus set. Each gets
			// the same two row prefabs. Only toplist_on is marked listOn.
			foreach (GameObject t in new[] { toff, ton, tperm }) { menus.Remove(t.name); t.GetComponent<FBMenuTopList>().friendTopRow = row; t.GetComponent<FBMenuTopList>().friendTopRowInvite = rowinv; }

			// b_play comes before b_play/b_play_pivot, which comes before its text, as Children
			// needs. The pivot's MenuButton points at m_level_details.
			GameObject details = Menu<MenuLevelDetais>("m_level_details", "menu_level_details", With(Tasks(),
				"txt textLevel=Level", "spr star1@-1,2.6", "spr star2@0,2.8", "spr star3@1,2.6", "txt title=Targets@0,1.4",
				"obj pivot_booster_1@-1.8,-0.6", "obj pivot_booster_2@-0.6,-0.6", "obj pivot_booster_3@0.6,-0.6", "obj pivot_booster_4@1.8,-0.6",
				"btn b_close@2.2,3.6", "btn b_play@0,-1.6", "pivot b_play/b_play_pivot", "txt b_play/b_play_pivot/text=Play",
				"obj m_menu_toplist@0,-3"));
			// The same three top list prefabs are shared by level details, complete and failed.
			SetTopLists(details.GetComponent<MenuLevelDetais>(), toff, ton, tperm);

			GameObject complete = Menu<MenuComplete>("m_complete", null, "txt title=Level complete!", "txt textLevel", "txt text_score",
				"spr star1@-1,2.6", "spr star2@0,2.8", "spr star3@1,2.6", "btn b_close", "btn b_replay", "btn b_next", "obj m_menu_toplist@0,-3");
			foreach (string s in new[] { "star1", "star2", "star3" })
			{
				// Each star holds one Grow clip that scales x, y and z linearly from 0 to 1 over
				// 0.5 s. It starts at zero scale, so a star stays hidden until its clip plays.
				B.Anim(complete.transform.Find(s).gameObject, B.Grow("star", 0.5f));
				complete.transform.Find(s).localScale = Vector3.zero;	// shown by its clip
			}
			SetTopLists(complete.GetComponent<MenuComplete>(), toff, ton, tperm);

			var failedSpec = new List<string> { "txt title=Level failed", "txt textLevel", "btn b_close", "btn b_reply", "obj m_menu_toplist@0,-3" };
			// From "obj pivot_task_1_0@0,0.6", Substring(4, IndexOf('@') - 4) gives
			// "pivot_task_1_0". That makes "obj pivot_task_1_0/pivot_task_count", placed right
			// after its parent entry so Find succeeds.
			foreach (string t in Tasks()) { failedSpec.Add(t); failedSpec.Add("obj " + t.Substring(4, t.IndexOf('@') - 4) + "/pivot_task_count"); }
			GameObject failed = Menu<MenuFailed>("m_failed", null, failedSpec.ToArray());
			SetTopLists(failed.GetComponent<MenuFailed>(), toff, ton, tperm);

			Menu<MenuOutOfMoves>("m_out_of_moves", null, "txt title=Out of moves", "txt text=5 more moves?", "btn b_close", "btn b_buy5moves", "txt b_buy5moves/price=10");
			Menu<MenuPause>("m_pause", null, "txt title=Pause", "btn b_close", "btn b_quit_level", "btn b_back_to_game", "btn b_sound_off", "btn b_music_off",
				"spr b_sound_off/bb_redline", "spr b_music_off/bb_redline");
			Menu<MenuExit>("m_exit", null, "txt title=Quit the level? You lose a life", "btn b_close", "btn b_exit");
			Menu<MenuEnergy>("m_energy", null, "txt title=Lives", "txt textTimerEnergy", "btn b_close", "btn map_m_buylives", "txt map_m_buylives/price=12",
				"btn fb_b_askfriends", "txt fb_b_askfriends/text_ask=Ask friends", "spr fb_b_askfriends/b_facebook");
			// Btn tags each button with its own name. These two buttons are retagged afterwards,
			// since their tags differ from their names.
			Tag("m_energy", "map_m_buylives", "b_buy");
			Tag("m_energy", "fb_b_askfriends", "fb_b_ask_friends");
			Menu<MenuEnergyAdded>("m_energy_added", null, "txt title=Lives added", "btn b_close");
			Menu<MenuStore>("m_store", null, "txt title=Store", "btn b_close", "btn b_buy1", "btn b_buy2", "btn b_buy3", "btn b_buy4", "btn b_buy5", "btn b_buygoldVideo",
				"txt b_buy1/text=coins1", "txt b_buy2/text=coins2", "txt b_buy3/text=coins3", "txt b_buy4/text=coins4", "txt b_buy5/text=video");
			Menu<MenuSettings>("m_settings", null, "txt title=Settings", "btn b_close", "btn b_sound_off", "btn b_music_off", "btn b_mainmenu", "btn fb_b_disconnect",
				"spr b_sound_off/bb_redline", "spr b_music_off/bb_redline");
			Menu<MenuRateUs>("m_rate_us", null, "txt title=Rate us", "btn b_close", "btn b_rateus");
			// The root and one of its children are both named m_location. Find on the root finds
			// the child, so the nested specs below land under the child.
			Menu<MenuLocation>("m_location", "m_location", "txt title=New location", "btn b_close", "btn b_buy", "txt b_buy/price=12", "btn b_askfriends", "btn b_search",
				"spr b_search/back_button", "txt b_search/text=Search",
				"obj m_location@0,0.3", "txt m_location/textTime", "txt m_location/textRecharge",
				"obj key1@-1.5,1.5", "obj key2@0,1.5", "obj key3@1.5,1.5");
			// Each key object, made by the spec above, gets a portrait mesh and three sprites at
			// its origin.
			foreach (string k in new[] { "key1", "key2", "key3" })
				Children(all["m_location"].transform.Find(k).gameObject, "mesh portrait", "spr portraitdefault", "spr portraitlock", "spr portraitunlock");
			Menu<MenuEarnedCoins>("m_earned_coins", null, "txt text_earned", "btn b_ok");
			for (int i = 1; i <= 8; i++)
			{
				// Boosters 1 to 4 cost 6 and boosters 5 to 8 cost 9. Each menu is told its booster
				// number and a renew time of 24.
				GameObject m = Menu<MenuBooster>("m_booster" + i, null, "txt title=Booster " + i, "btn b_close", "btn b_buy", "txt b_buy/price=" + (i < 5 ? 6 : 9),
					"obj m_booster@0,0.5", "txt m_booster/textTime", "txt m_booster/textRecharge");
				MenuBooster mb = m.GetComponent<MenuBooster>();
				mb.numbooster = i; mb.hoursRenew = 24;
			}
			for (int i = 1; i <= 3; i++)
				Menu<MenuBoosterLev>("m_booster_lev" + i, null, "txt title=Before-level booster " + i, "btn b_close", "btn b_buy", "txt b_buy/price=" + (3 + i))
					.GetComponent<MenuBoosterLev>().numbooster = i;
			// One menu per chest of the map, named by the chest number. Two chests with the same
			// number would leave only the later menu in all.
			foreach (PlaceData c in data.map.chests)
				Menu<MenuChestBooster>("m_chest_booster" + c.number, null, "txt title=Chest " + c.number, "btn b_ok");

			// Facebook menus (the ok of connected/disconnected clear of the buttons of the menu they open over: settings)
			Menu<FBMenuConnecting>("m_connecting", "m_connecting", "txt title=Connecting...");
			// Both ok buttons get an explicit position instead of the default button row.
			Menu<FBMenuConnected>("m_connected", null, "txt title=Connected", "btn b_ok@0,1.5");
			Menu<FBMenuDisconnected>("m_disconnected", null, "txt title=Not connected", "btn b_ok@0,1.5");
			GameObject frow = Row("fb_friend_row"); B.Add<FBFriendRow>(frow);
			// Shared by the four friend-list menus. Rows are laid out from rows_pivot at (-2, 2).
			string[] friends = { "btn b_close", "btn b_send", "btn b_select_all", "spr b_select_all/b_checkbox_on", "obj rows_pivot@-2,2" };
			Menu<FBMenuInviteFriends>("m_invite", null, With(friends, "txt title=Invite friends", "txt earned_count=0", "obj random_portrait1@-1,3", "obj random_portrait2@0,3", "obj random_portrait3@1,3"))
				.GetComponent<FBMenuInviteFriends>().friendRow = frow;
			for (int i = 1; i <= 3; i++)
			{
				// The random portraits exist only after m_invite's spec ran, so their children and
				// scripts are added here.
				GameObject rp = all["m_invite"].transform.Find("random_portrait" + i).gameObject;
				Children(rp, "mesh portrait", "spr portrait_default");
				B.Add<PortraitRandom>(rp);
			}
			Menu<FBMenuAskFriends>("m_ask", null, With(friends, "txt title=Ask friends for lives")).GetComponent<FBMenuAskFriends>().friendRow = frow;
			Menu<FBMenuAskKeyFriends>("m_ask_key", null, With(friends, "txt title=Ask friends for keys")).GetComponent<FBMenuAskKeyFriends>().friendRow = frow;
			Menu<FBMenuSendLives>("m_send_lives", null, With(friends, "txt title=Send lives")).GetComponent<FBMenuSendLives>().friendRow = frow;
			FBMenuMail mail = Menu<FBMenuMail>("m_mail", null, "txt title=Mail", "btn b_close", "btn b_acceptall", "btn b_invitefriends", "obj rows_pivot@-2,2").GetComponent<FBMenuMail>();
			// Four message row prefabs, one per kind of mail message, each a separate root.
			mail.messageSendRow = MessageRow("fb_message_send"); mail.messageAskRow = MessageRow("fb_message_ask");
			mail.messageSendKeyRow = MessageRow("fb_message_send_key"); mail.messageAskKeyRow = MessageRow("fb_message_ask_key");
			Menu<FBMenuInviteFriendsOff>("m_invite_off", null, "txt title=Connect to invite friends", "btn b_close", "btn b_connect");
			Menu<FBMenuSendLivesOff>("m_send_lives_off", null, "txt title=Connect to send lives", "btn b_close", "btn b_connect");
			Menu<FBMenuMailOff>("m_mail_off", null, "txt title=Connect to get mail", "btn b_close", "btn b_connect");
			Menu<FBMenuPermissionsFriendsOff>("m_permission_friends_off", null, "txt title=Allow access to friends", "btn b_close", "btn b_connect");

			// own ads banner (AdsController.ourads)
			GameObject ads = Menu<MenuAdsOur>("m_ads_our", null, "btn b_close");
			GameObject banner = B.Obj("banner", ads, 0, 0.5f, -0.1f);
			banner.AddComponent<MeshRenderer>();
			// The banner's own 4 by 3 collider is separate from the menu's buttons.
			B.Box(banner, 4, 3);

			// the cat shown when the level is won, then the complete menu
			GameObject cw = Root("cat_win");
			B.Spr("sprite", cw);
			B.Add<CharacterCatWin>(cw);
			menus.Add("cat_win");
		}

		/// <summary>
		/// Uses reflection because the three menu types are set alike by field name. GetField finds
		/// only public instance fields. A type lacking one gets null and SetValue then throws.
		/// </summary>
		static void SetTopLists(MonoBehaviour m, GameObject off, GameObject on, GameObject perm)
		{
			Type t = m.GetType();
			t.GetField("toplistoff").SetValue(m, off);
			t.GetField("topliston").SetValue(m, on);
			t.GetField("toplistpermissionoff").SetValue(m, perm);
		}

		/// <summary>
		/// The child must sit directly under the menu root; Find takes the plain name as a path.
		/// </summary>
		void Tag(string menu, string child, string tag) { all[menu].transform.Find(child).gameObject.tag = tag; }

		// a friend row: portrait, name, score, number, box button, check boxes, all inside the row's collider
		GameObject Row(string name)
		{
			// The row's own 1.8 by 0.5 collider surrounds all its children. b_box gets a separate
			// 0.5 collider of its own.
			GameObject r = Root(name);
			B.Box(r, 1.8f, 0.5f);
			Children(r, "mesh portrait@-0.6,0", "txt name@0,0.1", "txt scores@0,-0.15", "txt number@-0.85,0", "spr b_box@0.7,0", "spr b_checkbox_on@0.7,0", "spr coins_check@0.35,0");
			B.Box(r.transform.Find("b_box").gameObject, 0.5f, 0.5f);
			return r;
		}

		GameObject MessageRow(string name)
		{
			GameObject r = Root(name);
			B.Box(r, 1.8f, 0.5f);
			Children(r, "mesh portrait@-0.6,0", "txt name@0,0", "spr bb_heart@0.7,0");
			B.Add<FBMessageRow>(r);
			return r;
		}

		// ---------------------------------------------------------------- chips
		GameObject Fx(string name, float life = 0.5f)
		{
			// A root with a sprite that RemoveObjectDelay removes after life seconds, 0.5 unless
			// given.
			GameObject g = Root(name);
			B.Spr("sprite", g);
			B.Add<RemoveObjectDelay>(g).timeRemove = life;
			return g;
		}

		// the sprite child with the chip Animator: 0 idle, 1-5 random moves (back to 0 by ChipsAnimCallback), 6-10 exit,
		// 11 bomb blast, 12 hint
		static GameObject ChipSprite(GameObject chip)
		{
			GameObject s = B.Spr("sprite", chip);
			Animator an = s.AddComponent<Animator>();
			an.AddState("StateChip", 0, B.Clip("chip_idle", 1f));
			// Only the move clips carry an event: resetState at 0.6 s, their last moment. The
			// exit, blast and hint clips have none.
			for (int i = 1; i <= 5; i++) an.AddState("StateChip", i, B.Clip("chip_move" + i, 0.6f, (0.6f, "resetState")));
			for (int i = 6; i <= 10; i++) an.AddState("StateChip", i, B.Clip("chip_exit" + (i - 5), 0.6f));
			an.AddState("StateChip", 11, B.Clip("chip_blast", 0.5f));
			an.AddState("StateChip", 12, B.Clip("chip_hint", 1f));
			B.Add<ChipsAnimCallback>(s);
			return s;
		}

		T Chip<T>(string name, TypeChip type, bool movable = true) where T : ChipBehaviour
		{
			// The legacy Animation holds delete_scale, which B.Anim leaves unplayed. The collider
			// is a 0.4 trigger box. The type and movability are set after B.Add has filled
			// defaults, so they are not reset.
			GameObject g = Root(name);
			ChipSprite(g);
			B.Anim(g, B.Clip("delete_scale", 0.5f));
			B.Box(g, 0.4f, 0.4f, true);
			T c = B.Add<T>(g);
			c.typeChip = type;
			c.isMovableChip = movable;
			return c;
		}

		// a splash tail: root "splash" with a trigger child named "...splash..." (its grandparent is the chip)
		GameObject Splash(string name, float w, float h)
		{
			GameObject g = Root(name);
			GameObject tail = B.Spr(name + "_tail", g);
			// A width of 0 builds the tail with no collider, as splash_bomb does.
			if (w > 0) B.Box(tail, w, h, true);
			return g;
		}

		void BuildChips()
		{
			GameObject fruitfx = Fx("fruit_particle");
			for (int i = 0; i < 6; i++)
			{
				ChipSimple f = Chip<ChipSimple>(Fruits[i], TypeChip.ChipSimple);
				// Subtypes run 1 to 6 in Fruits order, matching the task icon subtypes below. All
				// fruits share one particle prefab.
				f.subtypeChip = i + 1; f.particle = fruitfx;
			}
			// Line splashes are 20 units long, so one bar spans a whole row or column.
			GameObject splashH = Splash("splash_h", 20f, 0.3f), splashV = Splash("splash_v", 0.3f, 20f), splashB = Splash("splash_bomb", 0, 0);
			for (int i = 0; i < 6; i++)
			{
				ChipHDin h = Chip<ChipHDin>("hdin" + (i + 1), TypeChip.ChipHDin);
				h.subtypeChip = i + 1; h.splash = splashH; h.particle = fruitfx;
				// Only the line chips get a Rigidbody; bombs and plain fruits have none.
				h.gameObject.AddComponent<Rigidbody>();
				ChipVDin v = Chip<ChipVDin>("vdin" + (i + 1), TypeChip.ChipVDin);
				v.subtypeChip = i + 1; v.splash = splashV; v.particle = fruitfx;
				v.gameObject.AddComponent<Rigidbody>();
				ChipBomb b = Chip<ChipBomb>("bomb" + (i + 1), TypeChip.ChipBomb);
				b.subtypeChip = i + 1; b.splash = splashB; b.particle = fruitfx;
			}
			Chip<ChipSandwich>("sandwich", TypeChip.ChipSandwich).particle = fruitfx;
			Chip<ChipCrystal>("crystal", TypeChip.ChipCrystal).particle = fruitfx;
			ChipBottle bottle = Chip<ChipBottle>("bottle", TypeChip.ChipBottle);
			GameObject ob = B.Obj("out_bottle", bottle.gameObject);
			ob.AddComponent<Animator>().AddState("StateChip", 1, B.Clip("out_bottle", 0.8f));
			// The bottle pieces start with their renderers off.
			B.Spr("piece1", ob).GetComponent<SpriteRenderer>().enabled = false;
			B.Spr("piece2", ob).GetComponent<SpriteRenderer>().enabled = false;

			// hard (leaves): hard2 -> hard1 -> leaf (subtype 4: flies to a "hard" task, or goes)
			GameObject crack = Fx("crack_particle");
			// Each hard chip names its next stage, so the chain is built from its end: leaf (next
			// null), then hard1, then hard2. Stone uses subtype 3 and type ChipStone and has no
			// next.
			ChipHard leaf = Hard("hard_leaf", 4, null, crack, TypeChip.ChipHard);
			ChipHard h1 = Hard("hard1", 1, leaf.gameObject, crack, TypeChip.ChipHard);
			Hard("hard2", 2, h1.gameObject, crack, TypeChip.ChipHard);
			Hard("stone", 3, null, crack, TypeChip.ChipStone);

			ChipIce ice = Chip<ChipIce>("ice", TypeChip.ChipIce, false);
			ice.crackparticle = crack;
			GameObject exit = Root("chip_exit");
			ChipSprite(exit);
			B.Add<ChipExit>(exit);
			// The exit object is removed after 0.6 s, the length of the chip exit clips.
			B.Add<RemoveObjectDelay>(exit).timeRemove = 0.6f;
			Chip<ChipWood>("wood", TypeChip.ChipWood, false).chipexit = exit;
			Chip<ChipBamboo>("bamboo", TypeChip.ChipBamboo, false).chipexit = exit;

			// bonuses of layer 0
			GameObject plusfx = Root("plus_particle");
			B.Spr("sprite", plusfx);
			// Plus and rainbow particles share the same speed 0.5 and acceleration 0.3.
			ChipPlusParticle pp = B.Add<ChipPlusParticle>(plusfx); pp.chipSpeed = 0.5f; pp.chipAcelerate = 0.3f;
			pp.particleDestination = Fx("plus_hit");
			GameObject rainfx = Root("rainbow_particle");
			B.Spr("sprite", rainfx);
			ChipRainbowParticle rp = B.Add<ChipRainbowParticle>(rainfx); rp.chipSpeed = 0.5f; rp.chipAcelerate = 0.3f;
			Chip<ChipPlus>("plus", TypeChip.ChipPlus, false).particle = plusfx;
			Chip<ChipRainbow>("rainbow", TypeChip.ChipRainbow, false).particle = rainfx;
			Chip<ChipCross>("cross", TypeChip.ChipCross, false).splash = CrossSplash();

			// the particle of mania time (GameController.movesparticle): turns a fruit into a din
			GameObject moves = Root("moves_particle");
			B.Spr("sprite", moves);
			ChipRainbowParticle mp = B.Add<ChipRainbowParticle>(moves);
			mp.chipSpeed = 0.5f; mp.chipAcelerate = 0.3f; mp.action = "create_din";
			B.Add<ChipBehaviour>(moves);	// Round marks the target cell's layer 0 with this prefab while it flies

			// wrapped fruit (a fruit in a chain; booster 1 unwraps it) and cannons that shoot after each move
			for (int i = 0; i < 6; i++)
			{
				ChipWrap w = Chip<ChipWrap>("wrap" + (i + 1), TypeChip.ChipWrap);
				// Each wrap's next chip is the fruit of the same index, so the fruits must already
				// be in all.
				w.subtypeChip = i + 1; w.chipnext = all[Fruits[i]]; w.particle = fruitfx;
			}
			GameObject bullet = Root("bullet");
			B.Spr("sprite", bullet);
			B.Box(bullet, 0.2f, 0.2f, true);
			bullet.AddComponent<Rigidbody>();
			B.Add<ChipBullet>(bullet).blastparticle = Fx("bullet_blast");
			B.Add<RemoveObjectDelay>(bullet).timeRemove = 3f;
			foreach (CellDirect d in new[] { CellDirect.CellUp, CellDirect.CellDown, CellDirect.CellLeft, CellDirect.CellRight })
			{
				// The prefab name comes from the enum name minus its first four letters. CellUp
				// gives "cannon_up", so this relies on every direction name starting with "Cell".
				ChipCannon c = Chip<ChipCannon>("cannon_" + d.ToString().Substring(4).ToLower(), TypeChip.ChipCannon, false);
				c.bullet = bullet; c.direct = d;
			}

			// walls between cells: full, then cracked, then gone
			WallChip("wallH_crack", null); WallChip("wallV_crack", null);
			// Each cracked wall is built first because the full wall points to it. A cracked wall
			// has no next.
			WallChip("wallH_full", all["wallH_crack"]); WallChip("wallV_full", all["wallV_crack"]);

			// task icons: what to collect, "text" shows how many are left
			foreach (string f in Fruits) TaskIcon("task_" + f, TypeChip.ChipSimple, Array.IndexOf(Fruits, f) + 1);
			TaskIcon("task_scores", TypeChip.ChipScores, 0);
			TaskIcon("task_crystal", TypeChip.ChipCrystal, 0);
			TaskIcon("task_wood", TypeChip.ChipWood, 0);
			TaskIcon("task_bamboo", TypeChip.ChipBamboo, 0);
			TaskIcon("task_hard", TypeChip.ChipHard, 4);
		}

		// the cross's splash: its row and column bars ("cross_splash", kinematic) crack the walls they meet (ChipWall);
		// the chips there are taken by ActivateCross itself, so the splash's own tail is off for them (ChipSimple)
		GameObject CrossSplash()
		{
			// Built through Fx, so the whole splash is removed after 0.5 s. Both bars are 20-unit
			// triggers on a child named bars.
			GameObject g = Fx("cross_splash");
			ChipBehaviour cb = B.Add<ChipBehaviour>(g);
			cb.active_tail = false; cb.active_din = false;
			g.AddComponent<Rigidbody>().isKinematic = true;
			GameObject bars = B.Obj("bars", g);
			B.Box(B.Obj("cross_splash_row", bars), 20f, 0.3f, true);
			B.Box(B.Obj("cross_splash_column", bars), 0.3f, 20f, true);
			return g;
		}

		ChipHard Hard(string name, int sub, GameObject next, GameObject crack, TypeChip type)
		{
			ChipHard h = Chip<ChipHard>(name, type, false);
			h.subtypeChip = sub; h.chipnext = next; h.crackparticle = crack;
			GameObject leaves = B.Obj("out_leaves", h.gameObject);
			leaves.AddComponent<Animator>().AddState("StateChip", 1, B.Clip("out_leaves", 0.8f));
			return h;
		}

		void WallChip(string name, GameObject next)
		{
			GameObject g = Root(name);
			B.Spr("sprite", g);
			// A horizontal wall is 0.8 wide and 0.1 high; a vertical one is the reverse.
			B.Box(g, name.StartsWith("wallH") ? 0.8f : 0.1f, name.StartsWith("wallH") ? 0.1f : 0.8f, true);
			B.Add<ChipWall>(g).chipnext = next;
		}

		void TaskIcon(string name, TypeChip type, int sub)
		{
			GameObject g = Root(name);
			B.Spr("sprite", g);
			B.Txt("text", g, "", 0.3f, -0.3f);
			ChipTask t = B.Add<ChipTask>(g);
			t.typeChip = type; t.subtypeChip = sub;
		}

		// ---------------------------------------------------------------- the rest GameController names
		void BuildField()
		{
			for (int i = 1; i <= 2; i++)
			{
				// Each cell back carries a sprite on the root and also a sprite child named
				// cell_back, next to a mask and two empty texts.
				GameObject cb = Root("cell_back" + i);
				cb.AddComponent<SpriteRenderer>().sprite = B.Blank("cell_back" + i);
				B.Spr("cell_back", cb);
				B.Obj("chipsMask", cb).AddComponent<MeshRenderer>();
				B.Txt("numcell", cb, "");
				B.Txt("namecell", cb, "");
			}
			Root("chips_mask").AddComponent<MeshRenderer>();
			B.Spr("sprite", Root("arrow"));
			foreach (string f in Fruits) B.Spr("sprite", Root("line_" + f));
			B.Spr("sprite", Root("backlight"));
			Fx("splash_bomb_big", 0.6f); Fx("splash_bomb_double", 0.6f);
			foreach (string n in new[] { "nomatches_text", "maniatime_text" })
			{
				GameObject t = Fx(n, 1.5f);
				B.Txt("text", t, n == "nomatches_text" ? "No more matches!" : "Mania time!");
			}
			foreach (string n in new[] { "task_count_complete_text", "task_count_failed_text" }) B.Txt("text", Root(n), "");
			GameObject cc = Root("combo_count_chip_text"); B.Txt("text", cc, "");
			GameObject ct = Root("combo_text"); B.Spr("fantastic", ct); B.Add<ComboText>(ct); B.Add<RemoveObjectDelay>(ct).timeRemove = 1f;
			GameObject lk = Root("booster_lock"); lk.AddComponent<SpriteRenderer>().sprite = B.Blank("booster_lock");
			// The lock carries both booster scripts, with their number left at its default.
			B.Add<Booster>(lk); B.Add<BoosterLev>(lk);
			B.Spr("sprite", Root("round_sun"));
			B.Add<Transporter>(Root("transporter"));
			for (int i = 0; i < 4; i++) B.Spr("sprite", Root("target_booster4_" + i));
			Fx("star_particle");
			foreach (string n in new[] { "taptoset_portrait", "taptoset_landscape" }) B.Txt("text", Root(n), "Tap a chip to use the booster");

			// in-round boosters (HudBosters) and before-level boosters (MenuLevelDetais)
			for (int i = 1; i <= 8; i++)
			{
				GameObject g = Root("booster" + i);
				g.AddComponent<SpriteRenderer>().sprite = B.Blank("booster" + i);
				B.Box(g, 0.9f, 0.9f);
				B.Txt("text", g, "0", 0.3f, -0.3f);
				// Boosters 1 to 8 start with the text "0" and a 0.9 collider each.
				B.Add<Booster>(g).numbooster = i;
			}
			for (int i = 1; i <= 3; i++)
			{
				GameObject g = Root("booster_lev" + i);
				g.AddComponent<SpriteRenderer>().sprite = B.Blank("booster_lev" + i);
				B.Box(g, 0.9f, 0.9f);
				B.Spr("b_checkbox_on", g, 0.3f, -0.3f);
				B.Add<BoosterLev>(g).numbooster = i;
			}

			// portraits on the map
			GameObject me = Root("portrait_me");
			Children(me, "mesh portrait", "spr portrait_default");
			// The player's portrait also carries TransporterComp.
			B.Add<PortraitMe>(me); B.Add<TransporterComp>(me);
			GameObject fr = Root("top_friend_level");
			Children(fr, "mesh portrait");
			B.Add<FBFriendTopLevelPortrait>(fr);

			// the cat (easy rounds) and the dragon (boss rounds); the dragon's clips raise its events
			foreach (string n in new[] { "cat_sit", "cat_stomp", "cat_jump" }) B.Spr("sprite", Root(n));
			Dragon("dragon_idle", B.Clip("dragon_idle", 1f));
			Dragon("dragon_stomp", B.Clip("dragon_stomp", 1f));
			Dragon("dragon_stun", B.Clip("dragon_stun", 1f));
			Dragon("dragon_rage", B.Clip("dragon_rage", 1f));
			// The hit clip raises DragonHit halfway, at 0.6 s, and DragonHitEnd at its end, 1.2 s.
			Dragon("dragon_hit", B.Clip("dragon_hit", 1.2f, (0.6f, "DragonHit"), (1.2f, "DragonHitEnd")));
			Dragon("dragon_surprise", B.Clip("dragon_surprise", 0.8f, (0.8f, "DragonSurpriseEnd")));
			Fx("blast_particle");
		}

		void Dragon(string name, AnimationClip clip)
		{
			GameObject g = Root(name);
			B.Spr("sprite", g);
			// Replaces the false that B.Anim sets.
			B.Anim(g, clip).playAutomatically = true;	// each state's clip plays when it appears
			B.Add<CharacterDragon>(g);
		}

		// ---------------------------------------------------------------- levels
		GameObject Named(string token)
		{
			// Any root name is accepted, not only chips. An unknown token throws with the token in
			// the message.
			if (Array.IndexOf(Fruits, token) >= 0 || all.ContainsKey(token)) return all[token];
			throw new ArgumentException("unknown chip '" + token + "' in the level file");
		}

		GameObject BuildRound(LevelData l)
		{
			// The column count comes from the first row only.
			int cols = GameData.Columns(l), rows = l.rows.Length;
			GameObject g = Root("round" + l.level);
			g.tag = "round";
			Round r = B.Add<Round>(g);
			r.cellWidthX = 80; r.cellWidthY = 80;
			r.countRows = rows; r.countColumns = cols;
			// Enum.Parse is case-sensitive here; a type string that is not a RoundType name
			// throws.
			r.typround = (RoundType)Enum.Parse(typeof(RoundType), l.type);
			r.moves = l.moves;
			// Reads stars[0] to stars[2], so a level needs at least three star scores.
			r.grid = new Grid { star1 = l.stars[0], star2 = l.stars[1], star3 = l.stars[2] };
			r.chips = l.chips.Select(Named).ToArray();
			// A task "apple" looks up task_apple; a name with no icon throws.
			r.tasks = l.tasks.Select(t => new Tasks { task = all["task_" + t.task], count = t.count }).ToArray();
			r.cells = new Cell[rows * cols];
			for (int i = 0; i < r.cells.Length; i++)
			{
				var c = new Cell();
				// Cell i follows the bottom-left order of GameData.Tokens. A cell may hold several
				// tokens; two in the same layer leave the later one.
				foreach (string t in GameData.Tokens(l, i))
				{
					switch (t)
					{
						case "in": c.cellIn = true; break;
						case "out": c.cellOut = true; break;
						case "#": c.stateCell = Cell.fieldEnum.Block; break;
						case "clear": c.stateCell = Cell.fieldEnum.Clear; break;
						case "empty": c.empty = true; break;
						case "ice": c.setObjLayers[2] = all["ice"]; break;
						// Ground items go to layer 0, ice to layer 2, and every other chip name to
						// layer 1.
						case "wood": case "bamboo": case "plus": case "rainbow": case "cross": c.setObjLayers[0] = all[t]; break;
						default: c.setObjLayers[1] = Named(t); break;
					}
				}
				r.cells[i] = c;
			}
			r.walls = l.walls.Select(w =>
			{
				int a = GameData.CellOf(w[0], cols), b = GameData.CellOf(w[1], cols);
				// Same row means left and right neighbours, so a vertical wall; anything else gets
				// a horizontal one. With 5 columns, a1 and b1 are cells 0 and 1, so wallV_full; a1
				// and a2 are 0 and 5, so wallH_full.
				return new Wall { cell1 = a, cell2 = b, wall = all[a / cols == b / cols ? "wallV_full" : "wallH_full"] };
			}).ToArray();
			// A 0 keeps its slot as null, so positions in the array stay those of the file.
			r.boosters = l.boosters.Select(n => n == 0 ? null : all["booster" + n]).ToArray();
			r.boosters_lev = l.boostersLev.Select(n => n == 0 ? null : all["booster_lev" + n]).ToArray();
			r.bossThrowsSet = l.bossThrowsSet.Select(a => new BossThrow { chips = a.Select(Named).ToArray() }).ToArray();
			r.bossThrowsRand = l.bossThrowsRand.Select(a => new BossThrow { chips = a.Select(Named).ToArray() }).ToArray();
			r.crystals = l.crystals;
			return g;
		}

		void BuildAll()
		{
			BuildChips();
			BuildField();
			BuildMenus();
			// Rounds come last because they look up chips, walls, task icons and boosters by name.
			// Sorting makes rounds[0] the lowest level.
			rounds = data.levels.OrderBy(l => l.level).Select(BuildRound).ToArray();
		}
	}
}
