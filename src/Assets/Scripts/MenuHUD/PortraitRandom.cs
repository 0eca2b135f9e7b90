/*
 * Shows a friend's picture when SetPhoto is called with a row number into Base.friendPhoto, whose
 * entries are used as picture URLs. An empty number, or no login, hides the portrait mesh so the
 * default sprite remains. The picture is downloaded on every call and is not cached.
 */
using UnityEngine;
using System.Collections;

public class PortraitRandom : MonoBehaviour {
	
	private GameObject portraitFB;
	private GameObject portraitDefault;
	
	
	void Start () {

	}
	
	public void SetPhoto(string numuser) {
		
		portraitFB = Base.getChildObjectByName(gameObject, "portrait");
		portraitDefault = Base.getChildObjectByName(gameObject, "portrait_default");
		
		if (FB.IsLoggedIn) {
				
			if (numuser != string.Empty) {
				// int.Parse throws on text that is not a whole number.
				int numRow = int.Parse(numuser);
				
				StartCoroutine(
				    getPhoto(numRow)
			    );
				
				portraitDefault.GetComponent<SpriteRenderer>().renderer.enabled = false;
			}
			else {
				portraitFB.GetComponent<MeshRenderer>().renderer.enabled = false;
			}
		}
		else {
			portraitFB.GetComponent<MeshRenderer>().renderer.enabled = false;
		}
		
	}
	
    private IEnumerator getPhoto(int numRow)  {
        
		string url = Base.friendPhoto[numRow];
		
        WWW www = new WWW(url);
        yield return www;
        Texture2D profilePic = ( www ).texture;
        portraitFB.renderer.material.mainTexture = profilePic;
    }
	
	
}
