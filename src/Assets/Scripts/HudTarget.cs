/*
 * Shows the current round's goal chips on the HUD and tracks the score, filling three star meters
 * as it grows. Start caches the round and both layout roots, then positions them; the rotation
 * event from InterfaceController repeats this positioning. SetTasks creates one chip per round
 * task at named anchors and fills the tasks array, which every later task method walks by index.
 * The score is not kept in a field. It lives in the text of a TextMesh under the moves HUD, which
 * AddScore and GetScore parse and rewrite.
 */
using UnityEngine;

public class HudTarget : MonoBehaviour {
	
	/// <summary>
	/// One instantiated chip per round task, in the same order as currentRound.tasks; UpdateTasks
	/// relies on this index match.
	/// </summary>
	public GameObject[] tasks;
	public GameObject starparticle;
	
	private Round currentRound;
	/// <summary>
	/// Each flag makes its star's full fill and particle burst happen only once for the life of
	/// this component.
	/// </summary>
	private bool isdoneStar1;
	private bool isdoneStar2;
	private bool isdoneStar3;
	
	private GameObject hudtargetlandscape;
	private GameObject hudtargetportrait;	
	
	
	void OnEnable () {
		InterfaceController.OnRotateSecond += setPosition;
	}
	
	void OnDisable () {
		InterfaceController.OnRotateSecond -= setPosition;
	}
	
	void Start () {
		currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		
		hudtargetlandscape = Base.getChildObjectByName(this.gameObject, "hud_target_landscape");
		hudtargetportrait = Base.getChildObjectByName(this.gameObject, "hud_target_portrait");
		
		setPosition();
	}
	
	void Update () {
		
	}
	
	void setPosition () {
		
		// Looked up again here because the rotation event is subscribed in OnEnable and can call
		// this before Start has run.
		hudtargetlandscape = Base.getChildObjectByName(this.gameObject, "hud_target_landscape");
		hudtargetportrait = Base.getChildObjectByName(this.gameObject, "hud_target_portrait");
		
		// The layout for the current orientation is placed relative to the camera, and the other
		// layout is moved to a fixed point at x 50.
		if (Base.ScreenOrient() == GameOrient.Landscape) {
                hudtargetportrait.transform.position = new Vector3(50, 0, gameObject.transform.position.z);
                hudtargetlandscape.transform.position = Base.objPositionCam(gameObject, 0, 50);
            } else {
                hudtargetportrait.transform.position = Base.objPositionCam(gameObject, 50, 100);
                hudtargetlandscape.transform.position = new Vector3(50, 0, gameObject.transform.position.z);
            }
		
		setPositionTasks();
	}
	
	
	public void SetTasks () {
		currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		
		GameObject taskspivot = null;
		
		if (Base.ScreenOrient() == GameOrient.Landscape) {
			taskspivot = Base.getChildObjectByName(hudtargetlandscape, "tasks_landscape");
        } else {
			taskspivot = Base.getChildObjectByName(hudtargetportrait, "tasks_portrait");
        }
		
		int taskscount = currentRound.tasks.Length;
		tasks = new GameObject[taskscount];
		for (int i = 0; i < taskscount; i++) {
			// Anchor names carry the task count and the index, so with 3 tasks the second chip
			// goes to "task3_1"; the pivot needs a full anchor set for each task count a round can
			// have.
			GameObject gameobjpos = Base.getChildObjectByName(taskspivot, "task" + taskscount.ToString() + "_" + i.ToString ());
			Vector3 posupdate = gameobjpos.transform.position;
			GameObject task = Instantiate(currentRound.tasks[i].task, posupdate, Quaternion.identity) as GameObject;
			// The anchor's world scale is copied before parenting; assigning transform.parent
			// keeps the world transform, so the chip keeps that size.
			task.transform.localScale = gameobjpos.transform.lossyScale;
			task.transform.parent = this.gameObject.transform;
			tasks[i] = task;
		}
		UpdateTasks ();
	}
	
