/*
 * Displays one row of the friends top list. Start shows the friend's portrait, first name, score
 * and 1-based rank from the Base topfriend lists at numRow. Update lets a tap send a heart once.
 * Base.topfriendBox[numRow] records the sent state, with 1 meaning sent, so a row built again
 * later still shows the spent heart and ignores taps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBFriendTopRow : MonoBehaviour {

	public int numRow;
	
	private GameObject box;
	private SpriteRenderer checkBox;
	private GameObject portrait;
	
	private string iduser;
	
    void Start()
    {
		// Аватар и имя друга
		iduser = Base.topfriendId[numRow];
		portrait = Base.getChildObjectByName(gameObject, "portrait");
		Texture2D texTemp = Base.GetUserPhoto(iduser);
		if (texTemp == null)
			StartCoroutine(getPhoto());
		else
			portrait.renderer.material.mainTexture = texTemp;
		
		string name = Base.topfriendName[numRow];
		TextMesh nameText = Base.getChildObjectByName(gameObject, "name").GetComponent<TextMesh>();
		int indexSpace = name.IndexOf(" ");
		if (indexSpace > 0) 
			name = name.Substring(0, indexSpace);
		// A first word longer than 20 characters is cut to its first 10 characters.
		if (name.Length > 20)
			name = name.Substring(0, 10);
		nameText.text = name;
		
		box = Base.getChildObjectByName(gameObject, "b_box");
		// The heart sprite renderer is the first SpriteRenderer found on b_box or its children.
		checkBox = box.GetComponentInChildren<SpriteRenderer>();
		
		TextMesh scores = Base.getChildObjectByName(gameObject, "scores").GetComponent<TextMesh>();
		scores.text = Base.topfriendScore[numRow].ToString();
		
		// Номер по порядку из числа выше всех
		TextMesh number = Base.getChildObjectByName(gameObject, "number").GetComponent<TextMesh>();
		// numRow is zero-based, so row 0 shows rank 1.
		number.text = (numRow + 1).ToString();
		
		// Подаренное сердце
		if (Base.topfriendBox[numRow] == 1) {
			checkBox.sprite = Base.getSpriteFromAtlas("atlas_menu02", "fb_heart_off");
		}
    }
	
	void Update() {
		
		// Нажата на строку
		if (BaseController.touchEventBeganByObject(gameObject) && Base.topfriendBox[numRow] == 0) {
			
			// Отметить строку на приглашение
			Base.topfriendBox[numRow] = 1;
			// topfriendBox is set to 1 before the request goes out, so later taps fail the check
			// above and the row sends only once.
			checkBox.sprite = Base.getSpriteFromAtlas("atlas_menu02", "fb_heart_off");
			
			// Послать приглашение
			Base.sendMessageToObject("InterfaceController", "SendTopListLivesReguests");
		}
		
	}
	
    IEnumerator getPhoto()
    {
		string url = "https://graph.facebook.com/" + iduser + "/picture";
		url += "?access_token=" + FB.AccessToken;
        WWW www = new WWW(url);
        yield return www;
        // If the download fails, the portrait keeps its current texture and nothing is cached.
        if (www.error != null) yield break;
        Texture2D profilePic = www.texture;
        portrait.gameObject.renderer.material.mainTexture = profilePic;
		Base.AddUserPhoto(iduser, profilePic);
    }
	
}
