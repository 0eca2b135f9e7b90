/*
 * Wrap chips merge: one wrap chip pulls the wrap chips listed in chipswrap into its own cell and
 * is then replaced by its chipnext stage. DoWrap deletes the ice on each listed cell and sets
 * those chips moving toward this one. Update moves them with an accelerating lerp and, once all
 * have reached this chip's position, destroys them, activates their bonuses, creates the next
 * stage here and destroys this chip. ChipNext upgrades a single chip in place, and ActivateBooster
 * maps boosters 1 and 3 onto the same board handling.
 */
using UnityEngine;

public class ChipWrap : ChipSimple {
	
	public GameObject chipnext;
	bool wrapDelay = false;	
	
	/// <summary>
	/// Board index of this chip's cell, recorded in DoWrap and used again when the merge completes.
	/// </summary>
	int cellcurwrap;	
	/// <summary>
	/// Board cell indices of the chips to merge in, kept free of duplicates by AddChipWrap.
	/// </summary>
	[System.NonSerialized]
	public System.Collections.Generic.List<int> chipswrap = new System.Collections.Generic.List<int>();	
	
	/// <summary>
	/// Counts as a single chip.
	/// </summary>
	public override int GetCountChip() {
		return 1;
	}

	
	public void AddChipWrap(int cell){
		if (!chipswrap.Contains(cell)) {
			chipswrap.Add(cell);
		}		
	}		

	public void DoWrap() {
		
		cellcurwrap = currentRound.CellXY(gameObject.transform.position);			
		
		foreach (int cell in chipswrap) {					
									
			GameObject ice = currentRound.cells[cell].curObjLayers[2];
			if (ice!=null){
				ice.GetComponent<ChipBehaviour>().DeleteChip(gameObject);
			}
			
			// Each listed cell must still hold a ChipWrap on layer 1, or this lookup throws.
			currentRound.cells[cell].curObjLayers[1].GetComponent<ChipWrap>().SetMoveParamsToCell(cellcurwrap);			
		
		}
		
		AddDelay();	
		// Setting wrapDelay makes Update start checking whether the merge has finished.
		wrapDelay = true;
		
	}
	
	public void SetMoveParamsToCell(int cell){			
		
		AddDelay();
		spritePosition = gameObject.transform.position;
		// The target is the cell center at layer 2 depth; isMoving 3 marks this merge motion for
		// Update.
		spriteDestination = new Vector3(currentRound.CellX(cell),currentRound.CellY(cell),Base.zLayer(2));
			
		startTime = Time.time;			
		journeyLength = Vector3.Distance(spritePosition, spriteDestination);
		speed = chipSpeed;
		isMoving = 3;
	}
	
	
	void Update() {
		if (isMoving == 3){
			// Speed grows by 0.6 each frame, so progress depends on frame rate; Vector3.Lerp
			// clamps the fraction at 1, so the chip lands exactly on the destination and stops.
			speed+=0.6f;
			float distCovered = (Time.time - startTime)* speed;        
			// A zero length means the chip already sits at its destination, which the next check
			// detects.
			if (journeyLength !=0 ){
				float fracJourney = distCovered / journeyLength;        
				gameObject.transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);	
			}
			if (gameObject.transform.position == spriteDestination){					
				isMoving = 0;
			}			
		}
		
