// The start of Juice Fruit Mania on this machine: loads the game's scenes on the engine stand-in, runs frames,
// turns typed commands into touches and prints the screen as text. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		/// <summary>
		/// When true, every command that reaches the end of Run prints the screen afterwards. The
		/// --quiet option clears it. The commands quit, help and print return earlier and never hit
		/// that print, and neither does a tap or chain that found nothing to touch.
		/// </summary>
		static bool auto = true;

		const string Help = @"commands:
  tap NAME             touch down and up on the object NAME (its collider); in a round, NAME may be a cell like c4;
                       or a shown text (a friend's name in a list): the row or button holding it
  chain C1 C2 C3 ...   touch the first board cell, move through the others, release (cells: column letter + row
                       number from the bottom, as the board is printed)
  drag X1 Y1 X2 Y2     drag across the screen, in pixels from the bottom-left (the screen is 720x1280)
  wait SECONDS         let that much game time pass
  turn portrait|landscape|left|right|upsidedown   turn the device
  print                print the screen
  help                 this text
  quit                 leave";

		public static int Main(string[] args)
		{
			// The environment value is only the starting point. A later --levels replaces it, and
			// null is passed on so Scenes.Install falls back to its default path.
			string levels = Environment.GetEnvironmentVariable("JFM_LEVELS"), script = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					// These two options reach the game only through the environment variables,
					// which is why the help names them as an alternative. The data directory is
					// made absolute against the current directory.
					case "--data": Environment.SetEnvironmentVariable("JFM_DATA", Path.GetFullPath(args[++i])); break;
					case "--seed": Environment.SetEnvironmentVariable("JFM_SEED", args[++i]); break;
					case "--levels": levels = args[++i]; break;
					case "--quiet": auto = false; break;
					case "--help":
						Console.WriteLine("usage: dotnet run --project player [-- [--data DIR] [--seed N] [--levels FILE] [--quiet] [SCRIPT]]");
						Console.WriteLine("  (or the environment variables JFM_DATA, JFM_SEED, JFM_LEVELS)\n" + Help);
						return 0;
					// Any argument that is not an option is taken as the script path, so the last
					// one given wins.
					default: script = args[i]; break;
				}
			}
			// Install must come first: it sets Host.Scenes and Host.BuildScene, and
			// LoadScene("Load") depends on both to build the first scene.
			Scenes.Install(levels);
			GameServer.GServ.Register();
			Host.LoadScene("Load");
			Host.Run(1f);
			Console.Write(ScreenText.Render());
			TextReader input = script == null ? Console.In : new StreamReader(script);
			// The prompt is shown only at an interactive console. When reading a script or
			// redirected input, each command is echoed instead, so the output reads as a
			// transcript.
			bool prompt = script == null && !Console.IsInputRedirected;
			while (true)
			{
				if (prompt) Console.Write("> ");
				string line = input.ReadLine();
				// End of input ends the session in the same way quit does.
				if (line == null) break;
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (!prompt) Console.WriteLine("> " + line);
				// Only format, index and argument errors are reported and skipped. For example,
				// "wait" with no number fails on w[1], and "wait x" fails in float.Parse. Any
				// other exception leaves Main.
				try
				{
					if (!Run(line)) break;
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
				{
					Console.WriteLine("? " + e.Message + " (try: help)");
				}
			}
			return 0;
		}

		// one command; false to quit
		public static bool Run(string line)
		{
			// The line is already trimmed and non-empty, so w[0] always exists. Runs of spaces
			// split like one space.
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string cmd = w[0].ToLowerInvariant();
			switch (cmd)
			{
				case "quit": return false;
				case "help": Console.WriteLine(Help); return true;
				case "print": Console.Write(ScreenText.Render()); return true;
				case "wait":
					Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
					break;
				case "tap":
					// The words after tap are rejoined with single spaces, so a name or shown text
					// that contains spaces can still be tapped.
					if (!Tap(string.Join(" ", w.Skip(1)))) return true;
					Host.Run(1f);
					if (Cell(string.Join(" ", w.Skip(1))) != null) Settle();	// a booster used on a cell: until the round waits again
					break;
				case "chain":
					if (!Chain(w.Skip(1).ToArray())) return true;
					Settle();
					break;
				case "drag":
					// F parses with the invariant culture, so "1.5" reads the same under any
					// system locale.
					Drag(F(w[1]), F(w[2]), F(w[3]), F(w[4]));
					Host.Run(1.5f);
					break;
				case "turn":
					Turn(w[1]);
					Host.Run(1f);
					break;
				// This is thrown as ArgumentException so that the loop in Main prints it with the
				// help hint instead of stopping.
				default: throw new ArgumentException("unknown command '" + cmd + "'");
			}
			if (auto) Console.Write(ScreenText.Render());
			return true;
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// ---------------------------------------------------------------- touches
		static void Touch(Vector3 screen, TouchPhase phase)
		{
			// Every phase uses finger 0 and is followed by exactly one frame, so the game's
			// per-frame code sees each phase once. The z of the screen point is dropped.
			Input.SetTouch(0, new Vector2(screen.x, screen.y), phase);
			Host.Frame();
		}

		public static bool Tap(string name)
		{
			// A board cell takes precedence over an object name. While a round is shown, "c4"
			// therefore means the cell even if an object has that name.
			Vector3? p = Cell(name) ?? Aim(name);
			if (p == null) { Console.WriteLine("? nothing named '" + name + "' to tap on the screen"); return false; }
			Touch(p.Value, TouchPhase.Began);
			Touch(p.Value, TouchPhase.Ended);
			return true;
		}

		// the screen point of the object's collider (itself or a child); the newest object of that name wins
		static Vector3? Aim(string name)
		{
			GameObject best = null;
			Collider col = null;
			foreach (GameObject g in Host.Objects)
			{
				if (!g.activeInHierarchy || (g.name != name && g.name != name + "(Clone)")) continue;
				Collider c = g.GetComponent<Collider>() ?? g.GetComponentsInChildren<Collider>().FirstOrDefault();
				// A later match always wins if it has a collider. A match without a collider is
				// taken only while the best match so far has none. Example: a match with a
				// collider, then a newer one without, keeps the first.
				if (c != null || col == null) { best = g; col = c; }
			}
			// The outer loop is not stopped after a hit, so when several texts match, the last one
			// in object order decides.
			if (best == null)	// a shown text: the button or row that holds it
				foreach (GameObject g in Host.Objects)
				{
					TextMesh tm = g.GetComponent<TextMesh>();
					if (tm == null || !g.activeInHierarchy || tm.text != name) continue;
					for (Transform t = g.transform; t != null; t = t.parent)
						if (t.GetComponent<Collider>() != null) { best = t.gameObject; col = t.GetComponent<Collider>(); break; }
				}
			if (best == null) return null;
			// The collider's bounds centre is aimed at when there is one, and the main camera
			// turns that into pixels from the bottom-left.
			Vector3 world = col != null ? col.bounds.center : best.transform.position;
			return UnityEngine.Camera.main.WorldToScreenPoint(world);
		}

		// a board cell ("c4"), when a round is on the screen
		static Vector3? Cell(string name)
		{
			Round r = CurrentRound();
			// A cell name must be one letter followed only by digits. "c4" and "C12" pass, while
			// "c", "4c" and "c4a" fall through to the object search.
			if (r == null || name.Length < 2 || !char.IsLetter(name[0]) || !name.Substring(1).All(char.IsDigit)) return null;
			int cell = GameData.CellOf(name, r.countColumns);
			// The column letter is checked separately from the index range, so a letter past the
			// last column is rejected even when its index would still fall inside the array. A
			// cell without a field object has no place to aim at.
			if (cell < 0 || cell >= r.cells.Length || char.ToLower(name[0]) - 'a' >= r.countColumns || r.cells[cell].field == null) return null;
			return UnityEngine.Camera.main.WorldToScreenPoint(r.cells[cell].field.transform.position);
		}

		static Round CurrentRound()
		{
			// Outside the Round scene, or before the controller has a current round, there is no
			// board, and Cell and Chain find no cells.
			if (Application.loadedLevelName != "Round") return null;
			GameObject g = GameObject.Find("GameController");
			if (g == null || g.GetComponent<GameController>().curRound == null) return null;
			return g.GetComponent<GameController>().curRound.GetComponent<Round>();
		}

		public static bool Chain(string[] cells)
		{
			var points = new List<Vector3>();
			// Every name is checked before any touch is sent, so one bad cell leaves the board
			// untouched.
			foreach (string c in cells)
			{
				Vector3? p = Cell(c);
				if (p == null) { Console.WriteLine("? no board cell '" + c + "'"); return false; }
				points.Add(p.Value);
			}
			// "chain" with no cells sends nothing and reports nothing.
			if (points.Count == 0) return false;
			// The finger goes down on the first cell and moves through each following one, one
			// frame per cell. It is released where the last move ended. A single cell gives Began
			// then Ended on the same spot.
			Touch(points[0], TouchPhase.Began);
			for (int i = 1; i < points.Count; i++) Touch(points[i], TouchPhase.Moved);
			Touch(points[points.Count - 1], TouchPhase.Ended);
			return true;
		}

		static void Drag(float x1, float y1, float x2, float y2)
		{
			// Each of the 12 steps is one frame, so a drag spans 14 frames in total. For example,
			// 100 200 to 100 800 moves the finger 50 pixels up per step.
			const int steps = 12;
			Touch(new Vector3(x1, y1), TouchPhase.Began);
			for (int i = 1; i <= steps; i++)
				Touch(new Vector3(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps), TouchPhase.Moved);
			Touch(new Vector3(x2, y2), TouchPhase.Ended);
		}

		static void Turn(string to)
		{
			switch (to.ToLowerInvariant())
			{
				case "portrait": Host.SetOrientation(DeviceOrientation.Portrait); break;
				case "upsidedown": Host.SetOrientation(DeviceOrientation.PortraitUpsideDown); break;
				// "landscape" is accepted as another name for left.
				case "landscape": case "left": Host.SetOrientation(DeviceOrientation.LandscapeLeft); break;
				case "right": Host.SetOrientation(DeviceOrientation.LandscapeRight); break;
				default: throw new ArgumentException("turn portrait|landscape|left|right|upsidedown");
			}
		}

		// after a move: frames until the round waits again (or shows a menu), at most 30 s of game time
		static readonly Phases[] busy = {
			Phases.InitRound, Phases.FillField, Phases.ChipMove, Phases.Combinations, Phases.BeforeWaitUser, Phases.SwapCells,
			Phases.Nomatches, Phases.ManiaTimeStart, Phases.ManiaTimeActivateMovesStart, Phases.ManiaTimeActivateMovesEnd,
			Phases.ManiaTimeCombination, Phases.ManiaTimeFillField, Phases.ManiaTimeChipMove };

		public static void Settle()
		{
			Host.Run(0.5f);
			// Half a second always passes first. After that, time passes in 0.1 s steps while the
			// phase is one of the busy ones. The counter t counts only those steps, so the limit
			// is about 300 steps on top of the first half second.
			for (float t = 0; t < 30 && Array.IndexOf(busy, Base.GamePhase) >= 0; t += 0.1f) Host.Run(0.1f);
		}
	}
}
