// Prints what the screen shows, as text: the loaded scene and phase, the open menus, each visible text by its
// object's name, and in a round the board (each cell's chip and layers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class ScreenText
	{
		/// <summary>
		/// Instantiated prefabs carry "(Clone)" in their name. It is removed wherever it appears,
		/// so printed names match the prefab names.
		/// </summary>
		static string Clean(string name) { return name.Replace("(Clone)", ""); }

		static bool Visible(GameObject g)
		{
			Renderer r = g.GetComponent<Renderer>();
			// An active object with no renderer counts as visible.
			return g.activeInHierarchy && (r == null || r.enabled);
		}

		static string PathOf(GameObject g)
		{
			var parts = new List<string>();
			// Names are collected root first and joined with slashes, for example
			// Hud_moves/hud_moves_portrait/textPivot/text.
			for (Transform t = g.transform; t != null; t = t.parent) parts.Insert(0, Clean(t.name));
			return string.Join("/", parts);
		}

		public static string Render()
		{
			var sb = new StringBuilder();
			List<GameObject> objs = Host.Objects;
			sb.AppendLine("== scene " + Application.loadedLevelName + "   phase " + Base.GamePhase
				+ "   time " + Time.time.ToString("0.0") + "s   screen " + Screen.width + "x" + Screen.height + " " + Screen.orientation);
			// Before any prefabs exist there is no menu list, so no menus are reported.
			HashSet<string> menus = Scenes.P == null ? new HashSet<string>() : Scenes.P.menus;
			// A menu counts as open when it is an active root object whose cleaned name is one of
			// the prefab set's menus.
			var open = objs.Where(g => g.transform.parent == null && g.activeInHierarchy && menus.Contains(Clean(g.name))).Select(g => Clean(g.name)).ToList();
			sb.AppendLine("menus: " + (open.Count == 0 ? "(none)" : string.Join(", ", open)));
			foreach (GameObject m in objs.Where(g => g.transform.parent == null && g.activeInHierarchy && menus.Contains(Clean(g.name))))
			{
				string icons = Icons(m);
				if (icons != "") sb.AppendLine("  " + Clean(m.name) + ":" + icons);
			}
			GameObject gc = GameObject.Find("GameController");
			if (gc != null)
			{
				var music = gc.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).Select(a => a.name).ToList();
				sb.AppendLine("music: " + (music.Count == 0 ? "(silent)" : string.Join(", ", music)));
			}
			if (Application.loadedLevelName == "Menu") MapState(sb);
			sb.AppendLine("texts:");
			foreach (GameObject g in objs)
			{
				TextMesh tm = g.GetComponent<TextMesh>();
				// Every visible non-empty text is printed, in Host.Objects order, with line breaks
				// turned into spaces.
				if (tm == null || !Visible(g) || string.IsNullOrEmpty(tm.text)) continue;
				sb.AppendLine("  " + PathOf(g) + ": \"" + tm.text.Replace("\n", " ") + "\"" + RowMark(g));
			}
			if (Application.loadedLevelName == "Round") Board(sb);
			return sb.ToString();
		}

		// a friend row's name: [x] or [ ] for its tick, and the sprite its heart or box shows once used (fb_heart_off)
		static string RowMark(GameObject g)
		{
			Transform row = g.transform.parent;
			// Only objects called "name" that have a parent get a mark.
			if (g.name != "name" || row == null) return "";
			Transform check = row.Find("b_checkbox_on");
			// A row that has both a row script and a check box shows the state of its tick. Any
			// other row falls through to its heart or box.
			if (row.GetComponent<FBFriendRow>() != null && check != null) return Visible(check.gameObject) ? " [x]" : " [ ]";
			Transform box = row.Find("bb_heart") ?? row.Find("b_box");
			SpriteRenderer sr = box == null ? null : box.GetComponent<SpriteRenderer>();
			// A sprite whose name equals its own object's name counts as unchanged, and nothing is
			// printed for it.
			return sr != null && sr.sprite != null && sr.sprite.name != box.name ? " [" + sr.sprite.name + "]" : "";
		}

		static bool Shown(GameObject g)
		{
			// A star shrunk to a scale of 0.01 or less counts as hidden, even when it is active
			// and rendered.
			return Visible(g) && g.transform.localScale.x > 0.01f;
		}

		// what an open menu shows besides its texts: its stars, the icons put into it (tasks, boosters, a chosen
		// booster's check box), and its switches (a red line over a button means off)
		static string Icons(GameObject menu)
		{
			var sb = new StringBuilder();
			// Stars are counted only when the menu has direct children named star1 to star3.
			var stars = Enumerable.Range(1, 3).Select(i => menu.transform.Find("star" + i)).Where(t => t != null).ToList();
			if (stars.Count > 0) sb.Append(" stars " + stars.Count(t => Shown(t.gameObject)) + "/3");
			foreach (Transform t in menu.transform)
			{
				// Only active direct children that were instantiated into the menu are listed.
				// Toplist and task-count clones are skipped.
				if (!t.gameObject.activeInHierarchy || !t.name.EndsWith("(Clone)") || t.name.StartsWith("toplist") || t.name.StartsWith("task_count")) continue;
				Transform check = t.Find("b_checkbox_on");
				sb.Append(" " + Clean(t.name) + (check != null && Visible(check.gameObject) ? "[chosen]" : ""));
			}
			foreach (Transform t in menu.transform)
			{
				Transform red = t.Find("bb_redline");
				// A child with a red line prints under its name with "_off" removed, followed by
				// off when the line is visible and on when it is not.
				if (red != null) sb.Append(" " + t.name.Replace("_off", "") + (Visible(red.gameObject) ? " off" : " on"));
			}
			return sb.ToString();
		}

		// the map: each level's mark (map_round_on: played, map_round_active: the highest open one, map_round_off: not
		// open yet) and stars, where the player's portrait and the sun stand, and how far the map is dragged
		static void MapState(StringBuilder sb)
		{
			GameObject map = GameObject.Find("Map");
			if (map == null) return;
			MapRound[] rounds = map.GetComponentsInChildren<MapRound>();
			// An object is named after the round mark within 0.1 units of it. Failing that, it is
			// named after a location or that location's door pivot within the same distance. An
			// object matching none of these is "moving", and a missing one is "-".
			Func<GameObject, string> at = g =>
			{
				if (g == null) return "-";
				var near = rounds.OrderBy(r => (r.transform.position - g.transform.position).sqrMagnitude).First();
				if ((near.transform.position - g.transform.position).sqrMagnitude < 0.01f) return near.name;
				foreach (MapLocation l in map.GetComponentsInChildren<MapLocation>())
				{
					if ((l.transform.position - g.transform.position).sqrMagnitude < 0.01f) return l.name;
					if ((l.transform.Find("door_pivot").position - g.transform.position).sqrMagnitude < 0.01f) return l.name + " door";
				}
				return "moving";
			};
			// When several portraits are active, the last one in object order is reported.
			GameObject portrait = Host.Objects.LastOrDefault(g => g.activeInHierarchy && g.GetComponent<PortraitMe>() != null);
			var suns = Host.Objects.Where(g => g.activeInHierarchy && Clean(g.name) == "round_sun").Select(at);
			sb.AppendLine("map: camera y " + UnityEngine.Camera.main.transform.position.y.ToString("0.0") + ", portrait at " + at(portrait)
				+ ", sun at " + string.Join(" ", suns.DefaultIfEmpty("-")));
			foreach (MapRound r in rounds.OrderBy(r => r.numRound))
			{
				SpriteRenderer sr = r.GetComponent<SpriteRenderer>();
				int stars = Enumerable.Range(1, 3).Count(i => Shown(r.transform.Find("round_star" + i).gameObject));
				// The sprite name is padded to 21 characters so that the stars line up in one
				// column.
				sb.AppendLine("  " + r.name + "  " + (sr.sprite == null ? "-" : sr.sprite.name).PadRight(21) + " stars " + stars);
			}
			foreach (GameObject f in Host.Objects.Where(g => g.activeInHierarchy && g.GetComponent<FBFriendTopLevelPortrait>() != null))
				sb.AppendLine("  friend " + Base.topfriendLevelId[f.GetComponent<FBFriendTopLevelPortrait>().numRow] + " at " + at(f));
		}

		static void Board(StringBuilder sb)
		{
			GameObject gco = GameObject.Find("GameController");
			if (gco == null || gco.GetComponent<GameController>().curRound == null) return;
			Round r = gco.GetComponent<GameController>().curRound.GetComponent<Round>();
			// A round whose first cell has no field yet is reported as not built rather than
			// printed half-made.
			if (r.cells == null || r.cells.Length == 0 || r.cells[0].field == null) { sb.AppendLine("board: (not built yet)"); return; }
			int cols = r.countColumns;
			var cell = new string[r.cells.Length];
			for (int i = 0; i < r.cells.Length; i++)
			{
				Cell c = r.cells[i];
				if (c.stateCell == Cell.fieldEnum.Block) { cell[i] = "#"; continue; }
				// A cell prints its middle-layer chip, or "." when it has none. A count above 1
				// adds "xN", a bottom layer goes in front followed by ":", and a top layer goes
				// after a "/". A Clear cell is put in brackets and an out cell ends in ">".
				// Example: bottom A, chip B of 2, Clear gives "(A:Bx2)".
				string s = c.curObjLayers[1] == null ? "." : Clean(c.curObjLayers[1].name);
				if (c.curObjLayers[1] != null && c.curObjLayers[1].GetComponent<ChipBehaviour>().GetCountChip() > 1) s += "x" + c.curObjLayers[1].GetComponent<ChipBehaviour>().GetCountChip();
				if (c.curObjLayers[0] != null) s = Clean(c.curObjLayers[0].name) + ":" + s;
				if (c.curObjLayers[2] != null) s += "/" + Clean(c.curObjLayers[2].name);
				if (c.stateCell == Cell.fieldEnum.Clear) s = "(" + s + ")";
				if (c.cellOut) s += ">";
				cell[i] = s;
			}
			// Each column is one wider than the longest cell text, and never narrower than 6.
			int w = Math.Max(6, cell.Max(s => s.Length) + 1);
			var walls = new List<string>();
			foreach (Wall wl in r.walls ?? new Wall[0])
				if (wl.wallcur != null) walls.Add(GameData.NameOf(wl.cell1, cols) + "|" + GameData.NameOf(wl.cell2, cols) + (wl.wallcur.name.Contains("crack") ? " cracked" : ""));
			sb.AppendLine("board " + r.name.Replace("(Clone)", "") + " (" + r.typround + "), row 1 at the bottom" + (walls.Count > 0 ? ", walls " + string.Join(", ", walls) : "") + ":");
			// Rows are printed from the top, so row 1 ends up at the bottom. On an 8-column board,
			// c4 is row 3, column 2, which is index 26.
			for (int row = r.countRows - 1; row >= 0; row--)
			{
				var line = new StringBuilder((row + 1).ToString().PadLeft(3) + "  ");
				for (int col = 0; col < cols; col++) line.Append(cell[row * cols + col].PadRight(w));
				sb.AppendLine(line.ToString().TrimEnd());
			}
			// The five spaces match the three-character row number plus its two-space gap, so each
			// letter sits over its column.
			var foot = new StringBuilder("     ");
			for (int col = 0; col < cols; col++) foot.Append(((char)('a' + col)).ToString().PadRight(w));
			sb.AppendLine(foot.ToString().TrimEnd());
			sb.AppendLine(RoundState(r));
		}

		// the round's HUD stars (a full star mask), the chips the hint shows, the dragon's state, the cannons' shots
		static string RoundState(Round r)
		{
			GameObject moves = GameObject.Find("Hud_moves");
			int stars = 0;
			for (int i = 1; moves != null && i <= 3; i++)
			{
				GameObject star = Base.getChildObjectByName(moves, "star" + i);
				// A star counts as earned when its mask stands more than 0.4 units above it.
				if (Base.getChildObjectByName(star, "starmask").transform.position.y - star.transform.position.y > 0.4f) stars++;
			}
			string s = "round: stars " + stars + "/3";
			// CellXY returns a negative value for a position outside the board, and that is
			// printed as off the board.
			Func<GameObject, string> at = g => { int c = r.CellXY(g.transform.position); return c < 0 ? "off the board" : GameData.NameOf(c, r.countColumns); };
			var hint = r.hint.Where(g => g != null).ToList();
			if (hint.Count > 0) s += ", hint " + string.Join(" ", hint.Select(at));
			if (r.typround == RoundType.Boss && moves != null)
				foreach (Transform d in Base.getChildObjectByName(moves, "dragon").transform) s += ", dragon " + Clean(d.name);
			var shots = Host.Objects.Where(g => g.activeInHierarchy && g.GetComponent<ChipBullet>() != null).ToList();
			if (shots.Count > 0) s += ", shots " + string.Join(" ", shots.Select(at));
			var blasts = Host.Objects.Where(g => g.activeInHierarchy && Clean(g.name) == "bullet_blast").ToList();
			if (blasts.Count > 0) s += ", shot blasts " + string.Join(" ", blasts.Select(at));
			return s;
		}
	}
}
