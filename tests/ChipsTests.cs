using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A small round built from the game's own components (GameController, the three HUDs, a Round prefab with a
// 3x4 board of fruit prefabs, cellIn on the top row), played with touches as the player would.
public class ChipsTests
{
	const int Rows = 4, Cols = 3;

	static GameObject Obj(string name, Transform parent = null)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		return g;
	}

	static void Text(string name, Transform parent, string text)
	{
		GameObject g = Obj(name, parent);
		g.AddComponent<MeshRenderer>();
		g.AddComponent<TextMesh>().text = text;
	}

	static GameObject Prefab(GameObject g) { Host.Prefab(g); return g; }

	static GameObject Fruit(int subtype)
	{
		GameObject g = Obj("chip_" + subtype);
		var chip = g.AddComponent<ChipSimple>();
		chip.typeChip = TypeChip.ChipSimple;
		chip.subtypeChip = subtype;
		g.AddComponent<Animation>().AddClip(new AnimationClip { name = "delete_scale", length = 0.5f }, "delete_scale");
		g.AddComponent<BoxCollider>().isTrigger = true;
		GameObject sprite = Obj("sprite", g.transform);
		sprite.AddComponent<SpriteRenderer>();
		sprite.AddComponent<Animator>();
		return Prefab(g);
	}

	static GameObject CellBack()
	{
		GameObject g = Obj("cellback");
		g.AddComponent<SpriteRenderer>();
		Obj("cell_back", g.transform).AddComponent<SpriteRenderer>();
		Obj("chipsMask", g.transform).AddComponent<MeshRenderer>();
		return Prefab(g);
	}

	// Loads a scene with the round's minimum; the round's chips are 'fruits', its one task 'task' x 'count'.
	static Round BuildRound(int seed, int[] fruits, TypeChip taskType, int taskSubtype, int taskCount)
	{
		Host.Reset();
		Base.curRound = 1;	// a level with no mania time
		Random.seed = seed;
		Host.Building = true;
		GameObject[] chips = fruits.Select(Fruit).ToArray();
		GameObject task = Obj("task");
		var ct = task.AddComponent<ChipTask>();
		ct.typeChip = taskType;
		ct.subtypeChip = taskSubtype;
		Text("text", task.transform, "");
		Prefab(task);
		GameObject roundPrefab = Obj("round");
		roundPrefab.tag = "round";
		Round r = roundPrefab.AddComponent<Round>();
		r.cellWidthX = 100; r.cellWidthY = 100; r.countRows = Rows; r.countColumns = Cols;
		r.chips = chips;
		r.grid = new Grid { star1 = 10000, star2 = 20000, star3 = 30000 };
		r.tasks = new[] { new Tasks { task = task, count = taskCount } };
		r.moves = 10;
		r.cells = Enumerable.Range(0, Rows * Cols).Select(i => new Cell { cellIn = i >= (Rows - 1) * Cols }).ToArray();
		r.walls = new Wall[0];
		r.boosters = new GameObject[0];
		r.boosters_lev = new GameObject[0];
		r.bossThrowsSet = new BossThrow[0];
		r.bossThrowsRand = new BossThrow[0];
		r.crystals = new int[0];
		Prefab(roundPrefab);
		GameObject[] cellbacks = { CellBack(), CellBack() };
		GameObject mask = Prefab(Obj("chipsMask"));
		GameObject backlight = Prefab(Obj("backlight"));
		GameObject[] lines = Enumerable.Range(0, 6).Select(i => Prefab(Obj("line"))).ToArray();
		GameObject nomatches = Prefab(Obj("nomatches_text"));
		Host.Building = false;

		Host.Scenes = new[] { "ChipsTest" };
		Host.BuildScene = name =>
		{
			GameObject cam = Obj("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.transform.position = new Vector3(0, 0, -10);
			Obj("DataController").AddComponent<DataController>();
			var gc = Obj("GameController").AddComponent<GameController>();
			gc.cellbacks = cellbacks; gc.chipsMask = mask; gc.backlight = backlight; gc.lines = lines;
			gc.nomatches_text = nomatches;
			gc.curRound = Object.Instantiate(roundPrefab, Vector3.zero, Quaternion.identity) as GameObject;

			GameObject moves = Obj("Hud_moves");
			moves.AddComponent<HudMoves>();
			Obj("hud_moves_landscape", moves.transform);
			Obj("hud_moves_portrait", moves.transform);
			Text("text", Obj("textPivot", moves.transform).transform, "");
			foreach (string o in new[] { "portrait", "landscape" })
			{
				GameObject cloud = Obj("hud_cloud_character_" + o, moves.transform);
				Obj("boss_life", cloud.transform);
				Text("boss_life_text", cloud.transform, "");
				Obj("cloud", cloud.transform);
			}
			Obj("cat", moves.transform).AddComponent<CharacterCatCloud>();
			Text("scorestext", Obj("ScoresPivot", moves.transform).transform, "0");
			for (int i = 1; i <= 3; i++) Obj("starmask", Obj("star" + i, moves.transform).transform);

			GameObject target = Obj("Hud_target");
			target.AddComponent<HudTarget>().tasks = new GameObject[0];
			Obj("task1_0", Obj("tasks_landscape", Obj("hud_target_landscape", target.transform).transform).transform);
			Obj("task1_0", Obj("tasks_portrait", Obj("hud_target_portrait", target.transform).transform).transform)
				.transform.position = new Vector3(0, 4, 0);

			GameObject boosters = Obj("Hud_boosters");
			boosters.AddComponent<HudBosters>();
			Obj("hud_boosters_landscape_hide", Obj("hud_boosters_landscape", boosters.transform).transform);
			Obj("hud_boosters_portrait_hide", Obj("hud_boosters_portrait", boosters.transform).transform);
			Obj("b_pause", boosters.transform);
			Obj("round_hud_cloud", boosters.transform);
		};
		Host.LoadScene("ChipsTest");
		Round round = Base.currentRound();
		Host.Frame(); // Round.Start: Base.GamePhase = InitRound
		WaitUser();
		return round;
	}

	static void WaitUser()
	{
		for (int i = 0; i < 300 && Base.GamePhase != Phases.WaitUser; i++) Host.Frame();
		Assert.Empty(Host.Errors);
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
	}

	static GameObject ChipAt(Round r, int cell) { return r.cells[cell].curObjLayers[1]; }

	static bool Near(Round r, int a, int b)
	{
		return a != b && Mathf.Abs(r.cells[a].row - r.cells[b].row) <= 1 && Mathf.Abs(r.cells[a].column - r.cells[b].column) <= 1;
	}

	// three neighbouring cells of one fruit, as low on the board as possible
	static int[] FindChain(Round r)
	{
		int n = r.cells.Length;
		int[] best = null;
		for (int a = 0; a < n; a++)
			for (int b = 0; b < n; b++)
				for (int c = 0; c < n; c++)
				{
					if (!Near(r, a, b) || !Near(r, b, c) || a == c) continue;
					int s = ChipAt(r, a).GetComponent<ChipBehaviour>().SubtypeChip;
					if (ChipAt(r, b).GetComponent<ChipBehaviour>().SubtypeChip != s || ChipAt(r, c).GetComponent<ChipBehaviour>().SubtypeChip != s) continue;
					if (best == null || a + b + c < best.Sum()) best = new[] { a, b, c };
				}
		return best;
	}

	static void Touch(Round r, int cell, TouchPhase phase)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(r.CellX(cell), r.CellY(cell), 0));
		Input.SetTouch(0, new Vector2(p.x, p.y), phase);
		Host.Frame();
	}

	static void PlayChain(Round r, int[] chain)
	{
		Touch(r, chain[0], TouchPhase.Began);
		for (int i = 1; i < chain.Length; i++) Touch(r, chain[i], TouchPhase.Moved);
		Touch(r, chain[chain.Length - 1], TouchPhase.Ended);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	public void ChainOfThreeIsDeletedAndTheColumnsFallAndRefill(int seed)
	{
		// the task wants hard chips, so the fruit splash and score
		Round r = BuildRound(seed, new[] { 1, 2, 3 }, TypeChip.ChipHard, 0, 1);
		int[] chain = FindChain(r);
		Assert.NotNull(chain);

		var before = new Dictionary<GameObject, int>();
		for (int i = 0; i < r.cells.Length; i++) before[ChipAt(r, i)] = i;
		GameObject[] deleted = chain.Select(c => ChipAt(r, c)).ToArray();
		Assert.Equal(10, Base.hudMoves().GetCountMoves());
		Assert.Equal(0, Base.hudTarget().GetScore());

		PlayChain(r, chain);
		Assert.Equal(9, Base.hudMoves().GetCountMoves());
		Assert.True(Base.hudTarget().GetScore() > 0);
		WaitUser();

		Assert.All(deleted, g => Assert.True(g == null));
		int fresh = 0, fell = 0;
		for (int i = 0; i < r.cells.Length; i++)
		{
			GameObject g = ChipAt(r, i);
			Assert.True(g != null);
			Assert.Equal(0, g.GetComponent<ChipBehaviour>().MoveCount);
			Assert.Equal(new Vector2(r.CellX(i), r.CellY(i)), new Vector2(g.transform.position.x, g.transform.position.y));
			if (!before.ContainsKey(g)) { fresh++; continue; }
			// an old chip falls straight down by the number of chain cells below it in its column
			int from = before[g];
			int below = chain.Count(c => r.cells[c].column == r.cells[from].column && r.cells[c].row < r.cells[from].row);
			Assert.Equal(r.cells[from].column, r.cells[i].column);
			Assert.Equal(r.cells[from].row - below, r.cells[i].row);
			if (below > 0) fell++;
		}
		Assert.Equal(3, fresh);
		Assert.True(fell > 0);
		Assert.Equal(9, Base.hudMoves().GetCountMoves());
		Assert.Equal(60, Base.hudTarget().GetScore());
	}

	[Fact]
	public void TaskCounterReachesItsTarget()
	{
		// one kind of fruit, and the task wants three of it
		Round r = BuildRound(1, new[] { 1 }, TypeChip.ChipSimple, 1, 3);
		ChipTask task = Base.hudTarget().tasks[0].GetComponent<ChipTask>();
		TextMesh text = Base.getChildObjectByName(task.gameObject, "text").GetComponent<TextMesh>();
		Assert.Equal("3", text.text);
		Assert.False(task.IsDone());

		PlayChain(r, FindChain(r));
		for (int i = 0; i < 300 && Base.GamePhase != Phases.Complete; i++) Host.Frame();

		Assert.Empty(Host.Errors);
		Assert.True(task.IsDone());
		Assert.Equal(3, task.GetCountChipAll());
		Assert.Equal(0, task.GetCountChipDiff());
		Assert.Equal("0", text.text);
		Assert.Equal(Phases.Complete, Base.GamePhase);
	}
}
