/*
 * Login prompt shown instead of the mail menu. It takes over the phase as FBMail, and either
 * button puts back the phase it replaced and destroys the menu. Connect first sends CallFBLogin.
 * Unlike the other prompts, it leaves SubGamePhase unchanged.
 */
using UnityEngine;

public class FBMenuMailOff : MonoBehaviour {

	private Phases prevPhase;
	
	void OnEnable() {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	
	void OnDisable() {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}
	
	void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	// Use this for initialization
	void Start () {
		SetOrientScreen();
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.FBMail;
    }
    // Update is called once per frame
    void Update() {

        if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {			
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_connect")) {
			Base.sendMessageToObject("InterfaceController", "CallFBLogin");
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
	}
}
