/*
 * A rainbow bonus. When set off by a chip, it sends a ChipRainbowParticle to every other ice-free
 * cell whose chip matches the trigger's subtype folded into 1–6. It then empties its layer 0 slot,
 * plays a sound and destroys itself. With a null trigger it only removes itself.
 */
using System;
using UnityEngine;

public class ChipRainbow : ChipBehaviour {
    
    public GameObject particle;

	public override void DeleteChip(GameObject obj) {
		ActivateRainbow(obj);
	}

	public void ActivateRainbow(GameObject obj){
		Round currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		int cell = currentRound.CellXY (this.transform.position);
		if (obj == null) {
			currentRound.cells[cell].curObjLayers[0] = null;
			Destroy(this.gameObject);
		}else{
        	int subtype = obj.GetComponent<ChipBehaviour>().SubtypeChip;
			// Subtypes 7 to 12 fold back to 1 to 6, so 8 becomes 2.
			if(subtype>6){
				subtype-=6;
			}

			for (int i = 0; i < currentRound.cells.Length; i++) {
				//Simple актуальный субтип
				GameObject chipcur = currentRound.cells [i].curObjLayers [1];
				GameObject ice = currentRound.cells [i].curObjLayers [2];
				if (chipcur != null) {
					if (chipcur.GetComponent<ChipBehaviour> ().SubtypeChip == subtype && i != cell && ice == null) {
						Vector3 spawnpoint = new Vector3 (this.gameObject.transform.position.x, this.gameObject.transform.position.y, Base.zLayer (4));
						GameObject particleobj = Instantiate (particle, spawnpoint, Quaternion.identity) as GameObject;
						// The action is left at its default empty string, so each particle deletes
						// its target chip on arrival.
						particleobj.GetComponent<ChipRainbowParticle> ().cellmove = i;
					}
				}
			}
        
			currentRound.cells [cell].curObjLayers [0] = null;
			Base.playSound (GameObject.Find ("sound_rainbow"));
			Destroy (this.gameObject);
		}
    }
}
