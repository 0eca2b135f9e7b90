using UnityEngine;

/// <summary>
/// Shown while connecting. It changes no phase and takes no input; it only positions itself on
/// rotation.
/// </summary>
public class FBMenuConnecting : MonoBehaviour {
	
	void OnEnable() {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	void OnDisable() {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}
	
	void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	void Start () {
		
		// Позиционирование элементов экрана
		SetOrientScreen();
		
	}
	
	// Update is called once per frame
	void Update () {
		
		
	}
	
}
