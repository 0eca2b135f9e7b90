/*
 * On Start it picks a random sprite animation state from 6 to 10, because Range(1, 6) yields 1 to
 * 5 and 5 is added.
 */
using System;
using UnityEngine;

public class ChipExit : MonoBehaviour {
	void Start() {
		int num_motion = UnityEngine.Random.Range (1, 6);
		
		GameObject sprite = Base.getChildObjectByName(this.gameObject,"sprite");
		sprite.GetComponent<Animator>().SetInteger("StateChip", num_motion + 5);
		
	}
}
