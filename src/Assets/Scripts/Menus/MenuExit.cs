/*
 * Shows the leave-level confirmation. b_close just destroys the dialog, while b_exit logs the exit
 * and takes one life; once that save returns, it sets ad place 3 and WaitUser and loads the Menu
 * scene.
 */
using UnityEngine;

public class MenuExit : MonoBehaviour {
	
	private DataController datacontroller;
	
	private void OnEnable()
	{
		InterfaceController.OnRotateSecond+=SetOrientScreen;
	}
	
	private void OnDisable()
	{
		InterfaceController.OnRotateSecond-=SetOrientScreen;
	}
	
	private void SetOrientScreen()
	{	
		Base.SetMenuOrientScreen(gameObject);
	}
	
	void Start()
	{
		SetOrientScreen();
		datacontroller=GameObject.Find("DataController").GetComponent<DataController>();
	}
	
	void Update () {
		if( BaseController.touchEventBeganByObject(gameObject,"b_close") )
		{
			Destroy(gameObject);
		}
		if( BaseController.touchEventBeganByObject(gameObject,"b_exit") )
		{
			Base.analyticsController().ExitLevelEvent(Base.curRound);
			
			//minus energy
			datacontroller.SetEnergyCount(-1,SetEnergyCountCallback);
		}
	}
	
	//callbacks
	private void SetEnergyCountCallback(DataResult sdata)
	{
		Base.activateAdsPlace=3;
		Base.GamePhase=Phases.WaitUser;
		Application.LoadLevel("Menu");
	}
	
}
