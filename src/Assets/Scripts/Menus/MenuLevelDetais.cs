/*
 * Shows the pre-level details popup from the map. Start saves the current phase, sets
 * LevelDetails, and fills in stars, tasks, up to four booster slots and a toplist for round
 * Base.curRound. Tapping play only starts the button's animator; OnClickedEnd then loads the Round
 * scene if lives remain, or opens the energy dialog. The stored score read here also goes to
 * Base.levScoresBefore, which MenuComplete checks to spot a first clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuLevelDetais : MonoBehaviour {
	
	public GameObject toplistoff;
	public GameObject topliston;
	public GameObject toplistpermissionoff;
	
	private int roundNum;
	private GameController gamecontroller;
	private DataController datacontroller;
	
	private Phases prevPhase;
	
	private GameObject curtoplist;
	
	private Round currentRound;
	
	/// <summary>
	/// One entry per booster slot, in pivot order, holding either the round's booster or a lock
	/// placeholder.
	/// </summary>
	private List<GameObject> boosterscur = new List<GameObject>();
	
	private void OnEnable()
	{
		InterfaceController.OnRotateSecond+=SetOrientScreen;
		InterfaceController.OnFBLogin+=HandleOnFBLogin;
	}
	
	private void OnDisable()
	{
		InterfaceController.OnRotateSecond-=SetOrientScreen;
		InterfaceController.OnFBLogin-=HandleOnFBLogin;
	}
	
	private void SetOrientScreen()
	{
		Base.SetMenuOrientScreen(gameObject);
	}
	
	// Use this for initialization
	void Start () {
		SetOrientScreen();
		
		gamecontroller=GameObject.Find("GameController").GetComponent<GameController>();
		datacontroller=GameObject.Find("DataController").GetComponent<DataController>();
		
		prevPhase=Base.GamePhase;
		Base.GamePhase=Phases.LevelDetails;
		
		//init rounds
		roundNum=Base.curRound;
		// Rounds are numbered from 1, so round N is at index N-1 of gamecontroller.rounds.
		currentRound=gamecontroller.rounds[roundNum-1].GetComponent<Round>();
		
		setGridStars();
		Base.getChildObjectByName(gameObject,"textLevel").GetComponent<TextMesh>().text="Level "+roundNum;
		
		SetTasks();
		
		SetBoosters();
		
		//show toplist
		if(FB.IsLoggedIn)
		{
			if(Base.isPermissionFriends) SetToplistOn();
			else SetToplistPermissionsOff();
		}
		else SetToplistOff();
		
	}
	
	// Update is called once per frame
	void Update () {
		//close dialog
		if( BaseController.touchEventBeganByObject(gameObject,"b_close") && Base.GamePhase==Phases.LevelDetails)
		{
			Base.GamePhase=prevPhase;
			Base.SubGamePhase=SubPhases.None;
			
			Destroy(gameObject);
		}
		
		//play
		if( BaseController.touchEventBeganByObject(gameObject,"b_play") && Base.GamePhase==Phases.LevelDetails)
		{
			// The level is not loaded here. Setting StateButton to 1 starts the press animation,
			// and loading happens in OnClickedEnd.
			Base.getChildObjectByName(Base.getChildObjectByName(gameObject,"b_play"),"b_play_pivot").GetComponentInChildren<Animator>().SetInteger("StateButton",1);
		}
	}
	
	private void OnClickedEnd(string namebutton)
	{
		// Only the play pivot's name is handled; any other name does nothing.
		if(namebutton=="b_play_pivot")
		{
			// With lives left, the saved phase is restored and the Round scene loads. With none,
			// this popup closes and the energy dialog opens instead.
			if(Base.count_energy>0)
			{
				Base.GamePhase=prevPhase;
				
				Application.LoadLevel("Round");
			}
			else
			{
				Base.GamePhase=prevPhase;
				Base.sendMessageToObject("InterfaceController","OpenEnergyPlus");
				Destroy(gameObject);
			}
		}
	}
	
	private void setGridStars()
	{
		//set stars dark or white
		datacontroller.GetScore(roundNum,GetScoreCallback);
	}
	
	private void GetScoreCallback(DataResult sdata)
	{
		// Stored here so MenuComplete can tell whether the level had a score before this attempt.
		Base.levScoresBefore=sdata.score;
		
		// Each star stays visible only if the stored score reaches its threshold. For example,
		// thresholds 100/200/300 with a score of 250 hide only star3.
		int star1=gamecontroller.rounds[roundNum-1].GetComponent<Round>().grid.star1;
		int star2=gamecontroller.rounds[roundNum-1].GetComponent<Round>().grid.star2;
		int star3=gamecontroller.rounds[roundNum-1].GetComponent<Round>().grid.star3;
		
		//stars off
		if(sdata.score<star1) Base.getChildObjectByName(gameObject,"star1").GetComponent<SpriteRenderer>().renderer.enabled=false;
		if(sdata.score<star2) Base.getChildObjectByName(gameObject,"star2").GetComponent<SpriteRenderer>().renderer.enabled=false;
		if(sdata.score<star3) Base.getChildObjectByName(gameObject,"star3").GetComponent<SpriteRenderer>().renderer.enabled=false;
		
		// A stored score of zero is treated as the level being opened for the first time.
		if(sdata.score==0)
		{
			Base.analyticsController().OpenLevelEvent(roundNum);
		}
	}
	
	//toplist
	private void SetToplistOff()
	{
		GameObject toplist=Base.getChildObjectByName(gameObject,"m_menu_toplist");
		curtoplist=Instantiate(toplistoff,toplist.transform.position,Quaternion.identity) as GameObject;
		curtoplist.transform.localScale=toplist.transform.lossyScale;
		curtoplist.transform.parent=gameObject.transform;
	}
	private void SetToplistOn()
	{
		GameObject toplist=Base.getChildObjectByName(gameObject,"m_menu_toplist");
		curtoplist=Instantiate(topliston,toplist.transform.position,Quaternion.identity) as GameObject;
		curtoplist.transform.localScale=toplist.transform.lossyScale;
		curtoplist.transform.parent=gameObject.transform;
	}
	private void SetToplistPermissionsOff()
	{
		GameObject toplist=Base.getChildObjectByName(gameObject,"m_menu_toplist");
		curtoplist=Instantiate(toplistpermissionoff,toplist.transform.position,Quaternion.identity) as GameObject;
		curtoplist.transform.localScale=toplist.transform.lossyScale;
		curtoplist.transform.parent=gameObject.transform;
	}
	private void HandleOnFBLogin ()
	{
		// A login event replaces the shown toplist with the logged-in prefab, whatever the friends
		// permission is.
		Destroy(curtoplist);
		SetToplistOn();
	}
	
	//boosters
	private void SetBoosters() {
		GameObject pivot;
		Vector3 position;
		
		int count=currentRound.boosters_lev.Length;
		// At most four slots are shown, matching pivot_booster_1 to pivot_booster_4; extra
		// boosters are ignored.
		count = count > 4 ? 4 : count; 
		for(int i=0;i<count;i++) {
			pivot=Base.getChildObjectByName(gameObject,"pivot_booster_"+(i+1));
			position=pivot.transform.position;
			
			if(currentRound.boosters_lev[i]!=null)
			{
				boosterscur.Add(Instantiate(currentRound.boosters_lev[i],position,Quaternion.identity) as GameObject);
				boosterscur[i].transform.localScale=pivot.transform.lossyScale;
				boosterscur[i].transform.parent=gameObject.transform;				
			}
			
			// An empty slot gets the lock prefab. Since exactly one branch adds per slot,
			// boosterscur[i] always lines up with slot i.
			if(currentRound.boosters_lev[i]==null)
			{
				boosterscur.Add(Instantiate(gamecontroller.booster_lock,position,Quaternion.identity) as GameObject);
				boosterscur[i].transform.localScale=pivot.transform.lossyScale;
				boosterscur[i].transform.parent=gameObject.transform;
			}
			
		}
	}
	
	public void ActivateBooster(int num_booster)
	{
		// Every slot whose BoosterLev numbooster equals num_booster is activated, so duplicate
		// numbers activate each match.
		for(int i=0;i<boosterscur.Count;i++)
		{
			if(boosterscur[i].GetComponent<BoosterLev>().numbooster==num_booster)
			{
				boosterscur[i].GetComponent<BoosterLev>().ActivateBooster();
			}
		}
	}
	
	//tasks
	private void SetTasks() {
		int count;
		GameObject pivot;
		Vector3 position;
		
		count=currentRound.tasks.Length;
		for(int i=0;i<count;i++) 
		{
		 	// For example, pivot_task_2_1 is the second of two tasks.
		 	pivot =  Base.getChildObjectByName(gameObject,"pivot_task_" + count + "_" + i)/*create pivot name by task number*/;
			position=pivot.transform.position;
			
			GameObject task=Instantiate(currentRound.tasks[i].task,position,Quaternion.identity) as GameObject;
			task.transform.localScale=pivot.transform.lossyScale;
			task.transform.parent=gameObject.transform;
			
			//set count chips
			if(currentRound.tasks[i].task.GetComponent<ChipTask>().typeChip==TypeChip.ChipScores) task.GetComponent<ChipTask>().SetTaskCount(currentRound.tasks[i].count);
		}
	}
	
}
