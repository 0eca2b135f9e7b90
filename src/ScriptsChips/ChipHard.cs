/*
 * A chip that takes several hits. On Start, if the round has a task for hard chips of this
 * subtype, it leaves the board and flies to that task's HUD icon, adding one to its count.
 * Otherwise only subtype 4 is removed at once. Each DeleteChip puts a chipnext instance in the
 * chip layer, or empties the layer when chipnext is null, and holds the round's delay list while
 * animating. Splash and din collisions count only once delayTrigger is raised two seconds after
 * Start.
 */
using System;
using UnityEngine;

public class ChipHard : ChipBehaviour {

	public int subtypeChip;
    public GameObject chipnext;
    public GameObject crackparticle;

    /// <summary>
    /// -1 means no matching task; a value of 0 or more is used as an index into the HUD's tasks.
    /// </summary>
    private int numtask = -1;

    private Round currentRound;
    public float speed = 0.6F;
    public float chipSpeed = 0.22F;

    private float startTime;
    private Vector3 spritePosition;
    private Vector3 spriteDestination;
    private int isMoving = 0;
    private float journeyLength;
    private HudTarget hudtarget;
    private int cellcur;

    /// <summary>
    /// Stays false for two seconds after Start, so collisions in that window, such as with a splash
    /// still present where the chip appeared, are ignored.
    /// </summary>
    private bool delayTrigger;
        
    void Start(){
        currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
        hudtarget = GameObject.Find("Hud_target").GetComponent<HudTarget>();
		// Every chipnext instance runs this Start, so a stage that matches a task heads for the
		// HUD as soon as it appears.
		numtask = currentRound.ChipInTasks (TypeChip.ChipHard, subtypeChip);
        
		cellcur = currentRound.CellXY(this.gameObject.transform.position);
        if(numtask>=0){
        	// The cell is emptied before the flight, and the delay holds the round through the 0.5
        	// s wait before MoveToTask.
        	currentRound.cells[cellcur].curObjLayers[1] = null;
        	AddDelay();
			Invoke("MoveToTask",0.5f);
		}else{
			// Subtype 4 with no task is cleared and destroyed on the spot, still scoring 20
			// through DestroyChip.
			if(subtypeChip==4){
        		currentRound.cells[cellcur].curObjLayers[1] = null;
				DestroyChip();
			}
        }
        // Scheduled on every path, including the one that has just destroyed the chip.
        Invoke("DelayTrigger",2f);
    }

	private void DelayTrigger(){
		delayTrigger=true;
	}
    
    void Update() {
        if(isMoving==2){
            // Adds 0.6 to speed each frame, so the flight speeds up like ChipMovesParticle's.
            speed=speed+0.6F;
            float distCovered = (Time.time - startTime) * speed;
            if(journeyLength!=0){
                float fracJourney = distCovered / journeyLength;
                transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);
            }
            if(transform.position==spriteDestination){
				// isMoving is reset so the task count is added only once before destruction.
				isMoving=0;
				hudtarget.tasks[numtask].GetComponent<ChipTask>().AddCount(1);
                DestroyChip();
            }
        }
    }

    private void MoveToTask() {
		SetMoveParamsToTask (numtask);
		// Releases the round as soon as the flight starts, so play goes on while the chip travels.
		RemoveDelay();
    }
    private void SetMoveParamsToTask(int numtask) {
        // Moves to z layer 4 before the start point is recorded, so the lerp stays on that layer.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, Base.zLayer(4));
        spritePosition = gameObject.transform.position;
        spriteDestination = hudtarget.tasks[numtask].transform.position;
        startTime = Time.time;
        journeyLength = Vector3.Distance(spritePosition, spriteDestination);
        speed = chipSpeed;
        isMoving = 2;
    }
    public override void DeleteChip(GameObject obj) {
    	// The round, HUD and task index are fetched again, so this works even if Start has not run
    	// yet.
    	currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		hudtarget = GameObject.Find("Hud_target").GetComponent<HudTarget>();
		numtask = currentRound.ChipInTasks (TypeChip.ChipHard, subtypeChip);

		cellcur = currentRound.CellXY(gameObject.transform.position);
		AddDelay();
        if(chipnext!=null){
			if(crackparticle!=null){
            	Instantiate(crackparticle, this.gameObject.transform.position, Quaternion.identity);
            }
        	// The new stage takes this cell's chip slot under the same parent, and its own Start
        	// then checks the tasks.
        	currentRound.cells[cellcur].curObjLayers[1] = Instantiate(chipnext,
                                                                    this.gameObject.transform.position,
                                                                    Quaternion.identity) as GameObject;
            currentRound.cells[cellcur].curObjLayers[1].transform.parent = this.gameObject.transform.parent;
    	}else{
        	currentRound.cells[cellcur].curObjLayers[1] = null;
        }
        Base.playSound(GameObject.Find("sound_hardcrack"));
        
		GameObject out_leaves = Base.getChildObjectByName (this.gameObject, "out_leaves");

		// With an out_leaves child, animator state 1 plays for one second before removal; without
		// it the chip is removed at once.
		if (out_leaves != null) {
			out_leaves.GetComponent<Animator>().SetInteger("StateChip",1);
			Invoke("DestroyChip",1.0f);
		} else {
			DestroyChip();
		}
    }
    private void AddDelay() {
    	// The Contains check keeps a single entry when both Start and DeleteChip add this chip.
    	if(!currentRound.animdelay.Contains(this.gameObject)){
    		currentRound.animdelay.Add(this.gameObject);
    	}
    }
    private void RemoveDelay() {
    	currentRound.animdelay.Remove(this.gameObject);
    }
     private void DestroyChip() {
    	// Each removal scores 20, whether the chip breaks in place or reaches its task.
    	hudtarget.AddScore(20);
        RemoveDelay();
        Destroy(gameObject);
    }
    
    public override void ActivateBooster(int num_booster) {
        int cellcur = currentRound.CellXY(this.gameObject.transform.position);
        // Boosters 1, 3 and 4 first fire any bonus in layer 0 with this chip as the trigger, then
        // call the parameterless DeleteChip.
        if(num_booster==1 || num_booster==3 || num_booster==4) {
            GameObject bonus =currentRound.cells[cellcur].curObjLayers[0];
            if(bonus!=null){
            	bonus.GetComponent<ChipBehaviour>().ActivateBonusChip(this.gameObject);
            }
            DeleteChip();
        }
    }
	public void OnTriggerEnter (Collider other) {
		if (Base.GamePhase != Phases.Nomatches && Base.GamePhase != Phases.SwapCells && Base.GamePhase != Phases.ChipMove) {
			if (other.name.Contains ("splash")) {
				// The tail and din flags are only read here, never cleared, so one splash or din
				// can also hit other chips it touches.
				if (other.gameObject.transform.parent.transform.parent.GetComponent<ChipBehaviour> ().active_tail && delayTrigger) {
					DeleteChip ();
				}
			}
			if(other.name.Contains("din")){
				if(other.gameObject.transform.GetComponent<ChipBehaviour>().active_din && delayTrigger){
					DeleteChip();
				}
			}
		}
	}
}
