/*
 * Shows a message on disconnection. It holds Base.GamePhase at FBDisconnected while it is open and
 * lays itself out again on each OnRotate event. On a tap on any object tagged b_ok, it restores
 * the previous phase and destroys itself.
 */
using UnityEngine;

public class FBMenuDisconnected : MonoBehaviour {
	
	private Phases prevPhase;
	
	void OnEnable() {
		InterfaceController.OnRotate += SetOrientScreen;
	}
	void OnDisable() {
		InterfaceController.OnRotate -= SetOrientScreen;
	}
	
	void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	void Start () {
		// Запомнить фазу
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.FBDisconnected;
		
		// Позиционирование элементов экрана
		SetOrientScreen();
	}
	
	void Update () {
		
		// Закрыть сообщение
		if (BaseController.touchEventBeganByTag("b_ok")) {
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
		
	}
	
}
