/*
 * A plus bonus in layer 0. When a chip sets it off, it picks a simple subtype and sends a
 * ChipPlusParticle from itself to every other ice-free cell whose chip has that subtype; each
 * arrival calls AddCountChip. It then empties its slot, plays a sound and destroys itself. With a
 * null trigger, or when ExistSimpleInTasks is false, it just removes itself.
 */
using System;
using UnityEngine;

public class ChipPlus : ChipBehaviour {
    
    public GameObject particle;

	public override void DeleteChip(GameObject obj) {
		ActivatePlus(obj);
	}

	public void ActivatePlus(GameObject obj){
		Round currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		int cell = currentRound.CellXY (this.transform.position);
		HudTarget target = GameObject.Find ("Hud_target").GetComponent<HudTarget> ();
		if (obj == null || !currentRound.ExistSimpleInTasks ()) {
			currentRound.cells[cell].curObjLayers[0] = null;
			Destroy(this.gameObject);
		}else{
        	int subtype = obj.GetComponent<ChipBehaviour>().SubtypeChip;
			// Subtypes above 6 fold back by subtracting 6, so 9 becomes 3.
			if(subtype>6){
				subtype-=6;
			}
			// If the trigger's subtype is not a task, random tasks are drawn until one of type
			// ChipSimple comes up, and its subtype is used instead.
			if (!currentRound.SubtypeInTasks (subtype)) {
				int rnd = UnityEngine.Random.Range (0, target.tasks.Length);
				TypeChip tc = target.tasks[rnd].GetComponent<ChipTask> ().typeChip;
				while (tc != TypeChip.ChipSimple) {
					rnd = UnityEngine.Random.Range (0, target.tasks.Length);
					tc = target.tasks[rnd].GetComponent<ChipTask> ().typeChip;				
				}
				subtype = target.tasks [rnd].GetComponent<ChipTask> ().subtypeChip;
			}

			for (int i = 0; i < currentRound.cells.Length; i++) {
				//Simple актуальный субтип
				GameObject chipcur = currentRound.cells [i].curObjLayers [1];
				GameObject ice = currentRound.cells[i].curObjLayers[2];
				if (chipcur != null) {
					// Skips its own cell and any cell covered by ice.
					if (chipcur.GetComponent<ChipBehaviour> ().SubtypeChip == subtype && i !=cell && ice==null) {
						Vector3 spawnpoint = new Vector3 (this.gameObject.transform.position.x, this.gameObject.transform.position.y, Base.zLayer (4));
						GameObject particleobj = Instantiate (particle, spawnpoint, Quaternion.identity) as GameObject;
						particleobj.GetComponent<ChipPlusParticle> ().cellmove = i;
					}
				}
			}
        
			currentRound.cells [cell].curObjLayers [0] = null;
			Base.playSound (GameObject.Find ("sound_plus"));
			Destroy (this.gameObject);
		}
    }
}
