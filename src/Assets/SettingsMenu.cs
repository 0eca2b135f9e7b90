using UnityEngine;

/// <summary>
/// Settings overlay. While it exists, the move state stays at 1, and the close button resets it to
/// 0.
/// </summary>
public class SettingsMenu : MonoBehaviour {
	//Raycast hit
	private RaycastHit hit;

	//LayerMask
	private int layerMask;

	/// <summary>
	/// The setStateMove(1) here is undone only by the close branch, so destroying this object any
	/// other way leaves the state at 1.
	/// </summary>
	void Start () {
		//Set field game state to 1
		SetGame.setStateMove(1);

		//LayerMask to ignore layer 8
		layerMask = ~(1<<8);

		//Show actual on-off state
		changeOnOff();
	}

	void Update () {
		if(SetLevel.touchEvent()) {
			//Cast the ray
			if(Physics.Raycast(SetLevel.getRayBegan(Camera.main), out hit, Mathf.Infinity ,layerMask))
			{
				string tag_obj = hit.collider.tag;

				// Contains, not equality: any tag holding this text matches. The checks are
				// separate ifs, so a tag matching several runs all of them.
				if(tag_obj.Contains("settings_close")) {
					//settings_close
					SetGame.setStateMove(0);
					// Destroy takes effect at the end of the frame, so the checks below still run
					// this frame.
					Destroy(gameObject);
				}

				if(tag_obj.Contains("sound_onoff")) {
					//sound_onoff
					if(SetGame.getSoundState()==1) {
						SetGame.setSoundState(0);
					} else {
						SetGame.setSoundState(1);
					}
					changeOnOff();
				}

				if(tag_obj.Contains("music_onoff")) {
					//music_onoff
					if(SetGame.getMusicState()==1) {
						SetGame.setMusicState(0);
						// Music needs the stored flag and a playback switch. Sound only stores the
						// flag.
						SetLevel.onoffMusic(0);
					} else {
						SetGame.setMusicState(1);
						SetLevel.onoffMusic(1);
					}
					changeOnOff();
				}
			}
		}
	}

	//for on-off
	private void changeOnOff () {
		//sound_on
		int sound_state = SetGame.getSoundState();
		//Find object 
		GameObject chip_on_sound = GameObject.Find("sound_on");
		//Get sprite renderer for sound
		SpriteRenderer comp_a_sound = chip_on_sound.GetComponent<SpriteRenderer>();
		// Alpha 0 hides the "on" sprite without disabling it. GameObject.Find returns null for a
		// missing or inactive object, which would throw here.
		if(sound_state==1) {
			comp_a_sound.color = new Color(1f, 1f, 1f, 1f);
		} else {
			comp_a_sound.color = new Color(1f, 1f, 1f, 0f);
		}

		//music_on
		int music_state = SetGame.getMusicState();
		//Find object 
		GameObject chip_on_music = GameObject.Find("music_on");
		//Get sprite renderer for music
		SpriteRenderer comp_a_music = chip_on_music.GetComponent<SpriteRenderer>();
		if(music_state==1) {
			comp_a_music.color = new Color(1f, 1f, 1f, 1f);
		} else {
			comp_a_music.color = new Color(1f, 1f, 1f, 0f);
		}
	}

}
