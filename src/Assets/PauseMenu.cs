/*
 * Toggles the sound and music settings stored in SetGame when touched colliders' tags contain
 * sound_onoff or music_onoff. Music changes also go to SetLevel.onoffMusic, and after every toggle
 * the on-indicators are shown or hidden.
 */
using UnityEngine;
using TexturePackerLoader;

public class PauseMenu : MonoBehaviour {
	private RaycastHit hit;
	private int layerMask;
	
	void Start () {
		// Mask of every layer except layer 8, so colliders on layer 8 never catch the menu's
		// raycast.
		layerMask = ~(1 << 8);
		changeOnOff();
	}
	
	void Update () {
		if (SetLevel.touchEvent() == true) {
			// Contains matches any tag that includes the text, not just an exact tag.
			if (Physics.Raycast(SetLevel.getRayBegan(Camera.main), out hit, Mathf.Infinity, layerMask)) {
				string tag = hit.collider.tag;
				if (tag.Contains("sound_onoff")) {
					if (SetGame.getSoundState() == 1) {
						SetGame.setSoundState(0);
					} else {
						SetGame.setSoundState(1);
					}
					changeOnOff();
				}
				if (tag.Contains("music_onoff")) {
					if (SetGame.getMusicState() == 1) {
						SetGame.setMusicState(0);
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

	/// <summary>
	/// Makes the sprites named sound_on and music_on opaque when their state is 1 and fully
	/// transparent otherwise. GameObject.Find only returns active objects, so both must be active
	/// in the scene.
	/// </summary>
	void changeOnOff() {
		int soundState = SetGame.getSoundState();
		GameObject sound_on = GameObject.Find("sound_on");
		SpriteRenderer sound_on_render = sound_on.GetComponent<SpriteRenderer>();
		if (soundState == 1) {
			sound_on_render.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		} else {
			sound_on_render.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}

		int musicState = SetGame.getMusicState();
		GameObject music_on = GameObject.Find("music_on");
		SpriteRenderer music_on_render = music_on.GetComponent<SpriteRenderer>();
		if (musicState == 1) {
			music_on_render.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		} else {
			music_on_render.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
	}
}
