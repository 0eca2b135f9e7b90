/*
 * A breakable wall piece tracked in the round's walls array. Start stores its index. When a cross
 * splash it hasn't met yet hits it, the piece is replaced by its chipnext stage in the same slot,
 * or its slot is cleared if it has no next stage, and then it destroys itself.
 */
using UnityEngine;

public class ChipWall : MonoBehaviour {

	public GameObject chipnext;
	
	Round currentRound;
	
	int numwall;	
	
	public GameObject cross;
	
	// Use this for initialization
	void Start () {		
		currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		numwall = currentRound.GetNumWall(gameObject);
	}
	
	public void DeleteChip(){	
		if (chipnext!=null){		
			currentRound.walls[numwall].wallcur = Instantiate(chipnext, gameObject.transform.position, Quaternion.identity) as GameObject;				
			currentRound.walls[numwall].wallcur.transform.parent = gameObject.transform.parent;		
			
			// The new stage inherits the splash that broke this one, so that same splash
			// overlapping it doesn't break it too.
			currentRound.walls[numwall].wallcur.GetComponent<ChipWall>().cross = cross;
		}				
		else{			
			numwall = currentRound.GetNumWall(gameObject);			
			// The slot is cleared only when the fresh lookup gives a non-negative index.
			if (numwall>=0){
				currentRound.walls[numwall].wallcur = null;
			}
		}		
		
		Base.playSound(GameObject.Find("sound_wallcrack"));
		
		Destroy(gameObject);
	}
	
	void OnTriggerEnter (Collider other){					
		// Bullets that touch a wall are deleted.
		if (other.name.Contains("bullet")){
			other.gameObject.GetComponent<ChipBullet>().DeleteChip();
		}
		if (other.name.Contains("cross_splash")){			
			if (cross==null || cross != other.gameObject){
				cross = other.gameObject;				
				DeleteChip();
			}						
		}					
	}		
}
