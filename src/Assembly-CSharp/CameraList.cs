using UnityEngine;

public class CameraList : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Copies only the size, and only once; position and later rotations are not followed.
		this.gameObject.camera.orthographicSize = Camera.main.orthographicSize;
	}
}
