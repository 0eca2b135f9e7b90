/*
 * A particle that flies to cell cellmove with growing speed, then acts on the chip in that cell's
 * layer 1. With action "create_din" it replaces that chip with a vdin or hdin prefab chosen by
 * cell parity and subtype, silently deleting the old chip. With any other action it deletes the
 * chip. It holds the round's animdelay list throughout the flight.
 */
using System;
using UnityEngine;

public class ChipRainbowParticle : MonoBehaviour {

    public int cellmove;
	/// <summary>
	/// Only the exact value "create_din" changes what happens on arrival.
	/// </summary>
	public string action=String.Empty;
    float speed;
    
     private float startTime;
     private Vector3 spritePosition;
     private Vector3 spriteDestination;
     private int isMoving = 0;
     public float chipSpeed;
     public float chipAcelerate;
     private float journeyLength;
     private Round currentRound;

    
    void Start() {
        currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
        currentRound.animdelay.Add(this.gameObject);
        SetMoveParams();
    }

    void Update () {
        if(isMoving==2){
            speed=speed+chipAcelerate;
            float distCovered = (Time.time - startTime) * speed;
            if(journeyLength!=0){
                float fracJourney = distCovered / journeyLength;
                transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney );
            }

            if(this.transform.position==spriteDestination){
				GameObject chip = currentRound.cells [cellmove].curObjLayers [1];
				if (chip != null) {
					if (action == "create_din") {
						int subtype = chip.GetComponent<ChipBehaviour> ().SubtypeChip;
						// A chip with subtype 0 is left as it is.
						if (subtype > 0) {
							// Even cells get a vdin and odd cells an hdin, indexed by subtype
							// minus one: cell 7 with subtype 3 takes hdin[2].
							int mod = cellmove % 2;
							GameObject din = null;
							if (mod == 0) {
								din = Base.gameController().vdin[subtype-1];
							} else {
								din = Base.gameController().hdin[subtype-1];
							}
							GameObject din_created = Instantiate (din, chip.transform.position, Quaternion.identity) as GameObject;
							// The particle is passed as the caller so the chip's self check
							// passes.
							chip.GetComponent<ChipBehaviour> ().SilentDeleteChip (this.gameObject);
							// Set after SilentDeleteChip, which in the chip classes shown empties
							// layer 1, so the din ends up in the cell.
							currentRound.cells [cellmove].curObjLayers [1] = din_created;
						}
					} else {
						chip.GetComponent<ChipBehaviour> ().DeleteChip (this.gameObject);
					}
    			} 
				// Released whether or not a chip was found in the target cell.
				currentRound.animdelay.Remove (this.gameObject);
    			Destroy(this.gameObject);
            }
        }
    }
    
     public void SetMoveParams() {
        spritePosition = gameObject.transform.position;
        spriteDestination = new Vector3(currentRound.CellX(cellmove), currentRound.CellY(cellmove), Base.zLayer(4));
        startTime = Time.time;
        journeyLength = Vector3.Distance(spritePosition, spriteDestination);
        speed = chipSpeed;
        isMoving = 2;
    }
}
