/*
 * Runs one round of a chip-connecting board game as a Unity component. Each frame,
 * PhasesController reads the shared static Base.GamePhase and moves it through setup, waiting for
 * a drag, resolving the chain, refilling the board and checking for a win or loss. The board is
 * the cells array, one entry per grid position with three object layers; layer 1 holds the
 * playable chip, and the neighbour helpers map indices through the tm table built by
 * InitCellsCoordinates. While the player drags, UserConnectCells grows cellsconnect, draws lines
 * and previews blast areas with backlights; on release CombinationRun deletes or upgrades chips,
 * and the refill phases drop and spawn chips through FallAllChips and ChipFillField. Most phase
 * changes wait until animdelay is empty and no chip has queued moves, and hints are driven by a
 * once-per-second event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Round : MonoBehaviour {
	/// <summary>
	/// Unscaled cell size. cellWidthx() multiplies it by the object's lossy scale, and callers
	/// divide the result by 100 to get the spacing between cell centres in world units.
	/// </summary>
	public float cellWidthX;
	public float cellWidthY;
	/// <summary>
	/// Grid size. cells is laid out row-major with index = row * countColumns + column, and row 0
	/// is the bottom row because row y values grow with the row index.
	/// </summary>
	public int countRows;
	public int countColumns;
	public RoundType typround;
	/// <summary>
	/// Prefabs of ordinary chips. Random refills pick from all of them, the opening fill skips
	/// bottle chips, and the sandwich preview indexes this array by subtype.
	/// </summary>
	public GameObject[] chips;
	public Grid grid;
	/// <summary>
	/// Level goals; the task queries at the end read each entry's ChipTask component.
	/// </summary>
	public Tasks[] tasks;
	public int moves;
	/// <summary>
	/// Per-cell data in row-major order. It must hold countRows * countColumns entries before
	/// FillField, because InitCellsCoordinates writes one entry per grid position.
	/// </summary>
	public Cell[] cells;
	/// <summary>
	/// Walls between pairs of cells. A wall blocks movement only while its wallcur instance exists.
	/// </summary>
	public Wall[] walls;
	
	/// <summary>
	/// x of each column centre and y of each row centre, rebuilt by InitCellsCoordinates. tm maps
	/// [row, column] to the cell index and is what every neighbour helper reads.
	/// </summary>
	List<float> tc = new List<float>();
	List<float> tr = new List<float>();
	int[,] tm;
	
	/// <summary>
	/// When set, the next turn end skips stone growth once; CreateStone clears it again.
	/// </summary>
	[System.NonSerialized]
	public
	bool breakStone;
	
	public GameObject[] boosters;
	public GameObject[] boosters_lev;
	
	float dx;
	float dy;
	Combination combination;
	CombinationMatch combinationmatch;
	GameController gamecontroller;
	HudMoves hudmoves;
	HudBosters hudbosters;
	HudTarget hudtarget;
	int countcomboschips;
	bool countcombostext;
	/// <summary>
	/// Counter stamped into each chip's MoveOrder while falls are queued; it is reset after every
	/// fill pass.
	/// </summary>
	int moveorder;
	/// <summary>
	/// Set when the tasks finish with moves left after round 6. While it is true, the normal
	/// end-of-turn checks are skipped and the mania-time phases run instead.
	/// </summary>
	bool maniatime;
	/// <summary>
	/// Number of chips created during the FillField phase since the round started. CreateChip
	/// compares it with crystals to decide when to spawn a crystal.
	/// </summary>
	int countchips;
	
	/// <summary>
	/// Cell under the latest touch-begin while a booster waits for a target, or -1 when the touch
	/// is off the board. The next two fields keep the first and second picks of the swap booster.
	/// </summary>
	int cellTouchBooster = -1; 
	int cellTouchBooster2_1 = -1;
	int cellTouchBooster2_2 = -1;
	List<Combination> combinations = new List<Combination>();
	List<CombinationMatch> combinationsmatch = new List<CombinationMatch>();
	
	/// <summary>
	/// Objects whose animations must finish before the phase machine moves on; every gated phase
	/// waits for this count to be zero.
	/// </summary>
	[System.NonSerialized]
	public 
	List<GameObject> animdelay = new List<GameObject>();
	List<GameObject> cellsinit = new List<GameObject>();
	
	/// <summary>
	/// Chips currently playing the hint animation. MatchesExists and StopHint clear it, so a fresh
	/// hint is picked on each new board.
	/// </summary>
	[System.NonSerialized]
	public 
	List<GameObject> hint = new List<GameObject>();
	
	/// <summary>
	/// Cell indices of the chain the player is dragging, in drag order. The last entry is the
	/// newest cell, and the entry before it is used for backtracking and pair checks.
	/// </summary>
	[System.NonSerialized]
	public 
	List<int> cellsconnect = new List<int>();
	
	/// <summary>
	/// Line sprites drawn along the chain, each keyed by the cell where its segment ends.
	/// </summary>
	List<Line> lines = new List<Line>();
	
	/// <summary>
	/// Candidate cells for stone growth, rebuilt by CreateStone each turn.
	/// </summary>
	List<int> cellsstone = new List<int>();
	
	/// <summary>
	/// Kind of the last resolved chain as returned by Typecombo. An empty string means the release
	/// had no effect, which also skips cannons and stone growth at the turn end.
	/// </summary>
	string typecombo = string.Empty;
	
	/// <summary>
	/// Cells already chosen for mania-time line chips, so RandomCellDin never picks the same cell
	/// twice in one pass.
	/// </summary>
	List<int> cellsmania = new List<int>();
	
	/// <summary>
	/// Highlight objects that show what the current chain would clear, at most one per cell.
	/// </summary>
	List<Backlight> backlights = new List<Backlight>();
	
	public BossThrow[] bossThrowsSet;
	
	public BossThrow[] bossThrowsRand;
	
	/// <summary>
	/// Spawn ordinals at which a crystal replaces a random chip. For example, an entry of 10 makes
	/// the 11th chip created during FillField a crystal.
	/// </summary>
	public int[] crystals;


	/// <summary>
	/// Subscribes the hint ticker while the component is enabled. OnDisable removes it, so a
	/// disabled round stops counting hint seconds.
	/// </summary>
	void OnEnable() {
		InterfaceController.OnEverySecond += CheckHint;
	}
	
	void OnDisable() {
		InterfaceController.OnEverySecond -= CheckHint;
	}

	/// <summary>
	/// Looks up the controller and HUD objects by name, then sets InitRound so that the first
	/// Update builds the board. These lookups must succeed before PhasesController runs.
	/// </summary>
	void Start ()
	{
		gamecontroller = GameObject.Find("GameController").GetComponent<GameController>();
		hudmoves = GameObject.Find("Hud_moves").GetComponent<HudMoves>();
		hudtarget = GameObject.Find("Hud_target").GetComponent<HudTarget>();
		hudbosters = GameObject.Find("Hud_boosters").GetComponent<HudBosters>();
		Base.GamePhase = Phases.InitRound;
	}

	/// <summary>
	/// The whole round advances from here, with one pass of the phase machine per frame.
	/// </summary>
	void Update () 
	{
		PhasesController();
	}

	
	/// <summary>
	/// Centres the grid on this object's position. With an even column count the first centre sits
	/// half a cell off: 4 columns at spacing 1 give x - 1.5, x - 0.5, x + 0.5 and x + 1.5. With 5
	/// columns the integer (5 - 1) / 2 gives centres from x - 2 to x + 2. Rows follow the same rule
	/// along y.
	/// </summary>
	void InitCellsCoordinates() 
	{
		tc.Clear();
		tr.Clear();
		// Allocated before the size check, so a zero-sized grid still gets an empty table and the
		// numbering loops below do nothing.
		tm = new int[countRows,countColumns];
		if (countRows > 0 && countColumns > 0)
		{
			float coox1, cooy1;
			if (countColumns % 2 == 0)
			{
				coox1 = gameObject.transform.position.x - ((countColumns / 2) - 0.5f) * (cellWidthx () / 100);
			}
			else 
			{
				coox1 = gameObject.transform.position.x - (countColumns -1) / 2 * (cellWidthx() / 100);
			}
			if (countRows % 2 == 0)
			{
				cooy1 = gameObject.transform.position.y - ((countRows / 2) - 0.5f) * (cellWidthy() / 100);
			}
			else
			{
				cooy1 = gameObject.transform.position.y - (countRows -1) / 2 * (cellWidthy() / 100);
			}
			tc.Add(coox1);
			tr.Add(cooy1);
			for(int i = 2; i <= countColumns;i++) 
			{
				float cox = tc[0] + (i - 1) * cellWidthx() / 100;
				tc.Add(cox);
			}
			for(int i = 2; i <= countRows;i++) 
			{
				float coy = tr[0] + (i - 1) * cellWidthy() / 100;
				tr.Add (coy);
			}
		}
		// Numbers the cells row by row from the bottom; in a 5-column grid, row 1 column 2 becomes
		// index 7. The same index goes into tm, so the neighbour helpers can go from an index to
		// its row and column and back.
		int n = 0;
		for(int i = 0; i < tr.Count;i++) 
		{
			for(int j = 0; j < tc.Count;j++) 
			{
				tm[i,j] = n;
				cells[n].cellx = tc[j];
				cells[n].celly = tr[i];
				cells[n].column = j;
				cells[n].row = i;
				n++;
			}
		}
	}

	/// <summary>
	/// Creates a back tile for every cell, plus markers for entry and exit cells, and stores the
	/// tile in cell.field. CellX and CellY read positions from that tile, so this must run before
	/// any chip is placed. The controller is looked up here as well, so the method also works when
	/// called before Start.
	/// </summary>
	void CreateFieldBack	() 
	{		
		gamecontroller = GameObject.Find("GameController").GetComponent<GameController>();
		GameObject fback, cellmask;
		string t = string.Empty;
		for(int i = 0; i < cells.Length;i++) {
			float coox = cells[i].cellx;
			float cooy = cells[i].celly;
			int col = cells[i].column;
			int row = cells[i].row;
			Vector3 sqpos = new Vector3(coox,cooy,0.1f);
			int cb = 0;
			// Checkerboard pick: an even row + column uses the first back prefab and an odd one
			// the second. For example, row 0 column 1 gives cb 2, which selects cellbacks[1].
			if (row % 2 == 0) 
			{
				if (col % 2 == 0) 
				{
					cb = 1;
				}
				else 
				{
					cb = 2;
				}
			}
			else
			{
				if (col % 2 == 0) 
				{
					cb = 2;
				}
				else
				{
					cb = 1;
				}
			}
			fback = Instantiate(gamecontroller.cellbacks[cb-1],sqpos,Quaternion.identity) as GameObject; 				
			fback.transform.localScale = transform.gameObject.transform.lossyScale;
			fback.transform.parent = this.gameObject.transform;
			cells[i].field = fback;
			// Label priority is entry, exit, Block, Clear, Empty; only the first label that
			// applies is shown in test mode.
			if (cells[i].cellIn) 
			{
				if (Application.isPlaying) {
					// The chips mask sits one cell above the entry cell, where new chips appear
					// before falling. It is only created while the application is playing.
					Vector3 cmasxy = new Vector3(coox,cooy + cellWidthy() / 100,Base.zLayer(2) - 0.05f);
					cellmask = Instantiate(gamecontroller.chipsMask,cmasxy,Quaternion.identity) as GameObject; 
					cellmask.transform.parent = this.gameObject.transform;
				}
				t = "CellIn";
			}
			else if (cells[i].cellOut) 
			{
				t = "CellOut";
				GameObject arrow = Instantiate(gamecontroller.arrow,sqpos,Quaternion.identity) as GameObject;
				arrow.transform.parent = this.gameObject.transform;
			}
			else if (cells[i].stateCell == Cell.fieldEnum.Block)
			{
				t = "Block";
			}
			else if (cells[i].stateCell == Cell.fieldEnum.Clear)
			{
				t = "Clear";
			}
			else if (cells[i].empty) 
			{
				t = "Empty";
			}
			else 
			{
				t = string.Empty;
			}
			// Cells that are not Normal keep their tile object, so their positions stay readable,
			// but all of the tile's renderers are hidden.
			if (cells[i].stateCell != Cell.fieldEnum.Normal)
			{
				fback.GetComponent<SpriteRenderer>().renderer.enabled = false;
				Base.getChildObjectByName(fback,"cell_back").GetComponent<SpriteRenderer>().renderer.enabled = false;
				Base.getChildObjectByName(fback,"chipsMask").GetComponent<MeshRenderer>().renderer.enabled = false;
			}
			if (gamecontroller.testMode) 
			{
				Base.getChildObjectByName(fback,"numcell").GetComponent<TextMesh>().text = i.ToString();
				Base.getChildObjectByName(fback,"namecell").GetComponent<TextMesh>().text = t;
			}
		}
	}
	
	/// <summary>
	/// Uses DestroyImmediate so the old tiles are gone before FillField rebuilds them in the same
	/// call.
	/// </summary>
	void DestroyFieldBack () 
	{
		for(int i = 0; i < cells.Length;i++) 
		{
			if (cells[i].field != null)
			{
				DestroyImmediate(cells[i].field);
			}
		}
	}
	
	/// <summary>
	/// Replaces cells with a fresh array of countRows * countColumns entries, dropping all per-cell
	/// settings. FillField expects exactly this size.
	/// </summary>
	public void BuildField() 
	{		
		cells = new Cell[countRows * countColumns];
	}
	
	/// <summary>
	/// The order matters. Coordinates come before tiles because tiles are placed at cellx/celly.
	/// Tiles come before chips and walls because CellX/CellY read the tiles. AddBosterLev runs
	/// before layer 1 is filled because it writes preset chips into setObjLayers[1].
	/// </summary>
	public void FillField() 
	{
		ClearField();
		ClearWalls();
		InitCellsCoordinates();
		CreateFieldBack();
		AddBosterLev();
		FillLayer(0);
		FillLayer(1);
		FillLayer(2);
		FillWalls();
	}
	
	/// <summary>
	/// Instantiates each cell's preset object for one layer. Layer 1 is the playable chip that the
	/// rest of the class moves and matches; layers 0 and 2 hold extra objects read by the bonus,
	/// booster and movability checks.
	/// </summary>
	void FillLayer(int layer)
	{
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].setObjLayers[layer] != null) {
				if (layer == 1 && !cells[i].empty) {
					CreateChipInCell(cells[i].setObjLayers[layer],i,layer,0);
				}
				else {
					CreateChipInCell(cells[i].setObjLayers[layer],i,layer,0);
				}
			}
		}
	}
	
	/// <summary>
	/// Places the instance at the cell's tile position, raised by h world units, with z taken from
	/// Base.zLayer(layer + 1), and records it as the cell's current object. A positive h lets a
	/// chip start above its cell and fall in once a move is queued.
	/// </summary>
	public GameObject CreateChipInCell(GameObject chipprefab, int cell, int layer, float h)
	{
		Vector3 pos = new Vector3(CellX(cell),CellY(cell) + h,Base.zLayer(layer + 1));
		GameObject chip = Instantiate(chipprefab,pos,Quaternion.identity) as GameObject; 
		chip.transform.localScale = transform.gameObject.transform.lossyScale;
		chip.transform.parent = this.gameObject.transform;
		cells[cell].curObjLayers[layer] = chip;
		return chip;
	}
	
	/// <summary>
	/// Immediately destroys the current object of every cell on one layer.
	/// </summary>
	void clearLayer	(int layer) 
	{
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].curObjLayers[layer] != null) {
				DestroyImmediate(cells[i].curObjLayers[layer]);	
			}
		}
	}
	
	public void ClearField() 
	{
		DestroyFieldBack();
		clearLayer(0);
		clearLayer(1);
		clearLayer(2);
		ClearWalls();
	}

	/// <summary>
	/// Applies pre-round boosters bought for this level. Code 1 places a horizontal and a vertical
	/// line chip, and code 2 places a sandwich, each on a random free Normal cell. Each code is
	/// removed after use, so it applies only once.
	/// </summary>
	void AddBosterLev() 
	{
		if (Base.boosterlev.Contains(1)) 
		{
		    CreateRandomFreeNoEmptyChip(gamecontroller.hdin[4]);
		    CreateRandomFreeNoEmptyChip(gamecontroller.vdin[5]);
			Base.boosterlev.Remove(1);
		}
		if (Base.boosterlev.Contains(2)) {
		    CreateRandomFreeNoEmptyChip(gamecontroller.sandwich);
			Base.boosterlev.Remove(2);
		}
	}
	
	/// <summary>
	/// Rejection sampling: keeps drawing cells until one is Normal, not empty and has no preset
	/// chip, then makes the prefab that cell's preset chip. ExistsFreeNoEmpty is checked first
	/// because without such a cell the drawing loop would never end; in that case nothing is
	/// placed.
	/// </summary>
	void CreateRandomFreeNoEmptyChip(GameObject chipprefab)
	{
		int cur = Random.Range (0, cells.Length);
		Cell.fieldEnum           stateCell = cells[cur].stateCell;
		bool                     empty = cells[cur].empty;
		GameObject               ch = cells [cur].setObjLayers [1];
		if (ExistsFreeNoEmpty ()) {
						while (stateCell != Cell.fieldEnum.Normal || empty || ch != null) {
								cur = Random.Range (0, cells.Length);
								stateCell = cells [cur].stateCell;
								empty = cells [cur].empty;
								ch = cells [cur].setObjLayers [1];
						}
						cells [cur].setObjLayers [1] = chipprefab;
				}
	}
	
	/// <summary>
	/// Applies the same test as the sampling loop above, across every cell.
	/// </summary>
	bool ExistsFreeNoEmpty()
	{
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].stateCell == Cell.fieldEnum.Normal && !cells[i].empty && cells[i].setObjLayers[1] == null) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The checks are separate ifs in sequence, not else-ifs, so one frame can run several steps.
	/// For example, InitRound sets ChipMove, and the ChipMove check later in the same frame may
	/// already act on it. Booster phases wait for a touch-begin, and CellTouch records the touched
	/// cell first.
	/// </summary>
	void PhasesController()
	{
		if (Base.GamePhase == Phases.InitRound) 
		{
			FillField();
			SetTasks();
			SetMoves();
			SetBoosters();
			// Runs after FillField so that preset chips are already in place and only the
			// remaining cells receive random chips.
			ShuffleChipsInit();
			Base.GamePhase = Phases.ChipMove;
			// Resets the crystal spawn counter, so crystal ordinals count from the start of play.
			countchips = 0;
		}
		
		// UserConnectCells runs every frame in WaitUser to track the drag, and returns true only
		// on release with a non-empty chain.
		if (Base.GamePhase == Phases.WaitUser && UserConnectCells()) 
		{
			ClearBacklights();
			StopHint();
			Base.GamePhase = Phases.Combinations;
			CombinationRun();
		}
		
		// Refill waits for every animation in animdelay, then drops chips, spawns new ones at
		// entry cells, and hands over to the matching chip-move phase.
		if (Base.GamePhase == Phases.FillField || Base.GamePhase == Phases.ManiaTimeFillField)
		{
			if (animdelay.Count == 0)
			{
				FallAllChips();
				ChipFillField();
				if (Base.GamePhase == Phases.ManiaTimeFillField)
				{
					Base.GamePhase = Phases.ManiaTimeChipMove;
				}
				else {
					Base.GamePhase = Phases.ChipMove;
				}
			}
		}
		
		
		// After the swap booster, control returns to the player once both chips have finished
		// moving; no combination is resolved.
		if (Base.GamePhase == Phases.SwapCells  && animdelay.Count == 0 && ChipFinishMove())
		{
			Base.GamePhase = Phases.WaitUser;
		}
		
		// End-of-turn evaluation, run only when no chip has queued moves. With tasks done and
		// moves left, rounds above 6 enter mania time. With moves done and tasks not done, a board
		// with no match that has not just been shuffled is shuffled; otherwise the round fails. A
		// shuffle sets Nomatches, and on the next pass the Nomatches check blocks a second
		// shuffle, so the final else runs instead.
		if ((Base.GamePhase == Phases.ChipMove || Base.GamePhase == Phases.Nomatches))
		{
			if (animdelay.Count == 0 && !maniatime && ChipFinishMove())
			{
			    if (IsTaskDone() && IsMovesDone()) 
				{
				    Base.GamePhase = Phases.Complete;
				    Base.sendMessageToObject("InterfaceController","OpenCatWin");
				}
			    else if (IsTaskDone() && !IsMovesDone())
				{
					if (Base.curRound > 6) {
						Base.GamePhase = Phases.ManiaTimeStart;
						maniatime = true;
					}
					else
					{
					    Base.GamePhase = Phases.Complete;
						Base.sendMessageToObject("InterfaceController","OpenCatWin");
					}
				}
			    else if (!IsTaskDone() && IsMovesDone())
				{
					if (!MatchesExists() && Base.GamePhase != Phases.Nomatches) 
					{
						CreateNoMatchesText();
						ShuffleChips();
						Base.GamePhase = Phases.Nomatches; 
					}
				    else 
					{
					    Base.GamePhase = Phases.Failed;
					    Base.sendMessageToObject("InterfaceController","OpenOutOfMoves");
					}
				}
				else if (!MatchesExists() && Base.GamePhase != Phases.Nomatches)
				{
					CreateNoMatchesText();
					ShuffleChips();
					Base.GamePhase = Phases.Nomatches;
				}
				else
				{
					// A normal turn end: stones may spread and, after a real combination, cannons
					// fire, before control returns to the player.
					CreateStone();
					if (typecombo != string.Empty)
					{
						ShotCannons();
						hudmoves.CheckStateDragon();
					}
					Base.GamePhase = Phases.BeforeWaitUser;			
				}
			}
		}
		
		// MatchesExists is called here for its side effect. It refreshes combinationsmatch and
		// clears the old hint, so CheckHint points at a match on the current board.
		if (Base.GamePhase == Phases.BeforeWaitUser)
		{
			if (animdelay.Count == 0) 
			{
				MatchesExists();
				Base.GamePhase = Phases.WaitUser;
			}
		}
		
		// A chain has resolved once all removal animations finish and combinations is empty. In
		// mania time the refill goes to ManiaTimeFillField instead.
		if (Base.GamePhase == Phases.Combinations || Base.GamePhase == Phases.ManiaTimeCombination)
		{
			if (animdelay.Count == 0 && combinations.Count == 0)
			{
				clearComboLabels();
				if (Base.GamePhase == Phases.ManiaTimeCombination)
				{
					Base.GamePhase = Phases.ManiaTimeFillField; 
				}
				else { 
					Base.GamePhase = Phases.FillField; 
				}
			}
		}
		
		// Mania time runs in this order. First the text appears and a coroutine turns the
		// remaining moves into line chips. When that coroutine sets ManiaTimeActivateMovesEnd,
		// DetonateBombDin deletes every bomb and line chip. Its ManiaTimeFillField refill then
		// leads to ManiaTimeChipMove and finally Complete.
		if (maniatime)
		{
			if (Base.GamePhase == Phases.ManiaTimeStart && animdelay.Count == 0) 
			{
				CreateManiaTimeText();
				StartCoroutine(CreateDinRandomFromMoves());
				Base.GamePhase = Phases.ManiaTimeActivateMovesStart;
			}

			if (Base.GamePhase == Phases.ManiaTimeChipMove && animdelay.Count == 0 && ChipFinishMove()) 
			{
				Base.GamePhase = Phases.Complete;
				Base.sendMessageToObject("InterfaceController","OpenCatWin");
			}

			if (Base.GamePhase == Phases.ManiaTimeActivateMovesEnd && animdelay.Count == 0) {
				// The phase is set back to ActivateMovesStart before the coroutine starts, so this
				// branch cannot start it again on the next frame.
				Base.GamePhase = Phases.ManiaTimeActivateMovesStart;
				StartCoroutine(DetonateBombDin());
			}
		}
		
		// Only simple, wrapped, hard, bomb and line chips accept booster 1. Any other touch
		// cancels the booster and returns to WaitUser without using it.
		if (Base.GamePhase == Phases.Booster1 && CellTouch()) 
		{
			if (cellTouchBooster >= 0 && cells[cellTouchBooster].curObjLayers[1] != null)
			{
                TypeChip typechip = cells[cellTouchBooster].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip;
                if (typechip == TypeChip.ChipSimple || typechip == TypeChip.ChipWrap || typechip == TypeChip.ChipHard || typechip == TypeChip.ChipBomb || typechip == TypeChip.ChipVDin || typechip == TypeChip.ChipHDin)
                {
					cells[cellTouchBooster].curObjLayers[1].GetComponent<ChipBehaviour>().ActivateBooster(1);
					ClearBoosterTouch();
					Base.GamePhase = Phases.FillField;
					hudbosters.UseBooster(1);
					Base.playSound(GameObject.Find("sound_booster"));
				}
				else 
				{
					ClearBoosterTouch();
					Base.GamePhase = Phases.WaitUser;
				}
			}
			else 
			{
				ClearBoosterTouch();
				Base.GamePhase = Phases.WaitUser;
			}
		}
		
		// Second pick of the swap booster. A valid second chip swaps the two layer-1 slots and
		// queues a move for each chip to the other's cell, then SwapCells waits for both. An
		// invalid pick restores the first chip's scale and cancels.
		if (Base.GamePhase == Phases.Booster2_step2 && CellTouch()) 
		{
			if (cellTouchBooster >= 0) 
			{
                GameObject curchip = cells[cellTouchBooster].curObjLayers[1];
                if (curchip != null) 
				{
					if (curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSimple || curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBomb 
 					|| curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipVDin || curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHDin)                
					{
						if (isMovableChip(cellTouchBooster))
						{
							cellTouchBooster2_2 = cellTouchBooster;
							curchip.GetComponent<ChipBehaviour>().SetScale(1.2f);
						}
					}
				}
			}
			if (cellTouchBooster2_2 >= 0) 
			{
                GameObject curchip = cells[cellTouchBooster2_1].curObjLayers[1];
                GameObject touchchip = cells[cellTouchBooster2_2].curObjLayers[1];
				curchip.GetComponent<ChipBehaviour>().AddCellMove(cellTouchBooster2_2);
				touchchip.GetComponent<ChipBehaviour>().AddCellMove(cellTouchBooster2_1);
				// The grid slots swap immediately; the chip objects catch up through their queued
				// moves.
				cells[cellTouchBooster2_1].curObjLayers[1] = touchchip;
				cells[cellTouchBooster2_2].curObjLayers[1] = curchip;
				ClearBoosterTouch();
				cellTouchBooster2_1 = -1; 
				cellTouchBooster2_2 = -1;
				hudbosters.UseBooster(2);
				touchchip.GetComponent<ChipBehaviour>().SetScale(1.2f);
				curchip.GetComponent<ChipBehaviour>().ResetScale();
				touchchip.GetComponent<ChipBehaviour>().ResetScale();
				Base.GamePhase = Phases.SwapCells;
			}
			else 
			{
				cells[cellTouchBooster2_1].curObjLayers[1].GetComponent<ChipBehaviour>().ResetScale();
				cellTouchBooster2_1 = -1; 
				cellTouchBooster2_2 = -1;
				ClearBoosterTouch();
				Base.GamePhase = Phases.WaitUser;
			}
		}
		
		// First pick of the swap booster. Only a movable simple, bomb or line chip is accepted,
		// and it is enlarged to mark it; anything else cancels the booster.
		if (Base.GamePhase == Phases.Booster2 && CellTouch()) 
		{
			if (cellTouchBooster >= 0) 
			{
                GameObject curchip = cells[cellTouchBooster].curObjLayers[1];
                if (curchip != null) 
				{
					if (curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSimple || curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBomb
				    || curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipVDin || curchip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHDin)                
					{
						if (isMovableChip(cellTouchBooster))
						{
							cellTouchBooster2_1 = cellTouchBooster;
							curchip.GetComponent<ChipBehaviour>().SetScale(1.2f);
						}
					}
				}
			}
			if (cellTouchBooster2_1 >= 0) 
			{
                Base.GamePhase = Phases.Booster2_step2;
			}
			else 
			{
				cellTouchBooster2_1 = -1; 
				cellTouchBooster2_2 = -1;
				ClearBoosterTouch();
				Base.GamePhase = Phases.WaitUser;
			}
		}
		
		// Creates one horizontal and one vertical line chip on the touched cell and calls
		// DeleteChip on both right away; neither is stored in the grid. z uses zLayer(2), the same
		// depth CreateChipInCell gives layer-1 chips.
		if (Base.GamePhase == Phases.Booster3 && CellTouch()) 
		{
			if (cellTouchBooster >= 0 && cells[cellTouchBooster].curObjLayers[1] != null)
			{
                TypeChip typechip = cells[cellTouchBooster].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip;
                if (typechip == TypeChip.ChipSimple || typechip == TypeChip.ChipWrap || typechip == TypeChip.ChipHard || typechip == TypeChip.ChipBomb || typechip == TypeChip.ChipHDin || typechip == TypeChip.ChipVDin)
                {
                    Vector3 pos = new Vector3(CellX(cellTouchBooster), CellY(cellTouchBooster), Base.zLayer(2));
                    GameObject chip1 = Instantiate(Base.gameController().hdin[4],pos,Quaternion.identity) as GameObject; 
					chip1.transform.parent = this.gameObject.transform;
                    GameObject chip2 = Instantiate(Base.gameController().vdin[5],pos,Quaternion.identity) as GameObject; 
					chip2.transform.parent = this.gameObject.transform;
					chip1.GetComponent<ChipBehaviour>().DeleteChip();
					chip2.GetComponent<ChipBehaviour>().DeleteChip();
					ClearBoosterTouch();	
					Base.GamePhase = Phases.FillField;
					hudbosters.UseBooster(3);
				}
				else 
				{
					ClearBoosterTouch();
					Base.GamePhase = Phases.WaitUser;
				}
			}
			else 
			{
				ClearBoosterTouch();
				Base.GamePhase = Phases.WaitUser;
			}
		}
		
		// Touching a stone, hard or bottle chip deletes every chip of that type. Touching a simple
		// chip that has a layer-2 object deletes every chip that has one. The booster is charged
		// only if something was deleted, but the phase goes to FillField either way.
		if (Base.GamePhase == Phases.Booster4 && CellTouch()) 
		{
			if (cellTouchBooster >= 0 && cells[cellTouchBooster].curObjLayers[1] != null)
			{
                TypeChip typechip = cells[cellTouchBooster].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip;
 				bool removechip = false;
                if (typechip == TypeChip.ChipStone || typechip == TypeChip.ChipHard || typechip == TypeChip.ChipBottle)
                {
                    foreach(Cell ch in cells)
					{
						if (ch.curObjLayers[1] != null) 
						{
                            if (ch.curObjLayers[1].GetComponent<ChipBehaviour>().typeChip == typechip)
							{
                                ch.curObjLayers[1].GetComponent<ChipBehaviour>().DeleteChip();
								removechip = true;
							}
						}
					}
				}
                if (typechip == TypeChip.ChipSimple && cells[cellTouchBooster].curObjLayers[2] != null)
                {
                    foreach(Cell ch in cells)
					{
                        if (ch.curObjLayers[1] != null && ch.curObjLayers[2] != null) {
                            ch.curObjLayers[1].GetComponent<ChipBehaviour>().DeleteChip();
							removechip = true;
						}
					}
				}
				ClearBoosterTouch();
				Base.GamePhase = Phases.FillField;
				if (removechip) 
				{
					hudbosters.UseBooster(4);
				}
			}
			else 
			{
				ClearBoosterTouch();
				Base.GamePhase = Phases.WaitUser;
			}
		}
		
		// Needs no target: adds 5 moves and returns to WaitUser in the same frame.
		if (Base.GamePhase == Phases.Booster6) 
		{
			AddMoves(5);
			Base.GamePhase = Phases.WaitUser;
			hudbosters.UseBooster(6);
		}
		 
	}
	
	/// <summary>
	/// Classifies the chain: more than two cells gives "simple", and one cell or a pair that fits
	/// no rule gives an empty string. For two cells the rules run in order and later matches
	/// overwrite earlier ones. A line chip followed by a bomb gives "dinbomb", and a sandwich with
	/// a bomb gives "sandwich_bomb". Two ordinary chips give an empty string, so releasing them
	/// costs no move.
	/// </summary>
	string Typecombo()
	{
		string typ = string.Empty;
		if (cellsconnect.Count == 2) {
            int ind = cellsconnect[cellsconnect.Count - 2];
            GameObject curchip = cells[ind].curObjLayers[1];
            TypeChip curtype = curchip.GetComponent<ChipBehaviour>().typeChip;
            int lastind = cellsconnect[cellsconnect.Count - 1];
            GameObject lastchip = cells[lastind].curObjLayers[1];
			TypeChip lasttype = lastchip.GetComponent<ChipBehaviour>().typeChip;
			if ((lasttype == TypeChip.ChipHDin || lasttype == TypeChip.ChipVDin) && (curtype == TypeChip.ChipHDin || curtype == TypeChip.ChipVDin)) typ = "dindin";
			if ((lasttype == TypeChip.ChipHDin || lasttype == TypeChip.ChipVDin) && curtype == TypeChip.ChipBomb || (curtype == TypeChip.ChipHDin || curtype == TypeChip.ChipVDin) && lasttype == TypeChip.ChipBomb) typ = "dinbomb";
			if (lasttype == TypeChip.ChipBomb && curtype == TypeChip.ChipBomb) typ = "bombbomb";
			if (lasttype == TypeChip.ChipSandwich && curtype == TypeChip.ChipSandwich) typ = "sandwich_sandwich";
			if ((lasttype == TypeChip.ChipSandwich || curtype == TypeChip.ChipSandwich) && (lasttype == TypeChip.ChipBomb || curtype == TypeChip.ChipBomb)) typ = "sandwich_bomb";
			if ((lasttype == TypeChip.ChipSandwich || curtype == TypeChip.ChipSandwich) && (lasttype == TypeChip.ChipHDin || curtype == TypeChip.ChipHDin || lasttype == TypeChip.ChipVDin || curtype == TypeChip.ChipVDin)) typ = "sandwich_din";
		}
		else if (cellsconnect.Count > 2) 
		{
			typ = "simple";
		}
		
		return typ;
	}
	
	/// <summary>
	/// Resolves the released chain. It tags every chained chip with one new Combination, collects
	/// the orthogonal neighbours of all chained cells, and applies the pair or long-chain effect.
	/// If typecombo is not empty, it then hits hard, stone and bottle chips among those neighbours
	/// and uses one move. It always ends by emptying cellsconnect, after which CheckLines finds no
	/// chained cell and removes every drawn line.
	/// </summary>
	void CombinationRun()
	{
		typecombo = Typecombo();
		if(cellsconnect.Count > 1)
		{
			List<int> animdelcells = new List<int>();
			// The two newest cells decide the pair effects and the shape of any created power
			// chip; effects appear at the newest chip's position.
			int ind = cellsconnect[cellsconnect.Count - 2];
            GameObject curchip = cells[ind].curObjLayers[1];
            TypeChip curtype = curchip.GetComponent<ChipBehaviour>().typeChip;
            int cursub = curchip.GetComponent<ChipBehaviour>().SubtypeChip;

            int lastind = cellsconnect[cellsconnect.Count - 1];
            GameObject lastchip = cells[lastind].curObjLayers[1];
            TypeChip lasttype = lastchip.GetComponent<ChipBehaviour>().typeChip;
            int lastsub = lastchip.GetComponent<ChipBehaviour>().SubtypeChip;
			
			Vector3 effectsxy = lastchip.transform.position;
			
			int currow = cells[ind].row;
			int curcol = cells[ind].column;
			int lastrow = cells[lastind].row;
			int lastcol = cells[lastind].column;
				
			Combination cmb = new Combination();
			cmb.countcombochipsSimple = cellsconnectCountSimple();
			
			for(int i = 0; i < cellsconnect.Count;i++) 
			{
				cells[cellsconnect[i]].curObjLayers[1].GetComponent<ChipBehaviour>().combo = cmb;
				int ocu = CellUp(cellsconnect[i]);
				int ocd = CellDown(cellsconnect[i]);
				int ocl = CellLeft(cellsconnect[i]);
				int ocr = CellRight(cellsconnect[i]);
				
				if (!animdelcells.Contains(ocu) && ocu >= 0) 
				{
					animdelcells.Add(ocu);
				}
				if (!animdelcells.Contains(ocd) && ocd >= 0)
				{
					animdelcells.Add(ocd);
				}
				if (!animdelcells.Contains(ocl) && ocl >= 0) 
				{
					animdelcells.Add(ocl);
				}
				if (!animdelcells.Contains(ocr) && ocr >= 0) 
				{
					animdelcells.Add(ocr);
				}
			}

			if (cellsconnect.Count == 2) 
			{
				// For line pairs, both chips are removed silently and replaced at the newer chip's
				// position by a fresh horizontal line chip (with the earlier chip's subtype) and a
				// vertical one (with the newer chip's subtype). DeleteChip is then called on both.
				// The prefab index is subtype - 1, so both chips need a subtype of at least 1.
				if (typecombo == "dindin" || typecombo == "dinbomb")
				{
					if (typecombo == "dinbomb")
					{
					    Instantiate(gamecontroller.splashbomb,effectsxy,Quaternion.identity);
					    BombDamage(lastind,false,lastsub);
					}
					
					lastchip.GetComponent<ChipBehaviour>().SilentDeleteChip();
					curchip.GetComponent<ChipBehaviour>().SilentDeleteChip();

					GameObject chip1 = Instantiate(Base.gameController().hdin[cursub - 1],effectsxy,Quaternion.identity) as GameObject; 
					chip1.transform.parent = this.gameObject.transform;
					GameObject chip2 = Instantiate(Base.gameController().vdin[lastsub - 1],effectsxy,Quaternion.identity) as GameObject; 
					chip2.transform.parent = this.gameObject.transform;
					chip1.GetComponent<ChipBehaviour>().combo = cmb;
					chip2.GetComponent<ChipBehaviour>().combo = cmb;
					chip1.GetComponent<ChipBehaviour>().DeleteChip();
					chip2.GetComponent<ChipBehaviour>().DeleteChip();
				}
				// Two bombs damage the wider area around the newer cell given by CellsBombDouble.
				if (typecombo == "bombbomb") 
				{
				    BombDamage(lastind,true,lastsub);
					Instantiate(gamecontroller.splashbombdouble,effectsxy,Quaternion.identity);
					curchip.GetComponent<ChipBehaviour>().SilentDeleteChip();
					lastchip.GetComponent<ChipBehaviour>().SilentDeleteChip();
				}
				if (typecombo == "sandwich_sandwich")
				{
					lastchip.GetComponent<ChipSandwich>().ComboSandwich(typecombo, lastsub);
					curchip.GetComponent<ChipSandwich>().DeleteChip();
				}
				// Whichever chip of the pair is the sandwich runs ComboSandwich with the other
				// chip's subtype; the other chip is removed silently.
				if (typecombo == "sandwich_bomb")
				{
					if (lasttype == TypeChip.ChipSandwich)
					{
						lastchip.GetComponent<ChipSandwich>().ComboSandwich(typecombo, cursub);
						curchip.GetComponent<ChipBehaviour>().SilentDeleteChip();
					}
					else {
						curchip.GetComponent<ChipSandwich>().ComboSandwich(typecombo, lastsub);
						lastchip.GetComponent<ChipBehaviour>().SilentDeleteChip();
					}
				}
				if (typecombo == "sandwich_din")
				{
					if (lasttype == TypeChip.ChipSandwich)
					{
						lastchip.GetComponent<ChipSandwich>().ComboSandwich(typecombo, cursub);
						curchip.GetComponent<ChipBehaviour>().SilentDeleteChip();
					}
					else {
						curchip.GetComponent<ChipSandwich>().ComboSandwich(typecombo, lastsub);
						lastchip.GetComponent<ChipBehaviour>().SilentDeleteChip();
					}
				}
			}
			else if (cellsconnect.Count > 2) 
			{
                // A chain of 3 only deletes chips. A chain of 4 to 7 leaves a power chip in the
                // newest cell, and 8 or more leaves a sandwich, provided that cell is movable.
                // Sandwiches inside the chain are triggered with the chain's subtype instead of
                // being deleted.
                int maxlimitSimpleChips = 8;
				bool cancreate = isMovableChip(lastind);
				int s = SubtypeCombo();
				GameObject ch = null;
				for (int i = 0; i < cellsconnect.Count; i++)
				{
					ch = cells[cellsconnect[i]].curObjLayers[1];
					if (ch != null) 
				    {
				        if (ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSandwich)
				        {
				            ch.GetComponent<ChipSandwich>().ComboSandwich(typecombo, s);
				        }
				        else
				        {
				            DeleteChip(cellsconnect[i],1);
				        }
				    }
				}
				// The power chip's shape comes from the last step: the same row gives a horizontal
				// line chip, the same column a vertical one, and a diagonal step a bomb. For
				// example, a 5-chip chain of subtype 2 whose last step goes from row 3 column 1 to
				// row 3 column 2 creates hdin[1].
				if (cancreate && cellsconnect.Count > 3 && cellsconnect.Count < maxlimitSimpleChips)
				{
					GameObject boost = null;
					if (currow == lastrow && curcol != lastcol && s > 0)
					{
						boost = gamecontroller.hdin[s - 1];
					}
					if (curcol == lastcol && currow != lastrow && s > 0)
					{
						boost = gamecontroller.vdin[s - 1];
					}
					if (curcol != lastcol && currow != lastrow && s > 0)
					{
						boost = gamecontroller.bomb[s - 1];
					}
					GameObject bigchip = Instantiate(boost,effectsxy,Quaternion.identity) as GameObject; 
					bigchip.transform.parent = this.gameObject.transform;
					bigchip.GetComponent<ChipBehaviour>().combo = cmb;
					// Stored in the grid at once, so the refill treats the newest cell as
					// occupied.
					cells[lastind].curObjLayers[1] = bigchip;
				}
				if (cancreate && cellsconnect.Count >= maxlimitSimpleChips)
				{
					GameObject bigchip = Instantiate(gamecontroller.sandwich,effectsxy,Quaternion.identity) as GameObject; 
					bigchip.transform.parent = this.gameObject.transform;
					bigchip.GetComponent<ChipBehaviour>().combo = cmb;
					cells[lastind].curObjLayers[1] = bigchip;
				}
			}
		
			// Only a chain with an effect costs a move and damages neighbouring obstacles.
			if (typecombo != string.Empty) 
			{
				foreach (int ind1 in animdelcells)
				{		
					GameObject ch = cells[ind1].curObjLayers[1];
					if (ch != null)
					{
						if (ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHard || ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipStone || ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBottle)
						{
							ch.GetComponent<ChipBehaviour>().DeleteChip();
						}
					}
				}
				Base.playSound(GameObject.Find("sound_combo"));
				hudmoves.AddMoves(-1);
			}
		}
		cellsconnect.Clear();
		CheckLines();
		lines.Clear();
	}
	
	/// <summary>
	/// Returns the first positive subtype along the chain, or 0 if there is none. A chain that
	/// starts on a chip without a subtype therefore takes the subtype of the first chip that has
	/// one.
	/// </summary>
	int SubtypeCombo	()
	{
		int s = 0;
		foreach (int i in cellsconnect) 
		{
			s = cells[i].curObjLayers[1].GetComponent<ChipBehaviour>().SubtypeChip;
			if (s > 0) 
			{
				return s;
			}
		}
		return s;
	}
	
	/// <summary>
	/// Counts the ordinary chips in the chain; CombinationRun stores the count in the new
	/// Combination before any chip is removed.
	/// </summary>
	public int cellsconnectCountSimple ()
	{
		int count = 0;
		foreach (int indcell in cellsconnect) 
		{
			if (cells[indcell].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSimple) 
			{
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Hits the 8 neighbours of cellcur, or the wider area from CellsBombDouble, skipping -1
	/// entries for positions off the board. Only chips with a positive subtype, and hard, stone,
	/// bottle or sandwich chips, react. Sandwiches run their "simple" combo with subtyp; the rest
	/// get DeleteChip(this.gameObject).
	/// </summary>
	public void BombDamage(int cellcur, bool doublebomb, int subtyp)
	{
		List<int> cellscombobomb = new List<int>();
		if (doublebomb) 
		{
			cellscombobomb = CellsBombDouble(cellcur);
		}
		else 
		{
			cellscombobomb = CellsBomb (cellcur);
		}
		foreach (int ind in cellscombobomb) 
		{
            GameObject ch = null;
			if (ind != -1) {
				ch = cells[ind].curObjLayers[1];
			}
			if (ch != null) 
			{
				if (ch.GetComponent<ChipBehaviour>().SubtypeChip > 0 || ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHard 
				 || ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipStone || ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBottle
				 || ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSandwich) 
				{
					if (ch.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSandwich)
					{
						ch.GetComponent<ChipSandwich>().ComboSandwich("simple", subtyp);
					}
					else 
					{
						ch.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject); 
					}
				}
			}
		}
	}
	
	bool CombinationsExists ()
	{
		return false;
	}
	
	/// <summary>
	/// Accepts -1 and empty slots, so callers can pass neighbour lookups straight in.
	/// </summary>
	void DeleteChip(int cell, int layer)  
	{
		GameObject ch = null;
		if (cell >= 0) {
			ch = cells[cell].curObjLayers[layer];
		}
		if (ch != null) 
		{
			ch.GetComponent<ChipBehaviour>().DeleteChip();
		}
	}
	
	/// <summary>
	/// True if any entry in combinations contains the cell.
	/// </summary>
	public bool CombosCellContains(int cell)
	{				
		foreach (Combination cmb in combinations)
		{
			if (cmb.ComboCellContains(cell)) 
			{
				return true;
			}		
		}
		return false;
	}
	
	/// <summary>
	/// Drops the combination tags from layers 0 and 1 once a chain has resolved, so the next chain
	/// starts with untagged chips.
	/// </summary>
	void clearComboLabels()
	{
		foreach (Cell ch in cells) 
		{
            GameObject chback = ch.curObjLayers[0];
			if (chback != null) {
				chback.GetComponent<ChipBehaviour>().combo = null;
			}
            GameObject chchip = ch.curObjLayers[1];
			if (chchip != null) {
				chchip.GetComponent<ChipBehaviour>().combo = null;
			}
		}
	}
	
	/// <summary>
	/// Chooses the label by chip count: 15 to 19, 20 to 34, and 35 or more each get their own text,
	/// and fewer than 15 shows nothing. The counter is reset in every case.
	/// </summary>
	void CreateComboText()
	{
		Vector3 texxy = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y,Base.zLayer(5));
		if (countcomboschips >= 15 && countcomboschips < 20)
		{
			 GameObject txcb = Instantiate(gamecontroller.combo_text,texxy,Quaternion.identity) as GameObject; 
			 txcb.GetComponent<ComboText>().SetComboText("Great");
			 txcb.transform.parent = transform.gameObject.transform;
		}
		if (countcomboschips >= 20 && countcomboschips < 35)
		{
			 GameObject txcb = Instantiate(gamecontroller.combo_text,texxy,Quaternion.identity) as GameObject; 
			 txcb.GetComponent<ComboText>().SetComboText("Awesome");
			 txcb.transform.parent = transform.gameObject.transform;
		}
		if (countcomboschips >= 35)
		{
			 GameObject txcb = Instantiate(gamecontroller.combo_text,texxy,Quaternion.identity) as GameObject; 
			 txcb.GetComponent<ComboText>().SetComboText("Fantastic");
			 txcb.transform.parent = transform.gameObject.transform;	
		}
		countcomboschips = 0;
	}
	
	/// <summary>
	/// Resets the chip counter of every layer-1 chip whose cell is not part of any current
	/// combination.
	/// </summary>
	void ResetBonusesOutCombo()
	{
		for (int i = 0; i < cells.Length; i++) 
		{
            GameObject chchip = cells[i].curObjLayers[1];
			if (chchip != null && !CombosCellContains(i)) {
				chchip.GetComponent<ChipBehaviour>().ResetCountChip();
			}
		}
	}
	
	/// <summary>
	/// Coroutine that turns each remaining move into a bonus, one every 0.5 seconds. For each move
	/// it reserves a random cell by putting the particle prefab in that cell's layer 0, launches a
	/// particle from the moves counter toward it, and takes one move. The first bonus uses
	/// bonusLayer[2]; later ones use an index from Base.RandomExcept with 1 excluded. It stops
	/// early when no cell is free, then sets ManiaTimeActivateMovesEnd.
	/// </summary>
	IEnumerator CreateBonusesRandomFromMoves() 
	{
		Vector3 posparticlestart = hudmoves.GetPositionTextMoves();
        int countmoves = hudmoves.GetCountMoves();
        bool firstmove = true;
        while(countmoves > 0)
        {
        	if (!ExistFreeCellBonus()) 
			{
				break;
			}
			int ind;
			if (firstmove)
			{
				ind = 2;
			    firstmove = false;
			}
			else 
			{
				ind = Base.RandomExcept(0, 3, new int[] {1});
			}
			
			int cell = RandomCellBonus();
			// Errors while launching are swallowed, so the move is still taken and the loop
			// continues.
			try 
			{
				cells[cell].curObjLayers[0] = gamecontroller.movesparticle;
                GameObject particle = Instantiate(gamecontroller.movesparticle,posparticlestart,Quaternion.identity) as GameObject;
                ChipMovesParticle cp = particle.GetComponent<ChipMovesParticle>();
				cp.cellmove = cell;
                cp.bonus = gamecontroller.bonusLayer[ind];
			}
			catch 
			{}
            hudmoves.AddMoves(-1);
            countmoves = countmoves - 1;
            yield return new WaitForSeconds(0.5f);
        }
        Base.GamePhase = Phases.ManiaTimeActivateMovesEnd;
	}
	
	/// <summary>
	/// Draws cells until one has a chip, a Normal state, nothing in layer 0 and passes
	/// isMovableChip. Check ExistFreeCellBonus first, because without such a cell this loop does
	/// not end.
	/// </summary>
	public int RandomCellBonus()
	{
		int cur = Random.Range(0, cells.Length);
		Cell.fieldEnum stateCell = cells[cur].stateCell;
		GameObject bonus = cells[cur].curObjLayers[0];
		while (cells[cur].curObjLayers[1] == null || bonus != null || stateCell != Cell.fieldEnum.Normal || !isMovableChip(cur))
		{
			cur = Random.Range(0, cells.Length);
			stateCell = cells[cur].stateCell;
			bonus = cells[cur].curObjLayers[0];
		}
		return cur;
	}
	
	/// <summary>
	/// For Plus and Rainbow bonuses, the bonus itself acts on the cell's chip (which may be null).
	/// For any other bonus type, the chip in that cell is deleted.
	/// </summary>
	void ActivateAllBonusesType(TypeChip type)
	{
		for (int i = 0; i < cells.Length; i++)
		{
			GameObject bonus = cells[i].curObjLayers[0];
			GameObject chip = cells[i].curObjLayers[1];
			if (bonus != null && bonus.GetComponent<ChipBehaviour>().typeChip == type)
			{
				if (type == TypeChip.ChipPlus || type == TypeChip.ChipRainbow)
				{
					bonus.GetComponent<ChipBehaviour>().ActivateBonusChip(cells[i].curObjLayers[1]);
				}
				else if (chip != null)
				{
					chip.GetComponent<ChipBehaviour>().DeleteChip();
				}
			}
		}
	}
	
	/// <summary>
	/// Any error while reading a cell's bonus is ignored, and that cell counts as not matching.
	/// </summary>
	bool ExistBonusesType(TypeChip type)
	{
		for (int i = 0; i < cells.Length; i++)
		{
			GameObject bonus = cells[i].curObjLayers[0];
			try
			{
				if (bonus != null && bonus.GetComponent<ChipBehaviour>().typeChip == type)
				{
					return true;
				}
			}
			catch
			{}
		}
		return false;
	}
	
	/// <summary>
	/// True when some Normal cell has a movable chip and an empty layer 0.
	/// </summary>
	public bool ExistFreeCellBonus()
	{
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].curObjLayers[1] != null && cells[i].stateCell == Cell.fieldEnum.Normal && cells[i].curObjLayers[0] == null && cells[i].curObjLayers[1].GetComponent<ChipBehaviour>().IsMovableChip)
			{
				return true;
			}
		}
		return false;
	}
	
	void SetTasks()
	{
		hudtarget.SetTasks();
	}
	
	/// <summary>
	/// The pre-round code 3 adds 5 moves once and is then removed.
	/// </summary>
	void SetMoves()
	{
		hudmoves.SetMoves();
		if (Base.boosterlev.Contains(3))
		{
			AddMoves(5);
			Base.boosterlev.Remove(3);
		}
	}
	
	void AddMoves(int count)
	{
		hudmoves.AddMoves(count);
	}
	
	bool IsTaskDone()
	{
		return hudtarget.IsTasksDone();
	}
	
	bool IsMovesDone()
	{
		return hudmoves.IsMovesDone();
	}
	
	void SetBoosters()
	{
		hudbosters.SetBoosters();
	}
	
	void ClearBoosterTouch()
	{
		hudbosters.ClearBoosterTouch();
	}
	
	void AddAllChipsCount()
	{
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].curObjLayers[1] != null)
			{
				cells[i].curObjLayers[1].GetComponent<ChipBehaviour>().AddCountChip();
			}
		}
	}
	
	/// <summary>
	/// Also clears hint, so a hint chosen on the previous board is never replayed.
	/// </summary>
	public bool MatchesExists()
	{
		hint.Clear();
		MatchesSearch();
		if (combinationsmatch.Count > 0)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Finds every cell whose chip has a positive subtype shared by at least two of its eight
	/// neighbours, and records a three-cell CombinationMatch for each: the centre plus two distinct
	/// neighbours chosen at random. The three can be dragged as neighbour, centre, neighbour
	/// because both ends touch the centre. For example, subtype 3 at cell 7 with matching chips at
	/// cells 1 and 13 in a 5-wide grid gives {7, 1, 13} or {7, 13, 1}.
	/// </summary>
	void MatchesSearch()
	{
		combinationsmatch.Clear();
		GameObject chip;
		int subtyp;
		List<int> neighbours = new List<int>();
		for (int i = 0; i < cells.Length; i++)
		{
			neighbours.Clear();
			chip = cells[i].curObjLayers[1];
			if (chip != null)
			{
				subtyp = chip.GetComponent<ChipBehaviour>().SubtypeChip;
				if (subtyp > 0)
				{
					int cu = CellUp(i);
					int cd = CellDown(i);
					int cl = CellLeft(i);
					int cr = CellRight(i);
					int cul = CellUpLeft(i);
					int cur = CellUpRight(i);
					int cdl = CellDownLeft(i);
					int cdr = CellDownRight(i);
					if (IsMatchSubtyp(cu, subtyp))
					{
						neighbours.Add(cu);
					}
					if (IsMatchSubtyp(cd, subtyp))
					{
						neighbours.Add(cd);
					}
					if (IsMatchSubtyp(cl, subtyp))
					{
						neighbours.Add(cl);
					}
					if (IsMatchSubtyp(cr, subtyp))
					{
						neighbours.Add(cr);
					}
					if (IsMatchSubtyp(cul, subtyp))
					{
						neighbours.Add(cul);
					}
					if (IsMatchSubtyp(cur, subtyp))
					{
						neighbours.Add(cur);
					}
					if (IsMatchSubtyp(cdl, subtyp))
					{
						neighbours.Add(cdl);
					}
					if (IsMatchSubtyp(cdr, subtyp))
					{
						neighbours.Add(cdr);
					}
				}
			}
			// At least two neighbours are required; with fewer, the random draw below could not
			// collect three distinct cells and would never finish.
			if (neighbours.Count > 1)
			{
				CombinationMatch cm = new CombinationMatch();
				cm.AddToCells(i);
				while (cm.cells.Count < 3)
				{
					int c = neighbours[Random.Range(0, neighbours.Count)];
					if (!cm.ComboCellContains(c))
					{
						cm.AddToCells(c);
					}
				}
				combinationsmatch.Add(cm);
			}
		}
	}
	
	bool IsMatchSubtyp(int cell, int subtyp)
	{
		if (cell >= 0 && cells[cell].curObjLayers[1] != null && cells[cell].curObjLayers[1].GetComponent<ChipBehaviour>().SubtypeChip == subtyp)
		{
			return true;
		}
		return false;
	}
	
	bool CellInCombinationsMatch(int cell)
	{
		foreach (CombinationMatch cm in combinationsmatch)
		{
			for (int i = 0; i < cm.cells.Count; i++)
			{
				if (cm.cells[i] == cell)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Reorders the movable layer-1 chips among the cells they already occupy, redrawing until
	/// MatchesExists finds a match or 100 retries have run. Only the grid slots change on each try.
	/// Once a layout is kept, every chip is queued to move to its new cell so it animates there.
	/// </summary>
	void ShuffleChips(int tries = 0)
	{
		List<GameObject> movablechips = new List<GameObject>();
		List<GameObject> randchips = new List<GameObject>();
		GameObject chip;
		for (int i = 0; i < cells.Length; i++)
		{
			chip = cells[i].curObjLayers[1];
			if (chip != null && chip.GetComponent<ChipBehaviour>().IsMovableChip)
			{
				movablechips.Add(chip);
			}
		}
		int ind = 0;
		while (movablechips.Count > 0)
		{
			ind = Random.Range(0, movablechips.Count);
			randchips.Add(movablechips[ind]);
			movablechips.RemoveAt(ind);
		}
		// Each cell is tested before it is written, so exactly the cells that held movable chips
		// receive one and randchips is used up.
		for (int i = 0; i < cells.Length; i++)
		{
			chip = cells[i].curObjLayers[1];
			if (chip != null && chip.GetComponent<ChipBehaviour>().IsMovableChip)
			{
				cells[i].curObjLayers[1] = randchips[0];
				randchips.RemoveAt(0);
			}
		}
		if ((!MatchesExists() || CombinationsExists()) && tries < 100)
		{
			ShuffleChips(tries + 1);
		}
		else
		{
			for (int i = 0; i < cells.Length; i++)
			{
				chip = cells[i].curObjLayers[1];
				if (chip != null && chip.GetComponent<ChipBehaviour>().IsMovableChip)
				{
					chip.GetComponent<ChipBehaviour>().AddCellMove(i);
				}
			}
		}
	}
	
	void CreateNoMatchesText()
	{
		Vector3 texxy = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, Base.zLayer(5));
		Instantiate(gamecontroller.nomatches_text, texxy, Quaternion.identity);
	}
	
	void CreateManiaTimeText()
	{
		Vector3 texxy = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, Base.zLayer(5));
		Instantiate(gamecontroller.maniatime_text, texxy, Quaternion.identity);
	}
	
	/// <summary>
	/// Walks the cells from the highest index down to 0, top row first, deleting every bomb and
	/// line chip with a 0.2-second pause after each. It then frees the mania cell reservations and
	/// starts the mania refill.
	/// </summary>
	IEnumerator DetonateBombDin()
	{
		int i = cells.Length - 1;
		while (i >= 0)
		{
			GameObject chip = cells[i].curObjLayers[1];
			if (chip != null)
			{
				if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBomb || chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHDin || chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipVDin)
				{
					chip.GetComponent<ChipBehaviour>().DeleteChip();
					yield return new WaitForSeconds(0.2f);
				}
			}
			i--;
		}
		cellsmania.Clear();
		Base.GamePhase = Phases.ManiaTimeFillField;
	}
	
	/// <summary>
	/// Mania-time counterpart of the bonus loop. For each remaining move, every 0.5 seconds, it
	/// picks an unreserved simple chip on a Normal cell, marks its layer 0, launches a particle
	/// with the "create_din" action toward it, and takes one move.
	/// </summary>
	IEnumerator CreateDinRandomFromMoves() 
	{
		Vector3 posparticlestart = hudmoves.GetPositionTextMoves();
        int countmoves = hudmoves.GetCountMoves();
        while(countmoves > 0)
        {
        	if (!ExistFreeCellDin()) 
			{
				break;
			}
			int cell = RandomCellDin();
			try 
			{
				cells[cell].curObjLayers[0] = gamecontroller.movesparticle;
                GameObject particle = Instantiate(gamecontroller.movesparticle,posparticlestart,Quaternion.identity) as GameObject; 
				ChipRainbowParticle cp = particle.GetComponent<ChipRainbowParticle>();
				cp.cellmove = cell;
                cp.action = "create_din";
			}
			catch 
			{}
            hudmoves.AddMoves(-1);
            countmoves = countmoves - 1;
			yield return new WaitForSeconds(0.5f);
        }
		Base.GamePhase = Phases.ManiaTimeActivateMovesEnd;
	}
	
	/// <summary>
	/// Uses the same test as RandomCellDin, so that loop is only entered when some cell qualifies.
	/// </summary>
	bool ExistFreeCellDin()
	{
		for (int i = 0; i < cells.Length; i++) 
		{
			GameObject chip = cells[i].curObjLayers[1];
			if (chip != null && chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSimple && cells[i].stateCell == Cell.fieldEnum.Normal && !cellsmania.Contains(i))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Rejection sampling. The chosen cell is recorded in cellsmania so it cannot be chosen again
	/// in this pass.
	/// </summary>
	int RandomCellDin()
	{
        int cur = Random.Range(0, cells.Length);
        GameObject chipCell = cells[cur].curObjLayers[1];
        while(chipCell == null || (chipCell.GetComponent<ChipBehaviour>().typeChip != TypeChip.ChipSimple || cells[cur].stateCell != Cell.fieldEnum.Normal || cellsmania.Contains(cur))){
            cur = Random.Range(0, cells.Length);
            chipCell = cells[cur].curObjLayers[1];
        }
		cellsmania.Add(cur);
        return cur;
	}

	/// <summary>
	/// A touch begin or move extends the chain. The first cell must be movable; later cells must
	/// pass PossibleConnect against the newest one, and each new link gets a line and refreshed
	/// backlights. Sliding back onto the second-newest cell drops the newest one, undoing the last
	/// link. Returns true only on touch end with at least one cell chained.
	/// </summary>
	bool UserConnectCells()
	{
		if (BaseController.touchEvent(PhasesTouch.Began) || BaseController.touchEvent(PhasesTouch.Moved))
		{
			// CellXYArea uses a hit box smaller than the cell: at a spacing of 1 world unit the
			// half-size is about 0.417 instead of 0.5. A finger passing near a border between
			// cells therefore hits no cell (-1) rather than a neighbour.
			int ind = CellXYArea(BaseController.getTouchPosition());
			if (!cellsconnect.Contains(ind) && ind >= 0)
			{
				if (cellsconnect.Count == 0 && isMovableChip(ind))
				{
					cellsconnect.Add(ind); ResetChipAnim(ind);
				}
				else if (cellsconnect.Count > 0 && PossibleConnect(ind,cellsconnect[cellsconnect.Count - 1])) 
				{
					CreateLine(ind,cellsconnect[cellsconnect.Count - 1]);
					cellsconnect.Add(ind); ResetChipAnim(ind);
					CreateBacklights();
				}				
			}
			// This check runs even when the cell was not added, which is how backtracking works:
			// the second-newest cell is already in the chain.
			if (IsPrelastCell(ind))
			{
				cellsconnect.RemoveAt(cellsconnect.Count - 1);
				CheckLines();
				CreateBacklights();
			}
		}
		if (BaseController.touchEvent(PhasesTouch.Ended) && cellsconnect.Count > 0)
		{
			return true;
		}
		return false;
	}
	
	void ResetChipAnim(int cell)
	{
		GameObject ch = cells[cell].curObjLayers[1];
		if (ch != null) 
		{
			ch.GetComponent<ChipBehaviour>().ResetAnim();
		}
	}
	
	/// <summary>
	/// Decides whether cell1 may follow cell2, the chain's newest cell. The two cells must touch,
	/// diagonals included. Chips of the same subtype link, except stone, crystal, bottle and hard
	/// chips, and except a sandwich once the chain has two or more cells. In longer chains the new
	/// chip must also match the cell before cell2, unless that cell holds a sandwich. Pairs of
	/// power chips, and pairs of sandwiches, may only form two-cell chains.
	/// </summary>
	bool PossibleConnect(int cell1, int cell2)
	{
		if (cell1 < 0 || cell2 < 0) 
		{
			return false;
		}
        GameObject chip1 = cells[cell1].curObjLayers[1];
        GameObject chip2 = cells[cell2].curObjLayers[1];
		if (chip1 == null || chip2 == null) 
		{
			return false;
		}
        TypeChip type1 = chip1.GetComponent<ChipBehaviour>().typeChip;
        TypeChip type2 = chip2.GetComponent<ChipBehaviour>().typeChip;
        int subtype1 = chip1.GetComponent<ChipBehaviour>().SubtypeChip;
        int subtype2 = chip2.GetComponent<ChipBehaviour>().SubtypeChip;
		int row1 = cells[cell1].row;
		int row2 = cells[cell2].row;
		int col1 = cells[cell1].column;
		int col2 = cells[cell2].column;
		
        // Rows and columns may each differ by at most one, so all eight neighbours qualify.
        if (Mathf.Abs(row1 - row2) > 1 || Mathf.Abs(col1 - col2) > 1) 
		{
		    return false;
		}
		
		if (subtype1 == subtype2)
		{
			if (type1 == TypeChip.ChipStone || type1 == TypeChip.ChipCrystal || type1 == TypeChip.ChipBottle || type1 == TypeChip.ChipHard) 
			{
				return false;
			}
		}
		
		if (subtype1 == subtype2 && cellsconnect.Count >= 2 && type1 == TypeChip.ChipSandwich) 
		{
			return false;
		}
		
		if (subtype1 == subtype2 && cellsconnect.Count == 1) 
		{
		    return true;
		}
		// For example, with two chained subtype-2 chips, a third subtype-2 chip next to the second
		// is compared with the first; the subtypes are equal, so it links.
		if (subtype1 == subtype2 && cellsconnect.Count > 1)
		{
            int beforeind = cellsconnect[cellsconnect.Count - 2];
            TypeChip typebfr = cells[beforeind].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip;
            int subtypbfr = cells[beforeind].curObjLayers[1].GetComponent<ChipBehaviour>().SubtypeChip;
			if (subtype1 == subtypbfr || typebfr == TypeChip.ChipSandwich)
			{
				return true;
			}
		}
		if (type1 == TypeChip.ChipBomb || type1 == TypeChip.ChipHDin || type1 == TypeChip.ChipVDin)
		{
			if (type2 == TypeChip.ChipBomb || type2 == TypeChip.ChipHDin || type2 == TypeChip.ChipVDin) 
			{
			    if (cellsconnect.Count == 1) 
			    {
			       return true; 
			    }
			}
		}
		if (type1 == TypeChip.ChipBomb || type1 == TypeChip.ChipHDin || type1 == TypeChip.ChipVDin)
		{
			if (type2 == TypeChip.ChipSandwich && cellsconnect.Count == 1) 
			{
				return true; 
			}
		}
		if (type2 == TypeChip.ChipBomb || type2 == TypeChip.ChipHDin || type2 == TypeChip.ChipVDin)
		{
			if (type1 == TypeChip.ChipSandwich && cellsconnect.Count == 1) 
			{
				return true; 
			}
		}
		if (type1 == TypeChip.ChipSandwich && type2 == TypeChip.ChipSandwich && cellsconnect.Count == 1) 
		{
			return true;
		}
		// With different subtypes, a sandwich can be added to a chain that has no sandwich yet and
		// whose chips all share cell2's subtype. After a sandwich, a chip can follow if its
		// subtype is the only positive one in the chain. For example, chain 2, 2, then a sandwich
		// of another subtype is accepted.
		if (subtype1 != subtype2)
		{
			if (type1 == TypeChip.ChipSandwich || type2 == TypeChip.ChipSandwich)
			{
				if (cellsconnect.Count == 1)
				{
					return true;
				}
				if (cellsconnect.Count > 1 && type1 == TypeChip.ChipSandwich && !ExistsTypeInCellsconnect(TypeChip.ChipSandwich) && !ExistsAnotherSubTypeInCellsconnect(subtype2))
				{
					return true;
				}
				if (cellsconnect.Count > 1 && type2 == TypeChip.ChipSandwich && CountTypeInCellsconnect(TypeChip.ChipSandwich) <= 1 && !ExistsAnotherSubTypeInCellsconnect(subtype1))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	bool ExistsTypeInCellsconnect(TypeChip typ)
	{
		foreach (int ind in cellsconnect) 
		{
			if (cells[ind].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip == typ) 
			{
				return true;
			}
		}
		return false;
	}
	
	int CountTypeInCellsconnect(TypeChip typ)
	{
		int cnt = 0;
		foreach (int ind in cellsconnect) 
		{
			if (cells[ind].curObjLayers[1].GetComponent<ChipBehaviour>().typeChip == typ) 
			{
				cnt++;
			}
		}
		return cnt;
	}
	
	bool ExistsAnotherSubTypeInCellsconnect(int subtyp)
	{
		foreach (int ind in cellsconnect) 
		{
			int s = cells[ind].curObjLayers[1].GetComponent<ChipBehaviour>().SubtypeChip;
			if (s != subtyp && s > 0) 
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// True when cell is the second-newest entry of a chain of at least two.
	/// </summary>
	bool IsPrelastCell(int cell)
	{
		if (cellsconnect.Count > 1 && cell == cellsconnect[cellsconnect.Count - 2])
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Draws the segment at the new cell. The line prefab is chosen by subtype - 1, or 0 for
	/// subtypes of 1 or less, and rotated to point back at the previous cell. For example, a
	/// previous cell at row 2 column 3 and a new cell at row 2 column 4 gives 180 degrees, and a
	/// step straight up gives 270.
	/// </summary>
	void CreateLine(int cellcur, int celllast)
	{
		int subtypecur = cells[cellcur].curObjLayers[1].GetComponent<ChipBehaviour>().SubtypeChip;
		int ns = subtypecur - 1; 
		ns = ns > 0 ? ns : 0;
		
		Vector3 linexy = new Vector3(cells[cellcur].field.transform.position.x, cells[cellcur].field.transform.position.y, Base.zLayer(2) + 0.05f);
		GameObject linej = gamecontroller.lines[ns]; 
		int rowlast = cells[celllast].row;
		int collast = cells[celllast].column;
		int rowcur = cells[cellcur].row;
		int colcur = cells[cellcur].column;
		float gr = 0;
		if (rowlast == rowcur && collast < colcur) 
		{
			gr = 180.0f;
		}
		if (rowlast == rowcur && collast > colcur)
		{
			gr = 0.0f;
		}
		if (rowlast < rowcur && collast == colcur)
		{
			gr = 270.0f;
		}
		if (rowlast > rowcur && collast == colcur)
		{
			gr = 90.0f;
		}
		if (rowlast < rowcur && collast < colcur)
		{
			gr = 225.0f;
		}
		if (rowlast < rowcur && collast > colcur)
		{
			gr = 315.0f;
		}
		if (rowlast > rowcur && collast < colcur)
		{
			gr = 135.0f;
		}
		if (rowlast > rowcur && collast > colcur)
		{
			gr = 45.0f;
		}
		GameObject line = Instantiate(linej,linexy,Quaternion.Euler(new Vector3(0,0,gr))) as GameObject; 
		line.transform.parent = this.gameObject.transform;
		lines.Add(new Line(cellcur,line));
	}

	/// <summary>
	/// Destroys the sprite of every line whose end cell has left the chain. Entries stay in lines
	/// until CombinationRun clears the list.
	/// </summary>
	void CheckLines()
	{
		foreach (Line lin in lines) 
		{
			if (!cellsconnect.Contains(lin.cell) && lin.line != null) 
			{
				Destroy(lin.line);
			}
		}
	}

	/// <summary>
	/// Returns the first cell whose full square (half a cell spacing each way) contains the point,
	/// or -1. Used for taps and for finding a chip's physical cell.
	/// </summary>
	public int CellXY(Vector3 position)
	{
		int cell = -1;
		for (int i = 0;i < cells.Length; i++) {
			if (position.x < CellX(i) + cellWidthx() / 200) {
				if (position.x > CellX(i) - cellWidthx() / 200) {
					if (position.y < CellY(i) + cellWidthy() / 200) {
						if (position.y > CellY(i) - cellWidthy() / 200) {
							cell = i;
                            break;
						}
					}
				}
			}
		}
		return cell;
	}
	
	public int CellXYArea(Vector3 position)
	{
		int cell = -1;
		for (int i = 0;i < cells.Length; i++) {
			if (position.x < CellX(i) + cellWidthx() / 240) {
				if (position.x > CellX(i) - cellWidthx() / 240) {
					if (position.y < CellY(i) + cellWidthy() / 240) {
						if (position.y > CellY(i) - cellWidthy() / 240) {
							cell = i;
                            break;
						}
					}
				}
			}
		}
		return cell;
	}
	
	/// <summary>
	/// Extends a preview through chained power chips: a line or bomb chip found in a lit cell
	/// lights its own area. isDetonated is set before each expansion, so every chip expands once,
	/// and two line chips that light each other cannot recurse forever.
	/// </summary>
	void CreateBackLightHVB(int cell)
	{
        GameObject chip = null;
        if (cell >= 0) 
        {
            chip = cells[cell].curObjLayers[1];
        }
		if (chip != null && !chip.GetComponent<ChipBehaviour>().isDetonated)
		{
			if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHDin)
			{
				CreateBackLightHDin(cell);
			}
			if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipVDin)
			{
				CreateBackLightVDin(cell);
			}
			if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBomb)
			{
				CreateBackLightBomb(cell);
			}
		}
	}
	
	/// <summary>
	/// Marks the chip as expanded, then lights every cell in its row and expands any power chip
	/// found there.
	/// </summary>
	void CreateBackLightHDin(int cell)
	{
		GameObject chip = null;
        if (cell >= 0) 
        {
            chip = cells[cell].curObjLayers[1];
        }
		if (chip != null) 
		{
			chip.GetComponent<ChipBehaviour>().isDetonated = true;
			int roww = cells[cell].row;
			for (int i = 0; i < cells.Length; i++)
			{
				if (cells[i].row == roww)
				{
					CreateBacklight(i);
					CreateBackLightHVB(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Column version of the row preview above.
	/// </summary>
	void CreateBackLightVDin(int cell)
	{
		GameObject chip = null;
        if (cell >= 0) 
        {
            chip = cells[cell].curObjLayers[1];
        }
		if (chip != null) 
		{
			chip.GetComponent<ChipBehaviour>().isDetonated = true;	
			int coll = cells[cell].column;
			for (int i = 0; i < cells.Length; i++)
			{
				if (cells[i].column == coll)
				{
					CreateBacklight(i);
					CreateBackLightHVB(i);
				}
			}	
		}
	}
	
	/// <summary>
	/// Lights the 8 neighbours (CreateBacklight ignores -1 entries) and expands any power chip
	/// among them.
	/// </summary>
	void CreateBackLightBomb(int cell)
	{
		List<int> cllbmb = new List<int>();
		cllbmb = CellsBomb(cell);
        GameObject chip = null;
        if (cell >= 0) 
        {
            chip = cells[cell].curObjLayers[1];
        }
		if (chip != null) 
		{
			chip.GetComponent<ChipBehaviour>().isDetonated = true;	
		    foreach (int c in cllbmb)
		    { 
		    	CreateBacklight(c);
				CreateBackLightHVB(c);
		    }
		}
	}
	
	/// <summary>
	/// Lights the CellsBombDouble area, up to a 5 x 5 block, and expands the power chips inside it.
	/// The caller marks the two bombs themselves.
	/// </summary>
	void CreateBackLightDoubleBomb	(int cell)
	{
		List<int> cells2bmb = new List<int>();
		cells2bmb = CellsBombDouble(cell);
		foreach (int chell in cells2bmb) 
		{
			CreateBacklight(chell);
			CreateBackLightHVB(chell);
		}
	}
	
	/// <summary>
	/// Rebuilds the preview after each change to the chain. CheckBacklights first removes
	/// highlights for cells outside the chain and clears their chips' isDetonated flags. Then every
	/// chained cell is lit, and the area of the combo that Typecombo predicts is added.
	/// </summary>
	void CreateBacklights()
	{
		string typecmb = Typecombo();
		CheckBacklights();
		int celln = -1;
		for (int i = 0; i < cellsconnect.Count; i++) 
		{	
			celln = cellsconnect[i];
			CreateBacklight(celln);
			if (typecmb == "simple")
			{	
                GameObject chip = cells[celln].curObjLayers[1];
				if (chip != null) 
				{
					if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHDin)
					{
						CreateBackLightHDin(celln);
					}
					if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipVDin)
					{
						CreateBackLightVDin(celln);
					}
					if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBomb)
					{
						CreateBackLightBomb(celln);
					}
				}
			}
		}
		// Both chips of a power pair are marked first, so the expansions below do not start from
		// them again; the area is centred on the newest cell.
		if (typecmb == "dindin" || typecmb == "dinbomb" || typecmb == "bombbomb")
		{
		    int last = cellsconnect[cellsconnect.Count - 1];
            int rowcell = cells[last].row;
            int colcell = cells[last].column;
            int bef = cellsconnect[cellsconnect.Count - 2];
            GameObject chip1 = cells[last].curObjLayers[1];
			if (chip1 != null) 
			{
				chip1.GetComponent<ChipBehaviour>().isDetonated = true;
			}
            GameObject chip2 = cells[bef].curObjLayers[1];
			if (chip2 != null) 
			{
				chip2.GetComponent<ChipBehaviour>().isDetonated = true;
			}			
			if (typecmb == "dindin" || typecmb == "dinbomb")
			{
		    	CreateBackLightHDin(last);
				CreateBackLightVDin(last);
			}
			if (typecmb == "dinbomb")
			{
				CreateBackLightHDin(last);
				CreateBackLightVDin(last);
				CreateBackLightBomb(last);
			}
			if (typecmb == "bombbomb")
			{
				CreateBackLightDoubleBomb(last);
			}
		}
		// Two sandwiches preview the whole board.
		if (typecmb == "sandwich_sandwich")
		{
			for (int i = 0; i < cells.Length; i++) 
			{
				CreateBacklight(i);
			}
		}
		if (typecmb == "sandwich_bomb" || typecmb == "sandwich_din")
		{
		    int bef = cellsconnect[cellsconnect.Count - 2];
            GameObject chipbef = cells[bef].curObjLayers[1];
            TypeChip typebef = chipbef.GetComponent<ChipBehaviour>().typeChip;
            int subtypbef = chipbef.GetComponent<ChipBehaviour>().SubtypeChip;
            int cur = cellsconnect[cellsconnect.Count - 1];
            GameObject chipcur = cells[cur].curObjLayers[1];
            TypeChip typecur = chipcur.GetComponent<ChipBehaviour>().typeChip;
            int subtypcur = chipcur.GetComponent<ChipBehaviour>().SubtypeChip;
			// subt is the subtype of whichever chip in the pair is not the sandwich.
			int subt = -1;
			if (typebef == TypeChip.ChipSandwich)
			{
				subt = subtypcur;
			} 
			else 
			{
				subt = subtypbef;
			}
			// Lights chips whose subtype matches that of chips[subt - 1] or of the next prefab,
			// wrapping around to chips[0]. For example, with 5 prefabs and subt 5, it uses
			// chips[4] and chips[0].
			if (typecmb == "sandwich_bomb")
			{
				int subt1 = chips[subt - 1].GetComponent<ChipBehaviour>().SubtypeChip;
				int subt2 = -1;
				if (subt > chips.Length - 1) 
				{
					subt2 = chips[0].GetComponent<ChipBehaviour>().SubtypeChip;
				}
				else 
				{
					subt2 = chips[subt].GetComponent<ChipBehaviour>().SubtypeChip;
				}
				GameObject chin = null;
				for (int i = 0; i < cells.Length; i++) 
				{
					chin = cells[i].curObjLayers[1];
					if (chin != null) 
					{
						if (chin.GetComponent<ChipBehaviour>().SubtypeChip == subt1 || chin.GetComponent<ChipBehaviour>().SubtypeChip == subt2) 
						{
							CreateBacklight(i);
						}
					}
				}
			}
			// Lights chips of subtype subt. Simple ones also preview a column when their cell
			// index is even and a row when it is odd.
			if (typecmb == "sandwich_din")
			{
				GameObject chin = null;
				for (int i = 0; i < cells.Length; i++) 
				{
					chin = cells[i].curObjLayers[1];
					if (chin != null && chin.GetComponent<ChipBehaviour>().SubtypeChip == subt) 
					{
						CreateBacklight(i);
						if (chin.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipSimple)
						{
							if (i % 2 == 0) 
							{
								CreateBackLightVDin(i);
							}
							else 
							{
								CreateBackLightHDin(i);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Creates at most one highlight per cell and ignores -1, so neighbour lists can be passed
	/// straight in.
	/// </summary>
	void CreateBacklight(int cell)
	{
		if (!ExistsBacklights(cell) && cell >= 0) 
		{
			Vector3 backxy = new Vector3(cells[cell].field.transform.position.x, cells[cell].field.transform.position.y, Base.zLayer(2) + 0.052f);
			GameObject backlight = Instantiate(gamecontroller.backlight,backxy,Quaternion.identity) as GameObject; 
			backlights.Add (new Backlight(cell,backlight));
			backlight.transform.parent = this.gameObject.transform;
		}
	}
	
	/// <summary>
	/// Removes highlights of cells that left the chain and clears isDetonated on their chips so
	/// those chips can be expanded again. The list entries stay in place.
	/// </summary>
	void CheckBacklights()
	{
		foreach (Backlight bl in backlights) 
		{
			if (!cellsconnect.Contains(bl.cell)) 
			{
				if (bl.backlight != null) 
				{
					Destroy(bl.backlight);
				}
                GameObject chip = cells[bl.cell].curObjLayers[1];
				if (chip != null) 
				{
					chip.GetComponent<ChipBehaviour>().isDetonated = false;
				}
			}
		}
	}
	
	/// <summary>
	/// A cell counts as lit only while its highlight object still exists.
	/// </summary>
	bool ExistsBacklights(int cell)
	{
		foreach (Backlight bl in backlights) 
		{
			if (bl.cell == cell && bl.backlight != null) 
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Removes all highlights and clears every chip's isDetonated flag, so the next drag starts
	/// with no chip treated as already expanded.
	/// </summary>
	void ClearBacklights()
	{
		foreach (Backlight bl in backlights) 
		{
			if (bl.backlight != null) 
			{
				Destroy(bl.backlight);
			}
		}
		backlights.Clear();
        for (int i = 0; i < cells.Length; i++)
        {
            GameObject chip = cells[i].curObjLayers[1];
            if (chip != null)
            {
                chip.GetComponent<ChipBehaviour>().isDetonated = false;
            }
        }
	}
	
	/// <summary>
	/// Chooses the opening chip for every Normal, non-empty cell without a preset chip. Prefabs are
	/// drawn from chips, excluding bottles, shuffled, and written into the cells' current slots as
	/// prefab references, so MatchesExists can test the layout before anything is instantiated.
	/// Each of up to 100 retries draws a fresh set. The kept layout is then instantiated one cell
	/// height above each cell so the chips fall in.
	/// </summary>
	void ShuffleChipsInit(int tries = 0)
	{
		cellsinit.Clear();
		List<GameObject> randchips = new List<GameObject>();
		List<GameObject> resortchips = new List<GameObject>();
		foreach (GameObject ch in chips) 
		{
			if (ch.GetComponent<ChipBehaviour>().typeChip != TypeChip.ChipBottle) 
			{
				resortchips.Add(ch);
			}
		}
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].stateCell == Cell.fieldEnum.Normal && cells[i].setObjLayers[1] == null && !cells[i].empty)
			{
				cellsinit.Add(resortchips[Random.Range(0,resortchips.Count)]);
			}
		}
		int ind = 0;
		while(cellsinit.Count > 0) 
		{
			ind = Random.Range(0, cellsinit.Count);
			randchips.Add(cellsinit[ind]);
			cellsinit.RemoveAt(ind);
		}
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].stateCell == Cell.fieldEnum.Normal && cells[i].setObjLayers[1] == null && !cells[i].empty)
			{
				cells[i].curObjLayers[1] = randchips[0];
				// cellsinit is refilled in cell order, which is the same order the final loop
				// consumes it in.
				cellsinit.Add(randchips[0]);
				randchips.RemoveAt(0);				
			}
		}
		if ((!MatchesExists() || CombinationsExists()) && tries < 100) 
		{
			ShuffleChipsInit(tries + 1);
		}
		else 
		{
			for (int i = 0; i < cells.Length; i++)
			{
				if (cells[i].stateCell == Cell.fieldEnum.Normal && cells[i].setObjLayers[1] == null && !cells[i].empty) 
				{
					// CreateChipInCell replaces the prefab reference in the slot with the new
					// instance.
					CreateChip(i,cellsinit[0],cellWidthy() / 100);
					cellsinit.RemoveAt(0);
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Spawns chips at each entry cell until that cell stays occupied. Each new chip starts one
	/// cell above the entry, drops as far as it can and may slide diagonally, which frees the entry
	/// again. For example, an entry above three free cells gets four chips: three move on, and the
	/// fourth stays in the entry cell, ending the loop. Each chip follows the previous one from the
	/// same entry, so they fall in sequence.
	/// </summary>
	void ChipFillField()
	{
		for (int i = 0; i < cells.Length; i++ )
		{
			GameObject first = null;
			GameObject prev = null;
			if (cells[i].cellIn) 
			{
				while (cells[i].curObjLayers[1] == null) 
				{
					moveorder++;
					first = CreateChip(i,null,cellWidthy() / 100);
					first.GetComponent<ChipBehaviour>().Cellin = i;	
					first.GetComponent<ChipBehaviour>().MoveOrder = moveorder;
					if (prev != null) 
					{
						SetChipMoveAfter(first,prev);
					}
					prev = first;
				}
			}
		}
		moveorder = 0;
	}
	
	/// <summary>
	/// Without a prefab, uses a crystal when countchips equals an entry of crystals, and otherwise
	/// a random entry of chips. The chip moves to the lowest free cell straight below, or to its
	/// own cell if there is none or the cell is not movable; FallChip may then slide it diagonally.
	/// </summary>
	GameObject CreateChip(int cell, GameObject chipprefab, float h)
	{
		GameObject chip = null;
		bool crystalchip = false;
		if (chipprefab != null) 
		{
			chip = CreateChipInCell(chipprefab,cell,1,h);
		}
		else 
		{
			foreach (int c in crystals) 
			{
				if (c == countchips) 
				{
					crystalchip = true;
					chip = CreateChipInCell(gamecontroller.crystal,cell,1,h);
				}
			}
			if (!crystalchip) 
			{
                int ind = Random.Range(0, chips.Length);
			    chip = CreateChipInCell(chips[ind],cell,1,h);
			}
		}
		int inddown = this.FreeCellDown(cell);
		if (inddown < 0 || !isMovableChip(cell))
		{
			MoveChipToCell(chip, cell,true);
		}
		else 
		{
			MoveChipToCell(chip, inddown,true);
		}
        if (isMovableChip(cell))
        {
            FallChip(chip);
        }
		// Only refill chips are counted. The opening fill runs in InitRound, and stone growth runs
		// in the chip-move phases, so neither advances the crystal counter.
		if (Base.GamePhase == Phases.FillField) {
			countchips++;
		}
		return chip;
	}
	
	/// <summary>
	/// Queues all falls after a chain. Cells are visited in index order, bottom row first, so lower
	/// chips vacate their cells before higher chips look for space. Pass 1 drops chips straight
	/// down, pass 2 adds diagonal slides, and pass 3 works out which chip each one must follow.
	/// moveorder counts every cell, chip or not: on a 25-cell board pass 1 stamps 0 to 24 and pass
	/// 2 stamps 25 to 49.
	/// </summary>
	void FallAllChips()
	{
		moveorder = 0;
        GameObject chip;
        for (short i = 0; i < cells.Length; i++)
        {
            chip = cells[i].curObjLayers[1];
            if (chip != null && isMovableChip(i))
            {
                FallChipDown(chip);
                chip.GetComponent<ChipBehaviour>().MoveOrder = moveorder;
            }
            moveorder++;
        }
        for (short i = 0; i < cells.Length; i++)
        {
            chip = cells[i].curObjLayers[1];
            if (chip != null && isMovableChip(i))
            {
                FallChip(chip);
                chip.GetComponent<ChipBehaviour>().MoveOrder = moveorder;
            }
            moveorder++;
        }
        for (short i = 0; i < cells.Length; i++)
        {
            chip = cells[i].curObjLayers[1];
            if (chip != null && isMovableChip(i))
            {
                SetChipMoveAfter(chip, null);
            }
        }
    }
	
	/// <summary>
	/// Straight drop. The whole path is queued for the animation before the grid slot changes.
	/// </summary>
	void FallChipDown(GameObject chip)
	{
		List<int> cmdown = new List<int>();
		int c = ChipInCell(chip);
        int inddown = FreeCellDown(c, out cmdown);
        if (inddown >= 0)
        {
            AddMoveFull(cmdown, chip);
            MoveChipToCell(chip, inddown, true);
        }
	}

	/// <summary>
	/// Moves a chip step by step. It tries straight down first, otherwise one diagonal, chosen at
	/// random if both are open. After a diagonal it tries down again, then the opposite diagonal.
	/// dir records the last step: -1 none, 0 down, 1 down-left, 2 down-right. Every step lowers the
	/// row by at least one, so the loop ends within countRows steps.
	/// </summary>
	void FallChip(GameObject chip)
	{
		List<int> cmdown = new List<int>();
		List<int> cmleft = new List<int>();
		List<int> cmright = new List<int>();
		int inddown, indleft, indright;
		int dir = -1;
        int cell = ChipInCell(chip);
        if (cell < 0) 
		{
			return;
		}
		while(true)
		{
            if (dir == -1)
            {
				inddown = FreeCellDown(cell, out cmdown);
				indleft = FreeCellLeft(cell, out cmleft);
				indright = FreeCellRight(cell, out cmright);
                if (inddown >= 0) 
				{
					AddMoveFull(cmdown, chip);
					MoveChipToCell(chip, inddown, true);
					dir = 0;
					continue;
				}
                if (indleft >= 0 && indright < 0)
                {
                    AddMoveFull(cmleft, chip);
                    MoveChipToCell(chip, indleft, true);
                    dir = 1;
                    continue;
                }
                if (indleft < 0 && indright >= 0)
                {
                    AddMoveFull(cmright, chip);
                    MoveChipToCell(chip, indright, true);
                    dir = 2;
                    continue;
                }
                if (indleft >= 0 && indright >= 0) 
				{
					dir = Random.Range(1,3);
                    if (dir == 1)
                    {
                        AddMoveFull(cmleft, chip);
                        MoveChipToCell(chip, indleft, true);
                    }
                    else
                    {
                        AddMoveFull(cmright, chip);
                        MoveChipToCell(chip, indright, true);
                    }
					continue;
				}
                if (inddown < 0 && indleft < 0 && indright < 0)
                {
					break;
				}
			}			
            if (dir == 0)
            {
                cell = ChipInCell(chip);
                indleft = FreeCellLeft(cell, out cmleft);
                indright = FreeCellRight(cell, out cmright);
                if (indleft >= 0 && indright < 0)
                {
                    AddMoveFull(cmleft, chip);
                    MoveChipToCell(chip,indleft,true);
                    dir = 1;
                    continue;
                }
                if (indleft < 0 && indright >= 0)
                {
                    AddMoveFull(cmright, chip);
                    MoveChipToCell(chip,indright,true);
                    dir = 2;
                    continue;
                }
                if (indleft >= 0 && indright >= 0)
                {
                    dir = Random.Range(1,3);
                    if (dir == 1)
                    {
                        AddMoveFull(cmleft, chip);
                        MoveChipToCell(chip, indleft, true);
                    }
                    else
                    {
                        AddMoveFull(cmright, chip);
                        MoveChipToCell(chip, indright, true);
                    }
                    continue;
                }
                if (indleft < 0 && indright < 0)
                {
                    break;
                }
			}
            if (dir == 1 || dir == 2)
            {
                cell = ChipInCell(chip);
                inddown = FreeCellDown(cell, out cmdown);
                if (inddown >= 0)
                {
                    AddMoveFull(cmdown, chip);
                    MoveChipToCell(chip, inddown, true);
                    dir = 0;
                    continue;
                }
                if (inddown < 0)
                {
                    if (dir == 1)
                    {
                        indright = FreeCellRight(cell, out cmright);
                        if (indright >= 0)
                        {
                            AddMoveFull(cmright, chip);
                            MoveChipToCell(chip, indright, true);
                            dir = 2;
                            continue;
                        }
                        break;
                    }
                    if (dir == 2)
                    {
                        indleft = FreeCellLeft(cell, out cmleft);
                        if (indleft >= 0)
                        {
                            AddMoveFull(cmleft, chip);
                            MoveChipToCell(chip, indleft, true);
                            dir = 1;
                            continue;
                        }
                        break;
                    }
                }
			}
		}
	}
	
	/// <summary>
	/// Queues the animation, empties the chip's old slot (found by search) and fills the new one.
	/// The old slot is cleared first because ChipInCell returns the first slot holding the chip. A
	/// crystal landing on an exit cell is left out of the grid, so that slot counts as free.
	/// </summary>
	void MoveChipToCell(GameObject chip, int cell, bool clearPrev)
	{
		chip.GetComponent<ChipBehaviour>().AddCellMove(cell);
		if (clearPrev)
		{
			int c = ChipInCell(chip);
			if (c >= 0)
			{
				cells[c].curObjLayers[1] = null;
			}
		}
		cells[cell].curObjLayers[1] = chip;
		if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipCrystal && cells[cell].cellOut) {
			cells[cell].curObjLayers[1] = null;
		}
	}

	/// <summary>
	/// Walks down the column from cell and returns the lowest free landing cell, or -1. Block
	/// cells, occupied cells and a wall between a cell and the one above it stop the walk; Clear
	/// cells are passed through but never chosen. In a 5-wide grid starting at cell 12: if cell 7
	/// is Clear and cell 2 is free and Normal, the result is 2; if 7 is free and 2 is Clear, the
	/// result is 7.
	/// </summary>
	int FreeCellDown(int cell)
	{
		int cf = cell;
		int cp = cell;
		while (cp >= 0)
		{
			cp = CellDown(cp);
			if (cp < 0) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Block || cells[cp].curObjLayers[1] != null || !PossibleMoveWall(cp,CellDirect.CellUp)) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Clear) {}
			else {
				cf = cp;
			}
		}
		if (cf != cell) return cf;
		return -1;
	}
	
	/// <summary>
	/// Also lists every cell passed, Clear ones included, so the chip animates through them. The
	/// list is emptied when there is no landing cell.
	/// </summary>
	int FreeCellDown(int cell, out List<int> cellmovedown)
	{
		cellmovedown = new List<int>();
		int cf = cell;
		int cp = cell;
		while (cp >= 0)
		{
			cp = CellDown(cp);
			if (cp < 0) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Block || cells[cp].curObjLayers[1] != null || !PossibleMoveWall(cp,CellDirect.CellUp)) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Clear) {
				if (cp != cell)
				{
					cellmovedown.Add(cp);
				}
			}
			else {
				cf = cp;
				if (cp != cell)
				{
					cellmovedown.Add(cp);
				}
			}
		}
		if (cf != cell) return cf;
		cellmovedown.Clear();	
		return -1;
	}
	
	/// <summary>
	/// Slides down-left one diagonal step at a time. It stops at Block, Clear, occupied or entry
	/// cells and at blocking walls. It also stops before a cell that PossibleFillUp expects to be
	/// filled from above, so the slide does not take a place a falling chip will reach. A cell with
	/// room straight below is returned at once so the chip can drop next.
	/// </summary>
	int FreeCellLeft(int cell)
	{
		int cf = cell;
		int cp = cell;
		while(cp >= 0)
		{
			cp = CellDownLeft(cp);
			if (cp < 0) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Block || cells[cp].stateCell == Cell.fieldEnum.Clear || cells[cp].curObjLayers[1] != null || !PossibleMoveWall(cp,CellDirect.CellUpRight) || cells[cp].cellIn) break;	
			if (PossibleFillUp(cf,cp, CellDirect.CellDownLeft)) break;	
			if (FreeCellDown(cp) > 0) {
				cf = cp;
				break;
			}
			cf = cp;
		}
		if (cf != cell) return cf;
		return -1;
	}
	
	/// <summary>
	/// Same walk, also recording each diagonal cell passed for the animation; the list is emptied
	/// when the chip cannot move.
	/// </summary>
	int FreeCellLeft(int cell, out List<int> cellmoveleft)
	{
		cellmoveleft = new List<int>();
		int cf = cell;
		int cp = cell;
		while(cp >= 0)
		{
			cp = CellDownLeft(cp);
			if (cp < 0) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Block || cells[cp].stateCell == Cell.fieldEnum.Clear || cells[cp].curObjLayers[1] != null || !PossibleMoveWall(cp,CellDirect.CellUpRight) || cells[cp].cellIn) break;	
			if (PossibleFillUp(cf,cp, CellDirect.CellDownLeft)) break;	
			if (FreeCellDown(cp) > 0) {
				cf = cp;
				if (cp != cell)
				{
					cellmoveleft.Add(cp);
				}
				break;
			}
			cf = cp;
			if (cp != cell) 
			{
				cellmoveleft.Add(cp);
			}
		}
		if (cf != cell) return cf;
		cellmoveleft.Clear();
		return -1;
	}

	/// <summary>
	/// Mirror of FreeCellLeft toward the down-right diagonal.
	/// </summary>
	int FreeCellRight(int cell)
	{
		int cf = cell;
		int cp = cell;
		while(cp >= 0)
		{
			cp = CellDownRight(cp);
			if (cp < 0) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Block || cells[cp].stateCell == Cell.fieldEnum.Clear || cells[cp].curObjLayers[1] != null || !PossibleMoveWall(cp, CellDirect.CellUpLeft) || cells[cp].cellIn) break;	
			if (PossibleFillUp(cf,cp, CellDirect.CellDownRight)) break;	
			if (FreeCellDown(cp) > 0) {
				cf = cp;
				break;
			}
			cf = cp;
		}	
		if (cf != cell) return cf;	
		return -1;
	}

	/// <summary>
	/// Mirror of the recording FreeCellLeft toward the down-right diagonal.
	/// </summary>
	int FreeCellRight(int cell, out List<int> cellmoveright)
	{
		cellmoveright = new List<int>();
		int cf = cell;
		int cp = cell;
		while(cp >= 0)
		{
			cp = CellDownRight(cp);
			if (cp < 0) break;
			if (cells[cp].stateCell == Cell.fieldEnum.Block || cells[cp].stateCell == Cell.fieldEnum.Clear || cells[cp].curObjLayers[1] != null || !PossibleMoveWall(cp, CellDirect.CellUpLeft) || cells[cp].cellIn) break;	
			if (PossibleFillUp(cf,cp, CellDirect.CellDownRight)) break;	
			if (FreeCellDown(cp) > 0) {
				cf = cp;
				if (cp != cell)
				{
					cellmoveright.Add(cp);
				}
				break;
			}
			cf = cp;
			if (cp != cell)
			{
				cellmoveright.Add(cp);
			}
		}	

		if (cf != cell) return cf;	
		cellmoveright.Clear();
		return -1;
	}
	
	/// <summary>
	/// Queues intermediate cells for the animation only; MoveChipToCell changes the grid slot.
	/// </summary>
	void AddMoveFull(List<int> cellmovefull, GameObject chip)
	{
		foreach (int cell in cellmovefull) 
		{
			if (cell >= 0 && chip != null) 
			{
				chip.GetComponent<ChipBehaviour>().AddCellMoveFull(cell);
			}
		}
	}
	
	bool ExistsChip(int cell)
	{
		if (cell >= 0 && cells[cell].curObjLayers[1] != null) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the cell counts as movable and no walls block the step in the given direction.
	/// </summary>
	bool PossibleFill(int cell, CellDirect direct)
	{
		if (isMovableChip(cell) && PossibleMoveWall(cell,direct)) 
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Predicts whether cell, one row below a diagonal start, will be filled from above, so it
	/// always has a cell above. It returns true when a chip above can drop into it or the cell
	/// above is an empty entry cell, and false when a chip above cannot move. Otherwise, for the
	/// diagonal being tried, it checks whether a chip at the upper side can slide in, using the
	/// column test against 5. Finally it checks whether anything can still reach the cell above.
	/// </summary>
	bool PossibleFillUp(int cellstart, int cell, CellDirect direct)
	{

		int indup = CellUp(cell);
		if (ExistsChip(indup) && !PossibleFill(indup,CellDirect.CellDown)) 
		{
			return false;
		}
		if (ExistsChip (indup) && (PossibleFill(indup, CellDirect.CellDown)))
		{
		    return true;
		}
		if (!ExistsChip (indup) && (indup >= 0) && cells[indup].cellIn)
		{
		    return true;
		}
		int indupleft = CellUpLeft(cell);
		if (!ExistsChip(indup) && !PossibleFillDirect(cell,CellDirect.CellDown) && direct == CellDirect.CellDownLeft)
		{
			if (ExistsChip (indupleft) && PossibleFill(indupleft, CellDirect.CellDownRight) && cells[cell].column >= 5)
			{
			    return true;
			}
			if (indupleft >= 0 && cells[indupleft].stateCell != Cell.fieldEnum.Normal)
			{
                return false;			    
			}
			if (cells[indup].stateCell == Cell.fieldEnum.Normal && !PossibleFillDirect(indup, CellDirect.CellDownLeft) && !PossibleFillDirect(cell, CellDirect.CellDownRight))
			{
				return false;
			}
		    if (ExistsChip (indupleft) && !(PossibleFill(indupleft, CellDirect.CellDownRight)) || !ExistsChip(indupleft))
		    {
                return false; 
		    }
		}
		int indupright = CellUpRight(cell);
		if (!ExistsChip(indup) && !PossibleFillDirect(cell,CellDirect.CellDown) && direct == CellDirect.CellDownRight)
		{
			if (ExistsChip (indupright) && PossibleFill(indupright, CellDirect.CellDownLeft) && cells[cell].column < 5)
			{
			    return true;
			}
			if (indupright >= 0 && cells[indupright].stateCell != Cell.fieldEnum.Normal)
			{
                return false;			    
			}
			if (cells[indup].stateCell == Cell.fieldEnum.Normal && !PossibleFillDirect(cell, CellDirect.CellDownLeft) && !PossibleFillDirect(indup, CellDirect.CellDownRight))
			{
				return false;
			}
		    if (ExistsChip (indupright) && !(PossibleFill(indupright, CellDirect.CellDownLeft)) || !ExistsChip(indupright))
		    {
                return false; 
		    }
		}
		if (cells[indup].stateCell == Cell.fieldEnum.Normal)
		{
			
			if (PossibleFillDirect(indup, CellDirect.CellDown) || PossibleFillDirect(indup, CellDirect.CellDownLeft) || PossibleFillDirect(indup, CellDirect.CellDownRight))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Searches up the column above cell for a supply in direction direct. The feeding cell is
	/// straight above for CellDown, up-right for CellDownLeft and up-left for CellDownRight. Row by
	/// row: a chip that can move that way gives true, and one that cannot gives false. An open
	/// empty entry cell gives true, a Block or wall gives false, and a Clear cell defers to a
	/// straight-down check from the cell above it. Reaching the top gives false.
	/// </summary>
	bool PossibleFillDirect(int cell, CellDirect direct)
	{
		int ind = cell;
		int up = CellUp(ind);
		int upfree = -1;
		if (direct == CellDirect.CellDown)
		{
			upfree = up;
		}
		if (direct == CellDirect.CellDownLeft)
		{
			upfree = CellRight(up);
		}
		if (direct == CellDirect.CellDownRight)
		{
			upfree = CellLeft(up);
		}
		while(up >= 0) 
		{
			if (ExistsChip(upfree) && PossibleFill(upfree, direct))
			{
				return true;
			}
			if (ExistsChip(upfree) && !PossibleFill(upfree, direct))
			{
			    return false;
			}
			if (!ExistsChip(upfree)) 
			{
			    if (upfree >= 0 && cells[upfree].cellIn && PossibleMoveWall(upfree,direct)) 
			    {
			        return true;
			    }
			    if (upfree >= 0 && cells[upfree].stateCell == Cell.fieldEnum.Block || !PossibleMoveWall(upfree,direct)) 
			    {
					return false;
				}
				if (upfree >= 0 && cells[upfree].stateCell == Cell.fieldEnum.Clear)
				{
					return PossibleFillDirect(CellUp(upfree), CellDirect.CellDown);
				}
			}
			
			ind = up;
			up = CellUp(ind);
			if (direct == CellDirect.CellDown)
			{
				upfree = up;
			}
			if (direct == CellDirect.CellDownLeft)
			{
				upfree = CellRight(up);
			}
			if (direct == CellDirect.CellDownRight)
			{
				upfree = CellLeft(up);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Each neighbour helper goes through tm and returns -1 for an invalid index or a neighbour off
	/// the board. Down is row - 1 because row 0 is at the bottom.
	/// </summary>
	public int CellDown(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length) 
        {
            int row = cells[cell].row;
            int col = cells[cell].column;
            if (row >= 1)
            {
                r = tm[row - 1, col];
            }
        }
		return r;
	}
	public int CellUp(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length) 
		{
            int row = cells[cell].row;
            int col = cells[cell].column;
			if (row < countRows - 1)
			{
				r = tm[row + 1,col];
			}
		}
		return r;
	}
	public int CellLeft(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length) 
        {
            int row = cells[cell].row;
            int col = cells[cell].column;
		    if (col >= 1) 
		    {
				r = tm[row,col-1];
		    }
		}
		return r;
	}
	public int CellRight(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length)
        {
            int row = cells[cell].row;
            int col = cells[cell].column;
		    if (col < countColumns - 1) 
		    {
				r = tm[row,col+1];
		    }
		}
		return r;
	}
	
	public int CellDownLeft(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length) 
        {
            int row = cells[cell].row;
            int col = cells[cell].column;
            if (row >= 1 && col >= 1)
            {
                r = tm[row - 1, col - 1];
            }
        }
		return r;
	}
	
	public int CellDownRight(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length) 
        {
		    int row = cells[cell].row;
		    int col = cells[cell].column;
		    if (row >= 1 && col < countColumns - 1) 
		    {
				r = tm[row - 1,col + 1];
		    }
		}
		return r;
	}
	
	public int CellUpLeft(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length) 
        {
            int row = cells[cell].row;
            int col = cells[cell].column;
            if (row < countRows - 1 && col >= 1)
            {
                r = tm[row + 1, col - 1];
            }
        }
		return r;
	}
	
	public int CellUpRight(int cell)
	{
		int r = -1;
        if (cell >= 0 && cell < cells.Length) 
		{
		    int row = cells[cell].row;
		    int col = cells[cell].column;
		    if (row < countRows - 1 && col < countColumns - 1)
		    {
		        r = tm[row + 1, col + 1];		            
		    }
		}
		return r;
	}
	
	/// <summary>
	/// True only on the frame a touch begins. The cell comes from the full hit box and is -1 when
	/// the touch is off the board.
	/// </summary>
	bool CellTouch()
	{
		if (BaseController.touchEvent(PhasesTouch.Began))
		{
			cellTouchBooster = CellXY(BaseController.getTouchPosition());
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// Positions come from the cell's tile, so they are valid only after CreateFieldBack.
	/// </summary>
	public float CellX(int cell)
	{
		return cells[cell].field.transform.position.x;
	}
	public float CellY(int cell)
	{
		return cells[cell].field.transform.position.y;
	}
	
	/// <summary>
	/// Treats the tile position as a point in the main camera's local space and transforms it with
	/// the camera's transform.
	/// </summary>
	public float CellWorldPosX(int cell)
	{
		return Camera.main.transform.TransformPoint(cells[cell].field.transform.position).x;
	}
	public float CellWorldPosY(int cell)
	{
		return Camera.main.transform.TransformPoint(cells[cell].field.transform.position).y;
	}
	
	/// <summary>
	/// Cell size scaled by the board's lossy scale. It is divided by 100 for the centre spacing in
	/// world units, and by 200 or 240 for hit-box half-sizes.
	/// </summary>
	public float cellWidthx()
	{
		return cellWidthX * gameObject.transform.lossyScale.x;
	}
	public float cellWidthy()
	{
		return cellWidthY * gameObject.transform.lossyScale.y;
	}
	
	/// <summary>
	/// Always returns 8 entries in a fixed order, with -1 for neighbours off the board; callers
	/// skip those entries.
	/// </summary>
	public List<int> CellsBomb (int cellcur) 
	{
		List<int> cllbmb = new List<int>();
		cllbmb.Add(CellUp(cellcur));
		cllbmb.Add(CellDown(cellcur));
		cllbmb.Add(CellLeft(cellcur));
		cllbmb.Add(CellRight(cellcur));
		cllbmb.Add(CellUpLeft(cellcur));
		cllbmb.Add(CellUpRight(cellcur));
		cllbmb.Add(CellDownLeft(cellcur));
		cllbmb.Add(CellDownRight(cellcur));
		return cllbmb;	
	}
	
	/// <summary>
	/// Union, without duplicates, of the neighbour rings of each neighbour, which includes the
	/// centre itself. For an interior cell at least two cells from every edge this is the 25-cell 5
	/// x 5 block around it. Near an edge the list contains -1 exactly once, because CellsBomb(-1)
	/// yields only -1.
	/// </summary>
	public List<int> CellsBombDouble (int cellcur)
	{
		List<int> cllb = new List<int>();
		List<int> cllbo = new List<int>();
		cllb = CellsBomb(cellcur);
		foreach (int cell in cllb) 
		{
			if (!cllbo.Contains(cell)) 
			{
				cllbo.Add(cell);
			}
			foreach (int cell1 in CellsBomb(cell))
			{
			    if (!cllbo.Contains(cell1)) 
			    {
				    cllbo.Add(cell1);
			    }
			}
		}
		return cllbo;
	}
	
	/// <summary>
	/// True when no layer-1 chip has queued moves.
	/// </summary>
	bool ChipFinishMove()
	{
		for (int i = 0; i < cells.Length; i++)
		{
			if (cells[i].curObjLayers[1] != null && cells[i].curObjLayers[1].GetComponent<ChipBehaviour>().MoveCount > 0)
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// A cell is movable unless it holds an immovable layer-1 chip, or a chip together with an
	/// immovable layer-2 object. An empty cell, or one with only a layer-2 object, counts as
	/// movable; -1 does not.
	/// </summary>
	bool isMovableChip(int cell)
	{
		if (cell < 0) 
		{
			return false;
		}
        GameObject chip1 = cells[cell].curObjLayers[1];
        GameObject chip2 = cells[cell].curObjLayers[2];
		if (chip1 != null && chip2 != null)
		{
		    if (!chip1.GetComponent<ChipBehaviour>().IsMovableChip || !chip2.GetComponent<ChipBehaviour>().IsMovableChip) 
		    {
			    return false;
		    }
		}
		if (chip1 != null && chip2 == null && !chip1.GetComponent<ChipBehaviour>().IsMovableChip) 
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Linear search by reference; returns -1 if the chip is in no layer-1 slot.
	/// </summary>
	public int ChipInCell(GameObject chip)
	{
        int searchcell = -1;
        for (int i = 0; i < cells.Length; i++)
        {
            if (cells[i].curObjLayers[1] == chip)
            {
                searchcell = i;
                break;
            }
        }
		return searchcell;
	}
	
	/// <summary>
	/// Finds the chip that is physically over cell by its current position, which may differ from
	/// the grid slots while moves are still queued. ChipInCellDeUre reads the slot instead.
	/// </summary>
	public GameObject ChipInCellDeFacto(int cell)
	{
		foreach (Cell ch in cells) 
		{
			if (ch.curObjLayers[1] != null && CellXY(ch.curObjLayers[1].transform.position) == cell && cell >= 0) {
				return ch.curObjLayers[1];
			}
		}
		return null;
	}
	
	public GameObject ChipInCellDeUre(int cell)
	{
		if (cell >= 0) {
			return cells[cell].curObjLayers[1];
		}
		return null;
	}

	/// <summary>
	/// Returns TypeChip.None for -1 or an empty slot; GetSubTypeChip returns -1 in the same cases.
	/// </summary>
	TypeChip GetTypeChip(int cell, int layer)
	{
		if (cell >= 0 && cells[cell].curObjLayers[layer] != null ) {
			return cells[cell].curObjLayers[layer].GetComponent<ChipBehaviour>().typeChip;
		}
		return TypeChip.None;
	}
	public int GetSubTypeChip(int cell, int layer)
	{
		if (cell >= 0 && cells[cell].curObjLayers[layer] != null ) {
			return cells[cell].curObjLayers[layer].GetComponent<ChipBehaviour>().SubtypeChip;
		}
		return -1;
	}

	/// <summary>
	/// Chooses the chip that curchip must wait for while falling; a given prevchip is used as is. A
	/// chip still above the board follows whatever sits at its entry cell, or else the chip below
	/// its first target. A moving chip without a leader compares its column with its first
	/// target's: in the same column it follows the moving chip beneath it. Toward the left it
	/// follows the chip down-left of it, or the chip on its left if that one passes through the
	/// down-left cell. Toward the right is the mirror case.
	/// </summary>
	public void SetChipMoveAfter(GameObject curchip, GameObject prevchip)
	{
		if (prevchip == null) 
		{
			int ncell = CellXY(curchip.transform.position);
			if (ncell < 0) 
			{
				curchip.GetComponent<ChipBehaviour>().MoveAfter = ChipInCellDeFacto (curchip.GetComponent<ChipBehaviour>().Cellin);
				if (curchip.GetComponent<ChipBehaviour>().MoveAfter == null) 
				{
					curchip.GetComponent<ChipBehaviour>().MoveAfter = ChipInCellDeFacto(CellDown(curchip.GetComponent<ChipBehaviour>().FirstCellMove));
				}
			}
			else if (curchip.GetComponent<ChipBehaviour>().MoveAfter == null && curchip.GetComponent<ChipBehaviour>().MoveCount > 0) 
			{
			    int cellFirstMoveCur = curchip.GetComponent<ChipBehaviour>().FirstCellMove;
				int col = cells[ncell].column;
				int colmove = cells[cellFirstMoveCur].column;
				if (col == colmove && curchip.GetComponent<ChipBehaviour>().MoveAfter == null)
				{
					GameObject ctemp = ChipInCellDeFacto(CellDown(ncell));
					if (ctemp == null) {
						ctemp = ChipInCellDeUre(CellDown(cellFirstMoveCur));
					}
					if (ctemp != null && ctemp.GetComponent<ChipBehaviour>().MoveCount > 0)
					{
						curchip.GetComponent<ChipBehaviour>().MoveAfter = ctemp;
					}
				}
				if (col > colmove && curchip.GetComponent<ChipBehaviour>().MoveAfter == null)
				{
					int cl1 = CellDownLeft (ncell);
					int cl2 = CellLeft (ncell);
					GameObject ctemp = ChipInCellDeFacto(cl1);
					GameObject ctemp1 = ChipInCellDeFacto(cl2);
					if (ctemp1 != null && ctemp1.GetComponent<ChipBehaviour>().MoveContains(cl1))
					{
						curchip.GetComponent<ChipBehaviour>().MoveAfter = ctemp1;
					}
					else 
					{
						curchip.GetComponent<ChipBehaviour>().MoveAfter = ctemp;
					}
				}
				if (col < colmove && curchip.GetComponent<ChipBehaviour>().MoveAfter == null)
				{
					int cr1 = CellDownRight (ncell);
					int cr2 = CellRight (ncell);
					GameObject ctemp = ChipInCellDeFacto(cr1);
					GameObject ctemp1 = ChipInCellDeFacto(cr2);
					if (ctemp1 != null && ctemp1.GetComponent<ChipBehaviour>().MoveContains(cr1))
					{
						curchip.GetComponent<ChipBehaviour>().MoveAfter = ctemp1;
					}
					else {
						curchip.GetComponent<ChipBehaviour>().MoveAfter = ctemp;
					}
				}
			}
		}
		else 
		{
			curchip.GetComponent<ChipBehaviour>().MoveAfter = prevchip;
		}
	}
	
	/// <summary>
	/// Collects the chips whose queued path includes curchip's last target cell, sorts them with
	/// ChipFloatDesc's ordering, and takes the first one with a lower MoveOrder as leader if none
	/// is set yet.
	/// </summary>
	public void SetChipMoveAfterStartFall(GameObject curchip)
	{
		List<ChipFloatDesc> cfd = new List<ChipFloatDesc>();
		if (curchip.GetComponent<ChipBehaviour>().MoveCount > 0) 
		{
			int lcm = curchip.GetComponent<ChipBehaviour>().LastCellMove;
			for (int i = 0; i < cells.Length; i++) 
			{
				GameObject chip = cells[i].curObjLayers[1];
				if (chip != null && chip.GetComponent<ChipBehaviour>().IsNodeCellMove(lcm)) 
				{
					cfd.Add(new ChipFloatDesc(i,chip.GetComponent<ChipBehaviour>().MoveOrder));
				}
			}
			cfd.Sort();
			foreach (ChipFloatDesc ch in cfd) 
			{
				int curorder = curchip.GetComponent<ChipBehaviour>().MoveOrder;
				int chiporder = cells[ch.cell].curObjLayers[1].GetComponent<ChipBehaviour>().MoveOrder;
				if (chiporder < curorder && curchip.GetComponent<ChipBehaviour>().MoveAfter == null) 
				{
					curchip.GetComponent<ChipBehaviour>().MoveAfter = cells[ch.cell].curObjLayers[1];
				}
			}
		}
	}
	
	/// <summary>
	/// True when any task's ChipTask has this subtype.
	/// </summary>
	public bool SubtypeInTasks(int subtype)
	{
		for (int i = 0; i < tasks.Length; i++) 
		{
			if (subtype == tasks[i].task.GetComponent<ChipTask>().subtypeChip) 
			{
				return true;
			}
		}
		return false;
	}
	
	public bool ExistSimpleInTasks()
	{
		for (int i = 0; i < tasks.Length; i++) 
		{
			if (tasks[i].task.GetComponent<ChipTask>().typeChip == TypeChip.ChipSimple) 
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the index of the last task matching both type and subtype, or -1 if none matches.
	/// </summary>
	public int ChipInTasks(TypeChip type, int subtypeChip)
	{
		int j = -1;
		for (int i = 0; i < tasks.Length; i++) 
		{
			if (subtypeChip == tasks[i].task.GetComponent<ChipTask>().subtypeChip && type == tasks[i].task.GetComponent<ChipTask>().typeChip) 
			{
				j = i;
			}
		}
		return j;
	}
	
	/// <summary>
	/// Instantiates each configured wall at the point Base.GetMiddleCoord gives for its two cells,
	/// at zLayer(2) - 0.05 like the chips mask. The tiles must already exist.
	/// </summary>
	void FillWalls()
	{
		for(int i = 0; i < walls.Length; i++) 
		{
			if (walls[i].wall != null)
			{
				float px = Base.GetMiddleCoord(CellX(walls[i].cell1), CellX(walls[i].cell2));
				float py = Base.GetMiddleCoord(CellY(walls[i].cell1), CellY(walls[i].cell2));
				Vector3 wxy = new Vector3(px,py,Base.zLayer(2) - 0.05f);
				walls[i].wallcur = Instantiate(walls[i].wall,wxy,Quaternion.identity) as GameObject;
				walls[i].wallcur.transform.parent = this.gameObject.transform;
			}
		}
	}
	
	/// <summary>
	/// The order of the two cells does not matter. Only instantiated walls count, so no wall blocks
	/// anything before FillWalls or after ClearWalls.
	/// </summary>
	bool IsWallExists(int cell1, int cell2)
	{
		for (int i = 0; i < walls.Length; i++)
		{
			if ((walls[i].cell1 == cell1 && walls[i].cell2 == cell2) || (walls[i].cell1 == cell2 && walls[i].cell2 == cell1))
			{
				if (walls[i].wallcur != null) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Callers pass the landing cell and the direction back toward the origin. A vertical step is
	/// blocked by a wall on that edge. A diagonal step from cell_start to cd, with side cell c1 and
	/// vertical cell c2, is blocked only by two walls: both around cell_start, both around cd, or
	/// two in a straight line across the path (start|c1 with c2|cd, or start|c2 with c1|cd). A
	/// single wall never blocks a diagonal.
	/// </summary>
	bool PossibleMoveWall(int cell_start, CellDirect direct)
	{
		if (direct == CellDirect.CellDown && IsWallExists(cell_start, CellDown(cell_start))) 
		{
			return false;
		}
		if (direct == CellDirect.CellUp && IsWallExists(cell_start, CellUp(cell_start))) 
		{
			return false;
		}
		if (direct != CellDirect.CellDown && direct != CellDirect.CellUp)
		{
			int c1 = -1; int c2 = -1; int cd = -1;
			if (direct == CellDirect.CellDownLeft)
			{
				c1 = CellLeft(cell_start); c2 = CellDown(cell_start); cd = CellDownLeft(cell_start);
			}
			if (direct == CellDirect.CellUpLeft)
			{
				c1 = CellLeft(cell_start); c2 = CellUp(cell_start); cd = CellUpLeft(cell_start);
			} 
			if (direct == CellDirect.CellDownRight)
			{
				c1 = CellRight(cell_start); c2 = CellDown(cell_start); cd = CellDownRight(cell_start);
			} 
			if (direct == CellDirect.CellUpRight)
			{
				c1 = CellRight(cell_start); c2 = CellUp(cell_start); cd = CellUpRight(cell_start);
			}
			if (IsWallExists(cell_start,c2) && IsWallExists(cell_start,c1) || 
			    IsWallExists(c1,cd) && IsWallExists(cd,c2) ||
			    IsWallExists(cell_start,c1) && IsWallExists(c2,cd) ||
			    IsWallExists(cell_start,c2) && IsWallExists(c1,cd)) 
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns the index of the last wall whose instance is the given object, or -1.
	/// </summary>
	public int GetNumWall(GameObject wall)
	{
		int i = -1;
		for (int k = 0; k < walls.Length; k++) 
		{
			if (walls[k].wallcur == wall) 
			{
				i = k;
			}
		}
		return i;
	}
	
	/// <summary>
	/// Destroys every wall instance immediately and drops the reference, which switches the wall
	/// off for IsWallExists.
	/// </summary>
	void ClearWalls()
	{
		for(int i = 0; i < walls.Length; i++) 
		{
			DestroyImmediate(walls[i].wallcur);
			walls[i].wallcur = null;
		}
	}
	
	/// <summary>
	/// Fires every cannon chip on the board; this runs only at the end of a turn that had a
	/// combination.
	/// </summary>
	void ShotCannons()
	{
		foreach (Cell ch in cells) 
		{
            GameObject chip = ch.curObjLayers[1];
            if (chip != null)
            {
                if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipCannon) 
                {
                    chip.GetComponent<ChipCannon>().Shot();
                }
            }
        }
	}

	/// <summary>
	/// Grows stones after a turn. If a combination was made and breakStone is not set, candidates
	/// are the neighbours of every stone that hold a movable chip with a positive subtype, or that
	/// are empty Normal cells. One candidate, picked at random, is replaced by a new stone.
	/// Otherwise breakStone is cleared, so the flag suppresses growth for one turn only.
	/// </summary>
	void CreateStone() 
	{
		cellsstone.Clear();
		if (!breakStone && typecombo != string.Empty)
		{
			for (int ind = 0; ind < cells.Length; ind++) 
			{
                GameObject chip = cells[ind].curObjLayers[1];
                if (chip != null) 
				{
					if (chip.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipStone) 
					{
                        AddCellStone(CellUp(ind));
                        AddCellStone(CellDown(ind));
                        AddCellStone(CellLeft(ind));
                        AddCellStone(CellRight(ind));
                        AddCellStone(CellUpLeft(ind));
                        AddCellStone(CellUpRight(ind));
                        AddCellStone(CellDownLeft(ind));
                        AddCellStone(CellDownRight(ind));	
					}
				}
			}			
			if (cellsstone.Count > 0)
			{
                int cell = cellsstone[Random.Range(0, cellsstone.Count)];
                GameObject chip = cells[cell].curObjLayers[1];
				if (chip != null)
				{
					Destroy(chip);
				}
				CreateChip(cell, gamecontroller.stone, 0);
			}
		}
		else 
		{
			breakStone = false;
		}
	}
	
	/// <summary>
	/// Accepts -1 and ignores duplicates, so all eight neighbour lookups of each stone can be
	/// passed in directly.
	/// </summary>
	void AddCellStone(int cell)
	{
        GameObject chip = null;
		if (cell >= 0) {
			chip = cells[cell].curObjLayers[1];
			if (chip != null) {
				if (chip.GetComponent<ChipBehaviour>().SubtypeChip > 0 && isMovableChip(cell) && !cellsstone.Contains(cell))
				{
					cellsstone.Add(cell);
				}			
			}
			else 
			{
				if (cells[cell].stateCell == Cell.fieldEnum.Normal && !cellsstone.Contains(cell))
				{
					cellsstone.Add(cell);
				}
			}
		}
	}
	
    /// <summary>
    /// Seconds spent in WaitUser since the last hint or StopHint.
    /// </summary>
    int hintcount = 0;
	/// <summary>
	/// Called once per second. After four seconds in WaitUser with a known match, it picks one
	/// CombinationMatch at random, keeping it until hint is cleared, and plays the hint on its
	/// chips. It then restarts the count, so the hint repeats every four seconds.
	/// </summary>
	void CheckHint()
	{
		if (Base.GamePhase == Phases.WaitUser)
		{
            hintcount++;
        }
        if (combinationsmatch.Count > 0 && hintcount == 4 && Base.GamePhase == Phases.WaitUser)
        {
			if (hint.Count == 0)
			{
                CombinationMatch comb = combinationsmatch[Random.Range(0, combinationsmatch.Count)];
				foreach (int ch in comb.cells) 
				{
					hint.Add(cells[ch].curObjLayers[1]);
				}
			}
			foreach (GameObject ch in hint) 
			{
				if (ch != null) 
				{
					ch.GetComponent<ChipBehaviour>().PlayHint();
				}
			}
			hintcount = 0;
		}
	}
	
	/// <summary>
	/// Called when a chain is released. The hint animation stops, and the next board chooses a new
	/// hint.
	/// </summary>
	void StopHint()
	{
		foreach (GameObject ch in hint) 
		{
			if (ch != null)
			{
				ch.GetComponent<ChipBehaviour>().StopHint();
			}
		}
		hint.Clear();
		hintcount = 0;
	}
}
