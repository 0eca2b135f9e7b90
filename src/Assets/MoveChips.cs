/*
 * Moves one chip across a cell grid kept by the static SetLevel class. Start registers the chip on
 * a cell, or marks it as outside the field when none is found. Update picks a step each frame:
 * straight down first, otherwise a diagonal cell from freeCellLeft or freeCellRight. It claims
 * that cell in SetLevel and queues it in ChipToCellLocal. LateUpdate then lerps the transform to
 * the queued cell, and gemcFree releases the vacated cell. The chip's tag holds its current cell
 * number as text, and a finished wrap or a shrink to zero ends with the object destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveChips : MonoBehaviour {
	/// <summary>
	/// Only chips[0] is used; it is instantiated in this chip's place when the wrap on its cell
	/// finishes.
	/// </summary>
	public GameObject[] chips;
	private float speed;
	private GameObject chip;
	private float curY;
	private float curX;
	private float curZ;
	private float destY;
	private Vector3 spritePosition;
	private Vector3 spriteDestination;
	private Vector3 direction;
	private float lerpAmount;
	private float startTime;
	private float journeyLength;

	private int idChip;
	private int isMoving;
	/// <summary>
	/// Chosen step: 0 straight down via SetLevel.freeCellDown, 1 toward the cell from freeCellLeft,
	/// 2 toward the cell from freeCellRight.
	/// </summary>
	private int direct;
	private int activeChip;
	private int typeChip;
	private int isScaling;
	private Vector3 newScale;
	private Vector3 spriteStartScale;
	/// <summary>
	/// Cell the chip just left; it is nonzero from a claim until gemcFree runs, and every new step
	/// in Update waits for it to be 0.
	/// </summary>
	private int cellStartDelay;
	private int cellTo;
	private List<int> ChipFromCellLocal = new List<int>();
	/// <summary>
	/// First-in first-out queue of target cells; Update appends claims and takes from the front
	/// when a movement starts.
	/// </summary>
	private List<int> ChipToCellLocal = new List<int>();
	private int destroy;
	private int cell_current;
	/// <summary>
	/// 1 while the chip has no cell of its own, set by Start when no cell was found.
	/// </summary>
	private int outField;
	/// <summary>
	/// 0 while no wrap is handled, 1 when the chip already sits on the wrap cell, 2 when it travels
	/// toward that cell.
	/// </summary>
	private int wrap_mode;
	private int wrap_cell;
	private int cell_cur;

	/// <summary>
	/// Starting speed of each movement; LateUpdate adds 0.6 to it every frame.
	/// </summary>
	private float chipSpeed = 0.22f;
	private float speedscale = 12f;

	void Start () {
		chip = this.gameObject;
		idChip = gameObject.GetInstanceID ();
		typeChip = SetLevel.chipType (this.gameObject.name);
		int cellTo = SetLevel.getCellInNum (idChip);
		// A nonzero result from freeCellDown takes precedence over the registered cell; 0 from
		// both leaves the chip outside the field.
		int cellTemp = SetLevel.freeCellDown(idChip, 0);
		if (cellTemp != 0) {
			cellTo = cellTemp;
		}
		if (cellTo != 0) {
			ChipToCellLocal.Add (cellTo);
			SetLevel.setGemt (cellTo, typeChip);
			chip.gameObject.tag = cellTo.ToString();
			// The tag now holds the cell number as text, and every later setGemm call parses it
			// back, so the tag must stay numeric.
			SetLevel.setGemm(int.Parse(chip.gameObject.tag), 1);
		} else {
			outField = 1;
		}
	}

	void Update () {
		// A chip outside the field waits until SetLevel gives it a cell whose coordinates differ
		// from its position, then queues a move there and grows to scale 0.65.
		if (outField == 1) {
			int cell = SetLevel.getCellInNum (idChip);
			if (cell != 0) {
				int cellNew = SetLevel.getCellXY(transform.position.x, transform.position.y);
				if (cellNew != cell) {
					ChipToCellLocal.Add (cell);
					SetLevel.setGemt (cell, typeChip);
					chip.gameObject.tag = cell.ToString ();
					
					newScale = new Vector3(0.65f, 0.65f, 0.65f);
					smoothScaling();
					outField = 0;
				}
			}
		}

		if (outField == 0) {
			// Move state 2 starts wrap handling only once, because wrap_mode leaves 0 here and is
			// not reset.
			if ((SetLevel.getChipMoveState (idChip) == 2) && (wrap_mode == 0)) {
				cell_cur = SetLevel.getCellInNum(idChip);
				wrap_cell = SetLevel.getWrapCell();
				if (wrap_cell == cell_cur) {
					wrap_mode = 1;
					SetLevel.removeWrapCell (cell_cur);
					SetLevel.setGemm (int.Parse (chip.gameObject.tag), 1);
				} else {
					wrap_mode = 2;
					ChipToCellLocal.Add (wrap_cell);
				}
			}

			// Once checkFinishWrap reports 1, the chip replaces itself with chips[0] at the same
			// place and registers the new instance on cell_cur through setGemc.
			if ((wrap_mode == 1) && (SetLevel.checkFinishWrap () == 1)) {
				SetLevel.setGemm (int.Parse (chip.gameObject.tag), 0);
				GameObject addChip = Instantiate (chips [0], transform.position, transform.rotation) as GameObject;
				int addChipId = addChip.gameObject.GetInstanceID ();
				SetLevel.setGemc (cell_cur, addChipId);
				Destroy (gameObject);
			}
			
			// A resting chip that has lost its cell shrinks to zero one time; destroy blocks
			// repeats, and LateUpdate destroys the object when the scale reaches zero.
			if ((SetLevel.getCellInNum (idChip) == 0) && (activeChip == 0) && (destroy == 0)) {
				destroy = 1;
				newScale = new Vector3(0f, 0f, 0f);
				smoothScaling();
			}

			// An idle chip flags itself as moving when it can fall or has a diagonal cell free on
			// either side.
			if ((activeChip == 0) && (wrap_mode == 0)) {
				if (checkMoveDown () == 1) {
					SetLevel.setChipMoveState (idChip, 1);
				} else if ((freeCellRight (idChip) != 0) || (freeCellLeft (idChip) != 0)) {
					SetLevel.setChipMoveState (idChip, 1);
				}
			}
			
			// Falling wins over sliding, since diagonals are tried only when checkMoveDown is 0.
			// Random.Range with int bounds excludes the upper bound, so two free sides give 1 or
			// 2.
			if ((SetLevel.getChipMoveState (idChip) == 1) && (activeChip == 0) && (cellStartDelay == 0)) {
				int cell = SetLevel.getCellInNum (idChip);
				int curCell = SetLevel.freeCellDown (idChip, 0);
				
				if (curCell != 0) {
					direct = 0;
					activeChip = 1;
				} else if (checkMoveDown () == 0) {
					int Left = freeCellLeft (idChip);
					int Right = freeCellRight (idChip);

					if ((Left != 0) && (Right != 0)) {	direct = Random.Range(1, 3); 	activeChip = 1; }
					if ((Left != 0) && (Right == 0)) {	direct = 1; 					activeChip = 1; }
					if ((Left == 0) && (Right != 0)) {	direct = 2; 					activeChip = 1; }
				}
			}
			
			
			// The lower cell is claimed at once with setGemc and setGemt, while the cell left
			// behind is released by gemcFree after 0.04 s. Until then cellStartDelay blocks
			// further steps.
			if ((activeChip == 1) && (direct == 0) && (cellStartDelay == 0)) {
				int cell = SetLevel.getCellInNum (idChip);
				int curCell = SetLevel.freeCellDown (idChip, 0);
				
				if (curCell != 0) {
					ChipToCellLocal.Add (curCell);
					cellStartDelay = cell;

					Invoke ("gemcFree", 0.04f);

					SetLevel.setGemc (curCell, idChip);
					SetLevel.setGemt (curCell, typeChip);
					chip.gameObject.tag = curCell.ToString ();
				}
			}
			
			if ((activeChip == 1) && (direct == 1) && (checkMoveDown () == 0) && (cellStartDelay == 0)) {
				int cell = SetLevel.getCellInNum (idChip);
				int curCell = freeCellLeft (idChip);
				
				if (curCell != 0) {
					ChipToCellLocal.Add (curCell);
					cellStartDelay = cell;
					
					// Leaving a cell for which isEntryPoint returns 1 keeps that cell held for 0.1
					// s instead of 0.06 s.
					if (SetLevel.isEntryPoint (cell) == 1) {
						Invoke ("gemcFree", 0.1f);
					} else {
						Invoke ("gemcFree", 0.06f);
					}
					
					SetLevel.setGemc (curCell, idChip);
					SetLevel.setGemt (curCell, typeChip);
					chip.gameObject.tag = curCell.ToString ();
				}
			}
			
			// Mirror of the left step, using freeCellRight.
			if ((activeChip == 1) && (direct == 2) && (checkMoveDown () == 0) && (cellStartDelay == 0)) {
				int cell = SetLevel.getCellInNum (idChip);
				int curCell = freeCellRight (idChip);
				
				if (curCell != 0) {
					ChipToCellLocal.Add (curCell);
					cellStartDelay = cell;
					
					if (SetLevel.isEntryPoint (cell) == 1) {
						Invoke ("gemcFree", 0.1f);
					} else {
						Invoke ("gemcFree", 0.06f);
					}
					
					SetLevel.setGemc (curCell, idChip);
					SetLevel.setGemt (curCell, typeChip);
					chip.gameObject.tag = curCell.ToString ();
				}
			}
			
			// Re-decides the direction once the previous cell is released, and every path breaks,
			// so the body runs once. Direct 0 stays while the chip can fall, else takes a free
			// side. Direct 1 or 2 returns to 0 when freeCellDown finds a cell, and is kept while
			// checkMoveDown is 1. Otherwise it switches to the opposite side if that side is free.
			// When nothing is free, it clears move state and activeChip.
			if ((activeChip == 1) && (cellStartDelay == 0)) {
				bool isFounded = false;
				while (isFounded == false) {	
					if (direct == 0) {
						if (checkMoveDown () == 1)	break;
						int Left = freeCellLeft (idChip);
						int Right = freeCellRight (idChip);
						
						if ((Left != 0) && (Right == 0)) {		direct = 1; 	break;}
						if ((Left == 0) && (Right != 0)) {		direct = 2;		break;}
						if ((Left != 0) && (Right != 0)) {		direct = Random.Range(1, 3); 	break;}
						if ((Left == 0) && (Right == 0)) {		direct = 0; SetLevel.setChipMoveState (idChip, 0);	activeChip = 0;	break;}
					}
					
					if (direct == 1) {
						int curCell = SetLevel.freeCellDown (idChip, 0);
						if (curCell != 0) {
							direct = 0;	break;
						} else if (curCell == 0) {
							if (checkMoveDown () == 1) break;
							int Right = freeCellRight (idChip);
							if (Right != 0) {
								direct = 2;	break;
							} else if (Right == 0) {
								direct = 0; SetLevel.setChipMoveState(idChip, 0); activeChip = 0; break;}
						}
					}
					
					if (direct == 2) {
						int curCell = SetLevel.freeCellDown (idChip, 0);
						if (curCell != 0) {
							direct = 0;	break;
						} else if (curCell == 0) {
							if (checkMoveDown () == 1) break;
							int Left = freeCellLeft (idChip);
							if (Left != 0) {
								direct = 1;	break;
							} else if (Left == 0) { 
								direct = 0;  SetLevel.setChipMoveState(idChip, 0); activeChip = 0; break;}
						}
					}
				}
			}
			// Starts the next movement when none runs: it dequeues the first target at z = -1 and
			// stores start time and distance for LateUpdate.
			if (isMoving == 0) {
				if (checkChipMoveCellLocal() == 1) {
					SetLevel.setGemm(int.Parse(chip.gameObject.tag), 1);
					spritePosition = chip.transform.position;
					int cell =  getChipMoveToCellLocal();
					spriteDestination = new Vector3(SetLevel.getCellX(cell), SetLevel.getCellY(cell), -1f);
					startTime = Time.time;
					journeyLength = Vector3.Distance(spritePosition, spriteDestination);
					speed = chipSpeed;
					isMoving = 1;
				}
			}
		}
	}

	/// <summary>
	/// Zeroes setGemc and setGemt of the vacated cell and reopens the step branches in Update; it
	/// runs both from Invoke and on arrival in LateUpdate.
	/// </summary>
	void gemcFree() {
		SetLevel.setGemc(cellStartDelay, 0);
		SetLevel.setGemt(cellStartDelay, 0);
		cellStartDelay = 0;
	}

	void LateUpdate() {
		if(isMoving == 1) {
			SetLevel.setGemm(int.Parse(chip.gameObject.tag), 1);
			// Speed grows by 0.6 per frame, so elapsed × speed ÷ distance accelerates: starting
			// from chipSpeed 0.22, the first frame uses 0.82 and the tenth 6.22. Vector3.Lerp
			// clamps the fraction at 1, so the position lands on the target and the arrival check
			// succeeds.
			speed = speed + 0.6f;
			float distCovered = (Time.time - startTime) * speed;
			// A zero-length journey skips the lerp, because the position already equals the
			// target.
			if(journeyLength != 0) {
				float fracJourney = distCovered / journeyLength;
				transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);
			}
			
			if(transform.position == spriteDestination) {
				isMoving = 0;
				SetLevel.setGemm(int.Parse(chip.gameObject.tag), 0);
				// In wrap mode 2, the chip passes cell_cur, its cell when wrap handling began, to
				// removeWrapCell, zeroes that cell's setGemc and setGemt, and destroys itself.
				// Otherwise it frees the previous cell and plays the landing sound.
				if (wrap_mode == 2) {
					SetLevel.removeWrapCell (cell_cur);
					SetLevel.setGemc(cell_cur, 0);
					SetLevel.setGemt(cell_cur, 0);
					Destroy (gameObject);
				} else {
					gemcFree();
					SetLevel.playSound("chips_fall");
				}
			}
		}
		
		// Scaling runs at the fixed rate speedscale: from scale 1 on every axis to zero the
		// distance is about 1.73, so it takes about 0.14 s. It shares startTime and journeyLength
		// with movement, and smoothScaling overwrites both.
		if(isScaling == 1) {
			SetLevel.setGemm(int.Parse(chip.gameObject.tag), 1);
			float distCovered = (Time.time - startTime) * speedscale;
			if(journeyLength != 0) {
				float fracJourney = distCovered / journeyLength;
				transform.localScale = Vector3.Lerp(spriteStartScale, newScale, fracJourney);
			}
			
			if(transform.localScale == newScale) {
				SetLevel.setGemm(int.Parse(chip.gameObject.tag), 0);
				isScaling = 0;
				if (destroy == 1) {
					Destroy (gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Walks one row down and one column up per step from the chip's cell, within column 9 and row
	/// 1. It returns the farthest cell reached before the first failing check, or 0. From row 5,
	/// column 3 it tests (4,4), (3,5), (2,6), (1,7); if (3,5) fails, the result is the cell at
	/// (4,4). Each step needs state 1 on both cells, an empty target, no possible fall, and passes
	/// the getDb, getLb, getRb and alterFill checks.
	/// </summary>
	int freeCellLeft(int idChip) {
		int res = 0;
		int cell = SetLevel.getCellInNum(idChip);
		int column = SetLevel.getCellColumn (cell);
		int row = SetLevel.getCellRow (cell);
		int diagCell;
		int aboveDiag;
		int prevDiag;
		int belowPrev;
		int upRightState;
		for (int col = column + 1, rw = row - 1; (col <= 9) && (rw >= 1); col++, rw--) {
			if(SetLevel.getCellState (cell) != 1) { break;}
			diagCell = SetLevel.getCellRC (rw, col);	if(SetLevel.getCellState (diagCell) != 1) {	break;}	if(SetLevel.getNumInCell (diagCell) != 0) { break;}
			if (checkMoveDown () != 0) { break;	}
			aboveDiag = SetLevel.getCellRC (rw + 1, col);
			// prevDiag is the previous cell on the diagonal, which is the chip's own cell on the
			// first step.
			prevDiag = SetLevel.getCellRC (SetLevel.getCellRow(diagCell) + 1, SetLevel.getCellColumn(diagCell) - 1);
			if ((SetLevel.getDb(prevDiag) > 0) && (SetLevel.getDb(aboveDiag) > 0)) { break; }
			belowPrev = SetLevel.getDownCell (prevDiag);
			if (((SetLevel.getDb(aboveDiag) > 0) && ((SetLevel.getLb(diagCell) > 0) || (SetLevel.getRb(belowPrev) > 0)))) { break;}
			int rightOfPrev = SetLevel.getRightCell(prevDiag);
			if (((SetLevel.getRb(prevDiag) > 0) || (SetLevel.getLb(rightOfPrev) > 0) || (SetLevel.getCellState (rightOfPrev) != 1)) &&  ((SetLevel.getRb(belowPrev) > 0) || (SetLevel.getLb(diagCell) > 0))) { break; }
			// A target for which alterFill returns 1 ends the walk.
			if (alterFill(diagCell) == 1) {break;}
			int upRightCell = SetLevel.getCellRC (rw + 1, col + 1);
			upRightState = SetLevel.getCellState(upRightCell);
			// For columns above 5, the cell one row up and one column further is also tested with
			// alterFill.
			if ((upRightState == 1) && (col > 5)) {
				int belowUpRight = SetLevel.getDownCell(upRightCell);
				if ((alterFill(upRightCell) == 1) &&  (SetLevel.getDb(upRightCell) == 0) && (SetLevel.getRb(diagCell) == 0) && (SetLevel.getLb(belowUpRight) == 0)) {break;}
			}
			res = diagCell;
		}
		return res;
	}

	/// <summary>
	/// Mirror of freeCellLeft that lowers the column down to 1, swaps getLb and getRb, and limits
	/// its extra check to columns 5 and below.
	/// </summary>
	int freeCellRight(int idChip) {
		int res = 0;
		int cell = SetLevel.getCellInNum(idChip);
		int column = SetLevel.getCellColumn (cell);
		int row = SetLevel.getCellRow (cell);
		int prevDiag;
		int diagCell;
		int aboveDiag;
		int belowPrev;
		int upLeftState;
		for (int col = column - 1, rw = row - 1; (col >= 1) && (rw >= 1); col--, rw--) {
			if(SetLevel.getCellState (cell) != 1) { break;}
			diagCell = SetLevel.getCellRC (rw, col);	if(SetLevel.getCellState (diagCell) != 1) {	break;}
			if(SetLevel.getNumInCell (diagCell) != 0) { break;}
			if (checkMoveDown () != 0) { break;	}
			prevDiag = SetLevel.getCellRC (SetLevel.getCellRow(diagCell) + 1, SetLevel.getCellColumn(diagCell) + 1);
			aboveDiag = SetLevel.getCellRC (rw + 1, col);
			if ((SetLevel.getDb(prevDiag) > 0) && (SetLevel.getDb(aboveDiag) > 0)) { break; }
			belowPrev = SetLevel.getDownCell (prevDiag);
			if (((SetLevel.getDb(aboveDiag) > 0) && ((SetLevel.getRb(diagCell) > 0) || (SetLevel.getLb(belowPrev) > 0)))) {	break; }
			int leftOfPrev = SetLevel.getLeftCell(prevDiag);
			if (((SetLevel.getLb(prevDiag) > 0) || (SetLevel.getRb(leftOfPrev) > 0) || (SetLevel.getCellState (leftOfPrev) != 1)) &&  ((SetLevel.getLb(belowPrev) > 0) || (SetLevel.getRb(diagCell) > 0))) { break; }
			if (alterFill(diagCell) == 1) {break;}
			int upLeftCell = SetLevel.getCellRC (rw + 1, col - 1);
			upLeftState = SetLevel.getCellState(upLeftCell);
			if ((upLeftState == 1) && (col <= 5)) {
				int belowUpLeft = SetLevel.getDownCell(upLeftCell);
				if ((alterFill(upLeftCell) == 1) && (SetLevel.getDb(upLeftCell) == 0) && (SetLevel.getLb(diagCell) == 0) && (SetLevel.getRb(belowUpLeft) == 0)) {break;}
			}
			res = diagCell;
		}
		return res;
	}
	
	/// <summary>
	/// Returns 0 at once when the cell one row up has a state other than 0 or 1 or a positive
	/// getDb, or when this cell has a positive getUb. Otherwise it scans upward while the row is
	/// below 9. The first row with another state gives 0 only if neither side cell there has state
	/// 1. A nonempty state-1 cell one row higher on either side ends the scan with 1, as does
	/// reaching row 9.
	/// </summary>
	int alterFill(int cell) {
		int result = 1;
		int row = SetLevel.getCellRow (cell);
		int column = SetLevel.getCellColumn (cell);
		int cell1 = SetLevel.getCellRC(row + 1, column);
		int state = SetLevel.getCellState (cell1);
		if (((state != 1) && (state != 0)) || ((SetLevel.getDb(cell1) > 0) || (SetLevel.getUb(cell) > 0))) {
			result = 0;
		} else {
			for (int r1 = row + 1; r1 < 9; r1++) {
				cell1 = SetLevel.getCellRC(r1, column); 
				int state1 = SetLevel.getCellState(cell1);
				if ((state1 != 1) && (state1 != 0)) {
					int cellL = SetLevel.getCellRC(r1, column - 1); int cellR = SetLevel.getCellRC(r1, column + 1);
					if ((SetLevel.getCellState(cellL) != 1) && (SetLevel.getCellState(cellR) != 1)) {result = 0;}
					break;
				} else {
					int cellLD = SetLevel.getCellRC(r1 + 1, column - 1); int cellRD = SetLevel.getCellRC(r1 + 1, column + 1);
					if (((SetLevel.getNumInCell (cellLD) != 0) && (SetLevel.getCellState(cellLD) == 1)) || ((SetLevel.getNumInCell (cellRD) != 0) && (SetLevel.getCellState(cellRD) == 1))) {
						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Captures the current scale and its distance to newScale, then sets isScaling so LateUpdate
	/// animates it.
	/// </summary>
	void smoothScaling() {
		startTime = Time.time;
		spriteStartScale = transform.localScale;
		journeyLength = Vector3.Distance(spriteStartScale, newScale);
		isScaling = 1;
	}

	/// <summary>
	/// Plays the removal sound on every destruction, including the swap at wrap end and arrival on
	/// a wrap cell.
	/// </summary>
	void OnDestroy() {
		SetLevel.playSound("chipsremove");
	}

	int checkChipMoveCellLocal() {
		int result = 0;
		if (ChipToCellLocal.Count > 0) {
			result = 1;
		}
		return result;
	}
	
	int getChipMoveFromCellLocal() {
		int result = 0;
		if (ChipFromCellLocal.Count > 0) {
			result = ChipFromCellLocal[0];
			ChipFromCellLocal.RemoveAt(0);
		}
		return result;
	}
	
	/// <summary>
	/// Returns 0 for an empty queue; Update calls it only after checkChipMoveCellLocal reports an
	/// entry.
	/// </summary>
	int getChipMoveToCellLocal() {
		int result = 0;
		if (ChipToCellLocal.Count > 0) {
			result = ChipToCellLocal[0];
			ChipToCellLocal.RemoveAt(0);
		}
		return result;
	}

	/// <summary>
	/// Returns 1 when the chip's cell and the cell one row down both have state 1 and the lower
	/// cell is empty. A positive getDb on the chip's cell or getUb on the lower cell forces 0.
	/// </summary>
	int checkMoveDown() {
		int result = 0;
		int cell = SetLevel.getCellInNum(idChip);
		int row = SetLevel.getCellRow (cell);
		int column = SetLevel.getCellColumn (cell);
		int cellDown = SetLevel.getCellRC(row - 1, column);
		if (SetLevel.getCellState (cell) == 1 &&  ((SetLevel.getCellState (cellDown) == 1))&& (SetLevel.getNumInCell (cellDown) == 0)) {
			result = 1;
		}
		if ((SetLevel.getDb(cell) > 0) || (SetLevel.getUb(cellDown) > 0)) {result = 0;}
		return result;
	}
}
