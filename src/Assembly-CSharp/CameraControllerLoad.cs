using UnityEngine;

public class CameraControllerLoad : MonoBehaviour {
	
	// Subscribing on evens of rotation of the screen
	void OnEnable() {
		InterfaceController.OnRotate += SetCamera;
	}

	// Cancelling subsription
	void OnDisable() {
		InterfaceController.OnRotate -= SetCamera;
	}	

	// Настроить параметры камеры
	void SetCamera() {
		// Runs only on OnRotate. Portrait size 5.62 shows 11.24 units of height; landscape size
		// 3.17 shows 6.34.
		GameOrient orient = Base.ScreenOrient();

		if (orient == GameOrient.Portrait) {
			Camera.main.orthographicSize = 5.62f;
		}
		else {
			Camera.main.orthographicSize = 3.17f;
		}

	}
}
