/*
 * Displays one row of the invite list. Start shows the portrait and first name of
 * Base.InviteFriend entry numRow. The first tap sets Base.InviteFriendBox[numRow] to 1, swaps the
 * box sprite and sends a Facebook app request to that one friend. Later taps are ignored while the
 * flag stays 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FBFriendTopRowInvite : MonoBehaviour {

	public int numRow;
	
	private GameObject box;
	private SpriteRenderer checkBox;
	private GameObject portrait;
	
	public string iduser;
 	
    void Start()
    {
		// Аватар и имя
		iduser = Base.InviteFriendId[numRow];
		portrait = Base.getChildObjectByName(gameObject, "portrait");
		Texture2D texTemp = Base.GetUserPhoto(iduser);
		if (texTemp == null)
			StartCoroutine(getPhoto());
		else
			portrait.renderer.material.mainTexture = texTemp;
		
		string name = Base.InviteFriendName[numRow];
		TextMesh nameText = Base.getChildObjectByName(gameObject, "name").GetComponent<TextMesh>();
		int indexSpace = name.IndexOf(" ");
		if (indexSpace > 0) 
			name = name.Substring(0, indexSpace);
		// A first word longer than 20 characters is cut to its first 10 characters.
		if (name.Length > 20)
			name = name.Substring(0, 10);
		nameText.text = name;
		
		box = Base.getChildObjectByName(gameObject, "b_box");
		checkBox = box.GetComponentInChildren<SpriteRenderer>();
    }
	
	void Update() {
		
		// Нажата на строку
		if (BaseController.touchEventBeganByObject(gameObject) && Base.InviteFriendBox[numRow] == 0) {
			
			// Отметить строку на приглашение
			Base.InviteFriendBox[numRow] = 1;
			// The flag was set just above, so this sprite swap and the invite happen only on the
			// first tap.
			checkBox.sprite = Base.getSpriteFromAtlas("atlas_menu01", "b_close");
			
			sendInvite(numRow);
		}
		
	}
	
	// Приглашения
	private void sendInvite(int numrow) { 
		
		List<string> tos = new List<string>();
		tos.Add(Base.InviteFriendId[numRow]);
		
		// The message and the title are both built from Base.nameGame, and the recipient list
		// holds only this row's friend id.
		string subject = "Join to " + Base.nameGame + " adventures with me";
		string[] friends = tos.ToArray();
		
		FB.AppRequest(
			subject, // message
			null, // action type
			string.Empty, // object id
			friends, // to
			string.Empty, // data
			Base.nameGame, // title
			inviteReguestsCallback
		);
   	}
	
	void inviteReguestsCallback(FBResult result) {
	}
	
    IEnumerator getPhoto()
    {
		// The photo comes only from the stored InviteFriendPhoto URL. A successful download is
		// cached under the friend id; if the download fails, nothing changes.
		string url = Base.InviteFriendPhoto[numRow];
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) yield break;
        Texture2D profilePic = www.texture;
        portrait.gameObject.renderer.material.mainTexture = profilePic;
		Base.AddUserPhoto(iduser, profilePic);
    }

}
