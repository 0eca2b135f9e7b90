/*
 * Shows the logged-in player's picture on the child portrait mesh and hides the default sprite, or
 * hides the mesh when no one is logged in. The picture is looked up in Base's photo cache by user
 * id and downloaded only when it is missing.
 */
using UnityEngine;
using System.Collections;

public class PortraitMe : MonoBehaviour {

	private GameObject portraitFB;
	private GameObject portraitDefault;
	private string iduser;
	
	
	void Start () {
		portraitFB = Base.getChildObjectByName(gameObject, "portrait");
		portraitDefault = Base.getChildObjectByName(gameObject, "portrait_default");	
		
		if (FB.IsLoggedIn) {
			iduser = FB.UserId;
			Texture2D profilePic = Base.GetUserPhoto(iduser);
			if (profilePic == null) {
				StartCoroutine(
					getPhoto()
			    );
			}
			else {
			    portraitFB.renderer.material.mainTexture = profilePic;
			}
		    portraitDefault.GetComponent<SpriteRenderer>().renderer.enabled = false;
		}
		else {
			portraitFB.GetComponent<MeshRenderer>().renderer.enabled = false;
		}
	}
	
    private IEnumerator getPhoto()  {
        string url = "https://graph.facebook.com/" + iduser + "/picture";
        url += "?access_token=" + FB.AccessToken;
        WWW www = new WWW(url);
        yield return www;
        // A failed download leaves the portrait texture as it was; a successful one is stored in
        // the cache for later lookups.
        if (www.error != null) yield break;
        Texture2D profilePic = ( www ).texture;
        portraitFB.renderer.material.mainTexture = profilePic;
		Base.AddUserPhoto(iduser, profilePic);
    }
}
