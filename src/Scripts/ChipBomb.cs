/*
 * When struck by anything other than itself, a bomb chip goes off once. It breaks any ice under
 * it, calls the round's bomb damage for its cell, empties the cell's chip and bonus layers and
 * destroys itself after a delay. The active_splash flag makes both delete paths run only once.
 * AddDelay keeps the round waiting on the animation until DestroyChip runs.
 */
using UnityEngine;

public class ChipBomb : ChipSimple {
    
    public GameObject splash;
    /// <summary>
    /// Raised on the first delete, so later hits from nearby explosions do nothing.
    /// </summary>
    private bool active_splash = false;
    
    private int cellcur;

    public override void DeleteChip(GameObject obj) {
        // Any caller except the bomb itself passes this check, and so does a null caller.
        if( obj != this.gameObject || obj == null){
        	if(!active_splash){
        		active_splash=true;
        		GameObject splash_created = Instantiate(splash, this.gameObject.transform.position, Quaternion.identity) as GameObject;
				splash_created.transform.parent = this.gameObject.transform;
				// Animator state 11 plays the explosion on the child sprite.
				Base.getChildObjectByName(this.gameObject,"sprite").GetComponent<Animator>().SetInteger("StateChip",11);
				
				if(currentRound==null){currentRound = Base.currentRound();}
        		//Хилаем лед под бомбой
				cellcur = currentRound.CellXY(this.gameObject.transform.position);
				
				GameObject ice = currentRound.cells[cellcur].curObjLayers[2];
				if(ice!=null){
					ice.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
				}
				AddDelay();
				// Bomb damage runs before this cell's chip layer is cleared; the flag and subtype
				// are passed on to Round.
				currentRound.BombDamage(cellcur,false,subtypeChip);
				currentRound.cells[cellcur].curObjLayers[1] = null;

    			// Надо убрать бонус в main
    			GameObject bonus = currentRound.cells[cellcur].curObjLayers[0];
        		if(bonus!=null){
        			bonus.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
        		}
				// Each explosion awards 540 points.
				Base.hudTarget().AddScore(540);
        		Invoke("DestroyChip",1.0f);
        	}
		}
    }
    public override void SilentDeleteChip(GameObject obj) {
    	if( obj != this.gameObject || obj == null){
        	if(!active_splash){
        		active_splash=true;
				// The silent path plays a shrink animation instead of a splash. It skips
				// BombDamage, awards no score and ends after 0.5 s.
				GetComponent<Animation>().Play("delete_scale");
				
				cellcur = currentRound.CellXY(this.gameObject.transform.position);
				
				GameObject ice = currentRound.cells[cellcur].curObjLayers[2];
				if(ice!=null){
					ice.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
				}
				AddDelay();
				currentRound.cells[cellcur].curObjLayers[1] = null;

    			// Надо убрать бонус в main
    			GameObject bonus = currentRound.cells[cellcur].curObjLayers[0];
        		if(bonus!=null){
        			bonus.GetComponent<ChipBehaviour>().DeleteChip(this.gameObject);
        		}
        		Invoke("DestroyChip",0.5f);
        	}
		}
    }
    public override void RandomRotate() {

    }
}
