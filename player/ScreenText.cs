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
		static string Clean(string name) { return name.Replace("(Clone)", ""); }

		static bool Visible(GameObject g)
		{
			Renderer r = g.GetComponent<Renderer>();
			return g.activeInHierarchy && (r == null || r.enabled);
		}

		static string PathOf(GameObject g)
		{
			var parts = new List<string>();
			for (Transform t = g.transform; t != null; t = t.parent) parts.Insert(0, Clean(t.name));
			return string.Join("/", parts);
		}

		public static string Render()
		{
			var sb = new StringBuilder();
			List<GameObject> objs = Host.Objects;
			sb.AppendLine("== scene " + Application.loadedLevelName + "   phase " + Base.GamePhase
				+ "   time " + Time.time.ToString("0.0") + "s   screen " + Screen.width + "x" + Screen.height + " " + Screen.orientation);
			HashSet<string> menus = Scenes.P == null ? new HashSet<string>() : Scenes.P.menus;
			var open = objs.Where(g => g.transform.parent == null && g.activeInHierarchy && menus.Contains(Clean(g.name))).Select(g => Clean(g.name)).ToList();
			sb.AppendLine("menus: " + (open.Count == 0 ? "(none)" : string.Join(", ", open)));
			sb.AppendLine("texts:");
			foreach (GameObject g in objs)
			{
				TextMesh tm = g.GetComponent<TextMesh>();
				if (tm == null || !Visible(g) || string.IsNullOrEmpty(tm.text)) continue;
				sb.AppendLine("  " + PathOf(g) + ": \"" + tm.text.Replace("\n", " ") + "\"");
			}
			if (Application.loadedLevelName == "Round") Board(sb);
			return sb.ToString();
		}

		static void Board(StringBuilder sb)
		{
			GameObject gco = GameObject.Find("GameController");
			if (gco == null || gco.GetComponent<GameController>().curRound == null) return;
			Round r = gco.GetComponent<GameController>().curRound.GetComponent<Round>();
			if (r.cells == null || r.cells.Length == 0 || r.cells[0].field == null) { sb.AppendLine("board: (not built yet)"); return; }
			int cols = r.countColumns;
			var cell = new string[r.cells.Length];
			for (int i = 0; i < r.cells.Length; i++)
			{
				Cell c = r.cells[i];
				if (c.stateCell == Cell.fieldEnum.Block) { cell[i] = "#"; continue; }
				string s = c.curObjLayers[1] == null ? "." : Clean(c.curObjLayers[1].name);
				if (c.curObjLayers[0] != null) s = Clean(c.curObjLayers[0].name) + ":" + s;
				if (c.curObjLayers[2] != null) s += "/" + Clean(c.curObjLayers[2].name);
				if (c.stateCell == Cell.fieldEnum.Clear) s = "(" + s + ")";
				if (c.cellOut) s += ">";
				cell[i] = s;
			}
			int w = Math.Max(6, cell.Max(s => s.Length) + 1);
			var walls = new List<string>();
			foreach (Wall wl in r.walls ?? new Wall[0])
				if (wl.wallcur != null) walls.Add(GameData.NameOf(wl.cell1, cols) + "|" + GameData.NameOf(wl.cell2, cols) + (wl.wallcur.name.Contains("crack") ? " cracked" : ""));
			sb.AppendLine("board " + r.name.Replace("(Clone)", "") + " (" + r.typround + "), row 1 at the bottom" + (walls.Count > 0 ? ", walls " + string.Join(", ", walls) : "") + ":");
			for (int row = r.countRows - 1; row >= 0; row--)
			{
				var line = new StringBuilder((row + 1).ToString().PadLeft(3) + "  ");
				for (int col = 0; col < cols; col++) line.Append(cell[row * cols + col].PadRight(w));
				sb.AppendLine(line.ToString().TrimEnd());
			}
			var foot = new StringBuilder("     ");
			for (int col = 0; col < cols; col++) foot.Append(((char)('a' + col)).ToString().PadRight(w));
			sb.AppendLine(foot.ToString().TrimEnd());
		}
	}
}
