/*
 * A particle that flies to cell cellmove, its speed growing by chipAcelerate each frame. On
 * arrival it spawns the particleDestination effect and calls AddCountChip on whatever chip sits in
 * that cell's layer 1. It holds the round's animdelay list from Start until it is destroyed.
 */
using UnityEngine;

public class ChipPlusParticle : MonoBehaviour {

    public GameObject particleDestination;
    public int cellmove;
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
            // Speed compounds each frame, so elapsed time multiplied by a rising speed makes the
            // flight accelerate.
            float distCovered = (Time.time - startTime) * speed;
            if(journeyLength!=0){
                float fracJourney = distCovered / journeyLength;
                transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney );
            }

            // Lerp clamps at the destination, so this exact comparison becomes true once the
            // fraction reaches 1.
            if(this.transform.position==spriteDestination){
                Instantiate(particleDestination, this.gameObject.transform.position, Quaternion.identity);
                GameObject chip = currentRound.cells[cellmove].curObjLayers[1];
                // The cell may have emptied during the flight; then only the effect is spawned.
                if(chip!=null){
                    chip.GetComponent<ChipBehaviour>().AddCountChip();
                }
				currentRound.animdelay.Remove(this.gameObject);
    			Destroy(this.gameObject);
            }
        }
    }
    
     /// <summary>
     /// Needs currentRound for the cell coordinates, which is why Start calls it last. Setting
     /// isMoving to 2 turns on the movement in Update.
     /// </summary>
     public void SetMoveParams() {
        spritePosition = gameObject.transform.position;
        spriteDestination = new Vector3(currentRound.CellX(cellmove), currentRound.CellY(cellmove), Base.zLayer(4));
        startTime = Time.time;
        journeyLength = Vector3.Distance(spritePosition, spriteDestination);
        speed = chipSpeed;
        isMoving = 2;
    }
}
