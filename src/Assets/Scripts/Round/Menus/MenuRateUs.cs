/*
 * Rate-us dialog that saves the current game phase on start and restores it on exit; both buttons
 * also reset SubGamePhase to None before destroying it.
 */
using UnityEngine;

public class MenuRateUs : MonoBehaviour {
	
	private Phases prevPhase;
	
	void OnEnable () {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	void OnDisable () {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}
	
	private void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	
	void Start () {
		SetOrientScreen();
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.MenuRateus;
	}
	
	
	void Update () {
		if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_rateus")) {			
			// Opens the link the data controller gives for Base.idGame, then closes exactly as
			// b_close does.
			Application.OpenURL(Base.dataController().getAdvUrl(Base.idGame));			
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
		
	}
	
}
