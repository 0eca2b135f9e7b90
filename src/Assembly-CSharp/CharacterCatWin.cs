using UnityEngine;

public class CharacterCatWin : MonoBehaviour {
	// Подписываемся на событие разворота экрана влево 
	void OnEnable() {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	
	// Отменяем подписку на событие разворота экрана влево
	void OnDisable() {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}	
	
	// Use this for initialization
	void Start () {
		// Перенести в нужное место на экране
		SetOrientScreen();
		// After 2.2 s this calls OpenComplete on the object named InterfaceController, then
		// destroys this object.
		Invoke("OpenLevelComplete", 2.2f);
	}

	// Установить параметры экрана
	void SetOrientScreen() {
		Base.SetMenuOrientScreen(this.gameObject);
	}

	void OpenLevelComplete() {
		Base.sendMessageToObject("InterfaceController", "OpenComplete");
		Destroy(this.gameObject);
	}
}
