/*
 * Sizes the round camera on each rotation event. Portrait fits widthField to the screen width and
 * landscape uses heightField; squarer screens scale these by 1.2 or 1.25.
 */
using UnityEngine;

public class CameraControllerRound : MonoBehaviour {
	public float widthField;
	public float heightField;
	
	// Subscribing on evens rotation screen
	void OnEnable() {
		InterfaceController.OnRotate += SetCamera;
	}

	// Cancel subscribing
	void OnDisable() {
		InterfaceController.OnRotate -= SetCamera;
	}	
	
	// Подстроить камеру к экрану
	void SetCamera() {
		GameOrient orient = Base.ScreenOrient();
		if (orient == GameOrient.Portrait) {
			
			if (Camera.main.aspect > 0.7) {
				// With a 1536x2048 screen and widthField 768: 2048/2/2/100 = 5.12, times 1.2 =
				// 6.144.
				camera.orthographicSize = ((Screen.height/(Screen.width/widthField))/2/100)*1.2f;
			} else {
				camera.orthographicSize = (Screen.height/(Screen.width/widthField))/2/100;
			}
		}	else {
			
			if (Camera.main.aspect < 1.4) {
				camera.orthographicSize = (heightField)/2/100*1.25f;
			} else {
				camera.orthographicSize = (heightField)/2/100;
			}
		}
	}
}
