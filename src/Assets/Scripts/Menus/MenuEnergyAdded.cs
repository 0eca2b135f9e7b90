/*
 * Shows the energy-added notice. Start saves the current phase and sets EnergyAdded; a touch on
 * any b_close-tagged object restores that phase and destroys the notice.
 */
using UnityEngine;

public class MenuEnergyAdded : MonoBehaviour {
	
	private Phases prevPhase;
	
	private void OnEnable() {
		InterfaceController.OnRotateSecond+=SetOrientScreen;
	}
	
	private void OnDisable() {
		InterfaceController.OnRotateSecond-=SetOrientScreen;
	}
	
	private void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	void Start(){
		prevPhase=Base.GamePhase;
		Base.GamePhase=Phases.EnergyAdded;
		
		SetOrientScreen();
	}
	
	void Update () {
		if( BaseController.touchEventBeganByTag("b_close")  )
		{
			Base.GamePhase=prevPhase;
			Destroy(gameObject);
		}
	}
	
}
