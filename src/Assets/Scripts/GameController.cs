/*
 * Drives scene-level game flow in Unity. In the Menu scene, each frame it takes the next phase
 * from Base.PhasesStack, or from Base.TasksPhasesQueue if the stack is empty. It then steps that
 * phase through SubGamePhase values, handing the work to the map and interface controllers. A new
 * phase is taken only while SubGamePhase is None, so a phase parked at Step1 or Step3 holds the
 * queue until SubGamePhase changes. In the Round scene it instantiates the current round prefab,
 * keeps it placed for the screen orientation and plays per-scene music. It also resolves round
 * numbers and map objects to Location and Chest entries.
 */
using UnityEngine;
using System;


public class GameController : MonoBehaviour {
	public bool testMode ;
	public GameObject[] cellbacks;
	public GameObject[] bonusLayer;
	public GameObject chipsMask;
	public GameObject movesparticle;
	public GameObject wallH_full;
	public GameObject wallV_full;
	public GameObject wallH_crack;
	public GameObject wallV_crack;
	public GameObject combo_count_chip_text;
	public GameObject combo_text;
	public GameObject nomatches_text;
	public GameObject maniatime_text;
	public GameObject task_count_complete_text;
	public GameObject task_count_failed_text;
	public GameObject booster_lock;
	public GameObject roundsun;
	public GameObject transporter;

	/// <summary>
	/// Instance made in OnLevelWasLoaded; SetScreenOrient and MusicOnOff read it, so in the Round
	/// scene it must be set before they run.
	/// </summary>
	[NonSerialized]public GameObject curRound ;
	public GameObject[] rounds;
	int numRound ;
	public Location[] locations;
	public Chest[] chests;
	public GameObject[] lines;
	public GameObject[] vdin;
	public GameObject[] hdin;
	public GameObject[] bomb;
	public GameObject splashbomb;
	public GameObject splashbombdouble;
	public GameObject sandwich;
	public GameObject arrow;
	public GameObject crystal;
	public GameObject stone;
	public GameObject[] targetbooster4;
	public GameObject backlight;

	void OnEnable () {
		// Paired with the removal in OnDisable, so a disabled controller gets no rotation
		// callbacks.
		InterfaceController.OnRotateSecond += SetScreenOrient;
	}
	
	void OnDisable () {
		InterfaceController.OnRotateSecond -= SetScreenOrient;
	}
	
	void OnApplicationFocus(bool focus) {
		if (focus && Application.loadedLevelName=="Menu")
		{
			Base.map().CheckStateRoundsMap();
		}
	}	


	void OnLevelWasLoaded(){
		if (Application.loadedLevelName=="Round"){
				numRound = Base.curRound ;
				// Base.curRound is one-based and rounds is zero-based, so round 3 instantiates
				// rounds[2].
				curRound = (GameObject)Instantiate(rounds[numRound-1], positonRound() , Quaternion.identity);
				Base.interfaceController().ScoresFBSynhro();
			}
		if (Application.loadedLevelName=="Menu"){
			// Each Open* phase calls CheckStateRoundsMap itself at Start, so the map check is
			// skipped here when one is pending.
			if (!Base.PhasesStack.Contains(Phases.OpenNewLevel)&&!Base.PhasesStack.Contains(Phases.OpenNewLocation)&&!Base.PhasesStack.Contains(Phases.OpenFirstLevelLocation)){
				Base.map().CheckStateRoundsMap();
			}
			// Resetting to None lets PhasesController take the next phase on the following frame.
			Base.SubGamePhase = SubPhases.None;
		}
		// In the Round scene MusicOnOff reads curRound, so this call has to come after the
		// instantiation above.
		MusicOnOff(1);
	}
	
	void Start () {
		if (Application.loadedLevelName=="Load"){
			MusicOnOff(1);
		}
	}
	
	void Update () {
		PhasesController();
	}
	

