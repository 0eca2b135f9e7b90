/*
 * Drives one game piece on a grid kept by SetLevel. Start registers it in a cell, Update decides
 * each frame whether it can step straight down (to a lower row number) or diagonally through
 * freeCellLeft or freeCellRight, claims the target cell at once and queues it, and LateUpdate
 * animates the sprite toward the queued cells and runs the scale-in or shrink-and-destroy effects.
 * Once a cell is assigned, the GameObject's tag holds that cell number as text, and the setGemm
 * calls parse it back. Each step stores the vacated cell in cellStartDelay, which blocks new
 * decisions until gemcFree, run by Invoke a few hundredths of a second later, releases that cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Crystal : MonoBehaviour
{
	public GameObject[] chips;
	public GameObject done;

	private float speed;
	private GameObject chip;
	private float curY;
	private float curX;
	private float curZ;
	private Vector3 spritePosition;
	private Vector3 spriteDestination;
	private Vector3 direction;
	private float lerpAmount;
	private float startTime;
	private float journeyLength;
	private float startTimeScale;
	private float journeyLengthScale;
	private float destY;

	/// <summary>
	/// FIFO queue of target cells: each claimed step is appended here, and Update takes the head
	/// only when no animation is running, so the steps play back one after another.
	/// </summary>
	List<int> ChipFromCellLocal = new List<int> ();	
	List<int> ChipToCellLocal = new List<int> ();

	/// <summary>
	/// Starting speed of each move; LateUpdate adds 0.6 to speed on every frame, so moves
	/// accelerate.
	/// </summary>
	float chipSpeed = 0.22f;

	int idChip;
	int isMoving;
	/// <summary>
	/// Step direction: 0 is straight down, 1 uses freeCellLeft, 2 uses freeCellRight.
	/// </summary>
	int direct;
	/// <summary>
	/// 1 while the chip is in a movement sequence; Update only re-checks whether the chip can move
	/// while this is 0.
	/// </summary>
	int activeChip;
	int typeChip;

	int isScaling;
	Vector3 newScale;
	Vector3 spriteStartScale;
	/// <summary>
	/// Cell vacated by the latest step; while it is nonzero every new step and direction choice is
	/// skipped, until gemcFree sets it back to 0.
	/// </summary>
	int cellStartDelay;
	int cellTo;
	/// <summary>
	/// Set once the chip has lost its cell, so the shrink starts only once and LateUpdate destroys
	/// the object at zero scale.
	/// </summary>
	int destroy;

	float speedscale = 12f;

	int cell_current;

	void Start()
	{
		chip = this.gameObject;
		idChip = this.gameObject.GetInstanceID ();
		typeChip = SetLevel.chipType (this.gameObject.name);

		int cell = SetLevel.getCellInNum (idChip);
		// If freeCellDown reports a free cell below the spawn cell, the chip claims that one
		// instead and starts by falling; a cell of 0 means none was found, and outField makes
		// Update wait for one.
		int freeCell = SetLevel.freeCellDown (idChip, 0);

		if (freeCell != 0) { cell = freeCell; }

		if (cell != 0) {
			ChipToCellLocal.Add (cell);
			SetLevel.setGemt (cell, typeChip);

			// The tag must stay a numeric string, because LateUpdate and Update read the cell back
			// from it with int.Parse.
			chip.gameObject.tag = cell.ToString ();
			SetLevel.setGemm (int.Parse (chip.gameObject.tag), 1);
		} else {
			outField = 1;
		}
	}

	int outField = 0;
	int wrap_mode = 0;
	int wrap_cell = 0;
	int cell_cur = 0;

	/// <summary>
	/// Becomes 1 the first time a move targets a cell where checkInOp is 1; that move heads to y
	/// -6.5, and its arrival calls crystalInTarget instead of gemcFree.
	/// </summary>
	int target = 0;

	/// <summary>
	/// Counts the chip toward task 1 only when that task's type is 3, refreshes the counter text,
	/// and clears the chip's cell through setGemc.
	/// </summary>
	void crystalInTarget ()
	{
		cell_cur = SetLevel.getCellInNum (idChip);

		if (SetLevel.getTaskType (1) == 3) {
			SetLevel.setTaskNumCur (1);
			checkCountTask ();
		}
		SetLevel.setGemc (cell_cur, 0);
	}
	
	/// <summary>
	/// Writes current/total, for example 3/10, into the TextMesh under the object tagged task1.
	/// </summary>
	void checkCountTask ()
	{
		GameObject taskChipNum = GameObject.FindWithTag ("task1");
		TextMesh ttcn = taskChipNum.GetComponentInChildren<TextMesh> ();

		int cur = SetLevel.getTaskNumCur (1);
		int count = SetLevel.getTaskNum (1);
		int viewNum = count - cur;

		ttcn.text = cur.ToString () + "/" + count.ToString ();	
	}
	
	void Update()
	{
		// for align to screen if start crystal move out of field
		if (outField == 1) {
			// Waits until the grid gives this chip a cell that differs from the cell under its
			// current position, then queues that cell and scales the sprite to 0.65.
			int cell = SetLevel.getCellInNum (idChip);

			if (cell != 0) {
				int cellAtPosition = SetLevel.getCellXY (this.transform.position.x, this.transform.position.y);
				if (cellAtPosition != cell) {
					ChipToCellLocal.Add (cell);
					SetLevel.setGemt (cell, typeChip);

					chip.gameObject.tag = cell.ToString ();
					newScale = new Vector3 (0.65f, 0.65f, 0.65f);
					smoothScaling (); // scale enable true

					outField = 0;
				}
			}
		}

		// default game code
		if (outField == 0) {
			// An idle chip left without a cell shrinks to zero; the destroy flag keeps the shrink
			// from restarting every frame.
			if (SetLevel.getCellInNum (idChip) == 0 && activeChip == 0 && destroy == 0) {
				destroy = 1;
				newScale = new Vector3 (0.0f, 0.0f, 0.0f);
				
				smoothScaling ();	// scale enable true
			}
			
			if (activeChip == 0 && wrap_mode == 0) {
				if (checkMoveDown () == 1) {
					SetLevel.setChipMoveState (idChip, 1);
				} else {
               		if(freeCellRight(idChip) != 0 || freeCellLeft(idChip) != 0){
						SetLevel.setChipMoveState (idChip, 1);
					}
				}
			}

			if (SetLevel.getChipMoveState (idChip) == 1 && activeChip == 0 && cellStartDelay == 0) {
				int cell = SetLevel.getCellInNum (idChip);

				// move down
				int cellDown = SetLevel.freeCellDown (idChip, 0);
				if (cellDown != 0) {
					direct = 0;
					activeChip = 1;
				} else if (checkMoveDown () == 0) {
					// select random direction left or right
					int cellLeft = freeCellLeft (idChip);
					int cellRight = freeCellRight (idChip);
					if (cellLeft != 0 && cellRight != 0) {
						// Random.Range with int bounds excludes the upper bound, so this gives 1
						// or 2 with equal chance.
						direct = UnityEngine.Random.Range (1, 3);
						activeChip = 1;
					}
					if (cellLeft != 0 && cellRight == 0) {
						direct = 1;
						activeChip = 1;
					}
					if (cellLeft == 0 && cellRight != 0) {
						direct = 2;
						activeChip = 1;
					}
				}
			}

			// move down
			if (activeChip == 1 && direct == 0 && cellStartDelay == 0) {
				int cell = SetLevel.getCellInNum (idChip);
				int cellDown = SetLevel.freeCellDown (idChip, 0);

				if (cellDown != 0) {
					ChipToCellLocal.Add (cellDown);
					
					cellStartDelay = cell;
					Invoke ("gemcFree", 0.04f);
					SetLevel.setGemc (cellDown, idChip);
					SetLevel.setGemt (cellDown, typeChip);
					chip.gameObject.tag = cellDown.ToString ();
				}
			}

			// move left
			if (activeChip == 1 && direct == 1 && checkMoveDown () == 0 && cellStartDelay == 0) {
				int cell = SetLevel.getCellInNum (idChip);
				int cellLeft = freeCellLeft (idChip);

				if (cellLeft != 0) {
					ChipToCellLocal.Add (cellLeft);
					
					cellStartDelay = cell;
					// An entry-point cell is held longer before release, 0.1 s against 0.06 s.
					if (SetLevel.isEntryPoint (cell) == 1) {
						Invoke ("gemcFree", 0.1f);
					} else {
						Invoke ("gemcFree", 0.06f);
					}
					SetLevel.setGemc (cellLeft, idChip);
					SetLevel.setGemt (cellLeft, typeChip);
					chip.gameObject.tag = cellLeft.ToString ();
				}
			}
			// move right
			if (activeChip == 1 && direct == 2 && checkMoveDown () == 0 && cellStartDelay == 0) {
				int cell = SetLevel.getCellInNum (idChip);
				int cellRight = freeCellRight (idChip);
				if (cellRight != 0) {
					ChipToCellLocal.Add (cellRight);
					
					cellStartDelay = cell;
					if (SetLevel.isEntryPoint (cell) == 1) {
						Invoke ("gemcFree", 0.1f);
					} else {
						Invoke ("gemcFree", 0.06f);
					}
					SetLevel.setGemc (cellRight, idChip);
					SetLevel.setGemt (cellRight, typeChip);
					chip.gameObject.tag = cellRight.ToString ();
				}
			}

			// left or right select 
			if (activeChip == 1 && cellStartDelay == 0) {
				while (true) {
					if (direct == 0) {
						if (checkMoveDown () == 1) {
							break;
						}
						int cellLeft = freeCellLeft (idChip);
						int cellRight = freeCellRight (idChip);
						if (cellLeft != 0 && cellRight == 0) {
							direct = 1; 
							break;
						} else {
							if (cellLeft == 0 && cellRight != 0) {
								direct = 2; 
								break;
							} else {
								if (cellLeft != 0 && cellRight != 0) {
									direct = UnityEngine.Random.Range (1, 3);
									break;
								} else if (cellLeft == 0 && cellRight == 0) {
									direct = 0;
									SetLevel.setChipMoveState (idChip, 0);
									activeChip = 0;
									break;
								}
							}
						}
					}
					if (direct == 1) {
						int cellDown = SetLevel.freeCellDown (idChip, 0);
						if (cellDown != 0) {
							direct = 0; 
							break;
						}
						if (cellDown == 0) {
							if (checkMoveDown () == 1) {
								break;
							}
							int cellRight = this.freeCellRight (idChip);
							if (cellRight != 0) {
								direct = 2; 
								break;
							}
							if (cellRight == 0) {
								direct = 0;
								SetLevel.setChipMoveState (idChip, 0);
								activeChip = 0;
								break;
							}
						}
					}
					if (direct == 2) {
						int cellDown = SetLevel.freeCellDown (idChip, 0);
						if (cellDown != 0) {
							direct = 0; 
							break;
						}
						if (cellDown == 0) {
							if (checkMoveDown () == 1) {
								break;
							}
							int cellLeft = this.freeCellLeft (idChip);
							if (cellLeft != 0) {
								direct = 1;
								break;
							}
							if (cellLeft == 0) {
								direct = 0;
								SetLevel.setChipMoveState (idChip, 0);
								activeChip = 0;
								break;
							}
						}
					}
				}

			}

			// A new animation starts only when none is running, and it takes the oldest queued
			// cell.
			if (isMoving == 0 && checkChipMoveCellLocal () == 1) {
				SetLevel.setGemm (int.Parse (chip.gameObject.tag), 1);
				spritePosition = chip.transform.position;
			
				int chipMoveToCell = getChipMoveToCellLocal ();
				
				if (SetLevel.checkInOp (chipMoveToCell) == 1 && target == 0) {	
					target = 1;
					spriteDestination = new Vector3 (SetLevel.getCellX (chipMoveToCell), -6.5f, -1f);
				} else {
					spriteDestination = new Vector3 (SetLevel.getCellX (chipMoveToCell), SetLevel.getCellY (chipMoveToCell), -1f);
				}

				startTime = Time.time;
				journeyLength = Vector3.Distance (spritePosition, spriteDestination);

				speed = chipSpeed;
				isMoving = 1;
			}
			
		}
	}

	/// <summary>
	/// Releases the cell held in cellStartDelay and zeroes it, which lets Update take the next
	/// step.
	/// </summary>
	void gemcFree ()
	{
		SetLevel.setGemc (cellStartDelay, 0);
		SetLevel.setGemt (cellStartDelay, 0);
		cellStartDelay = 0;
	}

	void LateUpdate()
	{
		// For default game code
		if (isMoving == 1) {
			SetLevel.setGemm (int.Parse (chip.gameObject.tag), 1);
			// Speed grows per frame, not per second; after 10 frames it is 0.22 + 6.0 = 6.22.
			speed += 0.6f;
			float distCovered = (Time.time - startTime) * speed;
			// On a zero-length journey the lerp is skipped; the position already equals the
			// destination, so the move ends at once.
			if (journeyLength != 0.0f) {
				float fracJourney = distCovered / journeyLength;
				// Vector3.Lerp clamps the fraction at 1, so the sprite lands on spriteDestination
				// and Unity's approximate Vector3 equality below ends the move.
				transform.position = Vector3.Lerp (spritePosition, spriteDestination, fracJourney);
			}
			if (transform.position == spriteDestination) {
				isMoving = 0;
				SetLevel.setGemm (int.Parse (chip.gameObject.tag), 0);
				// Arrival either scores the chip or frees the vacated cell and plays the landing
				// sound.
				if (target == 1) {
					crystalInTarget ();
				} else {
					gemcFree ();
					SetLevel.playSound ("chips_fall");
				}
			}
		}

		// smooth scaling, destroy after scaling to zero
		if (isScaling == 1) {
			SetLevel.setGemm (int.Parse (chip.gameObject.tag), 1);
			float distCovered = (Time.time - startTimeScale) * speedscale;
			if (journeyLengthScale != 0.0f) {
				float fracJourney = distCovered / journeyLengthScale;
				transform.localScale = Vector3.Lerp(spriteStartScale, newScale, fracJourney);
			}
			if (transform.localScale == newScale) {
				SetLevel.setGemm (int.Parse (chip.gameObject.tag), 0);
				isScaling = 0;
				// Only a shrink started because the chip lost its cell destroys the object; the
				// 0.65 scale-in just stops.
				if (destroy == 1) {
					Destroy (this.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Walks diagonally from the chip's cell, with the column rising and the row falling, bounded
	/// by column 9 and row 1. It returns the farthest cell reached before the first failed check,
	/// or 0 if the first diagonal fails. A cell fails if it or the start cell has a state other
	/// than 1, if it is occupied, if the chip can drop straight down, if getDb, getLb and getRb
	/// block the corner, or if alterFill returns 1 for it. Past column 5 the cell above-right is
	/// also tested.
	/// </summary>
	int freeCellLeft (int idChip)
	{
		int result = 0;
		int cell = SetLevel.getCellInNum (idChip);
		int cell_c = SetLevel.getCellColumn (cell);
		int cell_r = SetLevel.getCellRow (cell);
		int diagCell = 0;
		int aboveDiag = 0;
		int prevDiag = 0;
		int belowPrev = 0;
		int upRightCell = 0;
		int upRightState = 0;
		for (int i = cell_c + 1, row = cell_r - 1; i <= 9 && row >= 1; i++, row--) {
			if (SetLevel.getCellState (cell) != 1) {
				break;
			}
			diagCell = SetLevel.getCellRC (row, i);
			if (SetLevel.getCellState (diagCell) != 1) {
				break;
			}
			if (SetLevel.getNumInCell (diagCell) != 0) {
				break;
			}
			if (this.checkMoveDown () != 0) {
				break;
			}
			aboveDiag = SetLevel.getCellRC (row + 1, i);
			prevDiag = SetLevel.getCellRC (SetLevel.getCellRow (diagCell) + 1, SetLevel.getCellColumn (diagCell) - 1);
			if (SetLevel.getDb (prevDiag) > 0 && SetLevel.getDb (aboveDiag) > 0) {
				break;
			}
			belowPrev = SetLevel.getDownCell (prevDiag);
			if (SetLevel.getDb (aboveDiag) > 0 && (SetLevel.getLb (diagCell) > 0 || SetLevel.getRb (belowPrev) > 0)) {
				break;
			}
			int rightOfPrev = SetLevel.getRightCell (prevDiag);
			if ((SetLevel.getRb (prevDiag) > 0 || SetLevel.getLb (rightOfPrev) > 0 || SetLevel.getCellState (rightOfPrev) != 1) && (SetLevel.getRb (belowPrev) > 0 || SetLevel.getLb (diagCell) > 0)) {
				break;
			}
			if (this.alterFill (diagCell) == 1) {
				break;
			}
			upRightCell = SetLevel.getCellRC (row + 1, i + 1);
			upRightState = SetLevel.getCellState (upRightCell);
			if (upRightState == 1 && i > 5) {
				int belowUpRight = SetLevel.getDownCell (upRightCell);
				if (this.alterFill (upRightCell) == 1 && SetLevel.getDb (upRightCell) == 0 && SetLevel.getRb (diagCell) == 0 && SetLevel.getLb (belowUpRight) == 0) {
					break;
				}
			}
			result = diagCell;
		}

		return result;
	}

	/// <summary>
	/// Mirror of freeCellLeft: the column falls down to 1 and the sides are swapped, and the extra
	/// above-left test applies at column 5 and below.
	/// </summary>
	int freeCellRight (int idChip)
	{
		int result = 0;
		int cell = SetLevel.getCellInNum (idChip);
		int cell_c = SetLevel.getCellColumn (cell);
		int cell_r = SetLevel.getCellRow (cell);
		int prevDiag = 0;
		int belowPrev = 0;
		int diagCell = 0;
		int aboveDiag = 0;
		int upLeftCell = 0;
		int upLeftState = 0;
		for (int i = cell_c - 1, row = cell_r - 1; i >= 1 && row >= 1; i--, row--) {
			if (SetLevel.getCellState (cell) != 1) {
				break;
			}
			diagCell = SetLevel.getCellRC (row, i);
			if (SetLevel.getCellState (diagCell) != 1) {
				break;
			}
			if (SetLevel.getNumInCell (diagCell) != 0) {
				break;
			}
			if (this.checkMoveDown () != 0) {
				break;
			}
			prevDiag = SetLevel.getCellRC (SetLevel.getCellRow (diagCell) + 1, SetLevel.getCellColumn (diagCell) + 1);
			aboveDiag = SetLevel.getCellRC (row + 1, i);
			if (SetLevel.getDb (prevDiag) > 0 && SetLevel.getDb (aboveDiag) > 0) {
				break;
			}
			belowPrev = SetLevel.getDownCell (prevDiag);
			if (SetLevel.getDb (aboveDiag) > 0 && (SetLevel.getRb (diagCell) > 0 || SetLevel.getLb (belowPrev) > 0)) {
				break;
			}
			int leftOfPrev = SetLevel.getLeftCell (prevDiag);
			if ((SetLevel.getLb (prevDiag) > 0 || SetLevel.getRb (leftOfPrev) > 0 || SetLevel.getCellState (leftOfPrev) != 1) && (SetLevel.getLb (belowPrev) > 0 || SetLevel.getRb (diagCell) > 0)) {
				break;
			}
			if (this.alterFill (diagCell) == 1) {
				break;
			}
			upLeftCell = SetLevel.getCellRC (row + 1, i - 1);
			upLeftState = SetLevel.getCellState (upLeftCell);
			if (upLeftState == 1 && i <= 5) {
				int belowUpLeft = SetLevel.getDownCell (upLeftCell);

				if (this.alterFill (upLeftCell) == 1 && SetLevel.getDb (upLeftCell) == 0 && SetLevel.getLb (diagCell) == 0 && SetLevel.getRb (belowUpLeft) == 0) {
					break;
				}
			}
			result = diagCell;
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when the cell above has a state other than 0 or 1, when getDb of that cell is
	/// positive, or when getUb of this cell is positive. Otherwise it climbs the column up to row
	/// 8. At the first cell whose state is neither 0 nor 1, it gives 0 if both side neighbours have
	/// a state other than 1. It stops early with 1 when a diagonal neighbour one row higher has
	/// state 1 and is occupied. Every other case gives 1.
	/// </summary>
	int alterFill (int cell)
	{
		int result = 1;
		int cell_r = SetLevel.getCellRow (cell);
		int cell_c = SetLevel.getCellColumn (cell);
		int upCell = SetLevel.getCellRC (cell_r + 1, cell_c);
		int upState = SetLevel.getCellState (upCell);
		if ((upState != 1 && upState != 0) || SetLevel.getDb (upCell) > 0 || SetLevel.getUb (cell) > 0) {

			result = 0;
		} else {
			for (int i = cell_r + 1; i < 9; i++) {
				int columnCell = SetLevel.getCellRC (i, cell_c);
				int columnState = SetLevel.getCellState (columnCell);
				if (columnState != 1 && columnState != 0) {
					int leftCell = SetLevel.getCellRC (i, cell_c - 1);
					int rightCell = SetLevel.getCellRC (i, cell_c + 1);
					if (SetLevel.getCellState (leftCell) != 1 && SetLevel.getCellState (rightCell) != 1) {
						result = 0;
					}
					break;
				} else {
					int upLeftCell = SetLevel.getCellRC (i + 1, cell_c - 1);
					int upRightCell = SetLevel.getCellRC (i + 1, cell_c + 1);
					if ((SetLevel.getNumInCell (upLeftCell) != 0 && SetLevel.getCellState (upLeftCell) == 1) || (SetLevel.getNumInCell (upRightCell) != 0 && SetLevel.getCellState (upRightCell) == 1)) {
						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// newScale must be set before the call. At speedscale 12 a shrink from 1,1,1 to zero, a length
	/// of about 1.73, takes about 0.14 s.
	/// </summary>
	void smoothScaling ()
	{
		startTimeScale = Time.time;
		spriteStartScale = transform.localScale;
		journeyLengthScale = Vector3.Distance (spriteStartScale, newScale);
		isScaling = 1;
	}

	void OnDestroy ()
	{
		SetLevel.playSound ("chipsremove");
	}

	/// <summary>
	/// Returns 1 while any target cell is queued.
	/// </summary>
	int checkChipMoveCellLocal ()
	{
		int result = 0;
		if (ChipToCellLocal.Count > 0) {
			result = 1;
		}
		return result;
	}
	
	int getChipMoveFromCellLocal ()
	{
		int result = 0;
		if (ChipFromCellLocal.Count > 0) {
			result = ChipFromCellLocal [0];
			ChipFromCellLocal.RemoveAt (0);
		}
		return result;
	}
	
	/// <summary>
	/// Removes and returns the oldest target cell, or 0 when the queue is empty.
	/// </summary>
	int getChipMoveToCellLocal ()
	{
		int result = 0;
		if (ChipToCellLocal.Count > 0) {
			result = ChipToCellLocal [0];
			ChipToCellLocal.RemoveAt (0);
		}
		return result;
	}

	/// <summary>
	/// Returns 1 when the chip's cell and the cell one row lower both have state 1 and the lower
	/// cell is empty; a positive getDb on the chip's cell or getUb on the lower cell forces 0.
	/// </summary>
	int checkMoveDown ()
	{
		int result = 0;
		int cell = SetLevel.getCellInNum (idChip);
		int cell_r = SetLevel.getCellRow (cell);
		int cell_c = SetLevel.getCellColumn (cell);
		int downCell = SetLevel.getCellRC (cell_r - 1, cell_c);
		if (SetLevel.getCellState (cell) == 1 && SetLevel.getCellState (downCell) == 1 && SetLevel.getNumInCell (downCell) == 0) {
			result = 1;
		}
		if (SetLevel.getDb (cell) > 0 || SetLevel.getUb (downCell) > 0) {
			result = 0;
		}
		return result;
	}
}
