// The level and map data file (src/Levels/levels.json) as the player reads it.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Player
{
	/// <summary>
	/// Property names match the JSON keys exactly, because System.Text.Json matches names
	/// case-sensitively by default.
	/// </summary>
	public class LevelData
	{
		public int level { get; set; }
		public string type { get; set; }
		public int moves { get; set; }
		public int[] stars { get; set; }
		public string[] chips { get; set; }
		public TaskData[] tasks { get; set; }
		public int[] boosters { get; set; }
		public int[] boostersLev { get; set; }
		public string[] rows { get; set; }
		public string[][] walls { get; set; }
		public int[] crystals { get; set; }
		public string[][] bossThrowsSet { get; set; }
		public string[][] bossThrowsRand { get; set; }
	}

	public class TaskData
	{
		public string task { get; set; }
		public int count { get; set; }
	}

	public class PlaceData
	{
		public int number { get; set; }
		public string name { get; set; }
		public int level { get; set; }
		public int startRound { get; set; }
		public int endRound { get; set; }
		public bool keys { get; set; }
		public int hoursUnlock { get; set; }
		public int minutesUnlock { get; set; }
		public float[] position { get; set; }
	}

	public class MapData
	{
		public float widthMap { get; set; }
		public float[] begin { get; set; }
		public float[] end { get; set; }
		public PlaceData[] locations { get; set; }
		public PlaceData[] chests { get; set; }
		public PlaceData[] rounds { get; set; }
	}

	public class GameData
	{
		public MapData map { get; set; }
		public LevelData[] levels { get; set; }

		/// <summary>
		/// The file must have a levels array. Missing optional arrays become empty ones so callers
		/// can loop without null checks, but rows, stars and chips stay null when absent.
		/// </summary>
		public static GameData Load(string path)
		{
			GameData d = JsonSerializer.Deserialize<GameData>(File.ReadAllText(path));
			foreach (LevelData l in d.levels)
			{
				l.tasks = l.tasks ?? new TaskData[0];
				l.boosters = l.boosters ?? new int[0];
				l.boostersLev = l.boostersLev ?? new int[0];
				l.walls = l.walls ?? new string[0][];
				l.crystals = l.crystals ?? new int[0];
				l.bossThrowsSet = l.bossThrowsSet ?? new string[0][];
				l.bossThrowsRand = l.bossThrowsRand ?? new string[0][];
			}
			return d;
		}

		// rows are written top first; the game counts cells row by row from the bottom-left
		public static int Columns(LevelData l) { return l.rows[0].Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Length; }

		/// <summary>
		/// Returns one cell's tokens. For example, with rows ["a b c", "d . f"] there are 3
		/// columns, so cell 4 is row 1, column 1. That reads rows[2-1-1] = rows[0] and gives token
		/// "b". A "." yields no tokens, and "x+y" yields two.
		/// </summary>
		public static string[] Tokens(LevelData l, int cell)
		{
			int cols = Columns(l);
			int row = cell / cols, col = cell % cols;
			// The row is flipped because rows are stored top first. The width comes from the first
			// row, so every row needs the same number of tokens.
			string[] line = l.rows[l.rows.Length - 1 - row].Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
			return line[col] == "." ? new string[0] : line[col].Split('+');
		}

		// "c4" -> cell index (column letter, row number from the bottom)
		public static int CellOf(string name, int cols)
		{
			// With 5 columns, "c4" gives column 2 and row 3, so cell 3*5+2 = 17.
			int col = char.ToLower(name[0]) - 'a';
			int row = int.Parse(name.Substring(1)) - 1;
			return row * cols + col;
		}

		public static string NameOf(int cell, int cols)
		{
			// This is the inverse of CellOf: 17 with 5 columns gives 'a'+2 = 'c' and row 17/5+1 =
			// 4, so "c4".
			return ((char)('a' + cell % cols)).ToString() + (cell / cols + 1);
		}
	}
}
