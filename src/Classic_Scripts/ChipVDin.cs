/*
 * A chip that leaves the board with a splash when another object deletes it. Deletion clears its
 * cell's layer 1 slot, passes the deletion on to any ice on layer 2 and any bonus on layer 0, and
 * adds 20 to the score. The chip then falls under a downward force until it is destroyed one
 * second later.
 */
using UnityEngine;

public class ChipVDin : ChipSimple {

	public GameObject splash;
	bool active_splash;	
	
	public override void DeleteChip(GameObject obj){	
		// Calls made by the chip itself are ignored.
		if (obj!=this.gameObject || obj==null){
			// active_splash stops a second deletion from splashing, scoring or scheduling
			// destruction again.
			if (!active_splash){		
													
				GameObject chip_splash = Instantiate(splash, gameObject.transform.position, Quaternion.identity) as GameObject;				
				chip_splash.transform.parent = gameObject.transform;
				
				// Fetched here if still unset, before the board is read.
				if (currentRound==null){
					currentRound = Base.currentRound();	
				}
				int cell = currentRound.CellXY(gameObject.transform.position);				
				GameObject ice = currentRound.cells[cell].curObjLayers[2];
				if (ice!=null){					
					ice.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
				}
				AddDelay();								
				currentRound.cells[cell].curObjLayers[1] = null;
				
				GameObject bonus = currentRound.cells[cell].curObjLayers[0];
				if (bonus!=null){					
					bonus.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
				}				
				
				active_splash = true;
				
				
				Base.hudTarget().AddScore(20);
				
				Invoke("DestroyChip",1.0f);
				
			}						
		}
	}
	
	/// <summary>
	/// Same board clean-up without the splash, score or fall: it plays delete_scale and is
	/// destroyed after half a second.
	/// </summary>
	public override void SilentDeleteChip(GameObject obj){
		if (obj!=this.gameObject || obj==null){
			int cell = currentRound.CellXY(gameObject.transform.position);
			GameObject ice = currentRound.cells[cell].curObjLayers[2];
			if (ice!=null){
				ice.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
			}
			AddDelay();					
			currentRound.cells[cell].curObjLayers[1] = null;
			
			GameObject bonus = currentRound.cells[cell].curObjLayers[0];
			if (bonus!=null){					
				bonus.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
			}							
				
			GetComponent<Animation>().Play("delete_scale");
			Invoke("DestroyChip",0.5f);		
		}
	}
	
	void FixedUpdate() {
	 // Applied on every physics step once the splash has started.
	 if (active_splash){		 	   
	   rigidbody.AddForce(Vector3.down*30);
	 }
	}
	
	public override void RandomRotate(){
		
	}
	
}
