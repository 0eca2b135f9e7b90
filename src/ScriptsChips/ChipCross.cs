/*
 * A cross bonus. When deleted, it deletes every chip in its row and column with a subtype of 6 or
 * less, skipping its own cell, cells already in the round's combos and the object that set it off.
 * It then spawns a splash, empties its layer 0 slot, plays a sound and destroys itself.
 */
using System;
using UnityEngine;

public class ChipCross : ChipBehaviour {

    public GameObject splash;

	public override void DeleteChip(GameObject obj) {
		ActivateCross(obj);
	}

	public void ActivateCross(GameObject obj) {
		Round currentRound = GameObject.FindGameObjectWithTag ("round").GetComponent<Round> ();
		int cell = currentRound.CellXY (this.gameObject.transform.position);
		int row = currentRound.cells [cell].row;
		int col = currentRound.cells [cell].column;
		for (short i = 0; i < currentRound.cells.Length; i++) {
			Cell s = currentRound.cells [i];
			GameObject chip = currentRound.cells [i].curObjLayers [1];
			if (chip != null) {
				if (s.row == row || s.column == col) {
					// Cells already counted in the current combos and the cross's own cell are
					// left to other code.
					if (!currentRound.CombosCellContains (i) && i != cell) {
						int subtype = chip.GetComponent<ChipBehaviour> ().SubtypeChip;
						// Chips with subtypes above 6 are left alone.
						if (subtype <= 6) {
							if (obj != chip) {
								chip.GetComponent<ChipBehaviour> ().DeleteChip (this.gameObject);
							}
						}
					}
				}
			}	
		}
		
		Vector3 spawnpoint = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, Base.zLayer (1));
		Instantiate(splash, spawnpoint, Quaternion.identity);
		// The cross sits in layer 0 of its cell, so only that slot is cleared.
		currentRound.cells [cell].curObjLayers [0] = null;

		Base.playSound (GameObject.Find ("sound_cross"));
		Destroy(this.gameObject);
        
    }
    
}