		if (wrapDelay && ChipsWrapFinishMove()){
			
			foreach (int cell in chipswrap) {					
				currentRound.cells[cell].curObjLayers[1].GetComponent<ChipWrap>().DestroyChip();
				currentRound.cells[cell].curObjLayers[1] = null;
				GameObject bonus = currentRound.cells[cell].curObjLayers[0];
				if (bonus != null) {
					Combination bonusCombo = bonus.GetComponent<ChipBehaviour>().combo;
					// The bonus is skipped only when it and this chip share the same non-null
					// combination.
					if (bonusCombo != combo || bonusCombo == null || combo == null) {
						bonus.GetComponent<ChipBehaviour>().ActivateBonusChip(gameObject);												
					}
				}	
			}
			
			if (particle!=null){
				Vector3 poschip = new Vector3(currentRound.CellX(cellcurwrap),currentRound.CellY(cellcurwrap),Base.zLayer(3)-0.05f);
				Instantiate(particle,poschip,Quaternion.identity);			
			}
			
			// The next stage takes this chip's place in its own cell before the bonus and ice
			// there are handled.
			currentRound.cells[cellcurwrap].curObjLayers[1] = Instantiate(chipnext, gameObject.transform.position, Quaternion.identity) as GameObject;				
			currentRound.cells[cellcurwrap].curObjLayers[1].transform.parent = gameObject.transform.parent;
			
			GameObject wrapBonus = currentRound.cells[cellcurwrap].curObjLayers[0];
			if (wrapBonus != null) {
				Combination bonusCombo = wrapBonus.GetComponent<ChipBehaviour>().combo;
				if (bonusCombo != combo || bonusCombo == null || combo == null) {
					wrapBonus.GetComponent<ChipBehaviour>().ActivateBonusChip(gameObject);
				}
			}
			
			GameObject ice = currentRound.cells[cellcurwrap].curObjLayers[2];
			if (ice!=null){				
				ice.GetComponent<ChipBehaviour>().DeleteChip(gameObject);						
			}				
			
			DestroyChip();
		}
		
	}
	
	bool ChipsWrapFinishMove(){		
		foreach (int cell in chipswrap) {								
			// True only when every listed chip stands at this chip's position; an empty list
			// returns true at once.
			if (currentRound.cells[cell].curObjLayers[1].transform.position != gameObject.transform.position){
				return false;
			}			
		}
		return true;
	}
	
	public void ChipNext(){							
		
		int cell = currentRound.CellXY(gameObject.transform.position);
		// Cell index 0 and negative results are skipped entirely.
		if (cell>0){
		
		GameObject ice = currentRound.cells[cell].curObjLayers[2];
		// With ice present only the ice is hit and the chip stays; without ice the chip becomes
		// its next stage.
		if (ice!=null){
			ice.GetComponent<ChipBehaviour>().DeleteChip(gameObject);						
		}					
		else{				
			
			AddDelay();
			
			if (particle!=null){
				Vector3 poschip = new Vector3(currentRound.CellX(cell),currentRound.CellY(cell),Base.zLayer(3)-0.05f);
				Instantiate(particle,poschip,Quaternion.identity);			
			}
			
			currentRound.cells[cell].curObjLayers[1] = Instantiate(chipnext, gameObject.transform.position, Quaternion.identity) as GameObject;				
			currentRound.cells[cell].curObjLayers[1].transform.parent = gameObject.transform.parent;
			
			GameObject bonus = currentRound.cells[cell].curObjLayers[0];
			if (bonus != null) {
				Combination bonusCombo = bonus.GetComponent<ChipBehaviour>().combo;
				if (bonusCombo != combo || bonusCombo == null || combo == null) {
					bonus.GetComponent<ChipBehaviour>().ActivateBonusChip(gameObject);
				}
			}
			
			RemoveDelay();
			DestroyChip();
		}	
	}
	}
	
	/// <summary>
	/// Booster 1 upgrades the chip through ChipNext; booster 3 hits the bonus and ice in its cell
	/// but leaves the chip; any other number does nothing.
	/// </summary>
	public override void ActivateBooster(int num_booster) {
		int cell = currentRound.CellXY(gameObject.transform.position);
		GameObject ice = currentRound.cells[cell].curObjLayers[2];
		if (num_booster == 1) {
			ChipNext();
		}
		
		if (num_booster == 3) {
			GameObject bonus = currentRound.cells[cell].curObjLayers[0];
			if (bonus != null) {
				Combination bonusCombo = bonus.GetComponent<ChipBehaviour>().combo;
				if (bonusCombo != combo || bonusCombo == null || combo == null) {
					bonus.GetComponent<ChipBehaviour>().ActivateBonusChip(gameObject);
				}
			}
			if (ice!=null){				
				ice.GetComponent<ChipBehaviour>().DeleteChip(gameObject);						
			}				
		}
	}
	
}
