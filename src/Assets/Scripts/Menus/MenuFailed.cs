/*
 * Shows the level-failed popup. Start sets the MenuFailed phase, writes the level number, lays out
 * the round's tasks with achieved counts, and picks one of three toplist prefabs from the login
 * and friends-permission state. Close and replay each set ad place 2, push WaitUser or Replay onto
 * Base.PhasesStack and deduct one life; the Menu scene loads only from that save's callback.
 */
using UnityEngine;

public class MenuFailed : MonoBehaviour {
	
	public GameObject toplistoff;
	public GameObject topliston;
	public GameObject toplistpermissionoff;
	
	private GameObject curtoplist;
	
	private GameController gamecontroller;
	private Round currentRound;
	
	/// <summary>
	/// Copy of Base.curRound, taken in Start and shown as the level label.
	/// </summary>
	private int roundNum;
	
	private HudTarget hudtarget;
	
	private DataController datacontroller;
	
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
		hudtarget=GameObject.Find("Hud_target").GetComponent<HudTarget>();
		
		Base.GamePhase=Phases.MenuFailed;
		
		//init rounds
		roundNum=Base.curRound;
		currentRound=GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		Base.getChildObjectByName(gameObject,"textLevel").GetComponent<TextMesh>().text="Level "+roundNum;
		
		SetTasks();
		
		//show toplist
		if(FB.IsLoggedIn)
		{
			if(Base.isPermissionFriends) SetToplistOn();
			else SetToplistPermissionsOff();
		}
		else SetToplistOff();
		
		Base.analyticsController().FailedLevelEvent(Base.curRound);
	}
	
	// Update is called once per frame
	void Update () {
		if( BaseController.touchEventBeganByObject(gameObject,"b_close") && Base.GamePhase==Phases.MenuFailed)
		{
			Base.activateAdsPlace=2;
			
			// The phase is pushed before the async save, so it is already on the stack when the
			// callback loads the Menu scene.
			Base.PhasesStack.Push(Phases.WaitUser);
			datacontroller.SetEnergyCount(-1,SetEnergyCountCallback);
		}
		
		if( BaseController.touchEventBeganByObject(gameObject,"b_reply") && Base.GamePhase==Phases.MenuFailed)
		{
			Base.analyticsController().ReplayLevelEvent(Base.curRound);
			Base.activateAdsPlace=2;
			Base.PhasesStack.Push(Phases.Replay);
			datacontroller.SetEnergyCount(-1,SetEnergyCountCallback);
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
	
	//set tasks
	private void SetTasks() {
		int count;
		GameObject pivot;
		GameObject pivot_count;
		int countcomplete;
		int counttask;
		
		// Layout pivots are named by task count and index; for example, 3 tasks use pivot_task_3_0
		// through pivot_task_3_2. The popup therefore needs a pivot set for every task count a
		// round can have.
		count=currentRound.tasks.Length;
		for(int i=0;i<count;i++) 
		{
		 	pivot =  Base.getChildObjectByName(gameObject,"pivot_task_" + count + "_" + i);
			
			GameObject task=Instantiate(currentRound.tasks[i].task,pivot.transform.position,Quaternion.identity) as GameObject;
			task.transform.localScale=pivot.transform.lossyScale;
			task.transform.parent=gameObject.transform;
			
			// Each task pivot holds a child pivot where the count label goes.
			pivot_count=Base.getChildObjectByName(pivot,"pivot_task_count");
			
			//task count
			countcomplete=hudtarget.GetTaskCountAll(i);
			counttask=currentRound.tasks[i].count;
			
			// Only these round types get an achieved/target label; other types show the task icon
			// alone.
			if(currentRound.typround==RoundType.Simple || currentRound.typround==RoundType.Crystal || currentRound.typround==RoundType.Sand || currentRound.typround==RoundType.Scores)
			{
				GameObject counttext;
				
				// Reaching or passing the target picks the complete label prefab, otherwise the
				// failed one. For example, 7 of 10 gives the failed prefab with the text 7/10.
				if(countcomplete>=counttask){
				 	counttext=Instantiate(gamecontroller.task_count_complete_text,pivot_count.transform.position,Quaternion.identity) as GameObject;	
			 	}
			 	else{
				 	counttext=Instantiate(gamecontroller.task_count_failed_text,pivot_count.transform.position,Quaternion.identity) as GameObject;		
					}
				Base.getChildObjectByName(counttext,"text").GetComponent<TextMesh>().text=countcomplete.ToString()+"/"+counttask.ToString();
				counttext.transform.localScale=pivot_count.transform.lossyScale;
				counttext.transform.parent=gameObject.transform;
			}
		}
	}
	
	/// <summary>
	/// On login the current toplist is swapped for the logged-in variant, whatever the friends
	/// permission is.
	/// </summary>
	private void HandleOnFBLogin ()
	{
		//show toplist
		Destroy(curtoplist);
		SetToplistOn();
	}
	
	/// <summary>
	/// The scene loads only after the life deduction returns; the result itself is ignored.
	/// </summary>
	private void SetEnergyCountCallback(DataResult sdata)
	{
		Application.LoadLevel("Menu");
	}
}
