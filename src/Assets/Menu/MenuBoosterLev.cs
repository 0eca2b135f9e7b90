/*
 * Purchase dialog for booster numbooster. Start takes the phase as BoosterMenu and reads the price
 * from the buy button's label, and buy fetches the coin balance. The callback either opens the
 * store or, on the Menu scene, records the booster in Base.boosterlev and activates it in the
 * level details, then deducts the price. The dialog restores the phase and closes once the
 * deduction completes.
 */
using UnityEngine;

public class MenuBoosterLev : MonoBehaviour {
	
	public int numbooster;
	private Phases prevPhase;
	private DataController datacontroller;
	private int price;
	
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
		SetOrientScreen();
		datacontroller = Base.dataController();	
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.BoosterMenu;
		string pricetext = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_buy"), "price").GetComponent<TextMesh>().text;
		price = int.Parse(pricetext);
	}
    
    void Update () { 
		// Both buttons act only while the phase is still BoosterMenu, so taps are ignored once
		// another menu has changed it.
		if (BaseController.touchEventBeganByObject(gameObject, "b_close") && Base.GamePhase == Phases.BoosterMenu) {
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		} 
		if(BaseController.touchEventBeganByObject(gameObject, "b_buy") && Base.GamePhase == Phases.BoosterMenu) {
			datacontroller.GetCoinsCount(GetCoinsCountCallback);
		}		
    }
	
	void GetCoinsCountCallback(DataResult sdata) {
		// Compares against the price parsed in Start, so it matches the number shown on the
		// button.
		if(sdata.coins_count < price) {
			Base.sendMessageToObject("InterfaceController", "OpenStore");
		} else {
			if(Application.loadedLevelName == "Menu"){
				// Base.boosterlev collects the bought booster numbers; buying the same one twice
				// adds it twice.
				Base.boosterlev.Add(numbooster);
				GameObject.FindWithTag("menu_level_details").GetComponent<MenuLevelDetais>().ActivateBooster(numbooster);
				Base.analyticsController().BoosterBuyMapEvent(numbooster, Base.curRound);
			}
			datacontroller.SetCoinsCount(-price, SetCoinsCountCallback);
		}
	}

	void SetCoinsCountCallback (DataResult sdata) {
		Base.sendMessageToObject("HudMapCoins", "checkCoins");
		Base.GamePhase = prevPhase;
		Destroy(gameObject);
	}
}
