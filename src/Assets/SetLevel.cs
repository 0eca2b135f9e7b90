/*
 * Keeps the static board and round state for a 9 by 9 grid of gems and chips, where cells are
 * numbered 1 to 81 and 0 means "no cell". setColumnsRowsCords builds the grid map and the
 * world-coordinate tables, and RoundInit calls it, so RoundInit must run before any cell or
 * coordinate lookup. Per-cell arrays hold chip id, gem type, type history, destroy flag, movement
 * and state. Sets of pending cells live in lists; several of their check methods remove the cell
 * they report. Dictionaries and parallel lists track chip movement. The rest covers task slots,
 * moves, score, mouse or touch input and sound.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class SetLevel {
	/// <summary>
	/// World X of columns 1 to 9, stored at index col-1, running from -2.8 to 2.8 in steps of 0.7.
	/// </summary>
	static List<float> tc = new List<float>(); //track coords columns 9
	/// <summary>
	/// World Y of rows 1 to 9, stored at index row-1, running from -3.3 up to 2.3, so row 1 is the
	/// bottom row of the board.
	/// </summary>
	static List<float> tr = new List<float>(); //track coords rows 9
	/// <summary>
	/// Holds no duplicates, because addCd ignores a cell already present; getCd reads it by
	/// position.
	/// </summary>
	static List<int> cd = new List<int>(); //cells in delete
	static List<int> cdtemp = new List<int>(); //cells in delete temp
	static List<int> crystal = new List<int>(); //cells with crystals
	static List<int> cwood = new List<int>(); //cells with wood
	static List<int> cwoodchange = new List<int>(); //cells with wood to change
	static List<int> cbamboo = new List<int>(); //cells with bamboo
	static List<int> cbamboochange = new List<int>(); //cells with bamboo to change
	/// <summary>
	/// checkInCcros removes the cell it reports, and hard, box, voodoo and ice are drained the same
	/// way by their check methods, so each check answers 1 only once per add.
	/// </summary>
	static List<int> ccros = new List<int>(); //cells with cros
	static List<int> hard = new List<int>(); //cells with hards
	static List<int> box = new List<int>(); //cells with boxes
	static List<int> voodoo = new List<int>(); //cells with voodoo
	/// <summary>
	/// Runs parallel to voodoo: voodoocellto[k] is the target for voodoo[k], so both lists must
	/// always be added to and removed from at the same index.
	/// </summary>
	static List<int> voodoocellto = new List<int>(); //target cells for voodoo
	static List<int> bonus = new List<int>(); //cells with gems bonus
	static List<int> wrap = new List<int>(); //cells with gems bonus wrap
	static List<int> ice = new List<int>(); //cells with ice
	/// <summary>
	/// m[row, col] gives the cell number, (row-1)*9+col for rows and columns 1 to 9; row 0 and
	/// column 0 hold copies of neighbouring numbers, so lookups skip them.
	/// </summary>
	static int[,] m = new int[10, 10];
	/// <summary>
	/// Cell state indexed by cell number; freeCellDown treats state 1 as a cell a chip may fall
	/// into.
	/// </summary>
	static int[] ca = new int[100];
	static int[] gemc = new int[100]; //gem in cell
	static int[] gemt = new int[100]; //gem type in cell
	static int[] gemthist = new int[100]; //gem type history in cell
	static int[] gemd = new int[100]; //gem destroy in cell
	static int[] gemm = new int[100]; //state movements gem in cell
	/// <summary>
	/// cc and cr are filled by setColumnsRowsCords, so cell 11 has cc 2 and cr 2.
	/// </summary>
	static int[] cc = new int[100]; //numer of columns
	static int[] cr = new int[100]; //numer of rows
	static int[] ep = new int[10];
	static int[] op = new int[10];
	/// <summary>
	/// Task slots 1 to 4, with index 0 unused: tasktype is the goal kind, tasknum the target count
	/// and tasknumcur the progress so far.
	/// </summary>
	static int[] tasktype = new int[5];
	static int[] tasknum = new int[5];
	static int[] tasknumcur = new int[5];
	/// <summary>
	/// Indexed by round number; moves[round] is the move budget that getMoves and initMovesCur
	/// read.
	/// </summary>
	static int[] gridstar1 = new int[150];
	static int[] gridstar2 = new int[150];
	static int[] gridstar3 = new int[150];
	static int[] moves = new int[150];
	/// <summary>
	/// Mouse samples for the editor path only: [0] is the newest position, [1] the previous one,
	/// and 0f marks an empty slot.
	/// </summary>
	static float[] deltaPX = new float[2];
	static float[] deltaPY = new float[2];
	/// <summary>
	/// Slots 1 to 9 hold the gem types randomChips may pick; a 0 entry means the slot is not
	/// offered.
	/// </summary>
	static int[] chips = new int[10];
	
	static int[] tic = new int[100]; //state ice under chips in cell
	static int[] rb = new int[100]; //state right border bamboo in cells
	static int[] lb = new int[100]; //state left border bamboo in cells
	static int[] ub = new int[100]; //state up border bamboo in cells
	static int[] db = new int[100]; //state down border bamboo in cells
	
	/// <summary>
	/// Maps chip id to a movement state; ids that are absent read as 0 in getChipMoveState.
	/// </summary>
	static Dictionary<int, int> ChipsMoveState = new Dictionary<int, int>();
	/// <summary>
	/// Maps chip id to a cell; getChipCell removes the entry it returns.
	/// </summary>
	static Dictionary<int, int> ChipsCell = new Dictionary<int, int>();
	/// <summary>
	/// ChipID and ChipToCell are parallel: entry i says chip ChipID[i] is headed for cell
	/// ChipToCell[i].
	/// </summary>
	static List<int> ChipID = new List<int>();
	static List<int> ChipToCell = new List<int>();
	
	/// <summary>
	/// The arrays of 100 and m[10,10] fit these 9 rows, 9 columns and 81 cells plus an unused index
	/// 0.
	/// </summary>
	static int countRows      	= 9;
	static int countColumns   	= 9;
	static int countCells		= 81;
	
	static int movesCur;
	static int scoreCur;
	/// <summary>
	/// Chosen by setWrapCell and read by getWrapCell.
	/// </summary>
	static int wrapCell = 0;
	
	public static void addCd(int cell)
	{
		if (!cd.Contains(cell))
		{
			cd.Add(cell);
		}
	}
	
	public static int countCd()
	{
		return cd.Count;
	}
	/// <summary>
	/// Returns cd[ind] when ind lies between 0 and countCd()-1 and 0 otherwise, so 0 also means "no
	/// entry".
	/// </summary>
	public static int getCd(int ind)
	{
		int rescell = 0;
		
		for (int i=0; i < cd.Count; i++)
		{
			if (i == ind)
			{
				rescell = cd[ind];
			}
		}
		return rescell;
	}
	
	public static void clearCd()
	{
		cd.Clear();
	}
	
	public static void removeCd(int cell)
	{
		cd.Remove(cell);
	}
	
	public static int checkInCd(int cell)
	{
		int res = 0;
		if (cd.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	public static void addCdtemp(int cell)
	{
		// Cell 0 is refused because getCellRC returns 0 for positions off the board.
		if (!cdtemp.Contains(cell) && cell != 0)
		{
			cdtemp.Add(cell);
		}
	}
	
	public static int countCdtemp()
	{
		return cdtemp.Count;
	}
	public static int getCdtemp(int ind)
	{
		int rescell = 0;
		
		for (int i=0; i < cdtemp.Count; i++)
		{
			if (i == ind)
			{
				rescell = cdtemp[ind];
			}
		}
		return rescell;
	}
	
	public static void clearCdtemp()
	{
		cdtemp.Clear();
	}
	
	public static void removeCdtemp(int cell)
	{
		cdtemp.Remove(cell);
	}
	
	public static int checkInCdtemp(int cell)
	{
		int res = 0;
		if (cdtemp.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	
	public static void addCrystal(int cell)
	{
		if (!crystal.Contains(cell))
		{
			crystal.Add(cell);
		}
	}
	public static int checkInCrystal(int cell)
	{
		int res = 0;
		if (crystal.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	public static void addWood(int cell)
	{
		if (!cwood.Contains(cell))
		{
			cwood.Add(cell);
		}
	}
	
	public static int checkInWood(int cell)
	{
		int res = 0;
		if (cwood.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	public static void deleteWood(int cell)
	{
		if (cwood.Contains(cell))
		{
			cwood.Remove(cell);
		}
	}
	
	public static void addWoodChange(int cell)
	{
		if (!cwoodchange.Contains(cell))
		{
			cwoodchange.Add(cell);
		}
	}
	
	public static int checkWoodChange(int cell)
	{
		int res = 0;
		if (cwoodchange.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	public static void deleteWoodChange(int cell)
	{
		if (cwoodchange.Contains(cell))
		{
			cwoodchange.Remove(cell);
		}
	}
	
	public static void addBamboo(int cell)
	{
		if (!cbamboo.Contains(cell))
		{
			cbamboo.Add(cell);
		}
	}
	
	public static int checkInBamboo(int cell)
	{
		int res = 0;
		if (cbamboo.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	public static void deleteBamboo(int cell)
	{
		if (cbamboo.Contains(cell))
		{
			cbamboo.Remove(cell);
		}
	}
	
	public static void addBambooChange(int cell)
	{
		if (!cbamboochange.Contains(cell))
		{
			cbamboochange.Add(cell);
		}
	}
	
	public static int checkBambooChange(int cell)
	{
		int res = 0;
		if (cbamboochange.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	public static void deleteBambooChange(int cell)
	{
		if (cbamboochange.Contains(cell))
		{
			cbamboochange.Remove(cell);
		}
	}
	
	public static void addCcros(int cell)
	{
		if (!ccros.Contains(cell))
		{
			ccros.Add(cell);
		}
	}
	/// <summary>
	/// Tests and consumes in one step: the first call for a listed cell returns 1 and removes it,
	/// so a second call returns 0 until addCcros adds it again.
	/// </summary>
	public static int checkInCcros(int cell)
	{
		int res = 0;
		if (ccros.Contains(cell))
		{
			res = 1;
			ccros.Remove(cell);
		}
		return res;
	}
	
	/// <summary>
	/// The scan keeps hard free of duplicates, as Contains does in the other add methods.
	/// </summary>
	public static void addHardChange(int cell)
	{
		int curr = 0;
		for (int i=0; i < hard.Count; i++)
		{
			if (hard[i] == cell)
			{
				curr = 1;
			}
		}
		
		if (curr == 0)
		{
			hard.Add(cell);
		}
	}
	
	/// <summary>
	/// Returns 1 and removes the cell when it is listed; otherwise returns 0 and leaves the list as
	/// it is.
	/// </summary>
	public static int checkHardChange(int cell)
	{
		int res = 0;
		for (int i=0; i < hard.Count; i++)
		{
			if (hard[i] == cell)
			{
				res = 1;
			}
		}
		
		if (res == 1)
		{
			hard.Remove(cell);
		}
		return res;		
	}
		
	/// <summary>
	/// Only the first target given for a source cell is kept; later calls with the same cell_cur
	/// are ignored until checkVoodooChange consumes the pair.
	/// </summary>
	public static void addVoodooChange(int cell_cur, int cell_to)
	{
		if (!voodoo.Contains(cell_cur))
		{
			voodoo.Add(cell_cur);
			voodoocellto.Add(cell_to);
		}
	}
	
	/// <summary>
	/// Returns the target recorded for cell_cur and removes the pair at the same index k, which
	/// keeps both lists aligned. Sources are unique, so at most one pair matches; with no match the
	/// result is 0. Example: after addVoodooChange(12, 40), the first call with 12 returns 40 and
	/// the second returns 0.
	/// </summary>
	public static int checkVoodooChange(int cell_cur)
	{
		int res = 0;
		for (int k=0; k < voodoo.Count; k++)
		{
			if (voodoo[k] == cell_cur)
			{
				res = voodoocellto[k];
				voodoo.Remove(cell_cur);
				voodoocellto.RemoveAt(k);
			}
		}

		return res;		
	}
	
	public static void addBoxChange(int cell)
	{
		if (!box.Contains(cell))
		{
			box.Add(cell);
		}
	}
	
	/// <summary>
	/// Consumes like checkHardChange: 1 plus removal when the cell is listed, 0 otherwise.
	/// </summary>
	public static int checkBoxChange(int cell)
	{
		int res = 0;
		for (int i=0; i < box.Count; i++)
		{
			if (box[i] == cell)
			{
				res = 1;
			}
		}
		
		if (res == 1)
		{
			box.Remove(cell);
		}
		return res;		
	}

	public static void addIceChange(int cell)
	{
		int curr = 0;
		for (int i=0; i < ice.Count; i++)
		{
			if (ice[i] == cell)
			{
				curr = 1;
			}
		}
		
		if (curr == 0)
		{
			ice.Add(cell);
		}
	}
	
	/// <summary>
	/// Returns 1 once for a cell added by addIceChange, then forgets it.
	/// </summary>
	public static int checkIceChange(int cell)
	{
		int res = 0;
		for (int i=0; i < ice.Count; i++)
		{
			if (ice[i] == cell)
			{
				res = 1;
			}
		}
		
		if (res == 1)
		{
			ice.Remove(cell);
		}
		return res;		
	}

	public static void setScoreCur(int score)
	{
		scoreCur = score;
	}
	
	public static int getScoreCur()
	{
		return scoreCur;
	}
	
	/// <summary>
	/// Fills tc and tr, then numbers the grid. k starts at 1 and only advances after a cell with
	/// row and column both above 0. So m[1,1] is 1, m[1,9] is 9 and m[2,1] is 10, while the row-0
	/// and column-0 entries take whatever k is at that moment.
	/// </summary>
	public static void setColumnsRowsCords()
	{
		tc.Add(-2.8f);
		tc.Add(-2.1f);
		tc.Add(-1.4f);
		tc.Add(-0.7f);
		tc.Add(0f);
		tc.Add(0.7f);
		tc.Add(1.4f);
		tc.Add(2.1f);
		tc.Add(2.8f);
		
		tr.Add(-3.3f);
		tr.Add(-2.6f);
		tr.Add(-1.9f);
		tr.Add(-1.2f);
		tr.Add(-0.5f);
		tr.Add(0.2f);
		tr.Add(0.9f);
		tr.Add(1.6f);
		tr.Add(2.3f);
		
		int k = 1;
		
		for (int r = 0;r <= countRows;r ++)
		{
			for (int c = 0;c <= countColumns;c ++)
			{
				// For cells on row 0 or column 0 these writes are overwritten later by the real
				// cell, because the c>0 write for the same k comes afterwards.
				m[r,c] = k;
				cc[k] = c; //set numer col
				cr[k] = r; //set numer row
				if (c > 0 && r > 0) 
				{
					k++;
				}
			}
		}
		
	}

	/// <summary>
	/// Needs exact float equality with a tc or tr entry; if either coordinate misses, row or col
	/// stays 0 and getCellRC returns 0. Example: x -2.1 and y -2.6 give col 2 and row 2, which is
	/// cell 11.
	/// </summary>
	public static int getCellXY(float x, float y)
	{
		int col = 0;
		int row = 0;
		int rescell = 0;
		
		for (int i=0; i < countColumns ; i++)
		{
			if (tc[i] == x)
			{
				col=i+1;
			}
		}
		for (int j=0; j < countRows ; j++)
		{
			if (tr[j] == y)
			{
				row=j+1;
			}
		}
		rescell = getCellRC(row, col);
		
		return rescell;
	}
	
	public static float getColumnX(int ind)
	{ 
		// Expects a column from 1 to 9 and reads tc at ind-1.
		return tc[ind-1];
	}
	
	public static float getRowY(int ind)
	{
		float indr = 0f;
		// Row 0 maps to 0f instead of indexing tr.
		if (ind == 0)
		{
			indr =  0f;
		}else{
			indr =  tr[ind-1];
		}
		return indr;
	}
	
	/// <summary>
	/// Off-board positions give 0; row 2, column 3 gives m[2,3], which is 12.
	/// </summary>
	public static int getCellRC(int r, int c)
	{
		int reses = 0;
		if (r < 1 || r > countRows || c < 1 || c > countColumns)
		{
			reses = 0;
		}else{
			reses = m[r, c];
		}
		return reses;
	}
	
	public static float getCellX(int cell)
	{
		float r = 0f;
		for (int rn = 0;rn <= countRows;rn ++)
		{
			for (int cn = 0;cn <= countColumns;cn ++)
			{
				// The cn>0 and rn>0 test skips the border entries that repeat cell numbers. break
				// leaves only the inner loop, but each real cell appears once, so the result is
				// the same.
				if (m[rn,cn] == cell && cn > 0 && rn > 0)
				{
					r = getColumnX(cn);
					break;
				}
			}
		}
		return r;
	}
	
	public static float getCellY(int cell)
	{
		float r = 0f;
		for (int rn = 0;rn <= countRows;rn ++)
		{
			for (int cn = 0;cn <= countColumns;cn ++)
			{
				if (m[rn,cn] == cell && cn > 0 && rn > 0)
				{
					r = getRowY(rn);
					break;
				}
			}
		}
		return r;
	}
	
	/// <summary>
	/// Cell 0 reads as state 0 without touching ca.
	/// </summary>
	public static int getCellState(int cell)
	{
		int res = 0;
		if (cell != 0)
		{
			res = ca[cell];
		}
		return res;
	}
	
	public static void setCellState(int cell, int state)
	{
		ca[cell] = state;
	}
	
	public static int getCellColumn(int cell)
	{
		return cc[cell];
	}
	
	public static int getCellRow(int cell)
	{
		return cr[cell];
	}

	
	/// <summary>
	/// Inserts a new chip or overwrites the cell of a known one.
	/// </summary>
	public static void setChipCell(int idchip, int cell)
	{
		if (!ChipsCell.ContainsKey(idchip))
		{
			ChipsCell.Add(idchip, cell);
		}else{
			ChipsCell[idchip] = cell;
		}
	}
	
	/// <summary>
	/// Reads and removes in one step, so a second call for the same chip returns 0 until
	/// setChipCell runs again.
	/// </summary>
	public static int getChipCell(int idchip)
	{
		int cell;
		if (ChipsCell.ContainsKey(idchip))
		{
			cell = ChipsCell[idchip];
			ChipsCell.Remove(idchip);
		}else{
			cell = 0;
		}
		return cell;
	}

	
	public static void setChipMoveState(int idchip, int state)
	{
		if (!ChipsMoveState.ContainsKey(idchip))
		{
			ChipsMoveState.Add(idchip, state);
		}else{
			ChipsMoveState[idchip] = state;
		}
	}
	
	/// <summary>
	/// The keys are copied into a list first, so the dictionary is never written while its own key
	/// collection is being enumerated.
	/// </summary>
	public static void setChipsMoveStateAll (int state)
	{
		int count = ChipsMoveState.Count;
		List<int> idchips = new List<int>(ChipsMoveState.Keys);
		for (int i = 0;i < count; i++)
		{
			ChipsMoveState[idchips[i]] = state;
		}
	}
	
	public static int getChipMoveState(int idchip)
	{
		int state;
		if (ChipsMoveState.ContainsKey(idchip))
		{
			state = ChipsMoveState[idchip];
		}else{
			state = 0;
		}
		return state;
	}
	
	public static void clearLists()
	{
		ChipsMoveState.Clear();
	}
	
	public void removeChipMoveState(int idchip)
	{
		ChipsMoveState.Remove(idchip);
	}

	/// <summary>
	/// Appends without checking for an existing entry, so one chip can queue several target cells,
	/// and getChipMoveToCell serves them in insertion order.
	/// </summary>
	public static void addChipsMove(int idchip, int cell, int direct)
	{
		ChipID.Add(idchip);
		ChipToCell.Add(cell);
	}
	
	/// <summary>
	/// Only tests for the chip; unlike getChipMoveToCell it removes nothing.
	/// </summary>
	public static int checkChipMoveToCell(int idchip)
	{
		int res = 0;
		if (ChipID.Contains(idchip))
		{
			res = 1;
		}
		return res;
	}
	
	/// <summary>
	/// Returns the earliest queued target for the chip and removes that entry from both parallel
	/// lists at the same index; 0 when the chip has no entry.
	/// </summary>
	public static int getChipMoveToCell(int idchip)
	{
		int chipcell = 0;
		if (ChipID.Count > 0)
		{
			for (int i = 0; i < ChipID.Count; i++)
			{
				if (ChipID[i] == idchip)
				{
					chipcell = ChipToCell[i];
					ChipID.RemoveAt(i);
					ChipToCell.RemoveAt(i);
					break;
				}			
			}
		}
		
		return chipcell;
	}
	
	/// <summary>
	/// Rebuilds coordinates, zeroes task slots 1 to 4 and chip slots 1 to 6, and sets walls. It
	/// then clears the obstacle and voodoo lists, resets task progress, loads grids and moves, and
	/// zeroes moves and score. Lists not named here, such as ice, ccros, bonus, wrap, cd and
	/// cdtemp, keep their contents across this call.
	/// </summary>
	public static void RoundInit(int round)
	{
		setColumnsRowsCords();

		tasktype[1] = 0;
		tasktype[2] = 0;
		tasktype[3] = 0;
		tasktype[4] = 0;
		
		tasknum[1] = 0;
		tasknum[2] = 0;
		tasknum[3] = 0;
		tasknum[4] = 0;
		chips[1] = 0;
		chips[2] = 0;
		chips[3] = 0;
		chips[4] = 0;
		chips[5] = 0;
		chips[6] = 0;

		initWalls();
		crystal.Clear();
		cwood.Clear();
		cwoodchange.Clear();
		cbamboo.Clear();
		cbamboochange.Clear();
		voodoo.Clear();
		voodoocellto.Clear();
		box.Clear();
		hard.Clear();
		
		initTaskNumCur();
		setGridsAndMoves();
		// Moves left start at 0 here; initMovesCur loads the round's budget from moves.
		movesCur = 0; 
		setScoreCur(0);
		// clearLists empties only ChipsMoveState.
		clearLists();
	}
	
	public static void addWrap(int cell)
	{
		wrap.Add(cell);
	}

	/// <summary>
	/// Picks the first wrap cell whose gem type differs from its saved history, and falls back to
	/// wrap[0] when none has changed. wrap must hold at least one cell, or the fallback index
	/// throws.
	/// </summary>
	public static void setWrapCell()
	{
		int rescell = 0;
		int hist = 0;
		int now = 0;
		
		for (int i=0; i < wrap.Count; i++)
		{
			now = getGemt(wrap[i]);
			hist = getGemtHist(wrap[i]);
			if (now != hist)
			{
				wrapCell = wrap[i];
				rescell = 1;
				break;
			}
		}

		if (rescell == 0)
		{
			wrapCell = wrap[0];
		}

	}
	
	public static int getWrapCell()
	{
		return wrapCell;
	}
	
	public static void removeWrapCell(int cell)
	{
		wrap.Remove(cell);
	}
	
	public static int checkFinishWrap()
	{
		int res = 0;
		if (wrap.Count == 0)
		{
			res = 1;
		}
		return res;
	}
	
	/// <summary>
	/// Sets movement state 2 on the chip found in each wrap cell through gemc.
	/// </summary>
	public static void WrapDo()
	{
		
		for (int i=0; i < wrap.Count ; i++)
		{	
			int idChip = getNumInCell(wrap[i]);
			setChipMoveState(idChip, 2);
		}
	}

	
	public static int inGemBonus(int cell)
	{
		int res = 0;
		if (bonus.Contains(cell))
		{
			res = 1;
		}
		return res;
	}
	
	public static void addGemBonus(int cell)
	{
		if (!bonus.Contains(cell))
		{
			bonus.Add(cell);
		}
	}

	public static void clearGemBonus()
	{
		bonus.Clear();
	}
	
	/// <summary>
	/// Copies gem types of cells 1 to 81 into gemthist, so a later setWrapCell compares against
	/// this snapshot.
	/// </summary>
	public static void saveGemtHistory()
	{
		for (int i=1; i <= countCells; i++)
		{
			gemthist[i] = gemt[i];
		}
	}
	
	public static void setGemtHist(int cell, int num)
	{
		gemthist[cell] = num;
	}
	
	public static int getGemtHist(int cell)
	{
		return gemthist[cell];
	}
	
	public static void setGemc(int cell, int num)
	{
		gemc[cell] = num;
	}
	
	//base id number chips by cells
	public static int getNumInCell(int cell)
	{
		return gemc[cell];
	}
	
	/// <summary>
	/// Scans all 100 entries, and the last match wins; 0 when no cell holds num. Example: with chip
	/// 57 in cell 12, the result is 12.
	/// </summary>
	public static int getCellInNum(int num)
	{
		int cell = 0;
		if (gemc.Length > 0)
		{
			for (int i=0; i < gemc.Length; i++)
			{
				if (gemc[i] == num)
				{
					cell = i;
				}
			}
		}
		return cell;
	}
	
	/// <summary>
	/// Only a destroy value of exactly 1 counts; any other value gives 0.
	/// </summary>
	public static int checkInGemd(int cell)
	{
		int res = 0;
		if (gemd[cell] == 1)
		{
			res = 1;
		}
		return res;
	}
	
	public static void setGemd(int cell, int num)
	{
		gemd[cell] = num;
	}
	
	public static int getGemd(int cell)
	{
		int res = 0;
		if (cell == 0)
		{
			res = 0;
		}else{
			res = gemd[cell];
		}
		return res;
	}
	
	/// <summary>
	/// History is only updated when the cell already had a non-zero type. Example: a cell with type
	/// 3 set to 5 records history 3. Setting it to 0 records 5. Setting it to 2 afterwards keeps
	/// history 5.
	/// </summary>
	public static void setGemt(int cell, int type)
	{
		if (gemt[cell] != 0)
		{
			gemthist[cell] = gemt[cell];
		}
		gemt[cell] = type;
	}

	public static int getGemt(int cell)
	{
		int res = 0;
		if (cell == 0)
		{
			res = 0;
		}else{
			res = gemt[cell];
		}
		return res;
	}
	
	public static void setGemm(int cell, int type)
	{
		gemm[cell] = type;
	}

	public static int getGemm(int cell)
	{
		int res = 0;
		if (cell == 0)
		{
			res = 0;
		}else{
			res = gemm[cell];
		}
		return res;
	}
	
	//get type chips from name chips
	public static int chipType(string name)
	{
		// Every test runs, so when a name contains two keys the later test decides; no match gives
		// 0. Types 1 to 6 are chips, 7 to 12 bombs, 13 to 18 hdin, 19 to 24 vdin and 25 to 31
		// obstacles. Example: "bomb_green(Clone)" gives 9.
		int typ = 0;
		if (name.Contains("chips_orange")){typ = 1;}
		if (name.Contains("chips_yellow")){typ = 2;}
		if (name.Contains("chips_green")){typ = 3;}
		if (name.Contains("chips_violet")){typ = 4;}
		if (name.Contains("chips_red")){typ = 5;}
		if (name.Contains("chips_blue")){typ = 6;}
		if (name.Contains("bomb_orange")){typ = 7;}
		if (name.Contains("bomb_yellow")){typ = 8;}
		if (name.Contains("bomb_green")){typ = 9;}
		if (name.Contains("bomb_violet")){typ = 10;}
		if (name.Contains("bomb_red")){typ = 11;}
		if (name.Contains("bomb_blue")){typ = 12;}
		if (name.Contains("hdin_orange")){typ = 13;}
		if (name.Contains("hdin_yellow")){typ = 14;}
		if (name.Contains("hdin_green")){typ = 15;}
		if (name.Contains("hdin_violet")){typ = 16;}
		if (name.Contains("hdin_red")){typ = 17;}
		if (name.Contains("hdin_blue")){typ = 18;}
		if (name.Contains("vdin_orange")){typ = 19;}
		if (name.Contains("vdin_yellow")){typ = 20;}
		if (name.Contains("vdin_green")){typ = 21;}
		if (name.Contains("vdin_violet")){typ = 22;}
		if (name.Contains("vdin_red")){typ = 23;}
		if (name.Contains("vdin_blue")){typ = 24;}
		if (name.Contains("crystal")){typ = 25;}
		if (name.Contains("wood")){typ = 26;}
		if (name.Contains("bamboo")){typ = 27;}
		if (name.Contains("hard_1")){typ = 28;}
		if (name.Contains("hard_2")){typ = 29;}
		if (name.Contains("hard_3")){typ = 30;}
		if (name.Contains("hard_4")){typ = 31;}


		return typ;
	}
	
	//from type get name
	public static string chipName(int typ)
	{
		// Inverse of chipType for 1 to 31; any other number gives an empty string.
		string chipname = string.Empty;
		if (typ == 1){chipname = "chips_orange";}
		if (typ == 2){chipname = "chips_yellow";}
		if (typ == 3){chipname = "chips_green";}
		if (typ == 4){chipname = "chips_violet";}
		if (typ == 5){chipname = "chips_red";}
		if (typ == 6){chipname = "chips_blue";}
		if (typ == 7){chipname = "bomb_orange";}
		if (typ == 8){chipname = "bomb_yellow";}
		if (typ == 9){chipname = "bomb_green";}
		if (typ == 10){chipname = "bomb_violet";}
		if (typ == 11){chipname = "bomb_red";}
		if (typ == 12){chipname = "bomb_blue";}
		if (typ == 13){chipname = "hdin_orange";}
		if (typ == 14){chipname = "hdin_yellow";}
		if (typ == 15){chipname = "hdin_green";}
		if (typ == 16){chipname = "hdin_violet";}
		if (typ == 17){chipname = "hdin_red";}
		if (typ == 18){chipname = "hdin_blue";}
		if (typ == 19){chipname = "vdin_orange";}
		if (typ == 20){chipname = "vdin_yellow";}
		if (typ == 21){chipname = "vdin_green";}
		if (typ == 22){chipname = "vdin_violet";}
		if (typ == 23){chipname = "vdin_red";}
		if (typ == 24){chipname = "vdin_blue";}
		if (typ == 25){chipname = "crystal";}
		if (typ == 26){chipname = "wood";}
		if (typ == 27){chipname = "bamboo";}
		if (typ == 28){chipname = "hard_1";}
		if (typ == 29){chipname = "hard_2";}
		if (typ == 30){chipname = "hard_3";}
		if (typ == 31){chipname = "hard_4";}
		return chipname;
	}
	
	/// <summary>
	/// When cellstart is 0 the chip's own cell is found through getCellInNum. It walks down the
	/// same column and returns the lowest cell reached, or 0 if it cannot move. Example: a chip in
	/// cell 39 (row 5, column 3) with rows 4 and 3 free and row 2 occupied returns cell 21.
	/// </summary>
	public static int freeCellDown(int instID, int cellstart)
	{
		int freecellDown = 0;
		int c,r;
		if (cellstart == 0)
		{
			c = getCellColumn(getCellInNum(instID));
			r = getCellRow(getCellInNum(instID));
			cellstart = getCellRC(r, c);
		}else{
			c = getCellColumn(cellstart);
			r = getCellRow(cellstart);			
		}
		freecellDown = cellstart;
		int tmpcell = 0; 
		for (int i = (r-1); i >= 1; i--)
		{ //down cell to free 
			tmpcell = getCellRC(i, c);
			// A cell below accepts the chip only if its state is 1, it holds no chip and it has no
			// up border; the first cell that fails ends the walk.
			if (getCellState(tmpcell) == 1 && getNumInCell(tmpcell) == 0 
				    && getUb(tmpcell) <= 0)
			{ //state + empty + without border
				freecellDown = tmpcell;
				// A down border on an accepted cell stops the fall there, after that cell is
				// taken.
				if (getDb(tmpcell) > 0)
				{   break; }
			}else{
				break;
			}
		}
		
		if (freecellDown == cellstart)
		{
			freecellDown = 0;
		}
		
		// A start cell with a down border cannot fall at all, whatever lies below.
		if (getDb(cellstart) > 0)
		{
			freecellDown = 0;
		}
		
		return freecellDown;
	}
	
	/// <summary>
	/// Counts task slots 1 to 4 with a non-zero target.
	/// </summary>
	public static int getTaskCount()
	{
		int res = 0;
		for (int i=1; i <= 4;i++)
		{
			if (tasknum[i] != 0)
			{
				res++;
			}
		}
		return res;
	}
	
	public static int getTaskType(int numb)
	{
		return tasktype[numb];
	}
	
	public static int getTaskNum(int numb)
	{
		return tasknum[numb];
	}
	
	/// <summary>
	/// Adds one to the progress counter of slot numb.
	/// </summary>
	public static void setTaskNumCur(int numb)
	{
		int res = tasknumcur[numb]; 
		tasknumcur[numb] = tasknumcur[numb] + 1;
		res = tasknumcur[numb];
		
	}
	
	/// <summary>
	/// Returns the first slot whose type matches, or 0 when none matches or type is 0.
	/// </summary>
	public static int getTaskNumb(int type)
	{
		int res = 0;
		for (int i=1; i <= 4; i++)
		{
			if (tasktype[i] == type && type != 0)
			{
				res = i;
				break;
			}
		}
		return res;
	}
	
	public static int getTaskNumCur(int numb)
	{
		return tasknumcur[numb];
	}
	
	public static void initTaskNumCur()
	{
		tasknumcur[1] = 0;
		tasknumcur[2] = 0;
		tasknumcur[3] = 0;
		tasknumcur[4] = 0;
	}
	
	public static int checkInTask(int type)
	{
		int res = 0;
		for (int i=1; i <= 4; i++)
		{
			if (tasktype[i] == type && type != 0)
			{
				res = 1;
				break;
			}
		}
		return res;
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes its maximum, so num falls in 1 to 9. It retries
	/// until it hits a non-zero slot, so at least one of chips[1] to chips[9] must be non-zero for
	/// the loop to end.
	/// </summary>
	public static int randomChips()
	{
		int num = Random.Range(1, chips.Length);
		int type = chips[num];
		
		while(type == 0)
		{ 
			num = Random.Range(1, chips.Length); 
			type = chips[num]; 
		}
	
		return type;
	}

	/// <summary>
	/// Lays out task icons by total count and slot; pairs outside count 1 to 4 give 0. Example:
	/// count 3, slot 2 sits at x -2.6 and, through getTaskY, y 2.5.
	/// </summary>
	public static float getTaskX(int numb, int count)
	{
		float x = 0f;
		if (count == 1){ x = -2.2f;}
		if (count == 2 && numb == 1){ x = -2.6f;}
		if (count == 2 && numb == 2){ x = -1.9f;}
		if (count == 3 && numb == 1){ x = -2.25f;}
		if (count == 3 && numb == 2){ x = -2.6f; }
		if (count == 3 && numb == 3){ x = -1.85f; }
		if (count == 4 && numb == 1){ x = -2.6f; }
		if (count == 4 && numb == 2){ x = -1.85f;}
		if (count == 4 && numb == 3){ x = -2.6f;}
		if (count == 4 && numb == 4){ x = -1.85f;}
		
		return x;
	}
	
	public static float getTaskY(int numb, int count)
	{
		float y = 0f;
		if (count == 1){ y = 2.75f; }
		if (count == 2 && numb == 1){ y = 2.8f; }
		if (count == 2 && numb == 2){ y = 2.8f; }
		if (count == 3 && numb == 1){ y = 3.0f; }
		if (count == 3 && numb == 2){ y = 2.5f; }
		if (count == 3 && numb == 3){ y = 2.5f; }		
		if (count == 4 && numb == 1){ y = 3.0f; }		
		if (count == 4 && numb == 2){ y = 3.0f; }		
		if (count == 4 && numb == 3){ y = 2.5f; }	
		if (count == 4 && numb == 4){ y = 2.5f; }	
		return y;
	}

	/// <summary>
	/// Icons shrink as the task count grows; counts outside 1 to 4 give scale 0.
	/// </summary>
	public static float getTaskScale(int count)
	{
		float y = 0f;
		if (count == 1){ y = 1.24f; }
		if (count == 2){ y = 0.9f; }
		if (count == 3){ y = 0.7f;}
		if (count == 4){ y = 0.7f;}
		
		return y;
	}
	
	public static int getMoves(int round)
	{
		return moves[round];
	}
	
	/// <summary>
	/// Subtracts count from the moves left, so movesCur 20 with count 1 becomes 19.
	/// </summary>
	public static void setMovesCur(int count)
	{
		movesCur = movesCur - count;
	}
	
	public static int getMovesCur()
	{
		return movesCur;
	}
	
	public static void initMovesCur(int round)
	{
		movesCur = moves[round];
	}
	
	/// <summary>
	/// Only the Windows editor reads the mouse; every other platform needs exactly one touch.
	/// </summary>
	public static bool touchEvent()
	{	
		bool mouse = false;
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetMouseButton(0))
			{
				mouse = true;
			}
		}else{
			if (Input.touchCount == 1)
			{
				mouse = true;
			}
		}
		return mouse;
	}
	/// <summary>
	/// Without a held button, or a single touch that began or moved, the default Ray is returned.
	/// </summary>
	public static Ray getRay(Camera cam)
	{
		Ray ray = new Ray();
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetMouseButton(0))
			{
				ray = cam.ScreenPointToRay (Input.mousePosition);
			}
		}else{
			if (Input.touchCount == 1 && (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved))
			{
				ray = cam.ScreenPointToRay(Input.GetTouch(0).position);
			}
		}
		return ray;
	}
	
	/// <summary>
	/// In the editor this fires on every frame the button is held, while on devices it fires only
	/// on the frame a touch begins.
	/// </summary>
	public static Ray getRayBegan(Camera cam)
	{
		Ray ray = new Ray();
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetMouseButton(0))
			{
				ray = cam.ScreenPointToRay (Input.mousePosition);
			}
		}else{
			if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
			{
				ray = cam.ScreenPointToRay(Input.GetTouch(0).position);
			}
		}
		return ray;
	}
	
	/// <summary>
	/// Gives a ray only on the frame the mouse button is released or the single touch ends.
	/// </summary>
	public static Ray getRayEnd(Camera cam)
	{
		Ray ray = new Ray();
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetMouseButtonUp(0))
			{
				ray = cam.ScreenPointToRay (Input.mousePosition);
			}
		}else{
			if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				ray = cam.ScreenPointToRay(Input.GetTouch(0).position);
			}
		}
		return ray;
	}	
	
	/// <summary>
	/// 1 began, 2 moved, 3 ended; 0 for other phases or when the touch count is not exactly one.
	/// </summary>
	public static int touchPhase()
	{
		int res = 0;
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began){ res = 1;} 
			if (Input.GetTouch(0).phase == TouchPhase.Moved){ res = 2;}
			if (Input.GetTouch(0).phase == TouchPhase.Ended){ res = 3;}
		}
		return res;
	}
	
	/// <summary>
	/// In the editor a delta comes out every second frame: the first frame stores a sample, the
	/// next subtracts it and clears both slots. Example: 100 then 130 gives 30, while 100 then 180
	/// gives 0, because jumps of 70 or more are dropped. A position of exactly 0 reads as an empty
	/// slot.
	/// </summary>
	public static float getDeltaPositionX()
	{
		float tx = 0f;
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetMouseButton(0))
			{
				if (deltaPX[1] == 0f)
				{
					deltaPX[1] = deltaPX[0];
				}
				deltaPX[0] = Input.mousePosition.x;
				
				if (deltaPX[0] != 0f && deltaPX[1] != 0f)
				{
					tx = deltaPX[0]-deltaPX[1];
					deltaPX[0] = 0f;
					deltaPX[1] = 0f;
					if (Mathf.Abs(tx) >= 70f){tx = 0f;}
				}
			}
		}else{
			if (Input.touchCount == 1)
			{
				// On devices the touch's own per-frame delta is used directly.
				tx = Input.GetTouch(0).deltaPosition.x;
			}
		}
		return tx;
	}
	
	/// <summary>
	/// Same two-sample scheme as getDeltaPositionX, using vertical positions.
	/// </summary>
	public static float getDeltaPositionY()
	{
		float ty = 0f;
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			if (Input.GetMouseButton(0))
			{
				if (deltaPY[1] == 0f)
				{
					deltaPY[1] = deltaPY[0];
				}
				deltaPY[0] = Input.mousePosition.y;
				if (deltaPY[0] != 0f && deltaPY[1] != 0f)
				{
					ty = deltaPY[0]-deltaPY[1];
					deltaPY[0] = 0f;
					deltaPY[1] = 0f;
					if (Mathf.Abs(ty) >= 70f){ty = 0f;}
				}
			}
		}else{
			if (Input.touchCount == 1)
			{
				ty = Input.GetTouch(0).deltaPosition.y;
			}
		}
		return ty;
	}	
	
	/// <summary>
	/// Scene index 0 drives "musicmenu" and scene 1 drives "musicround1"; onoff 1 plays, and any
	/// other value stops.
	/// </summary>
	public static void onoffMusic(int onoff)
	{
		if (Application.loadedLevel == 0)
		{
			GameObject musmenu = GameObject.Find("musicmenu");
			if (onoff == 1)
			{
				musmenu.audio.Play();
			}else{
				musmenu.audio.Stop();
			}
		}
		
		if (Application.loadedLevel == 1)
		{
			string roundmus = "musicround1";
			GameObject musround = GameObject.Find(roundmus);

			if (onoff == 1)
			{
				musround.audio.Play();
			}else{
				musround.audio.Stop();
			}
		}
	}
	
	/// <summary>
	/// Plays only when SetGame reports sound state 1 and game state 1; a missing object is skipped.
	/// </summary>
	public static void playSound(string namesound)
	{
		if (SetGame.getSoundState() == 1 && SetGame.getStateGame() == 1)
		{
			GameObject go = GameObject.Find(namesound);
		
			if (go != null)
			{
				go.audio.Play();
			}
		}
	}
	
	/// <summary>
	/// Reads tic by cell number, with no special case for cell 0.
	/// </summary>
	public static int getIceChips(int cell)
	{
		return tic[cell];
	}
}
