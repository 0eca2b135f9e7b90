/*
 * Shows the portrait of the friend at Base.topfriendLevelId[numRow]. It takes the picture from the
 * Base photo cache or, when it is missing, downloads it from the Graph API picture endpoint with
 * the current access token and adds it to the cache. A failed download leaves the portrait
 * unchanged.
 */
using UnityEngine;
using System.Collections;

public class FBFriendTopLevelPortrait : MonoBehaviour {

	public int numRow;
	
	private GameObject portrait;
	
	private string iduser;
	
    void Start()
    {
		portrait = Base.getChildObjectByName(gameObject, "portrait");
		
		// Получить фотку пользователя
		iduser = Base.topfriendLevelId[numRow];
		Texture2D texTemp = Base.GetUserPhoto(iduser);
		if (texTemp == null)
			StartCoroutine(getPhoto());
		else
			portrait.renderer.material.mainTexture = texTemp;
    }
	
    IEnumerator getPhoto()
    {
        string url = "https://graph.facebook.com/" + iduser + "/picture";
		url += "?access_token=" + FB.AccessToken;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) yield break;
        Texture2D profilePic = www.texture;
        portrait.renderer.material.mainTexture = profilePic;
		Base.AddUserPhoto(iduser, profilePic);
    }

}
