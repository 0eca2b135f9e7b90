/*
 * Runs the invite-friends menu. Start saves the phase, sets FBInviteFriends, builds FBFriendRow
 * rows from Base.friendId, shows how many invites were accepted and fills three sample portraits.
 * Close and send restore the saved phase, reset SubGamePhase to None and destroy the menu. Send
 * first asks InterfaceController to run SendInviteReguests. The rows keep their selections in
 * Base.friendBox.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBMenuInviteFriends : MonoBehaviour {
	
	public GameObject friendRow;
	
	private List<GameObject> friendRows = new List<GameObject>();
	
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
		// Позиционирование элементов экрана
		SetOrientScreen();
		
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.FBInviteFriends;
		
		// Инициализация чекбокса
		CheckBoxOnOff(false);
		
		// Скролинг списка друзей
		getListInviteFriends();
		
		// Количество заработанного
		SetEarned();
		
		// Фотки на миниатюрах
		SetRandomPortraits();
	}
	
	void Update() {
		
		// Закрыть меню
		if (BaseController.touchEventBeganByObject(gameObject, "b_close") ) {
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
		
		// Нажата на кнопку приглашения друзей
		if (BaseController.touchEventBeganByObject(gameObject, "b_send") ) {
			Base.sendMessageToObject("InterfaceController", "SendInviteReguests");
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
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
	private void getListInviteFriends() {
		
		GameObject pivot = Base.getChildObjectByName(gameObject, "rows_pivot");
		
		// Example with pivot scale 1: rows sit at menu y + 1.0, - 0.8, - 2.6 and so on, because
		// the spacing is 1.8 times the scale.
		float topPosY = gameObject.transform.position.y + 1.0f * pivot.transform.lossyScale.y;
		Vector3 rowPos = new Vector3(gameObject.transform.position.x, topPosY, gameObject.transform.position.z - 0.1f);
		
		for (int i = 0; i < Base.friendId.Count; i++) {
			
			GameObject row = Instantiate(friendRow, rowPos, transform.rotation) as GameObject;
			row.GetComponent<FBFriendRow>().numRow = i;
			// The scale is set to the pivot's world scale before parenting. Assigning
			// transform.parent keeps the world transform, so the row keeps that size under the
			// pivot.
			row.transform.localScale = pivot.transform.lossyScale;
			row.transform.parent = pivot.transform;
			
			rowPos = new Vector3(rowPos.x, rowPos.y - 1.8f * pivot.transform.lossyScale.y, rowPos.z);
			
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
	
	// Количество принявших приглашение
	private void SetEarned() {
		
		int earned = 0;
		// Only entries equal to 1 count. Example: entries 1, 0, 1 show 2.
		foreach(int box in Base.friendInvite) {
			if (box == 1) {
				earned++;
			}
		}
		Base.getChildObjectByName(gameObject, "earned_count").GetComponent<TextMesh>().text = earned.ToString();
	}
	
	// Cлучайные фотки
	private void SetRandomPortraits() {
		
		int count = 3;
		List<int> indexes = new List<int>();
		
		if (Base.friendPhoto.Count > 0) {
			while (indexes.Count < Base.friendPhoto.Count) {
				// Random.Range with ints excludes the upper bound, so index runs from 0 to Count -
				// 1. The loop ends when every photo index is picked or 3 are picked, so it can't
				// spin on a short list.
				int index = Random.Range(0, Base.friendPhoto.Count);
				if (!indexes.Contains(index)) {
					indexes.Add(index);
				}
				if (indexes.Count == count) {
					break;
				}
			}
		}
		
		for (int i = 0; i < count; i++) {
			string rn = string.Empty;
			// Example with 2 photos: portraits 1 and 2 get the two indexes as strings in random
			// order, and portrait 3 gets an empty string.
			if (i < indexes.Count) {
				rn = indexes[i].ToString();
			}
			Base.getChildObjectByName(gameObject, "random_portrait"+(i+1)).GetComponent<PortraitRandom>().SetPhoto(rn);
		}
	}
}
