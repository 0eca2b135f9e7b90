/*
 * Plays a cloud's exit animation and destroys the cloud.
 */
using UnityEngine;

public class MapCloud : MonoBehaviour {
	
	public void CloudOut () {
		gameObject.GetComponent<Animator>().SetInteger("State", 1);
	}
	
	private void CloudOutEnd () {
		Destroy(gameObject);
	}
}
