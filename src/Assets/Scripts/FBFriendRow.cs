/*
 * Displays one scrollable friend row in a friends list. Start fills the portrait, the first name
 * and the invite-coins marker from the shared Base friend lists at index numRow. Update scrolls
 * the row when the user drags and toggles its checkbox when the user taps it. The checked state is
 * kept in Base.friendBox[numRow], so the list menus read the selection there and not from the row.
 * The portrait comes from the Base photo cache when it is there; otherwise getPhoto starts a
 * download.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBFriendRow : MonoBehaviour
{
	/// <summary>
	/// Index into Base.friendId, friendName, friendPhoto, friendInvite and friendBox. The menu that
	/// instantiates the row sets it before Start runs.
	/// </summary>
	public int numRow;
	
	private int countRow;
	
	private GameObject box;
	private SpriteRenderer checkBox;
	private GameObject portrait;
	
	private float xCur;
	private float yCur;
	private float zCur;
	
	private float clampY1;
	private float clampY2;
	private Vector3 scaleInvite;
	
	private string iduser;
	
	/// <summary>
	/// Mouse drag samples: slot 0 holds the latest y and slot 1 the one before it. A 0 in either
	/// slot means no sample yet.
	/// </summary>
	private float[] deltaPY = new float[2];
	
	void Start()
	{
		// Получить фотку пользователя
		iduser = Base.friendId[numRow];
		portrait = Base.getChildObjectByName(gameObject, "portrait");
		Texture2D texTemp = Base.GetUserPhoto(iduser);
		if (texTemp == null)
			StartCoroutine(getPhoto());
		else
			portrait.renderer.material.mainTexture = texTemp;
		
		string name = Base.friendName[numRow];
		TextMesh nameText = Base.getChildObjectByName(gameObject, "name").GetComponent<TextMesh>();
		int indexSpace = name.IndexOf(" ");
		if (indexSpace > 0) 
			name = name.Substring(0, indexSpace);
		// A first word longer than 20 characters is cut to its first 10 characters.
		if (name.Length > 20)
			name = name.Substring(0, 10);
		nameText.text = name;
		
		countRow = Base.friendName.Count;
		
		// Точки в которых строка может двигаться между собой
		clampY1 = transform.position.y;
		// The row can rise from its start by the friend count plus 3 units, and it never drops
		// below its start.
		clampY2 = transform.position.y + (countRow + 3);
		
		xCur = gameObject.transform.position.x;
		zCur = gameObject.transform.position.z;
		
		// Нет приглашения, спрятать монеты
		if (numRow >= Base.friendInvite.Count || Base.friendInvite[numRow] == 0) {
			Base.getChildObjectByName(gameObject, "coins_check").GetComponent<SpriteRenderer>().renderer.enabled = false;
		}
		
		// Every opened row starts unchecked, and this also writes 0 into Base.friendBox[numRow].
		CheckBoxOnOff(false);
	}
	
	void Update() {
		
		// Двигаем строку
		if (BaseController.touchEvent(PhasesTouch.Moved) && countRow > 4) {
			yCur = gameObject.transform.position.y;
			
			// Получить разницу экранных точек
			float deltaY = getDeltaPositionY() * 0.012f;
			gameObject.transform.position = new Vector3(xCur, Mathf.Clamp(yCur + deltaY, clampY1, clampY2), zCur);
		}
		
		// Нажата на строку
		if (BaseController.touchEventBeganByObject(gameObject)) {
			if (Base.friendBox[numRow] == 0) { // Отметить строку на приглашение
				Base.friendBox[numRow] = 1;
				CheckBoxOnOff(true);
			}
			else {
				Base.friendBox[numRow] = 0;
				CheckBoxOnOff(false);
			}
		}
		
	}
	
	private float getDeltaPositionY() {
		float deltaY = 0;
		if (!Base.isTouchable()) {
			if (Input.GetMouseButton(0)) {
				// Two held frames make one delta. The first frame stores a y. The second moves it
				// to slot 1, stores the new y, returns their difference and clears both slots.
				if (deltaPY[1] == 0) {
					deltaPY[1] = deltaPY[0];
				}
				deltaPY[0] = Input.mousePosition.y;
				
				if (deltaPY[0] != 0 && deltaPY[1] != 0) {
					deltaY = deltaPY[0] - deltaPY[1];
					deltaPY[0] = 0;
					deltaPY[1] = 0;
					// A jump of 70 pixels or more between two samples is treated as 0.
					if (Mathf.Abs(deltaY) >= 70) { // Проверка на резкий перескок
						deltaY = 0;
					}
				}
			}
		}
		else {
			if (Input.touchCount == 1) {
				deltaY = Input.GetTouch(0).deltaPosition.y;
			}
		}
		
		return deltaY;
	}

	IEnumerator getPhoto()
	{
		string url = "";
		// A stored photo URL takes priority; otherwise the Graph API picture endpoint is used with
		// the current access token.
		if (Base.friendPhoto[numRow] != string.Empty) {
			url = Base.friendPhoto[numRow];
		}
		else {
			url = "https://graph.facebook.com/" + iduser + "/picture";
			url += "?access_token=" + FB.AccessToken;
		}
		WWW www = new WWW(url);
		yield return www;
		// If the download fails, the portrait keeps its current texture.
		if (www.error != null) yield break;
		Texture2D profilePic = www.texture;
		portrait.renderer.material.mainTexture = profilePic;
		// Only pictures fetched from the Graph endpoint are added to the Base photo cache.
		if (Base.friendPhoto[numRow] == string.Empty)
			Base.AddUserPhoto(iduser, profilePic);
	}
	
	// Отметить флаг
	public void CheckBoxOnOff(bool on) {
		Base.getChildObjectByName(gameObject, "b_checkbox_on").GetComponent<SpriteRenderer>().renderer.enabled = on;
		Base.friendBox[numRow] = on ? 1 : 0;
	}
	// Получить состояние строки
	private bool IsCheckboxOn() {
		return Base.getChildObjectByName(gameObject, "b_checkbox_on").GetComponent<SpriteRenderer>().renderer.enabled;
	}
}