	void PhasesController(){
		
		if (Application.loadedLevelName=="Menu"){
								
			if (Base.SubGamePhase==SubPhases.None){
				// The stack takes priority, so pushed phases run before any queued task phase.
				if (Base.PhasesStack.Count > 0){
					Base.GamePhase = (Phases)Base.PhasesStack.Pop();
					Base.SubGamePhase = SubPhases.Start;
				}
				else{
					if (Base.TasksPhasesQueue.Count > 0){
						Base.GamePhase = (Phases)Base.TasksPhasesQueue.Dequeue();
						Base.SubGamePhase = SubPhases.Start;
					}
				}
			}
			
			if (Base.GamePhase==Phases.OpenChestBooster && Base.SubGamePhase==SubPhases.Start){
				Base.SubGamePhase = SubPhases.Step1;
				// Passes the number of the chest that starts at the next round, or 0 when none
				// does.
				Base.interfaceController().OpenChestBooster(ChestBooster(Base.curRound+1));
			}

			
			// The three Open* phases share a pattern. Start moves to Step1 and refreshes the map.
			// Once SubGamePhase reaches Step2, the portrait moves and the phase parks at Step3.
			if (Base.GamePhase==Phases.OpenNewLevel && Base.SubGamePhase==SubPhases.Start){
				Base.SubGamePhase = SubPhases.Step1;
				Base.map().CheckStateRoundsMap();
			}
			if (Base.GamePhase==Phases.OpenNewLevel && Base.SubGamePhase==SubPhases.Step2){
				Base.map().MovePortraitMe();
				Base.SubGamePhase = SubPhases.Step3;
			}
			if (Base.GamePhase==Phases.OpenNewLocation && Base.SubGamePhase==SubPhases.Start){
				Base.SubGamePhase = SubPhases.Step1;
				Base.map().CheckStateRoundsMap();
			}
			if (Base.GamePhase==Phases.OpenNewLocation && Base.SubGamePhase==SubPhases.Step2){
				Base.map().MovePortraitMe();
				Base.SubGamePhase = SubPhases.Step3;
			}
			if (Base.GamePhase==Phases.OpenFirstLevelLocation && Base.SubGamePhase==SubPhases.Start){
				Base.SubGamePhase = SubPhases.Step1;
				Base.map().CheckStateRoundsMap();
			}
			if (Base.GamePhase==Phases.OpenFirstLevelLocation && Base.SubGamePhase==SubPhases.Step2){
				Base.map().MovePortraitMe();
				Base.SubGamePhase = SubPhases.Step3;
			}
			
			
			if (Base.GamePhase==Phases.NextLevel && Base.SubGamePhase==SubPhases.Start){
				Base.curRound++;
				// Clamp to the last round; with 20 rounds, 20 becomes 21 and then goes back to 20.
				if (Base.curRound > rounds.Length) Base.curRound = rounds.Length ;
				// WaitUser with Step1 matches no branch and blocks new phases. The details panel
				// opens one second later through Invoke by method name.
				Base.GamePhase = Phases.WaitUser;
				Base.SubGamePhase = SubPhases.Step1;
				Invoke("OpenLevelDetails",1);
			}
			
			if (Base.GamePhase==Phases.Replay && Base.SubGamePhase==SubPhases.Start){
				// Replay keeps the current round and only clamps it.
				if (Base.curRound > rounds.Length) Base.curRound = rounds.Length ;
				Base.GamePhase = Phases.WaitUser;
				Base.SubGamePhase = SubPhases.Step1;
				Invoke("OpenLevelDetails",1);
			}

			// Each of these opens a popup by sending a message to the object named
			// InterfaceController, then waits as in NextLevel.
			if (Base.GamePhase==Phases.OpenInviteOn && Base.SubGamePhase==SubPhases.Start){
				Base.GamePhase = Phases.WaitUser;
				Base.SubGamePhase = SubPhases.Step1;
				Base.sendMessageToObject("InterfaceController" , "OpenInviteFriends");
			}
			if (Base.GamePhase==Phases.OpenSendLivesOn && Base.SubGamePhase==SubPhases.Start){
				Base.GamePhase = Phases.WaitUser;
				Base.SubGamePhase = SubPhases.Step1;
				Base.sendMessageToObject("InterfaceController" , "OpenSendLives");
			}
			if (Base.GamePhase==Phases.OpenRateUsOn && Base.SubGamePhase==SubPhases.Start){
				Base.GamePhase = Phases.WaitUser;
				Base.SubGamePhase = SubPhases.Step1;
				Base.sendMessageToObject("InterfaceController" , "OpenRateUs");
			}
			
		}
		
	}

	void  SetScreenOrient() {
		if (Application.loadedLevelName=="Round"){
			// The round may not exist yet if rotation fires before OnLevelWasLoaded runs.
			if (curRound!=null){
				curRound.transform.position = positonRound() ;
			}
		}
	}

	Vector3 positonRound(){
		Vector3 pos = new Vector3(0,0,0) ;
		if (Base.ScreenOrient()==GameOrient.Landscape){
			// Landscape shifts the board right by 0.7. Near-square screens (aspect below 1.2) use
			// (1.2, 0.6) instead; portrait lowers the board by 0.5.
			pos = new Vector3(0.7f,0,0);
			if (Camera.main.aspect<1.2)	pos = new Vector3(1.2f,0.6f,0);
		}else{
			pos = new Vector3(0,-0.5f,0);
		}
		return pos ;
	}
	
