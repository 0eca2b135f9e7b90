/*
 * Settings dialog that can open over any phase: it saves the current phase, sets Settings, and
 * restores the saved phase on close or when going to the main menu. The sound and music toggles
 * work as in the pause menu: a red line shows a setting is off, and values are saved through the
 * data controller. The disconnect button is shown only while logged in; pressing it asks
 * InterfaceController to log out and hides the button at once.
 */
using UnityEngine;

public class MenuSettings : MonoBehaviour {
	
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
		Base.GamePhase = Phases.Settings;
		
		if (!FB.IsLoggedIn) {
			DisconnectOff();
		}
		
		CheckOnOff();

	}
	
	
	void Update () {
		if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_sound_off")) {
			GameObject gredline = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_sound_off"), "bb_redline");
			if (gredline.renderer.enabled) {
				gredline.renderer.enabled = false;
				Base.dataController().SetSoundState(1);
			}
			else {
				gredline.renderer.enabled = true;
				Base.dataController().SetSoundState(0);
			}
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_music_off")) {
			GameObject gredline = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_music_off"), "bb_redline");
			// A visible red line means off: hiding it stores 1 and turns music on now, showing it
			// stores 0 and stops music.
			if (gredline.renderer.enabled) {
				gredline.renderer.enabled = false;
				Base.dataController().SetMusicState(1);
				Base.gameController().MusicOnOff(1);
			}
			else {
				gredline.renderer.enabled = true;
				Base.dataController().SetMusicState(0);
				Base.gameController().MusicOnOff(0);
			}
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_mainmenu")) {
			Base.GamePhase = prevPhase;
			// The phase is restored before the Load scene is loaded, and that scene replaces this
			// dialog.
			Application.LoadLevel("Load");
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "fb_b_disconnect")) {
			Base.sendMessageToObject("InterfaceController", "CallFBLogout");
			DisconnectOff();
			
		}
		
	}
	
	private void DisconnectOff() {
		Base.getChildObjectByName(gameObject, "fb_b_disconnect").SetActive(false);
	}
	
	
	/// <summary>
	/// A stored value of 1 hides a red line; any other value shows it.
	/// </summary>
	private void CheckOnOff() {
		GameObject gredline = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_music_off"), "bb_redline");
		if (Base.dataController().GetMusicState() == 1) {
			gredline.renderer.enabled = false;
		}
		else {
			gredline.renderer.enabled = true;
		}
		
		gredline = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_sound_off"), "bb_redline");
		if (Base.dataController().GetSoundState() == 1) {
			gredline.renderer.enabled = false;
		}
		else {
			gredline.renderer.enabled = true;
		}
		
	}
	
}
