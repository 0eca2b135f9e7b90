/*
 * Shows a booster popup. On start and on each rotation event it saves the current game phase, sets
 * BoosterMenu and re-orients itself. Tapping b_ok restores the saved phase, clears the sub-phase
 * and destroys the popup.
 */
using UnityEngine;

public class MenuChestBooster : MonoBehaviour {
	
	private Phases prevPhase;
	
	private void OnEnable() {
		InterfaceController.OnRotateSecond+=SetOrientScreen;
	}
	
	private void OnDisable() {
		InterfaceController.OnRotateSecond-=SetOrientScreen;
	}
	
	private void SetOrientScreen() {
		
		prevPhase=Base.GamePhase;
		Base.GamePhase=Phases.BoosterMenu;
		
		Base.SetMenuOrientScreen(gameObject);
	}
	
	// Use this for initialization
	void Start () {
		SetOrientScreen();
	}
	
	// Update is called once per frame
	void Update () {
		if( BaseController.touchEventBeganByObject(gameObject,"b_ok") && Base.GamePhase==Phases.BoosterMenu )
		{
			Base.GamePhase=prevPhase;
			Base.SubGamePhase=SubPhases.None;
			
			Destroy(gameObject);
		}
	}
	
}
