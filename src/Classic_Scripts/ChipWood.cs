/*
 * A layer 0 chip that scores, spawns an exit effect and removes itself 0.2 seconds after deletion,
 * holding the round's animation delay meanwhile. With a matching wood task it adds 100 plus 1000
 * and counts one toward the task, 1100 in all; otherwise 50 plus 1000, 1050 in all.
 */
using UnityEngine;

public class ChipWood : ChipBehaviour {
	
	Round currentRound;
	HudTarget hudtarget;
	
	public GameObject chipexit;
	
	void Start () {
		currentRound = Base.currentRound();
		hudtarget = Base.hudTarget();
	}
	  
    // delete from array
	public override void DeleteChip(GameObject obj){
		
		if (hudtarget==null){
			hudtarget = Base.hudTarget();
		}
		
		// Runs first because it also fetches currentRound, which the task lookup below needs.
		AddDelay();	
		
		int num_task = currentRound.ChipInTasks(TypeChip.ChipWood,0);
		int score = 0;
		if (num_task>=0){
			score = 100;
			hudtarget.tasks[num_task].GetComponent<ChipTask>().AddCount(1);
		}
		else{
			score = 50;
		}
		hudtarget.AddScore(score);
				
		int cell = currentRound.CellXY(gameObject.transform.position);		
		
		// Cell center at layer 1 depth plus 0.05.
		Vector3 poschip = new Vector3(currentRound.CellX(cell),currentRound.CellY(cell),Base.zLayer(1)+0.05f);
		
		SpriteRenderer sr = Base.getChildObjectByName(gameObject,"sprite").GetComponent<SpriteRenderer>();		
		sr.renderer.enabled = false;
		
		if (chipexit!=null){
			Instantiate(chipexit,poschip,Quaternion.identity);
		}
		
		currentRound.cells[cell].curObjLayers[0] = null;
		Base.hudTarget().AddScore(1000);
		Invoke("DestroyChip",0.2f);
				
	}
		
	public void DestroyChip(){		
		RemoveDelay();	
		Destroy(gameObject);
	}
	
	public void AddDelay(){
		if (currentRound==null){
			currentRound = Base.currentRound();	
		}
		// The Contains check keeps a chip from being listed twice.
		if (!currentRound.animdelay.Contains(gameObject)) {
			currentRound.animdelay.Add(gameObject);
		}	
	}
	
	public void RemoveDelay(){
		if (currentRound==null){
			currentRound = Base.currentRound();	
		}
		currentRound.animdelay.Remove(gameObject);
	}
	
}
