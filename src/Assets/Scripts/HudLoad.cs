/*
 * Lays out the loading-screen HUD and reacts to its play and connect buttons. On Start, on each
 * rotation event and after each scene load, SetOrientScreen places and scales this object and
 * LoadScene, and shows only the logo that matches the orientation. checkStateBConnect hides the
 * connect button's parts when FB.IsLoggedIn is true and runs again on the OnFBLogin event. A touch
 * sets a button's StateButton animator value to 1, and OnClickedEnd sets it back to 0 after
 * acting.
 */
using UnityEngine;

public class HudLoad : MonoBehaviour {

	/// <summary>
	/// Both handlers stay subscribed only while the component is enabled.
	/// </summary>
	void OnEnable() {
		InterfaceController.OnRotateSecond += SetOrientScreen;
		InterfaceController.OnFBLogin += checkStateBConnect;
	}
	
	void OnDisable() {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
		InterfaceController.OnFBLogin -= checkStateBConnect;
	}
	
	void SetOrientScreen(){
		if(Base.ScreenOrient()==GameOrient.Landscape) {
			this.gameObject.transform.position = Base.objPositionCam(this.gameObject, 83, 15);
		}else{
			this.gameObject.transform.position = Base.objPositionCam(this.gameObject, 50, 0);			
		}
		
		// The same box scale goes to this HUD and to the LoadScene object, so both resize
		// together.
		this.gameObject.transform.localScale = Base.GetBoxScale();
		GameObject.Find("LoadScene").transform.localScale = Base.GetBoxScale();
		
		// Exactly one logo renderer is enabled; the landscape logo shows only when the orientation
		// is Landscape.
		if(Base.ScreenOrient()==GameOrient.Landscape) {
			GameObject.Find("logo_landscape").GetComponent<SpriteRenderer>().renderer.enabled = true;
			GameObject.Find("logo_portrait").GetComponent<SpriteRenderer>().renderer.enabled = false;
		}else{
			GameObject.Find("logo_landscape").GetComponent<SpriteRenderer>().renderer.enabled = false;
			GameObject.Find("logo_portrait").GetComponent<SpriteRenderer>().renderer.enabled = true;
		}
	}
	
	void Start () {
		SetOrientScreen();	
	}

	/// <summary>
	/// Unity calls this after a new scene loads, so the layout and login-button state are reapplied
	/// for that scene.
	/// </summary>
	void OnLevelWasLoaded () {
		SetOrientScreen();
		checkStateBConnect();
	}
	
	void Update () {
		//HudPlay
		if(BaseController.touchEventBeganByObject(this.gameObject,"b_play")){	
			// Pressing only starts the button animation; the action itself happens in
			// OnClickedEnd.
			Base.getChildObjectByName(this.gameObject, "b_play_pivot").GetComponentInChildren<Animator>().SetInteger("StateButton",1);	
		}	
		
		//facebook connect
		if(BaseController.touchEventBeganByObject(this.gameObject,"b_connect")){	
			Base.getChildObjectByName(this.gameObject, "b_connect_pivot").GetComponentInChildren<Animator>().SetInteger("StateButton",1);	
		}	
	}
	
	void checkStateBConnect(){
		GameObject btnconnectpivot = Base.getChildObjectByName(this.gameObject,"b_connect_pivot");
		// Logged in hides the caption, button sprite and logo, and logged out shows all three.
		if(FB.IsLoggedIn){
			Base.getChildObjectByName(btnconnectpivot, "text").GetComponent<TextMesh>().renderer.enabled = false;
			Base.getChildObjectByName(btnconnectpivot, "b_facebook").GetComponent<SpriteRenderer>().renderer.enabled = false;
			Base.getChildObjectByName(btnconnectpivot, "bb_fblogo").GetComponentInChildren<SpriteRenderer>().renderer.enabled = false;
		}else{
			Base.getChildObjectByName(btnconnectpivot, "text").GetComponent<TextMesh>().renderer.enabled = true;
			Base.getChildObjectByName(btnconnectpivot, "b_facebook").GetComponent<SpriteRenderer>().renderer.enabled = true;
			Base.getChildObjectByName(btnconnectpivot, "bb_fblogo").GetComponent<SpriteRenderer>().renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// Handles the end of a click for the button named by namebutton, matching the pivot names.
	/// </summary>
	void OnClickedEnd(string namebutton){
		if(namebutton=="b_play_pivot"){	
			// The phase is set to WaitUser before Menu loads, so map buttons that act only in that
			// phase respond there.
			Base.GamePhase = Phases.WaitUser;
			Application.LoadLevel("Menu");
			Base.getChildObjectByName(this.gameObject, "b_play_pivot").GetComponentInChildren<Animator>().SetInteger("StateButton",0);
		}
		if(namebutton=="b_connect_pivot"){	
			Base.sendMessageToObject("InterfaceController","CallFBLogin");
			Base.getChildObjectByName(this.gameObject, "b_connect_pivot").GetComponentInChildren<Animator>().SetInteger("StateButton",0);
		}
	}
	
}
