/*
 * Shows a banner ad for the game id set in the inspector. Start takes the phase as AdsOur and
 * reads the ad's link and banner path from DataController; getads then loads the banner image.
 * Tapping the banner opens the link. Either the banner or the close button returns to WaitUser and
 * destroys the ad.
 */
using UnityEngine;
using System.Collections;

public class MenuAdsOur : MonoBehaviour {
	
	public int id_game;
	private string url;	
	private string banner;
	private DataController datacontroller;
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
	
	void Start() {
		SetOrientScreen();
		prevPhase = Phases.WaitUser;	// shown on the map after a round: the phase left is still the round's
		Base.GamePhase = Phases.AdsOur;
		datacontroller = GameObject.Find("DataController").GetComponent<DataController>();
		url = datacontroller.getAdvUrl(id_game);
		banner = datacontroller.getAdvBanners(id_game);
		StartCoroutine("getads");
	}
	
	IEnumerator getads() {
		// An empty banner path skips the download and leaves the banner's material unchanged.
		if(banner != string.Empty) {
			string urlbanner = "https://www.bridarel.com/" + banner;
			WWW www = new WWW(urlbanner);
			yield return www;
			Texture2D adsPic = www.texture;
			Base.getChildObjectByName(gameObject, "banner").gameObject.renderer.material.mainTexture =  adsPic;
		}
	}

	void Update () {	
		if(BaseController.touchEventBeganByObject(gameObject, "banner")) {
			Application.OpenURL(url);
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
		if(BaseController.touchEventBeganByObject(gameObject, "b_close")) {
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
	}
}