	public void UpdateTasks () {
		Round currRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		RoundType typround = currRound.typround;
		for (int i = 0; i < tasks.Length; i++) {
			tasks[i].GetComponent<ChipTask>().SetTaskCount(currRound.tasks[i].count);
			if (typround == RoundType.Boss) {
				// In Boss rounds the count text on every chip is hidden.
				Base.getChildObjectByName(tasks[i], "text").GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}
	
	void setPositionTasks() {
		GameObject taskspivot = null;
		if (Base.ScreenOrient() == GameOrient.Landscape) {
			taskspivot = Base.getChildObjectByName(hudtargetlandscape, "tasks_landscape");
        } else {
			taskspivot = Base.getChildObjectByName(hudtargetportrait, "tasks_portrait");
        }
		for (int i = 0; i < tasks.Length; i++) {
			// Uses the same anchor naming as SetTasks, so chips move to the matching anchors of
			// the newly active layout.
			GameObject gameobjpos = Base.getChildObjectByName(taskspivot, "task" + tasks.Length.ToString() + "_" + i.ToString ());
			tasks[i].transform.position = gameobjpos.transform.position;
		}
	}
	
	public bool IsTasksDone () {
		// Boss rounds are finished when the moves HUD reports the dragon done, not when the chips
		// are.
		if (Base.currentRound().typround == RoundType.Boss) {
			return Base.hudMoves().isDragonDone();
		}
		for (int i = 0; i < tasks.Length; i++) {
			if (!tasks[i].GetComponent<ChipTask>().IsDone()) {
				return false;
			}
		}
		return true;
	}
	
	public void AddScore (int score) {
		// In Scores rounds the first chip counts score points, so its target is a score total.
		if (currentRound.typround == RoundType.Scores) {
			tasks[0].GetComponent<ChipTask>().AddCount(score);
		}
		GameObject hudmoves = Base.hudMovesObj();
		GameObject scorespivot = Base.getChildObjectByName(hudmoves, "ScoresPivot");
		GameObject textscores = Base.getChildObjectByName(scorespivot, "scorestext");
		
		string text = textscores.GetComponent<TextMesh>().text;
		// int.Parse throws unless the label holds a plain integer, so the label must only ever be
		// written with numbers.
		int newscore = int.Parse(text) + score;
		textscores.GetComponent<TextMesh>().text = newscore.ToString();
		
		GameObject star1 = Base.getChildObjectByName(hudmoves, "star1");
		GameObject star2 = Base.getChildObjectByName(hudmoves, "star2");
		GameObject star3 = Base.getChildObjectByName(hudmoves, "star3");
		
		GameObject star1mask = Base.getChildObjectByName(star1, "starmask");
		GameObject star2mask = Base.getChildObjectByName(star2, "starmask");
		GameObject star3mask = Base.getChildObjectByName(star3, "starmask");
		
		int currscore = GetScore();
		
		// 0.41 is the mask's full rise above its star. With star1 = 1000 and a score of 500, koef
		// is 0.5 and the mask sits 0.205 above the star.
		float koefdelta = 0.41f;
		if (currscore <= currentRound.grid.star1) {
			float koef = (float) currscore / (float) currentRound.grid.star1;
			star1mask.transform.position = new Vector3(star1mask.transform.position.x, star1.transform.position.y + koef * koefdelta, star1mask.transform.position.z);
		} else if (currscore > currentRound.grid.star1 && !isdoneStar1) {
			star1mask.transform.position = new Vector3(star1mask.transform.position.x, star1.transform.position.y + koefdelta, star1mask.transform.position.z);
			isdoneStar1 = true;
			Instantiate(starparticle, star1.transform.position, Quaternion.identity);
		}
		
		if (currscore > currentRound.grid.star1 && currscore <= currentRound.grid.star2) {
			// The ratio is taken against the star's own threshold, not the gap from the previous
			// star. With star1 1000, star2 2000 and a score of 1500, the fill is 0.75 × 0.41 =
			// 0.3075.
			float koef = (float) currscore / (float) currentRound.grid.star2;
			star2mask.transform.position = new Vector3(star2mask.transform.position.x, star2.transform.position.y + koef * koefdelta, star2mask.transform.position.z);
		} else if (currscore > currentRound.grid.star2 && !isdoneStar2) {
			star2mask.transform.position = new Vector3(star2mask.transform.position.x, star2.transform.position.y + koefdelta, star2mask.transform.position.z);
			isdoneStar2 = true;
			Instantiate(starparticle, star2.transform.position, Quaternion.identity);
		}
		
		if (currscore > currentRound.grid.star2 && currscore <= currentRound.grid.star3) {
			float koef = (float) currscore / (float) currentRound.grid.star3;
			star3mask.transform.position = new Vector3(star3mask.transform.position.x, star3.transform.position.y + koef * koefdelta, star3mask.transform.position.z);
		} else if (currscore > currentRound.grid.star3 && !isdoneStar3) {
			star3mask.transform.position = new Vector3(star3mask.transform.position.x, star3.transform.position.y + koefdelta, star3mask.transform.position.z);
			isdoneStar3 = true;
			Instantiate(starparticle, star3.transform.position, Quaternion.identity);
		}
	}
	
	public int GetScore () {
		GameObject hudmoves = Base.hudMovesObj();
		GameObject scorespivot = Base.getChildObjectByName(hudmoves, "ScoresPivot");
		GameObject textscores = Base.getChildObjectByName(scorespivot, "scorestext");
		
		string text = textscores.GetComponent<TextMesh>().text;
		
		return int.Parse(text);
	}
	
	/// <summary>
	/// Any index past the end of the array yields 0 instead of an error.
	/// </summary>
	public int GetTaskCountAll (int numtask) {
		if (numtask <= tasks.Length - 1) {
			return tasks[numtask].GetComponent<ChipTask>().GetCountChipAll();
		} else return 0;
	}
	
	/// <summary>
	/// Sums the remaining amount from every chip.
	/// </summary>
	public int GetTasksCountDiff () {
		int countdiff = 0;
		for (int i = 0; i < tasks.Length; i++) {
			countdiff += tasks[i].GetComponent<ChipTask>().GetCountChipDiff();
		}
		return countdiff;
	}
	
	/// <summary>
	/// Sums every chip's total count.
	/// </summary>
	public int GetTasksCountAll () {
		int countall = 0;
		for (int i = 0; i < tasks.Length; i++) {
			countall += tasks[i].GetComponent<ChipTask>().GetCountChipAll();
		}
		return countall;
	}	
}
