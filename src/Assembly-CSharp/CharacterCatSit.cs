/*
 * Plays the sound_catsit clip when a touch begins or moves over this cat, unless it is already
 * playing or sound is off.
 */
using UnityEngine;

public class CharacterCatSit : MonoBehaviour {
	private GameObject soundcat;

	// Use this for initialization
	void Start () {
		soundcat = GameObject.Find("sound_catsit");
	}
	
	void Update () {
		if (BaseController.touchEventBeganByObject(this.gameObject) || BaseController.touchEventMovedByObject(this.gameObject)) {
			if (!soundcat.audio.isPlaying && Base.dataController().GetSoundState() == 1) {
				soundcat.audio.Play();
			}
		}
	}
}
