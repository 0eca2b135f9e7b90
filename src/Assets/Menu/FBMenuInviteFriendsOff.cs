/*
 * Shows a Facebook login prompt in place of the invite list. It saves the game phase it interrupts
 * and switches to FBInviteFriends; either button restores that phase, resets the sub-phase to None
 * and destroys the menu.
 */
using UnityEngine;

public class FBMenuInviteFriendsOff : MonoBehaviour {

	private Phases prevPhase;
	
	void OnEnable() {
		// The subscription is paired with the one removed in OnDisable, so the static rotation
		// event stops calling this menu once it is destroyed.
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
		Base.GamePhase = Phases.FBInviteFriends;
    }
    // Update is called once per frame
    void Update() {

        if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {			
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_connect")) {
			Base.sendMessageToObject("InterfaceController", "CallFBLogin");
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
	}
}
