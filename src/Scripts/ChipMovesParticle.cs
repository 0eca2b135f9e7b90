/*
 * A particle that flies from where it spawns to cell cellmove and, on arrival, instantiates the
 * bonus prefab into that cell's layer 0. It adds itself to the round's animdelay list in Start and
 * removes itself just before it is destroyed, so the round's wait covers the whole flight.
 */
using UnityEngine;

public class ChipMovesParticle : MonoBehaviour {

    public int cellmove;
    public GameObject bonus;

    private float startTime;
    private Vector3 spritePosition;
    private Vector3 spriteDestination;
    private int isMoving = 0;
    private float journeyLength;
    private Round currentRound;
    
    public float speed = 0.6F;
    public float chipSpeed = 0.22F;
    
    
    
    void Start() {
        currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
        currentRound.animdelay.Add(this.gameObject);
        SetMoveParams();
    }

    void Update () {
        if(isMoving==2){
            // Speed grows by 0.6 every frame, so distance covered rises faster than linearly:
            // starting from 0.22, speed is 6.22 after ten frames.
            speed=speed+0.6F;
            float distCovered = (Time.time - startTime) * speed;
            // A zero-length journey skips the lerp; the position already equals the destination,
            // so arrival fires at once.
            if(journeyLength!=0){
                float fracJourney = distCovered / journeyLength;
                transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney );
            }
            // Lerp clamps its fraction to 1, so the position lands exactly on the destination and
            // this equality check fires.
            if(transform.position==spriteDestination){
                // The bonus is placed at z layer 1, while the flight uses layer 4.
                Vector3 spawnpoint = new Vector3(currentRound.CellX(cellmove), currentRound.CellY(cellmove), Base.zLayer(1));
                currentRound.cells[cellmove].curObjLayers[0] = Instantiate(bonus, spawnpoint, Quaternion.identity) as GameObject;
                currentRound.animdelay.Remove(this.gameObject);
                Destroy(gameObject);
            }
        }
    }

    public void SetMoveParams() {
        spritePosition = gameObject.transform.position;
		// Called from Start after currentRound is set, because CellX and CellY need it.
		spriteDestination = new Vector3(currentRound.CellX(cellmove), currentRound.CellY(cellmove), Base.zLayer(4));
        startTime = Time.time;
        journeyLength = Vector3.Distance(spritePosition, spriteDestination);
        speed = chipSpeed;
        isMoving = 2;
        
    }
}
