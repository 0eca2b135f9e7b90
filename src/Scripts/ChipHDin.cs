/*
 * A chip that, when deleted by another object, spawns a splash under itself, breaks any ice,
 * empties its chip layer, deletes the bonus in layer 0, adds 20 points and is destroyed after one
 * second. Once the splash is active, FixedUpdate pushes its rigidbody to the left on every physics
 * step. SilentDeleteChip clears the cell the same way, but with a shrink animation and no splash
 * or score.
 */
using UnityEngine;

public class ChipHDin : ChipSimple {

    public GameObject splash;
    private bool active_splash=false;
    
    public override void DeleteChip(GameObject obj) {
        if(obj!=this.gameObject || obj==null){
			// Stops a second splash; the flag is raised near the end of this block.
			if(!active_splash){
				GameObject splash_created = Instantiate(splash, this.gameObject.transform.position, Quaternion.identity) as GameObject;
				splash_created.transform.parent = this.gameObject.transform;
				
				if(currentRound==null){currentRound = Base.currentRound();}
				int cellcur = currentRound.CellXY(this.gameObject.transform.position);
				
				GameObject ice = currentRound.cells[cellcur].curObjLayers[2];
				if(ice!=null){
					ice.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
				}
				AddDelay();
				currentRound.cells[cellcur].curObjLayers[1] = null;

    			// Надо убрать бонус в main
    			GameObject shar = currentRound.cells[cellcur].curObjLayers[0];
        		if(shar!=null){
        			shar.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
        		}
				active_splash=true;
				Base.hudTarget().AddScore(20);
				Invoke("DestroyChip",1);
			}
		}
    }
    public override void SilentDeleteChip(GameObject obj) {
        // This path neither reads nor sets active_splash, so FixedUpdate never pushes the chip
        // afterwards.
        if(obj!=this.gameObject || obj==null){
			int cellcur = currentRound.CellXY(this.gameObject.transform.position);
			
			GameObject ice = currentRound.cells[cellcur].curObjLayers[2];
			if(ice!=null){
				ice.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
			}
			AddDelay();
			currentRound.cells[cellcur].curObjLayers[1] = null;

    		// Надо убрать бонус в main
    		GameObject shar = currentRound.cells[cellcur].curObjLayers[0];
        	if(shar!=null){
        		shar.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
        	}
			GetComponent<Animation>().Play("delete_scale");
			Invoke("DestroyChip",0.5f);
		}
    }
	void FixedUpdate () {
		if(active_splash){
			// A constant force of 30 along -x is added on each fixed step, so the chip speeds up
			// to the left until it is destroyed.
			rigidbody.AddForce(Vector3.left * 30);
		}
	}
	public override void RandomRotate() {

	}
}
