/*
 * Pause dialog for a round. Opening it sets the Pause phase and syncs the sound and music red
 * lines with the stored settings; closing it or going back to the game sets WaitUser and destroys
 * it. Each toggle reads the red line's visibility as the current state and saves the new state
 * through the data controller, and music also switches at once through the game controller.
 * Quitting only asks InterfaceController to open the exit menu and leaves this dialog open.
 */
using UnityEngine;

public class MenuPause : MonoBehaviour {
	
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
		Base.GamePhase = Phases.Pause;
		CheckOnOff();
	}
	
	
	void Update () {
		if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {
			Base.GamePhase = Phases.WaitUser;
			Destroy(gameObject);
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_quit_level")) {
			Base.sendMessageToObject("InterfaceController", "OpenExit");
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_back_to_game")) {
				Base.GamePhase = Phases.WaitUser;
				Destroy(gameObject);			
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_sound_off")) {
			GameObject gredline = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_sound_off"), "bb_redline");
			// A visible red line means off: hiding it stores 1 (on), showing it stores 0 (off).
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
		
	}

	/// <summary>
	/// A stored value of 1 hides the red line; any other value shows it.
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
