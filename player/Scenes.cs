// The scenes "Load", "Menu" and "Round", built in code as Unity would load them: the controllers every scene
// carries, the camera, the HUDs and the map, with every name, tag and child the scripts look up.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		/// <summary>
		/// The levels and map data, loaded once per Install and read by every scene build.
		/// </summary>
		public static GameData Data;
		/// <summary>
		/// The prefab set. It is null until the first Build, and Build replaces it whenever it is
		/// not Alive.
		/// </summary>
		public static Prefabs P;

		/// <summary>
		/// By default the data sits next to the built program, in Levels/levels.json.
		/// </summary>
		public static string DefaultLevels { get { return Path.Combine(AppContext.BaseDirectory, "Levels", "levels.json"); } }

		// hands the scene builder to the engine; the prefabs are built at the first load (and again after Host.Reset)
		public static void Install(string levelsPath = null)
		{
			Data = GameData.Load(levelsPath ?? DefaultLevels);
			// Clearing P makes the next Build create the prefabs again from the data just loaded.
			P = null;
			Host.Scenes = new[] { "Load", "Menu", "Round" };
			// From here on, each Host.LoadScene call ends up in Build with the scene name.
			Host.BuildScene = Build;
			// the atlases in Resources that scripts take sprites from by name (Base.getSpriteFromAtlas)
			foreach (string a in new[] { "atlas_menu01 b_close", "atlas_menu02 fb_heart_off map_door map_round_active map_round_off map_round_on",
				"atlas_menu03 map_round_active_boss map_round_off_boss map_round_on_boss hud_cloud_boss", "atlas_animations chest_open" })
			{
				// The first word names the atlas and each later word names a sprite in it. For
				// example, "atlas_menu01 b_close" gives atlas_menu01 one blank sprite called
				// b_close.
				string[] w = a.Split(' ');
				for (int i = 1; i < w.Length; i++) Host.AddResource(w[0], B.Blank(w[i]));
			}
		}

		static void Build(string scene)
		{
			// The controllers are made before the scene content because Menu looks up its
			// locations and chests on that GameController. Interface comes after all of them.
			if (P == null || !P.Alive) P = new Prefabs(Data);
			GameObject gc = Controllers(scene);
			if (scene == "Load") Load();
			if (scene == "Menu") Menu(gc.GetComponent<GameController>());
			if (scene == "Round") Round();
			Interface();
		}

		static GameObject Camera(float size)
		{
			GameObject g = B.Obj("Main Camera", null, 0, 0, -10);
			// The MainCamera tag is what Camera.main finds, and the player uses it to turn world
			// points into screen pixels.
			g.tag = "MainCamera";
			Camera c = g.AddComponent<Camera>();
			c.orthographic = true;
			// The orthographic size is half the visible height in world units. With 6.4 and a
			// 1280-pixel-high screen, one unit spans 100 pixels.
			c.orthographicSize = size;
			return g;
		}

		static AudioSource Audio(string name, GameObject parent, float length)
		{
			AudioSource a = B.Obj(name, parent).AddComponent<AudioSource>();
			// The clip is mono at 44100 samples per second, so a 60-second clip holds 2,646,000
			// samples.
			a.clip = AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
			return a;
		}

		// ---------------------------------------------------------------- every scene
		static GameObject Controllers(string scene)
		{
			GameObject g = B.Obj("GameController", null);
			// The music sources are children of the GameController. That is where the printed
			// screen looks when it lists what is playing.
			Audio("music_map", g, 60).loop = true;
			Audio("music_round", g, 60).loop = true;
			Audio("music_round_boss", g, 60).loop = true;
			GameController gc = B.Add<GameController>(g);
			// Every prefab the controller uses is looked up in P by name, so each of these names
			// has to exist in the prefab set.
			gc.cellbacks = new[] { P["cell_back1"], P["cell_back2"] };
			gc.bonusLayer = new[] { P["plus"], P["rainbow"], P["cross"] };
			gc.chipsMask = P["chips_mask"];
			gc.movesparticle = P["moves_particle"];
			gc.wallH_full = P["wallH_full"]; gc.wallV_full = P["wallV_full"];
			gc.wallH_crack = P["wallH_crack"]; gc.wallV_crack = P["wallV_crack"];
			gc.combo_count_chip_text = P["combo_count_chip_text"];
			gc.combo_text = P["combo_text"];
			gc.nomatches_text = P["nomatches_text"];
			gc.maniatime_text = P["maniatime_text"];
			gc.task_count_complete_text = P["task_count_complete_text"];
			gc.task_count_failed_text = P["task_count_failed_text"];
			gc.booster_lock = P["booster_lock"];
			gc.roundsun = P["round_sun"];
			gc.transporter = P["transporter"];
			gc.rounds = P.rounds;
			// Only map locations with keys become Location entries. The others exist on the map
			// only as a name and an arc.
			gc.locations = Data.map.locations.Where(l => l.keys).Select(l => new Location
			{
				number = l.number, startRound = l.startRound, endRound = l.endRound, hoursUnlock = l.hoursUnlock, minutesUnlock = l.minutesUnlock
			}).ToArray();
			gc.chests = Data.map.chests.Select(c => new Chest { number = c.number, startRound = c.startRound }).ToArray();
			// There is one line prefab per fruit, in the order of Prefabs.Fruits.
			gc.lines = Prefabs.Fruits.Select(f => P["line_" + f]).ToArray();
			// The arrays hold the prefabs numbered 1 to 6 at indexes 0 to 5. The booster-4 targets
			// below are numbered 0 to 3.
			gc.hdin = Enumerable.Range(1, 6).Select(i => P["hdin" + i]).ToArray();
			gc.vdin = Enumerable.Range(1, 6).Select(i => P["vdin" + i]).ToArray();
			gc.bomb = Enumerable.Range(1, 6).Select(i => P["bomb" + i]).ToArray();
			gc.splashbomb = P["splash_bomb_big"];
			gc.splashbombdouble = P["splash_bomb_double"];
			gc.sandwich = P["sandwich"];
			gc.arrow = P["arrow"];
			gc.crystal = P["crystal"];
			gc.stone = P["stone"];
			gc.targetbooster4 = Enumerable.Range(0, 4).Select(i => P["target_booster4_" + i]).ToArray();
			gc.backlight = P["backlight"];

			// Each of these controllers sits on its own root object, under the name that other
			// scripts use to look it up.
			B.Add<DataController>(B.Obj("DataController", null));
			GameObject an = B.Obj("AnalyticsController", null);
			B.Add<AnalyticsController>(an);
			B.Add<GoogleAnalyticsV3>(B.Obj("GAv3", an));
			B.Add<PushNotificationsAndroid>(B.Obj("PushController", null));
			B.Add<AdsController>(B.Obj("AdsGameController", null)).ourads = P["m_ads_our"];
			// The store's coin amounts are fixed here rather than read from the data.
			B.Add<StoreController>(B.Obj("StoreController", null)).coins = new[] { 10, 25, 60, 150 };
			B.Add<AdMob>(B.Obj("AdMob", null)).adUnitId = "juicefruitmania-interstitial";
			return g;
		}

		// made last, so that the HUDs have started when its first rotation event reaches them
		static void Interface()
		{
			InterfaceController ic = B.Add<InterfaceController>(B.Obj("InterfaceController", null));
			ic.FBidLife = "life"; ic.FBidKey = "key";
			ic.FBfeedLink = "https://example.invalid/juicefruitmania"; ic.FBfeedPicture = "https://example.invalid/juicefruitmania.png";
			ic.FBactionLink = "https://example.invalid/juicefruitmania";
			ic.connectingMenu = P["m_connecting"]; ic.disconnectMenu = P["m_disconnected"]; ic.connectMenu = P["m_connected"];
			ic.inviteMenu = P["m_invite"]; ic.askMenu = P["m_ask"]; ic.sendMenu = P["m_send_lives"]; ic.mailMenu = P["m_mail"];
			// The details menu and the complete menu of the top list share the same prefab.
			ic.toplistOffMenu = P["toplist_off"]; ic.toplistOnDetailsMenu = P["toplist_on"]; ic.toplistOnCompleteMenu = P["toplist_on"];
			ic.topfriendlevel = P["top_friend_level"];
			ic.energyMenu = P["m_energy"]; ic.energyAddedMenu = P["m_energy_added"]; ic.storeMenu = P["m_store"]; ic.settingsMenu = P["m_settings"];
			ic.levelDetailsMenu = P["m_level_details"]; ic.pauseMenu = P["m_pause"]; ic.completeMenu = P["m_complete"]; ic.failedMenu = P["m_failed"];
			ic.exitMenu = P["m_exit"]; ic.outofmovesMenu = P["m_out_of_moves"];
			// Booster menus 1 to 8 land at indexes 0 to 7. The level booster menus 1 to 3 land at
			// indexes 0 to 2.
			ic.boosterMenu = Enumerable.Range(1, 8).Select(i => P["m_booster" + i]).ToArray();
			ic.catwin = P["cat_win"]; ic.portrait_me = P["portrait_me"];
			ic.inviteMenuOff = P["m_invite_off"]; ic.sendMenuOff = P["m_send_lives_off"]; ic.rateusMenu = P["m_rate_us"]; ic.mailMenuOff = P["m_mail_off"];
			ic.locationMenu = P["m_location"]; ic.askKeyMenu = P["m_ask_key"]; ic.earnedCoinsMenu = P["m_earned_coins"];
			// The chest booster menus are ordered by chest number, so their order does not depend
			// on the order of the chests in the data.
			ic.chestBoosterMenu = Data.map.chests.OrderBy(c => c.number).Select(c => P["m_chest_booster" + c.number]).ToArray();
			ic.boosterLevMenu = Enumerable.Range(1, 3).Select(i => P["m_booster_lev" + i]).ToArray();
			ic.permissionFriendsMenu = P["m_permission_friends_off"];
		}

		// ---------------------------------------------------------------- Load
		static void Load()
		{
			// The Load scene uses a smaller camera size than the map and the round, which both use
			// 6.4.
			B.Add<CameraControllerLoad>(Camera(5.62f));
			GameObject bg = B.Spr("LoadScene", null, 0, 0, 1);
			// Both logos are built. Which of them is seen is left to the scene's scripts.
			B.Spr("logo_landscape", bg, 0, 2.5f);
			B.Spr("logo_portrait", bg, 0, 2.5f);
			B.Txt("title", bg, "Juice Fruit Mania", 0, 3.5f);

			GameObject hud = B.Obj("HudLoad", null, 0, -3, -1);
			B.Add<HudLoad>(hud);
			GameObject play = B.Btn("b_play", hud, 0, 2.6f, 2.4f, 1f);
			GameObject pp = Prefabs.Pivot("b_play_pivot", play, hud);
			B.Txt("text", pp, "Play");
			GameObject conn = B.Btn("b_connect", hud, 0, 1.2f, 2.4f, 0.8f);
			GameObject cp = Prefabs.Pivot("b_connect_pivot", conn, hud);
			B.Txt("text", cp, "Connect");
			B.Spr("b_facebook", cp, -0.8f, 0);
			B.Spr("bb_fblogo", cp, -0.8f, 0);
		}

		// ---------------------------------------------------------------- Menu
		static void Menu(GameController gc)
		{
			MapData m = Data.map;
			GameObject cam = Camera(6.4f);
			CameraControllerMap cc = B.Add<CameraControllerMap>(cam);
			// The map scrolls vertically. Its width comes from the data and its height is fixed at
			// 1280.
			cc.direct = mapDirect.Vertical; cc.widthMap = m.widthMap; cc.heightMap = 1280;
			// The map_begin and map_end objects are empty markers placed at the positions given in
			// the data.
			B.Obj("map_begin", null, m.begin[0], m.begin[1]);
			B.Obj("map_end", null, m.end[0], m.end[1]);

			GameObject map = B.Obj("Map", null);
			B.Add<Map>(map);
			GameObject places = B.Obj("Locations", map);
			foreach (PlaceData l in m.locations)
			{
				GameObject loc = B.Obj("location" + l.number, places, l.position[0], l.position[1], 0.5f);
				B.Txt("name", loc, l.name, 0, 1.2f);
				// A location without keys stops after its arc. It must not reach GetLocation
				// below, because only locations with keys were given to the controller.
				if (!l.keys) { B.Spr("arc", loc); continue; }
				B.Spr("arc", loc);
				GameObject clouds = B.Obj("clouds", loc);
				for (int i = 1; i <= 3; i++)
				{
					// The three clouds sit at x -1.5, 0 and 1.5.
					GameObject s = B.Spr("sprite", B.Obj("cloud" + i, clouds, -1.5f + 1.5f * i - 1.5f, 0.5f, -0.2f));
					s.AddComponent<Animator>().AddState("State", 1, B.Clip("cloud_out", 1f, (1f, "CloudOutEnd")));
					B.Add<MapCloud>(s);
				}
				GameObject door = B.Spr("door", loc, 0, 0, -0.1f);
				// The door has a 1.6 by 1.2 box collider so that it can be tapped. The door_pivot
				// below marks the spot that the printed map reports as the location's door.
				B.Box(door, 1.6f, 1.2f);
				B.Obj("door_pivot", loc, 0, -0.8f);
				for (int i = 1; i <= 3; i++)
				{
					// The key places and the keys sit at x -1.1, 0 and 1.1. Each key is slightly
					// nearer the camera than its place.
					B.Anim(B.Spr("key_place" + i, loc, -1.1f + 1.1f * (i - 1), -1.2f, -0.1f), B.Clip("key_place", 0.6f));
					B.Anim(B.Spr("key" + i, loc, -1.1f + 1.1f * (i - 1), -1.2f, -0.15f), B.Clip("key", 0.6f));
				}
				B.Add<MapLocation>(loc);
				gc.GetLocation(l.number).mapObject = loc;
			}
			foreach (PlaceData c in m.chests)
			{
				GameObject chest = B.Obj("chest" + c.number, map, c.position[0], c.position[1], 0.2f);
				GameObject s = B.Spr("sprite", chest);
				s.AddComponent<Animator>().AddState("State", 0, B.Clip("chest_idle", 1f));
				B.Add<MapChest>(chest);
				gc.GetChest(c.number).mapObject = chest;
			}
			GameObject rounds = B.Obj("Rounds", map);
			// Levels are built in level order. Each one gets a 1 by 1 box so that "levelN" can be
			// tapped, plus its number and three stars at x -0.4, 0 and 0.4.
			foreach (PlaceData r in m.rounds.OrderBy(r => r.level))
			{
				GameObject g = B.Spr("level" + r.level, rounds, r.position[0], r.position[1]);
				B.Box(g, 1f, 1f);
				B.Txt("number", g, r.level.ToString(), 0, 0, -0.1f);
				for (int i = 1; i <= 3; i++) B.Anim(B.Spr("round_star" + i, g, -0.4f + 0.4f * (i - 1), 0.55f, -0.1f), B.Grow("round_star", 0.5f));
				B.Add<MapRound>(g).numRound = r.level;
			}

			// HUDs ride on the camera
			GameObject top = B.Obj("hud_top_right", cam, 1.8f, 5.6f, 8);
			HudMap hm = B.Add<HudMap>(top);
			hm.posX = 80; hm.posY = 93;
			Prefabs.Children(top, "btn b_settings@0,0", "btn b_mail@-1.6,-1.8", "btn b_invitefriends@0,-0.9", "btn b_sendlives@-1.6,-0.9", "btn b_watchvideo@0,-1.8",
				"spr mail_num@-1.2,-1.5", "txt mail_text@-1.2,-1.5");
			GameObject en = B.Obj("HudMapEnergy", cam, -2.4f, 5.6f, 8);
			Prefabs.Children(en, "txt textEnergy@0,0", "txt textTimerEnergy@0,-0.4", "btn b_map_plus_lives@0.8,0");
			B.Add<HudMapEnergy>(en);
			HudMap he = B.Add<HudMap>(en); he.posX = 17; he.posY = 93;	// kept in the screen's top left at each turn
			GameObject co = B.Obj("HudMapCoins", cam, -0.4f, 5.6f, 8);
			Prefabs.Children(co, "txt textCoins@0,0", "btn b_map_plus_coins@0.8,0");
			B.Add<HudMapCoins>(co);
			HudMap hc = B.Add<HudMap>(co); hc.posX = 44; hc.posY = 93;
			// Only the direct children of the energy and coins HUDs that have a box collider, the
			// plus buttons among them, are shrunk to 0.6 by 0.6.
			foreach (GameObject b in new[] { en, co }) foreach (Transform t in b.transform) if (t.GetComponent<BoxCollider>() != null) t.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.2f);
		}

		// ---------------------------------------------------------------- Round
		static void Round()
		{
			GameObject cam = Camera(6.4f);
			CameraControllerRound cr = B.Add<CameraControllerRound>(cam);
			// The round's field is set to 720 by 1280, the same size as the screen named in the
			// help.
			cr.widthField = 720; cr.heightField = 1280;
			GameObject bg = B.Obj("RoundBackground", null, 0, 0, 5);
			B.Spr("sprite", bg);
			B.Add<RoundBackground>(bg);
			foreach (string s in new[] { "sound_booster", "sound_combo", "sound_cross", "sound_gunshot", "sound_hardcrack", "sound_icecrack", "sound_plus",
				"sound_rainbow", "sound_wallcrack", "sound_catsit", "sound_bossbawl", "sound_bosshit", "sound_bossrage", "sound_bossstomp" })
				Audio(s, null, 1);

			GameObject moves = B.Obj("Hud_moves", null, 0, 0, -1);
			// The landscape variants of the HUD parts are built 50 units to the side of the
			// portrait ones.
			Prefabs.Children(moves, "obj hud_moves_portrait@0,0", "obj hud_moves_landscape@50,0",
				"obj hud_moves_portrait/textPivot", "obj hud_moves_portrait/ScoresPivot", "obj hud_moves_portrait/star1", "obj hud_moves_portrait/star2", "obj hud_moves_portrait/star3",
				"obj hud_cloud_character_portrait@0,0", "obj hud_cloud_character_landscape@50,0", "obj cat", "obj dragon");
			Transform mp = moves.transform.Find("hud_moves_portrait");
			// The pivots are made by Children and only then placed. The stars end up at x 2.7, 3.2
			// and 3.7.
			Place(mp, "textPivot", 1.2f, -0.8f); Place(mp, "ScoresPivot", 1.2f, -1.5f);
			for (int i = 1; i <= 3; i++) Place(mp, "star" + i, 2.2f + 0.5f * i, -1.5f);
			B.Txt("text", mp.Find("textPivot").gameObject, "0");
			B.Txt("scorestext", mp.Find("ScoresPivot").gameObject, "0");
			for (int i = 1; i <= 3; i++) B.Spr("starmask", mp.Find("star" + i).gameObject);
			foreach (string o in new[] { "portrait", "landscape" })
				Prefabs.Children(moves.transform.Find("hud_cloud_character_" + o).gameObject, "spr cloud@0,-1.5", "spr boss_life@0,-2.4", "txt boss_life_text=@0,-2.4");
			CharacterCatCloud cat = B.Add<CharacterCatCloud>(moves.transform.Find("cat").gameObject);
			cat.cat_sit = P["cat_sit"]; cat.cat_stomp = P["cat_stomp"]; cat.cat_jump = P["cat_jump"];
			CharacterDragonCloud dr = B.Add<CharacterDragonCloud>(moves.transform.Find("dragon").gameObject);
			dr.dragon_idle = P["dragon_idle"]; dr.dragon_stomp = P["dragon_stomp"]; dr.dragon_stun = P["dragon_stun"];
			dr.dragon_hit = P["dragon_hit"]; dr.dragon_rage = P["dragon_rage"]; dr.dragon_surprise = P["dragon_surprise"];
			dr.blast_particle = P["blast_particle"];
			B.Add<HudMoves>(moves);

			GameObject target = B.Obj("Hud_target", null, 0, 0, -1);
			foreach (string o in new[] { "portrait", "landscape" })
			{
				GameObject h = B.Obj("hud_target_" + o, target, o == "portrait" ? 0 : 50, 0);
				GameObject tasks = B.Obj("tasks_" + o, h, 0, -1.2f);
				for (int n = 1; n <= 3; n++)
					for (int i = 0; i < n; i++) B.Obj("task" + n + "_" + i, tasks, -1f + 1f * i + (3 - n) * 0.5f, 0);
			}
			HudTarget ht = B.Add<HudTarget>(target);
			ht.starparticle = P["star_particle"];

			GameObject boosters = B.Obj("Hud_boosters", null, 0, 0, -1);
			B.Btn("b_pause", boosters, 0, 0, 0.8f, 0.8f);
			B.Spr("round_hud_cloud", boosters);
			foreach (string o in new[] { "portrait", "landscape" })
			{
				GameObject h = B.Obj("hud_boosters_" + o, boosters, o == "portrait" ? 0 : 50, 0);
				bool column = o == "landscape";
				BoosterPivots(h, column);
				// The hidden set is a copy of the pivots moved 2 units down in portrait or 2 units
				// right in landscape.
				BoosterPivots(B.Obj("hud_boosters_" + o + "_hide", h, column ? 2f : 0, column ? 0 : -2f), column);
			}
			HudBosters hb = B.Add<HudBosters>(boosters);
			hb.taptosetPortrait = P["taptoset_portrait"]; hb.taptosetLandscape = P["taptoset_landscape"];
		}

		static void Place(Transform parent, string child, float x, float y) { parent.Find(child).localPosition = new Vector3(x, y, 0); }

		// portrait: a row above the bottom edge; landscape: a column inside the right edge, top to bottom
		static void BoosterPivots(GameObject h, bool column)
		{
			// Index 0 is the pause pivot and indexes 1 to 6 are the booster pivots, spread from -3
			// to 3. In landscape the y is negated, so pause is at the top (y 3) and booster 6 at
			// the bottom (y -3).
			for (int i = 0; i <= 6; i++)
			{
				float along = -3f + 1f * i;
				B.Obj(i == 0 ? "pivot_pause" : "pivot_booster_" + i, h, column ? -0.9f : along, column ? -along : 0.9f);
			}
			// The tap-to-set pivot sits 2.1 above the row in portrait, or 2.1 left of the column
			// in landscape.
			B.Obj("pivot_taptoset", h, column ? -2.1f : 0, column ? 0 : 2.1f);
		}
	}
}
