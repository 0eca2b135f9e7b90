/*
 * Runs the round's booster bar. Start gathers the layout containers, and SetBoosters fills
 * boosterscur with one instance per booster slot of the current Round, using a lock prefab for
 * empty slots. Whenever the screen rotates, or a booster is touched or cleared, setPosition or
 * SetPositionBoosters re-snaps the pause button and every booster onto pivot children of whichever
 * container fits the current orientation and aspect. BoosterTouch shows a tap-to-set prompt, which
 * switches the bar to the "hide" containers; for booster 4 it also marks target cells, and it then
 * sets the global game phase. ClearBoosterTouch undoes the prompt and the markers.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudBosters : MonoBehaviour {
	
	/// <summary>
	/// Prefabs for the tap-to-set prompt, one per layout; CreateTaptoset instantiates one of them
	/// at the container's pivot_taptoset child.
	/// </summary>
	public GameObject taptosetPortrait;
	public GameObject taptosetLandscape;
	
	private GameObject hudbosterslandscape;
	private GameObject hudbostersportrait;
	/// <summary>
	/// The hide containers are children of the two main containers, and their pivots are used
	/// instead of the main ones while a tap-to-set prompt exists.
	/// </summary>
	private GameObject hudbosterslandscapehide;
	private GameObject hudbostersportraithide;
    private GameObject b_pause;
	
    /// <summary>
    /// Booster instances, parented to this object; entry i sits on the pivot named
    /// pivot_booster_(i+1), so list order must match pivot numbering.
    /// </summary>
    private List<GameObject> boosterscur = new List<GameObject>();
    private Round currentRound;
    /// <summary>
    /// The single live tap-to-set prompt, or null; its presence is what selects the hide containers
    /// in SetPositionBoosters.
    /// </summary>
    private GameObject taptosetcur;
    private GameObject boosters_cloud;
	private GameController gamecontroller;
	/// <summary>
	/// Cell markers created by BoosterTouch for booster 4; ClearBoosterTouch destroys them all.
	/// </summary>
	private List<GameObject> targetbooster = new List<GameObject>();
	
	/// <summary>
	/// Rotation events drive repositioning for as long as the component is enabled.
	/// </summary>
	void OnEnable() {
		InterfaceController.OnRotateSecond += setPosition;
	}
	
	void OnDisable() {
		InterfaceController.OnRotateSecond -= setPosition;
	}

	/// <summary>
	/// setPosition and SetPositionBoosters rely on every reference looked up here, including the
	/// two hide children, which are found inside their parent containers.
	/// </summary>
	void Start () {
        gamecontroller = GameObject.Find("GameController").GetComponent<GameController>();
        hudbosterslandscape = Base.getChildObjectByName(this.gameObject, "hud_boosters_landscape");
        hudbostersportrait = Base.getChildObjectByName(this.gameObject, "hud_boosters_portrait");
        
        //hide mode
        hudbosterslandscapehide = Base.getChildObjectByName(hudbosterslandscape, "hud_boosters_landscape_hide");
        hudbostersportraithide = Base.getChildObjectByName(hudbostersportrait, "hud_boosters_portrait_hide");
        currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
        b_pause = Base.getChildObjectByName(this.gameObject, "b_pause");
        boosters_cloud = Base.getChildObjectByName(this.gameObject, "round_hud_cloud");
	}

	void Update () {
	// The pause button only opens the pause screen while the game is in the WaitUser phase, so
	// touches during boosters or other phases are ignored.
	if(Base.GamePhase==Phases.WaitUser && BaseController.touchEventBeganByObject(this.gameObject,"b_pause")){	
			Base.sendMessageToObject("InterfaceController","OpenPause");
		}	
	}
	
	/// <summary>
	/// Both containers are always placed, so switching orientation later finds each of them already
	/// in position.
	/// </summary>
	void setPosition(){
		hudbostersportrait.transform.position = Base.objPositionCam(this.gameObject, 50, 0);
		hudbosterslandscape.transform.position = Base.objPositionCam(this.gameObject, 100, 50);
		
		// Narrow landscape (aspect below 1.2) keeps the portrait layout but shifts it. At exactly
		// 1.2, neither this test nor the wide-landscape test (above 1.2) matches, so the portrait
		// layout stays at its default position.
		if(Base.ScreenOrient() == GameOrient.Landscape && Camera.main.aspect < 1.2){
			hudbostersportrait.transform.position = Base.objPositionCam(this.gameObject, 65, 0);
		}
		
		//Update taptoset pos
		if(taptosetcur!=null){
			// Rebuilding the prompt moves it to the pivot_taptoset of the layout that now applies.
			CreateTaptoset();
		}
        
        //update boosters pos
        SetPositionBoosters();
	}

    /// <summary>
    /// The container is chosen by the same aspect rule as elsewhere: wide landscape uses the
    /// landscape container with the cloud rotated 90 degrees, and anything else uses the portrait
    /// one.
    /// </summary>
    private void SetPositionBoosters() {
        GameObject hudbosters;
        if (Base.ScreenOrient() == GameOrient.Landscape && Camera.main.aspect > 1.2) {
            hudbosters = hudbosterslandscape;
            //hide mode
            boosters_cloud.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
            boosters_cloud.transform.position = Base.objPositionCam(this.gameObject, 100, 50);

            // While the prompt is shown, the boosters move to the hide variant of the chosen
            // container.
            if (taptosetcur != null) {
                hudbosters = hudbosterslandscapehide;
            }
        } else {
            hudbosters = hudbostersportrait;
            //hide mode
            boosters_cloud.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            boosters_cloud.transform.position = Base.objPositionCam(this.gameObject, 50, 0);

            if (taptosetcur != null) {
                hudbosters = hudbostersportraithide;
            }
        }
        
        // Narrow landscape overrides only the cloud position; the boosters still use the portrait
        // pivots picked above.
        if (Base.ScreenOrient() == GameOrient.Landscape && Camera.main.aspect < 1.2) {
            boosters_cloud.transform.position = Base.objPositionCam(this.gameObject, 65, 0);
        }

        //update positions
        b_pause.transform.position = Base.getChildObjectByName(hudbosters, "pivot_pause").transform.position;
        GameObject pivotbooster;
        // Each booster takes its pivot's position, and the pivot's world scale becomes its local
        // scale. The container must contain pivot_booster_1 up to the current booster count.
        for (int i = 0; i < boosterscur.Count; i++) {
            pivotbooster = Base.getChildObjectByName(hudbosters, "pivot_booster_" + (i + 1).ToString());
            boosterscur[i].transform.position = pivotbooster.transform.position;
            boosterscur[i].transform.localScale = pivotbooster.transform.lossyScale;
        }
    }

    /// <summary>
    /// Meant to run once per round. Indexing boosterscur[i] below assumes the list was empty on
    /// entry, because each pass adds exactly one entry.
    /// </summary>
    public void SetBoosters() {
        GameObject hudbosters;
        if (Base.ScreenOrient() == GameOrient.Landscape && Camera.main.aspect > 1.2) {
            hudbosters = hudbosterslandscape;
        } else {
            hudbosters = hudbostersportrait;
        }
        Vector3 boosterspos;
        GameObject pivotbooster;
        // The pivot is looked up before the null test, so every slot, even an empty one, needs a
        // matching pivot.
        for (int i = 0; i < currentRound.boosters.Length; i++) {
            pivotbooster = Base.getChildObjectByName(hudbosters, "pivot_booster_" + (i + 1).ToString());
            boosterspos = pivotbooster.transform.position;
            // A null slot becomes a booster_lock instance instead, so every slot produces exactly
            // one object.
            if (currentRound.boosters[i] != null) {
                boosterscur.Add(Instantiate(currentRound.boosters[i], boosterspos, Quaternion.identity) as GameObject);
            }
            if (currentRound.boosters[i] == null) {
                boosterscur.Add(Instantiate(gamecontroller.booster_lock, boosterspos, Quaternion.identity) as GameObject);
            }
            // Parenting to this object makes the copied lossyScale a scale relative to the HUD.
            boosterscur[i].transform.parent = this.gameObject.transform;
            boosterscur[i].transform.localScale = pivotbooster.transform.lossyScale;
            // Caps the bar at six: a round with eight slots creates six objects and skips slots 7
            // and 8.
            if (boosterscur.Count == 6) {
                break;
            }
        }
    }
	
    /// <summary>
    /// Returns the count of the first booster whose numbooster matches, or 0 if no booster in the
    /// bar has that number.
    /// </summary>
    public int GetCountBooster(int num_booster) {
        for (int i = 0; i < boosterscur.Count; i++) {
            if (boosterscur[i].GetComponent<Booster>().numbooster == num_booster) {
                return boosterscur[i].GetComponent<Booster>().countBooster;
            }
        }
        return 0;
    }
    public string GetDateBooster(int num_booster) {
        for (int i = 0; i < boosterscur.Count; i++) {
            if (boosterscur[i].GetComponent<Booster>().numbooster == num_booster) {
                return boosterscur[i].GetComponent<Booster>().dateBooster;
            }
        }
        // Fallback when no booster matches, so callers always get a string to parse.
        return "1/1/2000 11:59:59 PM";
    }

	/// <summary>
	/// Booster 6 sets its phase without showing the tap-to-set prompt or moving the bar. All other
	/// numbers show the prompt first, and repositioning then picks the hide pivots because
	/// taptosetcur is no longer null.
	/// </summary>
	public void BoosterTouch(int numbooster)
    {
        if (numbooster != 6) {
            CreateTaptoset();
            SetPositionBoosters();
        }
		
		// Booster 4 marks cells by the chip type on layer 1: stone, hard and bottle chips get
		// targetbooster4 entries 0, 1 and 2, and a normal chip gets entry 3 only when layer 2 of
		// that cell holds an object.
		if(numbooster==4){
			GameObject chipl2;
			for(int i=0;i<currentRound.cells.Length;i++){			
				chipl2 = currentRound.cells[i].curObjLayers[1];
				if(chipl2!=null){
					if(chipl2.GetComponent<ChipBehaviour>().typeChip==TypeChip.ChipStone){	
						// The z offset of 0.5 in front of zLayer(4) places the marker ahead of
						// that layer.
						Vector3 targetpos = new Vector3(currentRound.CellX(i),currentRound.CellY(i),Base.zLayer(4)-0.5f);
						GameObject target4go = Instantiate(Base.gameController().targetbooster4[0], targetpos, Quaternion.identity) as GameObject;
						target4go.transform.parent = this.gameObject.transform;
						targetbooster.Add(target4go);
					}
					if(chipl2.GetComponent<ChipBehaviour>().typeChip==TypeChip.ChipHard){	
						Vector3 targetpos = new Vector3(currentRound.CellX(i),currentRound.CellY(i),Base.zLayer(4)-0.5f);
						GameObject target4go = Instantiate(Base.gameController().targetbooster4[1], targetpos, Quaternion.identity) as GameObject;
						target4go.transform.parent = this.gameObject.transform;
						targetbooster.Add(target4go);
					}
                    if (chipl2.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipBottle) {
						Vector3 targetpos = new Vector3(currentRound.CellX(i),currentRound.CellY(i),Base.zLayer(4)-0.5f);
						GameObject target4go = Instantiate(Base.gameController().targetbooster4[2], targetpos, Quaternion.identity) as GameObject;
						target4go.transform.parent = this.gameObject.transform;
						targetbooster.Add(target4go);
					}
					if(chipl2.GetComponent<ChipBehaviour>().typeChip==TypeChip.ChipNormal){						
						if(currentRound.cells[i].curObjLayers[2]!=null){//AddMoves
							Vector3 targetpos = new Vector3(currentRound.CellX(i),currentRound.CellY(i),Base.zLayer(4)-0.5f);
							GameObject target4go = Instantiate(Base.gameController().targetbooster4[3], targetpos, Quaternion.identity) as GameObject;
							target4go.transform.parent = this.gameObject.transform;
							targetbooster.Add(target4go);
						}
					}				
				}
			}			
		}

		// Set last, after the prompt and markers exist; numbers outside 1 to 8 map to Phases.None.
		Base.GamePhase = GetPhase(numbooster);
	}

    private Phases GetPhase(int numbooster) {
		if (numbooster == 1) { return Phases.Booster1; }
		if (numbooster == 2) { return Phases.Booster2; }
		if (numbooster == 3) { return Phases.Booster3; }
		if (numbooster == 4) { return Phases.Booster4; }
		if (numbooster == 5) { return Phases.Booster5; }
		if (numbooster == 6) { return Phases.Booster6; }
		if (numbooster == 7) { return Phases.Booster7; }
		if (numbooster == 8) { return Phases.Booster8; }
		return Phases.None;
	}

	/// <summary>
	/// Deleting first keeps at most one prompt alive, which is why setPosition can safely call this
	/// again.
	/// </summary>
	private void CreateTaptoset(){
		DeleteTaptoset();
        if (Base.ScreenOrient() == GameOrient.Landscape && Camera.main.aspect > 1.2) {
            Vector3 taptosetpos = Base.getChildObjectByName(hudbosterslandscape, "pivot_taptoset").transform.position;
			taptosetcur = Instantiate(taptosetLandscape, taptosetpos, Quaternion.identity) as GameObject;
		}else{
			Vector3 taptosetpos = Base.getChildObjectByName(hudbostersportrait,"pivot_taptoset").transform.position;
			taptosetcur = Instantiate(taptosetPortrait, taptosetpos, Quaternion.identity) as GameObject;
		}
	}
	
	/// <summary>
	/// Nulling the field matters, because every layout choice tests taptosetcur for null.
	/// </summary>
	private void DeleteTaptoset(){
		if(taptosetcur!=null){
			Destroy(taptosetcur);
			taptosetcur = null;
		}
	}
	
	public void ClearBoosterTouch(){
        // The prompt is removed before repositioning, so the boosters return to the normal
        // container pivots rather than the hide ones.
        DeleteTaptoset();
        SetPositionBoosters();
		foreach(GameObject go in targetbooster){
			Destroy(go);
		}
		targetbooster.Clear();
	}

    /// <summary>
    /// Every booster with that number is used, and one analytics event is logged per match, with
    /// the booster number and Base.curRound.
    /// </summary>
    public void UseBooster(int num_booster) {
        for (int i = 0; i < boosterscur.Count; i++) {
            if (boosterscur[i].GetComponent<Booster>().numbooster == num_booster) {
                boosterscur[i].GetComponent<Booster>().UseBooster();
                //log analytics
                Base.analyticsController().BoosterUseEvent(num_booster,Base.curRound);
            }
        }
    }
    /// <summary>
    /// Same matching as UseBooster, but with no analytics event.
    /// </summary>
    public void ActivateBooster(int num_booster) {
        for (int i = 0; i < boosterscur.Count; i++) {
            if (boosterscur[i].GetComponent<Booster>().numbooster == num_booster) {
                boosterscur[i].GetComponent<Booster>().ActivateBooster();
            }
        }
    }
}
