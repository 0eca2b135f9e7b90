/*
 * Shows a message after a Facebook connection. It sets Base.GamePhase to FBConnected while it is
 * open. On a tap on any object tagged b_ok, it restores the previous phase and destroys itself.
 * Outside the "Load" scene it also asks InterfaceController to open the invite-friends menu.
 */
using UnityEngine;

public class FBMenuConnected : MonoBehaviour {
	
	private Phases prevPhase;
	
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
		// Запомнить фазу
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.FBConnected;
		
		// Позиционирование элементов экрана
		SetOrientScreen();
	}
	
	void Update () {
		
		// Закрыть сообщение
		if (BaseController.touchEventBeganByTag("b_ok")) {
			
			Base.GamePhase = prevPhase;
			
			// После установки на уровне сразу открыть приглашения друзей
			if (Application.loadedLevelName != "Load") {
				Base.sendMessageToObject("InterfaceController", "OpenInviteFriends");
			}
			
			Destroy(gameObject);
		}
		
	}
	
}
