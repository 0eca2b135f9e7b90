/*
 * Simple chip and base for the special chips. Deletion takes it out of its cell, breaks the ice
 * and fires the bonus beneath, and adds score. The chip then either flies to a matching task
 * counter or plays a shrink animation with particles and is destroyed half a second later. While
 * it is being removed it stays in the round's animdelay list, and DestroyChip takes it out. Idle
 * chips play random animations, and splash tails or flying dynamites that touch a chip delete it
 * outside the swap, move and no-match phases.
 */
using System.Collections;
using UnityEngine;

// Простая фишка (фрукт) и основа бомбы, динамитов, бутылки, кристалла и обертки
public class ChipSimple : ChipBehaviour {

	public int subtypeChip;
	public GameObject particle;

	public float speed = 0.6F;
	public float chipSpeed = 0.22F;

	protected Round currentRound;
	protected float startTime;
	protected Vector3 spritePosition;
	protected Vector3 spriteDestination;
	protected int isMoving = 0; // 2 - полет к заданию
	protected float journeyLength;

	/// <summary>
	/// Set on the first removal, so later hits on the same chip neither score nor remove it twice.
	/// </summary>
	bool isDeleted;

	public override int SubtypeChip {
		get { return subtypeChip; }
	}

	void Start() {
		if (currentRound == null) {
			currentRound = Base.currentRound();
		}
		// Each chip gets its own random first delay (3 to 10 s) and period (6 to 12 s), so idle
		// animations are staggered.
		InvokeRepeating("RandomRotate", Random.Range(3f, 10f), Random.Range(6f, 12f));
	}

	public override void DeleteChip(GameObject obj) {
		// A chip never deletes itself through its own reference; a null source is allowed.
		if (obj != this.gameObject || obj == null) {
			if (!isDeleted) {
				TakeFromCell();

				// A negative numtask means that no task counts this chip's type and subtype.
				int numtask = currentRound.ChipInTasks(typeChip, subtypeChip);
				// Every deleted chip adds 20 points, whether or not it goes to a task.
				Base.hudTarget().AddScore(20);
				if (numtask >= 0) {
					// фишка задания летит к своему счетчику
					StartCoroutine(MoveToTask(numtask));
				} else {
					if (particle != null) {
						Vector3 poschip = new Vector3(transform.position.x, transform.position.y, Base.zLayer(3) - 0.05f);
						Instantiate(particle, poschip, Quaternion.identity);
					}
					GetComponent<Animation>().Play("delete_scale");
					Invoke("DestroyChip", 0.5f);
				}
			}
		}
	}

	public override void SilentDeleteChip(GameObject obj) {
		if (obj != this.gameObject || obj == null) {
			if (!isDeleted) {
				TakeFromCell();
				GetComponent<Animation>().Play("delete_scale");
				Invoke("DestroyChip", 0.5f);
			}
		}
	}

	// убрать фишку из клетки: лед под ней трескается, бонус под ней срабатывает
	void TakeFromCell() {
		isDeleted = true;
		AddDelay();
		int cellcur = currentRound.ChipInCell(this.gameObject);
		if (cellcur < 0) {
			return;
		}
		// The slot is freed first, so lookups treat the cell as empty while the chip is still
		// animating.
		currentRound.cells[cellcur].curObjLayers[1] = null;
		GameObject ice = currentRound.cells[cellcur].curObjLayers[2];
		if (ice != null) {
			ice.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
		}
		GameObject bonus = currentRound.cells[cellcur].curObjLayers[0];
		if (bonus != null) {
			Combination combo1 = bonus.GetComponent<ChipBehaviour>().combo;
			// The bonus fires only if it is not already tagged with this chip's combination; it
			// takes that combination first, so other chips of the same match skip it.
			if (combo1 != combo || combo1 == null || combo == null) {
				bonus.GetComponent<ChipBehaviour>().combo = combo;
				bonus.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
			}
		}
	}

	IEnumerator MoveToTask(int numtask) {
		GameObject task = Base.hudTarget().tasks[numtask];
		// Moved to layer 4 depth for the flight, aiming at the task icon at that same depth.
		transform.position = new Vector3(transform.position.x, transform.position.y, Base.zLayer(4));
		spritePosition = transform.position;
		spriteDestination = new Vector3(task.transform.position.x, task.transform.position.y, Base.zLayer(4));
		startTime = Time.time;
		journeyLength = Vector3.Distance(spritePosition, spriteDestination);
		speed = chipSpeed;
		isMoving = 2;
		// The flight uses the same acceleration as falling: speed grows by 0.6 each frame from
		// chipSpeed until Lerp clamps onto the icon.
		while (isMoving == 2) {
			yield return null;
			speed = speed + 0.6F;
			float distCovered = (Time.time - startTime) * speed;
			if (journeyLength != 0) {
				float fracJourney = distCovered / journeyLength;
				transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);
			}
			if (transform.position == spriteDestination) {
				isMoving = 0;
			}
		}
		// The task counts GetCountChip, so a chip showing an x3 badge adds 3.
		task.GetComponent<ChipTask>().AddCount(GetCountChip());
		DestroyChip();
	}

	public void AddDelay() {
		// Fetched lazily so that calls made before Start still have a round.
		if (currentRound == null) {
			currentRound = Base.currentRound();
		}
		if (!currentRound.animdelay.Contains(gameObject)) {
			currentRound.animdelay.Add(gameObject);
		}
	}

	public void RemoveDelay() {
		if (currentRound == null) {
			currentRound = Base.currentRound();
		}
		currentRound.animdelay.Remove(gameObject);
	}

	public void DestroyChip() {
		RemoveDelay();
		Destroy(gameObject);
	}

	// случайное движение фрукта в ожидании хода
	public virtual void RandomRotate() {
		// Runs only while waiting for the user, standing still and not being removed; Random.Range
		// with ints excludes 6, so states 1 to 5.
		if (Base.GamePhase == Phases.WaitUser && MoveCount == 0 && !isDeleted) {
			SetStateChip(Random.Range(1, 6));
		}
	}

	// удар хвоста брызг (splash) или летящего динамита (din)
	public virtual void OnTriggerEnter(Collider other) {
		// Hits are ignored during the no-match, swap and chip-move phases.
		if (Base.GamePhase != Phases.Nomatches && Base.GamePhase != Phases.SwapCells && Base.GamePhase != Phases.ChipMove) {
			if (other.name.Contains("splash")) {
				// For a splash, the collider's grandparent owns the tail and its active_tail
				// decides; for a din, the collider's own active_din decides.
				if (other.gameObject.transform.parent.transform.parent.GetComponent<ChipBehaviour>().active_tail) {
					DeleteChip(other.gameObject);
				}
			}
			if (other.name.Contains("din")) {
				if (other.gameObject.transform.GetComponent<ChipBehaviour>().active_din) {
					DeleteChip(other.gameObject);
				}
			}
		}
	}
}
