/*
 * Ice that lives in layer 2 of a cell. Any DeleteChip call, whatever obj is, spawns a crack
 * particle, empties layer 2, plays the ice sound and destroys the ice, so a single hit breaks it.
 */
using UnityEngine;

public class ChipIce : ChipBehaviour {

	public GameObject crackparticle;
	private Round currentRound;


	void Start(){
		currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
	}

	public override void DeleteChip(GameObject obj) {
        Instantiate(crackparticle, this.gameObject.transform.position, Quaternion.identity);
        int cell = currentRound.CellXY(gameObject.transform.position);
        currentRound.cells[cell].curObjLayers[2] = null;
		Base.playSound(GameObject.Find("sound_icecrack"));
        Destroy(gameObject);
    }
}
