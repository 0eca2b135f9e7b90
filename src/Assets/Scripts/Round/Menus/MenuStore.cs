/*
 * Coin store dialog. It saves the phase, sets Store, hides the gold-for-video button and asks
 * OpenIAB to query the inventory. Buttons are matched by tag, not as children of this dialog. The
 * four coin buttons send product ids to StoreController and leave the dialog open; b_buy5 asks
 * AdsGameController for the rewarded video that matches the loaded scene, then restores the phase
 * and closes.
 */
using UnityEngine;

public class MenuStore : MonoBehaviour {
	
	private Phases prevPhase;
	
	void OnEnable () {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	void OnDisable () {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}
	
	private void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}

	void Start () {
		SetOrientScreen();
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.Store;
		
		// Видео за голду
		Base.getChildObjectByName(gameObject, "b_buygoldVideo").SetActive(false);
		
		OnePF.OpenIAB.queryInventory ();
	}

	void Update () {

		if (BaseController.touchEventBeganByTag("b_close")) {
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
		if (BaseController.touchEventBeganByTag("b_buy1")) {
			Base.sendMessageToObject("StoreController", "purchaseProduct", "coins1");
		}
		if (BaseController.touchEventBeganByTag("b_buy2")) {
			Base.sendMessageToObject("StoreController", "purchaseProduct", "coins2");
		}
		if (BaseController.touchEventBeganByTag("b_buy3")) {
			Base.sendMessageToObject("StoreController", "purchaseProduct", "coins3");
		}
		if (BaseController.touchEventBeganByTag("b_buy4")) {
			Base.sendMessageToObject("StoreController", "purchaseProduct", "coins4");
		}
		if (BaseController.touchEventBeganByTag("b_buy5")) {
			// Only the Menu and Round scenes pick a video; in any other scene nothing is sent, but
			// the store still closes.
			if (Application.loadedLevelName == "Menu") {
				Base.sendMessageToObject("AdsGameController", "showRewardedVideoMainManu");
			}
			if (Application.loadedLevelName == "Round") {
				Base.sendMessageToObject("AdsGameController", "showRewardedVideoGameScreen");
			}
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		}
	}
	
}
