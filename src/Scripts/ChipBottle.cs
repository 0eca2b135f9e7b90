/*
 * A bottle chip that breaks when a splash or din collider touches it outside the no-match, swap
 * and move phases. Breaking hides the main sprite, shows and animates the out_bottle children,
 * empties the chip layer, sets the round's breakStone flag and destroys the bottle after one
 * second.
 */
using System;
using UnityEngine;

public class ChipBottle : ChipSimple {

	public override void DeleteChip(GameObject obj) {
		Round currentRound = Base.currentRound ();
		// Registers the bottle with the round's delay list, so the round waits for the break
		// animation.
		AddDelay();
		Base.getChildObjectByName (this.gameObject, "sprite").GetComponent<SpriteRenderer> ().enabled = false;
		GameObject out_bottle = Base.getChildObjectByName (this.gameObject, "out_bottle");

		foreach (Transform child in out_bottle.transform) {
			child.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		}

		out_bottle.GetComponent<Animator> ().SetInteger ("StateChip", 1);
		int cell = currentRound.CellXY (this.gameObject.transform.position);
		currentRound.cells [cell].curObjLayers [1] = null;
		currentRound.breakStone = true;
		Invoke("DestroyChip",1.0f);
    }

    public override void OnTriggerEnter (Collider other) {
		if (Base.GamePhase != Phases.Nomatches && Base.GamePhase != Phases.SwapCells && Base.GamePhase != Phases.ChipMove) {
			if (other.name.Contains ("splash")) {
				// The splash's grandparent chip has its active_tail flag cleared here, so one tail
				// breaks at most one chip through this path.
				if (other.gameObject.transform.parent.transform.parent.GetComponent<ChipBehaviour> ().active_tail) {
					other.gameObject.transform.parent.transform.parent.GetComponent<ChipBehaviour> ().active_tail = false;
					DeleteChip (other.gameObject);
				}
			}
			if(other.name.Contains("din")){
				if(other.gameObject.transform.GetComponent<ChipBehaviour>().active_din){
					other.gameObject.transform.GetComponent<ChipBehaviour>().active_din=false;
					DeleteChip(other.gameObject);
				}
			}
		}
    }

	public override void RandomRotate() {

	}
}
