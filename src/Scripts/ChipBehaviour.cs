/*
 * Base behaviour shared by every board object: type and movability flags, overridable hooks for
 * deletion, boosters and bonuses, a count badge, scale and animator helpers, and falling along a
 * path of cells. Callers append path nodes with AddCellMove, which starts one MoveCells coroutine
 * per run. That coroutine walks the nodes in order while more may still be appended. A chip with
 * MoveAfter set waits for that chip to pull ahead before each node, so chips in a column fall
 * without overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Общее поведение любого объекта поля (все три слоя клетки):
// тип, подвижность, путь падения по клеткам, удаление, бустеры и бонусы
public class ChipBehaviour : MonoBehaviour {

	public TypeChip typeChip;
	public bool isMovableChip = true;
	public bool active_din = true;
	public bool active_tail = true;

	[NonSerialized]
	public Combination combo;
	[NonSerialized]
	public bool isDetonated;

	public int Cellin { get; set; }
	public int MoveOrder { get; set; }
	public GameObject MoveAfter { get; set; }

	List<int> cellsmove = new List<int>();		// узлы пути (концы отрезков)
	List<int> cellsmovefull = new List<int>();	// все клетки, через которые проходит фишка
	bool moving;
	/// <summary>
	/// Starts at 1; AddCountChip raises it and shows an "x" badge, and ResetCountChip returns it to
	/// 1.
	/// </summary>
	int countChip = 1;
	GameObject countText;
	Vector3 scaleChip;
	/// <summary>
	/// scaleChip keeps the scale from before the first SetScale, so factors don't compound and
	/// ResetScale can restore it.
	/// </summary>
	bool scaled;

	public virtual int SubtypeChip {
		get { return 0; }
	}

	public bool IsMovableChip {
		get { return isMovableChip; }
	}

	public int MoveCount {
		get { return cellsmove.Count; }
	}

	public int FirstCellMove {
		get { return cellsmove.Count > 0 ? cellsmove[0] : -1; }
	}

	public int LastCellMove {
		get { return cellsmove.Count > 0 ? cellsmove[cellsmove.Count - 1] : -1; }
	}

	// удалить (совпадение, взрыв, бустер, бонус); obj - кто удаляет
	public virtual void DeleteChip(GameObject obj) {
	}

	public void DeleteChip() {
		DeleteChip(null);
	}

	// удалить без брызг и очков
	public virtual void SilentDeleteChip(GameObject obj) {
		// Defaults to a normal delete; ChipSimple overrides it to skip score, particles and the
		// task flight.
		DeleteChip(obj);
	}

	public void SilentDeleteChip() {
		SilentDeleteChip(null);
	}

	// бустер 1 (молоток) - удалить фишку
	public virtual void ActivateBooster(int num_booster) {
		// Only booster 1 acts here; any other number does nothing unless a subclass overrides
		// this.
		if (num_booster == 1) {
			DeleteChip();
		}
	}

	// сработать бонусу слоя 0 от фишки obj
	public virtual void ActivateBonusChip(GameObject obj) {
		DeleteChip(obj);
	}

	public virtual int GetCountChip() {
		return countChip;
	}

	public void AddCountChip() {
		countChip++;
		GameObject prefab = Base.gameController().combo_count_chip_text;
		// The badge is created once and parented to the chip, so later calls only update its text
		// and it moves and is destroyed with the chip.
		if (countText == null) {
			Vector3 pos = new Vector3(transform.position.x, transform.position.y, Base.zLayer(4));
			countText = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
			countText.transform.parent = transform;
		}
		if (countText != null) {
			Base.getChildObjectByName(countText, "text").GetComponent<TextMesh>().text = "x" + countChip.ToString();
		}
	}

	public void ResetCountChip() {
		countChip = 1;
		if (countText != null) {
			Destroy(countText);
			countText = null;
		}
	}

	public void SetScale(float k) {
		if (!scaled) {
			scaleChip = transform.localScale;
			scaled = true;
		}
		// Example: original scale 1, SetScale(1.2) then SetScale(0.8) gives 0.8, not 0.96.
		transform.localScale = scaleChip * k;
	}

	public void ResetScale() {
		if (scaled) {
			transform.localScale = scaleChip;
		}
	}

	public void ResetAnim() {
		SetStateChip(0);
	}

	public void PlayHint() {
		// State 12 is the hint and 0 the rest state; ChipSimple's idle animation uses states 1 to
		// 5.
		SetStateChip(12);
	}

	public void StopHint() {
		SetStateChip(0);
	}

	protected void SetStateChip(int state) {
		GameObject sprite = Base.getChildObjectByName(gameObject, "sprite");
		// A chip without a "sprite" child or without an Animator is skipped silently.
		if (sprite != null && sprite.GetComponent<Animator>() != null) {
			sprite.GetComponent<Animator>().SetInteger("StateChip", state);
		}
	}

	// следующий узел пути
	public void AddCellMove(int cell) {
		cellsmove.Add(cell);
		// Only one coroutine runs per chip; while it runs, new nodes are appended and picked up by
		// its loop.
		if (!moving) {
			moving = true;
			StartCoroutine(MoveCells());
		}
	}

	// промежуточная клетка пути
	public void AddCellMoveFull(int cell) {
		cellsmovefull.Add(cell);
	}

	public bool IsNodeCellMove(int cell) {
		return cellsmove.Contains(cell);
	}

	public bool MoveContains(int cell) {
		return cellsmovefull.Contains(cell) || cellsmove.Contains(cell);
	}

	// Движение по узлам пути. Фишка с MoveAfter ждет, пока та отойдет на клетку вниз или остановится
	IEnumerator MoveCells() {
		// The one-frame wait lets nodes and MoveAfter set in the same frame be seen before the
		// ordering checks below.
		yield return null;
		Round round = Base.currentRound();
		if (MoveAfter == null) {
			round.SetChipMoveAfter(gameObject, null);
		}
		// Checked again because SetChipMoveAfter may have assigned MoveAfter; only a chip still
		// without one calls SetChipMoveAfterStartFall.
		if (MoveAfter == null) {
			round.SetChipMoveAfterStartFall(gameObject);
		}
		// фишка уже не в клетке (кристалл ушел в выход) - уходит с поля по прибытии
		bool exit = round.ChipInCell(gameObject) < 0;
		// The chip stays in animdelay until it is deleted at the end, and the Contains check
		// avoids duplicates.
		if (exit && !round.animdelay.Contains(gameObject)) {
			round.animdelay.Add(gameObject);
		}
		// speed is declared outside the loop, so it keeps growing across nodes by 0.6 each frame
		// from 0.22; after three frames it is 2.02.
		float speed = 0.22F;
		while (cellsmove.Count > 0) {
			while (!MoveAfterFar(round)) {
				yield return null;
			}
			int cell = cellsmove[0];
			Vector3 spritePosition = transform.position;
			Vector3 spriteDestination = new Vector3(round.CellX(cell), round.CellY(cell), transform.position.z);
			float startTime = Time.time;
			float journeyLength = Vector3.Distance(spritePosition, spriteDestination);
			// Vector3.Lerp clamps the fraction at 1, so the position lands exactly on the
			// destination and the loop ends.
			while (transform.position != spriteDestination) {
				speed = speed + 0.6F;
				float distCovered = (Time.time - startTime) * speed;
				if (journeyLength != 0) {
					float fracJourney = distCovered / journeyLength;
					transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);
				}
				// Yielding only while not yet arrived lets the next node start in the same frame.
				if (transform.position != spriteDestination) {
					yield return null;
				}
			}
			// A node is removed only after arrival, so MoveCount and FirstCellMove still include
			// the node in progress.
			cellsmove.RemoveAt(0);
		}
		// Path state is cleared at the end, so MoveContains and MoveAfterFar no longer report this
		// run.
		cellsmovefull.Clear();
		MoveAfter = null;
		moving = false;
		if (exit) {
			round.animdelay.Remove(gameObject);
			DeleteChip();
		}
	}

	/// <summary>
	/// True when nothing is followed, the followed chip is standing, or it follows this chip, which
	/// avoids a mutual wait; otherwise Base.PositionLargerY decides with a margin of
	/// round.cellWidthy() / 100.
	/// </summary>
	bool MoveAfterFar(Round round) {
		if (MoveAfter == null) {
			return true;
		}
		ChipBehaviour after = MoveAfter.GetComponent<ChipBehaviour>();
		if (after.MoveCount == 0 || after.MoveAfter == gameObject) {
			return true;
		}
		return Base.PositionLargerY(transform.position, MoveAfter.transform.position, round.cellWidthy() / 100);
	}
}
