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

	List<int> ChipFromCellLocal = new List<int> ();	
	List<int> ChipToCellLocal = new List<int> ();

	float chipSpeed = 0.22f;

	int idChip;
	int isMoving;
	int direct;
	int activeChip;
	int typeChip;

	int isScaling;
	Vector3 newScale;
	Vector3 spriteStartScale;
	int cellStartDelay;
	int cellTo;
	int destroy;

	float speedscale = 12f;

	int cell_current;

	void Start()
	{
		chip = this.gameObject;
		idChip = this.gameObject.GetInstanceID ();
		typeChip = SetLevel.chipType (this.gameObject.name);

		int num = SetLevel.getCellInNum (idChip);
		int num2 = SetLevel.freeCellDown (idChip, 0);

		if (num2 != 0) { num = num2; }

		if (num != 0) {
			ChipToCellLocal.Add (num);
			SetLevel.setGemt (num, typeChip);

			chip.gameObject.tag = num.ToString ();
			SetLevel.setGemm (int.Parse (chip.gameObject.tag), 1);
		} else {
			outField = 1;
		}
	}

	int outField = 0;
	int wrap_mode = 0;
	int wrap_cell = 0;
	int cell_cur = 0;

	int target = 0;

	void crystalInTarget ()
	{
		cell_cur = SetLevel.getCellInNum (idChip);

		if (SetLevel.getTaskType (1) == 3) {
			SetLevel.setTaskNumCur (1);
			checkCountTask ();
		}
		SetLevel.setGemc (cell_cur, 0);
	}
	
	void checkCountTask ()
	{
		GameObject taskChipNum = GameObject.FindWithTag ("task1");
		TextMesh ttcn = taskChipNum.GetComponentInChildren<TextMesh> ();

		int cur = SetLevel.getTaskNumCur (1);
		int num = SetLevel.getTaskNum (1);
		int viewNum = num - cur;

		ttcn.text = cur.ToString () + "/" + num.ToString ();	
	}
	
	void Update()
	{
		// for align to screen if start crystal move out of field
		if (outField == 1) {
			int num7 = SetLevel.getCellInNum (idChip);

			if (num7 != 0) {
				Vector3 p = this.transform.position;
				int num8 = SetLevel.getCellXY (p.x, this.transform.position.y);
				if (num8 != num7) {
					ChipToCellLocal.Add (num7);
					SetLevel.setGemt (num7, typeChip);

					chip.gameObject.tag = num7.ToString ();
					newScale = new Vector3 (0.65f, 0.65f, 0.65f);
					smoothScaling (); // scale enable true

					outField = 0;
				}
			}
		}

		// default game code
		if (outField == 0) {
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
				int num3 = SetLevel.getCellInNum (idChip);

				// move down
				int num4 = SetLevel.freeCellDown (idChip, 0);
				if (num4 != 0) {
					direct = 0;
					activeChip = 1;
				} else if (checkMoveDown () == 0) {
					// select random direction left or right
					int num5 = freeCellLeft (idChip);
					int num6 = freeCellRight (idChip);
					if (num5 != 0 && num6 != 0) {
						direct = UnityEngine.Random.Range (1, 3);
						activeChip = 1;
					}
					if (num5 != 0 && num6 == 0) {
						direct = 1;
						activeChip = 1;
					}
					if (num5 == 0 && num6 != 0) {
						direct = 2;
						activeChip = 1;
					}
				}
			}

			// move down
			if (activeChip == 1 && direct == 0 && cellStartDelay == 0) {
				int num16 = SetLevel.getCellInNum (idChip);
				int num17 = SetLevel.freeCellDown (idChip, 0);

				if (num17 != 0) {
					ChipToCellLocal.Add (num17);
					
					cellStartDelay = num16;
					Invoke ("gemcFree", 0.04f);
					SetLevel.setGemc (num17, idChip);
					SetLevel.setGemt (num17, typeChip);
					chip.gameObject.tag = num17.ToString ();
				}
			}

			// move left
			if (activeChip == 1 && direct == 1 && checkMoveDown () == 0 && cellStartDelay == 0) {
				int num18 = SetLevel.getCellInNum (idChip);
				int num19 = freeCellLeft (idChip);

				if (num19 != 0) {
					ChipToCellLocal.Add (num19);
					
					cellStartDelay = num18;
					if (SetLevel.isEntryPoint (num18) == 1) {
						Invoke ("gemcFree", 0.1f);
					} else {
						Invoke ("gemcFree", 0.06f);
					}
					SetLevel.setGemc (num19, idChip);
					SetLevel.setGemt (num19, typeChip);
					chip.gameObject.tag = num19.ToString ();
				}
			}
			// move right
			if (activeChip == 1 && direct == 2 && checkMoveDown () == 0 && cellStartDelay == 0) {
				int num20 = SetLevel.getCellInNum (idChip);
				int num21 = freeCellRight (idChip);
				if (num21 != 0) {
					ChipToCellLocal.Add (num21);
					
					cellStartDelay = num20;
					if (SetLevel.isEntryPoint (num20) == 1) {
						Invoke ("gemcFree", 0.1f);
					} else {
						Invoke ("gemcFree", 0.06f);
					}
					SetLevel.setGemc (num21, idChip);
					SetLevel.setGemt (num21, typeChip);
					chip.gameObject.tag = num21.ToString ();
				}
			}

			// left or right select 
			if (activeChip == 1 && cellStartDelay == 0) {
				while (true) {
					if (direct == 0) {
						if (checkMoveDown () == 1) {
							break;
						}
						int num28 = freeCellLeft (idChip);
						int num29 = freeCellRight (idChip);
						if (num28 != 0 && num29 == 0) {
							direct = 1; 
							break;
						} else {
							if (num28 == 0 && num29 != 0) {
								direct = 2; 
								break;
							} else {
								if (num28 != 0 && num29 != 0) {
									direct = UnityEngine.Random.Range (1, 3);
									break;
								} else if (num28 == 0 && num29 == 0) {
									direct = 0;
									SetLevel.setChipMoveState (idChip, 0);
									activeChip = 0;
									break;
								}
							}
						}
					}
					if (direct == 1) {
						int num30 = SetLevel.freeCellDown (idChip, 0);
						if (num30 != 0) {
							direct = 0; 
							break;
						}
						if (num30 == 0) {
							if (checkMoveDown () == 1) {
								break;
							}
							int num31 = this.freeCellRight (idChip);
							if (num31 != 0) {
								direct = 2; 
								break;
							}
							if (num31 == 0) {
								direct = 0;
								SetLevel.setChipMoveState (idChip, 0);
								activeChip = 0;
								break;
							}
						}
					}
					if (direct == 2) {
						int num32 = SetLevel.freeCellDown (idChip, 0);
						if (num32 != 0) {
							direct = 0; 
							break;
						}
						if (num32 == 0) {
							if (checkMoveDown () == 1) {
								break;
							}
							int num33 = this.freeCellLeft (idChip);
							if (num33 != 0) {
								direct = 1;
								break;
							}
							if (num33 == 0) {
								direct = 0;
								SetLevel.setChipMoveState (idChip, 0);
								activeChip = 0;
								break;
							}
						}
					}
				}

			}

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
			speed += 0.6f;
			float distCovered = (Time.time - startTime) * speed;
			if (journeyLength != 0.0f) {
				float fracJourney = distCovered / journeyLength;
				transform.position = Vector3.Lerp (spritePosition, spriteDestination, fracJourney);
			}
			if (transform.position == spriteDestination) {
				isMoving = 0;
				SetLevel.setGemm (int.Parse (chip.gameObject.tag), 0);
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
				if (destroy == 1) {
					Destroy (this.gameObject);
				}
			}
		}
	}

	int freeCellLeft (int idChip)
	{
		int num = 0;
		int cellInNum = SetLevel.getCellInNum (idChip);
		int cell_c = SetLevel.getCellColumn (cellInNum);
		int cell_r = SetLevel.getCellRow (cellInNum);
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		for (int i = cell_c + 1, num3 = cell_r - 1; i <= 9 && num3 >= 1; i++, num3--) {
			if (SetLevel.getCellState (cellInNum) != 1) {
				break;
			}
			num4 = SetLevel.getCellRC (num3, i);
			if (SetLevel.getCellState (num4) != 1) {
				break;
			}
			if (SetLevel.getNumInCell (num4) != 0) {
				break;
			}
			if (this.checkMoveDown () != 0) {
				break;
			}
			num5 = SetLevel.getCellRC (num3 + 1, i);
			num6 = SetLevel.getCellRC (SetLevel.getCellRow (num4) + 1, SetLevel.getCellColumn (num4) - 1);
			if (SetLevel.getDb (num6) > 0 && SetLevel.getDb (num5) > 0) {
				break;
			}
			num7 = SetLevel.getDownCell (num6);
			if (SetLevel.getDb (num5) > 0 && (SetLevel.getLb (num4) > 0 || SetLevel.getRb (num7) > 0)) {
				break;
			}
			int num10 = SetLevel.getRightCell (num6);
			if ((SetLevel.getRb (num6) > 0 || SetLevel.getLb (num10) > 0 || SetLevel.getCellState (num10) != 1) && (SetLevel.getRb (num7) > 0 || SetLevel.getLb (num4) > 0)) {
				break;
			}
			if (this.alterFill (num4) == 1) {
				break;
			}
			num8 = SetLevel.getCellRC (num3 + 1, i + 1);
			num9 = SetLevel.getCellState (num8);
			if (num9 == 1 && i > 5) {
				int downCell2 = SetLevel.getDownCell (num8);
				if (this.alterFill (num8) == 1 && SetLevel.getDb (num8) == 0 && SetLevel.getRb (num4) == 0 && SetLevel.getLb (downCell2) == 0) {
					break;
				}
			}
			num = num4;
		}

		return num;
	}

	int freeCellRight (int idChip)
	{
		int result = 0;
		int cellInNum = SetLevel.getCellInNum (idChip);
		int cell_c = SetLevel.getCellColumn (cellInNum);
		int cell_r = SetLevel.getCellRow (cellInNum);
		int num4 = 0;
		int num5 = 0;
		int num6 = 0;
		int num7 = 0;
		int num8 = 0;
		int num9 = 0;
		for (int i = cell_c - 1, num3 = cell_r - 1; i >= 1 && num3 >= 1; i--, num3--) {
			if (SetLevel.getCellState (cellInNum) != 1) {
				break;
			}
			num6 = SetLevel.getCellRC (num3, i);
			if (SetLevel.getCellState (num6) != 1) {
				break;
			}
			if (SetLevel.getNumInCell (num6) != 0) {
				break;
			}
			if (this.checkMoveDown () != 0) {
				break;
			}
			num4 = SetLevel.getCellRC (SetLevel.getCellRow (num6) + 1, SetLevel.getCellColumn (num6) + 1);
			num7 = SetLevel.getCellRC (num3 + 1, i);
			if (SetLevel.getDb (num4) > 0 && SetLevel.getDb (num7) > 0) {
				break;
			}
			num5 = SetLevel.getDownCell (num4);
			if (SetLevel.getDb (num7) > 0 && (SetLevel.getRb (num6) > 0 || SetLevel.getLb (num5) > 0)) {
				break;
			}
			int num10 = SetLevel.getLeftCell (num4);
			if ((SetLevel.getLb (num4) > 0 || SetLevel.getRb (num10) > 0 || SetLevel.getCellState (num10) != 1) && (SetLevel.getLb (num5) > 0 || SetLevel.getRb (num6) > 0)) {
				break;
			}
			if (this.alterFill (num6) == 1) {
				break;
			}
			num8 = SetLevel.getCellRC (num3 + 1, i - 1);
			num9 = SetLevel.getCellState (num8);
			if (num9 == 1 && i <= 5) {
				int downCell2 = SetLevel.getDownCell (num8);

				if (this.alterFill (num8) == 1 && SetLevel.getDb (num8) == 0 && SetLevel.getLb (num6) == 0 && SetLevel.getRb (downCell2) == 0) {
					break;
				}
			}
			result = num6;
		}
		return result;
	}

	int alterFill (int cell)
	{
		int result = 1;
		int cell_r = SetLevel.getCellRow (cell);
		int cell_c = SetLevel.getCellColumn (cell);
		int cellRC = SetLevel.getCellRC (cell_r + 1, cell_c);
		int cellState = SetLevel.getCellState (cellRC);
		if ((cellState != 1 && cellState != 0) || SetLevel.getDb (cellRC) > 0 || SetLevel.getUb (cell) > 0) {

			result = 0;
		} else {
			for (int i = cell_r + 1; i < 9; i++) {
				int cellRC2 = SetLevel.getCellRC (i, cell_c);
				int cellState2 = SetLevel.getCellState (cellRC2);
				if (cellState2 != 1 && cellState2 != 0) {
					int cellRC3 = SetLevel.getCellRC (i, cell_c - 1);
					int cellRC4 = SetLevel.getCellRC (i, cell_c + 1);
					if (SetLevel.getCellState (cellRC3) != 1 && SetLevel.getCellState (cellRC4) != 1) {
						result = 0;
					}
					break;
				} else {
					int cellRC5 = SetLevel.getCellRC (i + 1, cell_c - 1);
					int cellRC6 = SetLevel.getCellRC (i + 1, cell_c + 1);
					if ((SetLevel.getNumInCell (cellRC5) != 0 && SetLevel.getCellState (cellRC5) == 1) || (SetLevel.getNumInCell (cellRC6) != 0 && SetLevel.getCellState (cellRC6) == 1)) {
						break;
					}
				}
			}
		}
		return result;
	}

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

	int checkChipMoveCellLocal ()
	{
		int num = 0;
		if (ChipToCellLocal.Count > 0) {
			num = 1;
		}
		return num;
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
	
	int getChipMoveToCellLocal ()
	{
		int result = 0;
		if (ChipToCellLocal.Count > 0) {
			result = ChipToCellLocal [0];
			ChipToCellLocal.RemoveAt (0);
		}
		return result;
	}

	int checkMoveDown ()
	{
		int result = 0;
		int cellInNum = SetLevel.getCellInNum (idChip);
		int cell_r = SetLevel.getCellRow (cellInNum);
		int cell_c = SetLevel.getCellColumn (cellInNum);
		int cellRC = SetLevel.getCellRC (cell_r - 1, cell_c);
		if (SetLevel.getCellState (cellInNum) == 1 && SetLevel.getCellState (cellRC) == 1 && SetLevel.getNumInCell (cellRC) == 0) {
			result = 1;
		}
		if (SetLevel.getDb (cellInNum) > 0 || SetLevel.getUb (cellRC) > 0) {
			result = 0;
		}
		return result;
	}
}
