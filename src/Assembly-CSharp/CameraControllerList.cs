using UnityEngine;

/// <summary>
/// Copies the main camera's size and position at start and on every OnRotateSecond event.
/// </summary>
public class CameraControllerList : MonoBehaviour {
	
	// Подписываемся на событие разворота экрана влево 
	void OnEnable() {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}

	// Отменяем подписку на событие разворота экрана влево
	void OnDisable() {
		// Unsubscribing keeps the static event from calling a disabled or destroyed component.
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}	

	// Уставить параметры камеры
	void SetOrientScreen() {
		this.gameObject.camera.orthographicSize = Camera.main.orthographicSize;
		this.gameObject.camera.transform.position = Camera.main.transform.position;
	}	
	
	// Use this for initialization
	void Start () {
		SetOrientScreen();	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
