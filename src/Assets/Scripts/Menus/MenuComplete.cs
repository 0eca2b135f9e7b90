/*
 * Shows the level-complete popup over the round. Start sets the MenuComplete phase, picks one of
 * three toplist prefabs from the login and friends-permission state, shows and saves the score,
 * and asks for the next level's location data. Each of the three buttons sets ad place 1, pushes a
 * follow-up phase onto Base.PhasesStack, lets AddEvents push or swap phases for a first clear, and
 * then loads the Menu scene.
 */
using UnityEngine;

public class MenuComplete : MonoBehaviour {
	
	public GameObject toplistoff;
	public GameObject topliston;
	public GameObject toplistpermissionoff;
	
	private DataController datacontroller;
	
	private Round currentRound;
	private HudTarget hudtarget;
	
	private GameObject curtoplist;
	
	/// <summary>
	/// Location id returned for the next round; zero means no location lookup is made. locationdate
	/// and locationopened are filled in by the GetLocation callback.
	/// </summary>
	private int beginoflocation;
	private string locationdate;
	private bool locationopened;
	
	void OnEnable()
	{
		InterfaceController.OnRotateSecond+=SetOrientScreen;
		InterfaceController.OnFBLogin+=HandleOnFBLogin;
	}
	
	void OnDisable()
	{
		InterfaceController.OnRotateSecond-=SetOrientScreen;
		InterfaceController.OnFBLogin-=HandleOnFBLogin;
	}
	
	void Start()
	{
		SetOrientScreen();
		datacontroller=GameObject.Find("DataController").GetComponent<DataController>();
		currentRound=GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		hudtarget=GameObject.Find("Hud_target").GetComponent<HudTarget>();
		
		Base.GamePhase=Phases.MenuComplete;
		
		//show toplist
		if(FB.IsLoggedIn)
		{
			if(Base.isPermissionFriends) SetToplistOn();
			else SetToplistPermissionsOff();
		}
		else SetToplistOff();
		
		
		SetScore();
		
		beginoflocation=Base.gameController().BeginOfLocation(Base.curRound+1);
		if(beginoflocation!=0)
		{
			Base.dataController().GetLocation(beginoflocation,
				(DataResult sdata) => {
					// The location counts as opened only when none of its three keys is the string
					// "0".
					if(sdata.location_key1!="0" && sdata.location_key2!="0" && sdata.location_key3!="0")
					{
						locationopened=true;
					}
					locationdate=sdata.location_date;
			});
		}
		
		Base.analyticsController().CompleteLevelEvent(Base.curRound);
	}
	
	// Update is called once per frame
	void Update () {
		if( BaseController.touchEventBeganByObject(gameObject,"b_close") && Base.GamePhase==Phases.MenuComplete )
		{
			Base.activateAdsPlace=1;
			
			Base.PhasesStack.Push(Phases.WaitUser);
			
			AddEvents();
			
			Application.LoadLevel("Menu");
		}
		
		if( BaseController.touchEventBeganByObject(gameObject,"b_replay") && Base.GamePhase==Phases.MenuComplete )
		{
			Base.activateAdsPlace=1;
			
			Base.PhasesStack.Push(Phases.Replay);
			
			AddEvents();
			
			Application.LoadLevel("Menu");
		}
		if( BaseController.touchEventBeganByObject(gameObject,"b_next") && Base.GamePhase==Phases.MenuComplete )
		{
			Base.activateAdsPlace=1;
			
			// && binds tighter than ||, so this reads as (beginoflocation!=0 && locationopened) ||
			// beginoflocation==0. NextLevel is pushed unless the next round starts a location that
			// is not opened yet.
			if(beginoflocation!=0 && locationopened || beginoflocation==0)
			{
				Base.PhasesStack.Push(Phases.NextLevel);
			}
			else
			{
				Base.PhasesStack.Push(Phases.WaitUser);
			}
			
			AddEvents();
			
			Application.LoadLevel("Menu");
		}
	}
	
	private void AddEvents()
	{
		// Runs only on a first clear (no score stored before this attempt) and when a later round
		// exists; otherwise the stack keeps just the phase pushed by the button.
		if(Base.levScoresBefore==0 && Base.curRound<Base.gameController().rounds.Length)
		{
			if(beginoflocation!=0 && !locationopened)
			{
				// Relies on locationdate having been set by the GetLocation callback in Start. A
				// year of 2099 pops the phase the button just pushed and puts OpenNewLocation in
				// its place; any other date keeps it and adds OpenNewLevel on top.
				if(System.DateTime.Parse(locationdate).Year==2099)
				{
					Base.PhasesStack.Pop();
					Base.PhasesStack.Push(Phases.OpenNewLocation);
				}
				else Base.PhasesStack.Push(Phases.OpenNewLevel);
			}	
			else Base.PhasesStack.Push(Phases.OpenNewLevel);
		}
	}
	
	private void SetOrientScreen()
	{
		Base.SetMenuOrientScreen(gameObject);
	}
	
	private void SetScore() {
		int result=hudtarget.GetScore();
		
		Base.getChildObjectByName(gameObject,"text_score").GetComponent<TextMesh>().text=result.ToString();
		
		// The score is saved before the star animations run; the callback is empty, so nothing
		// waits on the save.
		datacontroller.SetScore(Base.curRound,result,SetScoreCallback);
		
		//Start animate stars
		Invoke("PlayStar1",0.2f);
		// Stars play 0.6 s apart, and each Invoke re-reads the HUD score against its own
		// threshold. For example, a score of 1500 with thresholds 1000/2000/3000 plays only star1.
		Invoke("PlayStar2",0.8f);
		Invoke("PlayStar3",1.4f);
		
		Base.getChildObjectByName(gameObject,"textLevel").GetComponent<TextMesh>().text="Level "+Base.curRound;
	}
	
	private void PlayStar1(){
		int result=hudtarget.GetScore();
		if(result>=currentRound.grid.star1){
			Base.getChildObjectByName(gameObject,"star1").GetComponent<Animation>().Play("star");
		}
	}
	
	private void PlayStar2() {
		int result=hudtarget.GetScore();
		if(result>=currentRound.grid.star2){
			Base.getChildObjectByName(gameObject,"star2").GetComponent<Animation>().Play("star");
		}
	}
	
	private void PlayStar3() {
		int result=hudtarget.GetScore();
		if(result>=currentRound.grid.star3){
			Base.getChildObjectByName(gameObject,"star3").GetComponent<Animation>().Play("star");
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
	/// <summary>
	/// On a login event the current toplist is swapped for the logged-in variant, whatever the
	/// friends permission is.
	/// </summary>
	private void HandleOnFBLogin ()
	{
		Destroy(curtoplist);
		SetToplistOn();
	}
	
	//callbacks
	private void SetScoreCallback(DataResult sdata)	{}
}