	public void MusicOnOff(int onoff){
		if (Application.loadedLevelName=="Round"){
			// A value of 1 plays only when the stored music state is 1. Any other value stops the
			// track whatever the setting is.
			if (onoff==1){
				if (Base.dataController().GetMusicState()==1){
					// Boss rounds have their own track, so exactly one of the two tracks is
					// touched.
					if (curRound.GetComponent<Round>().typround != RoundType.Boss)
						Base.getChildObjectByName(gameObject,"music_round").audio.Play();
					if (curRound.GetComponent<Round>().typround == RoundType.Boss)
						Base.getChildObjectByName(gameObject,"music_round_boss").audio.Play();
				}
			}else{
				if (curRound.GetComponent<Round>().typround != RoundType.Boss)
					Base.getChildObjectByName(gameObject,"music_round").audio.Stop();
				if (curRound.GetComponent<Round>().typround == RoundType.Boss)
					Base.getChildObjectByName(gameObject,"music_round_boss").audio.Stop();
			}
		}
		if (Application.loadedLevelName=="Menu"){
			if (onoff==1){
				if (Base.dataController().GetMusicState()==1){
					Base.getChildObjectByName(gameObject,"music_map").audio.Play();
				}
			}else{
				Base.getChildObjectByName(gameObject,"music_map").audio.Stop();
			}
		}
		// The Load scene reuses the map track.
		if (Application.loadedLevelName=="Load"){
			if (onoff==1){
				if (Base.dataController().GetMusicState()==1){
					Base.getChildObjectByName(gameObject,"music_map").audio.Play();
				}
			}else{
				Base.getChildObjectByName(gameObject,"music_map").audio.Stop();
			}
		}
	}

	/// <summary>
	/// Called through Invoke by name, so renaming it silently breaks the delayed open.
	/// </summary>
	void OpenLevelDetails() { 
		Base.sendMessageToObject("InterfaceController" , "OpenLevelDetails");
	}	

	// ------------------------------- locations -----------------------------
	
	public int BeginOfLocation(int roundnum){
		// Returns the number of the first location starting at roundnum, or 0 when no location
		// does.
		for (int i=0 ; i<locations.Length ; i++){
			if (locations[i].startRound == roundnum) return locations[i].number;
		}
		return 0;
	}
	
	public Location GetLocation(int num) {
		// Returns the first location with a matching number, or null.
		for (int i=0 ; i<locations.Length ; i++){
			if (locations[i].number == num) return locations[i];
		}
		return null;
	}	

	public Location GetLocation(GameObject mapchip) {
		// Matches by object reference, not by name.
		for (int i=0 ; i<locations.Length ; i++){
			if (locations[i].mapObject == mapchip) return locations[i];
		}
		return null;
	}
	
	public void OpenFirstLevelLocation(int num){
		// num must match a location, because a null result would fail on the next line.
		Location location = GetLocation(num);
		location.mapObject.GetComponent<MapLocation>().SetLocationOpenedAnimated();
		Base.SubGamePhase = SubPhases.None;
		// Pushing after the reset puts this phase ahead of anything queued, so PhasesController
		// runs it on the next frame.
		Base.PhasesStack.Push(Phases.OpenFirstLevelLocation);
	}
	public void CheckStateLocations() {
		for (int i=0 ; i<locations.Length ; i++){
			// Every location needs a mapObject carrying a MapLocation component.
			locations[i].mapObject.GetComponent<MapLocation>().InitLocation();
		}
	}
	

	// ------------------------------- chests -----------------------------
	
	public int ChestBooster(int roundnum){
		for (int i=0 ; i<chests.Length ; i++){
			// Same lookup as for locations, keyed on the chest's startRound; returns 0 when no
			// chest starts there.
			if (chests[i].startRound == roundnum) return chests[i].number;
		}
		return 0;
	}
	
	public Chest GetChest(int num) {
		for (int i=0 ; i<chests.Length ; i++){
			// Returns the first chest with a matching number, or null.
			if (chests[i].number == num) return chests[i];
		}
		return null;
	}	
	
	public Chest GetChest(GameObject mapchip) {
		for (int i=0 ; i<chests.Length ; i++){
			// Matches by object reference, not by name.
			if (chests[i].mapObject == mapchip) return chests[i];
		}
		return null;
	}
	
	public void CheckStateChest() {
		for (int i=0 ; i<chests.Length ; i++){
			// Every chest needs a mapObject carrying a MapChest component.
			chests[i].mapObject.GetComponent<MapChest>().CheckStateChest();
		}
	}	

}
