/*
 * Runs the menu for asking friends. Start sets Base.GamePhase to FBAskFriends, keeping the old
 * phase, and builds one FBFriendRow for each entry in Base.friendId under the rows_pivot object.
 * Update handles close, send and select-all. Close and send restore the saved phase and destroy
 * the menu; send first asks InterfaceController to run SendAskReguests. The rows keep their
 * selections in Base.friendBox.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBMenuAskFriends : MonoBehaviour {
	
	public GameObject friendRow;
	
	private List<GameObject> friendRows = new List<GameObject>();
	
	private Phases prevPhase;
	
	void OnEnable() {
		// Lays the menu out again on each OnRotateSecond event. OnDisable removes the handler, so
		// a destroyed menu is not called.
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
		
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.FBAskFriends;
		
		// Инициализация чекбокса
		CheckBoxOnOff(false);
		
		// Скролинг списка друзей
		getListAskFriends();
	}
	
	void Update() {
		
		// Закрицть меню
		if (BaseController.touchEventBeganByObject(gameObject, "b_close") ) {
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
		
		// Нажата на кнопку ОТПРАВИТЬ
		if (BaseController.touchEventBeganByObject(gameObject, "b_send") ) {
			Base.sendMessageToObject("InterfaceController", "SendAskReguests");
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
		
		// Отметить все строки
		if (BaseController.touchEventBeganByObject(gameObject, "b_select_all") ) {
			// The header checkbox's visibility is the select-all state. Toggling it also sets
			// every row, which overwrites any choices made one by one.
			if (!IsSelectAll()) {
				CheckBoxOnOff(true);
				CheckBoxRowsOnOff(true);
			}
			else {
				CheckBoxOnOff(false);
				CheckBoxRowsOnOff(false);
			}
		}
	}
	
	// Меню со шкалой друзей
	private void getListAskFriends() {
		
		GameObject pivot = Base.getChildObjectByName(gameObject, "rows_pivot");
		
		// Example with pivot scale 1: rows sit at menu y + 3.9, + 1.9, - 0.1 and so on, 0.1 in
		// front of the menu in z.
		float topPosY = gameObject.transform.position.y + 3.9f * pivot.transform.lossyScale.y;
		Vector3 rowPos = new Vector3(gameObject.transform.position.x, topPosY, gameObject.transform.position.z - 0.1f);
		
		for (int i = 0; i < Base.friendId.Count; i++) {
			
			GameObject row = Instantiate(friendRow, rowPos, transform.rotation) as GameObject;
			row.GetComponent<FBFriendRow>().numRow = i;
			// The scale is set to the pivot's world scale before parenting. Assigning
			// transform.parent keeps the world transform, so the row keeps that size under the
			// pivot.
			row.transform.localScale = pivot.transform.lossyScale;
			row.transform.parent = pivot.transform;
			
			rowPos = new Vector3(rowPos.x, rowPos.y - 2.0f * pivot.transform.lossyScale.y, rowPos.z);
			
			friendRows.Add(row);
		}
		
	}
	
	// Отметить все строки
	private void CheckBoxRowsOnOff(bool on) {
		foreach(GameObject row in friendRows) {
			row.GetComponent<FBFriendRow>().CheckBoxOnOff(on);
		}
	}
	
	// Отметить флаг "Выделить все"
	private void CheckBoxOnOff(bool on) {
		Base.getChildObjectByName(gameObject, "b_checkbox_on").GetComponent<SpriteRenderer>().renderer.enabled = on;
	}
	
	// Получить состояние "Выделить все"
	private bool IsSelectAll() {
		return Base.getChildObjectByName(gameObject, "b_checkbox_on").GetComponent<SpriteRenderer>().renderer.enabled;
	}
}
