using UnityEngine;

// Бустер перед уровнем в меню уровня (MenuLevelDetais), numbooster = 0 - замок (booster_lock)
public class BoosterLev : MonoBehaviour {
	
	public int numbooster;		// номер бустера 1..3
	
	void Start () {
		if (numbooster > 0) {
			SetChosen(Base.boosterlev.Contains(numbooster));
		}
	}
	
	void Update () {
		if (numbooster > 0 && Base.GamePhase == Phases.LevelDetails && !Base.boosterlev.Contains(numbooster) && BaseController.touchEventBeganByObject(gameObject)) {
			// меню покупки бустера
			Base.sendMessageToObject("InterfaceController", "OpenBoosterLev" + numbooster);
		}
	}
	
	// Бустер куплен (Base.boosterlev)
	public void ActivateBooster() {
		SetChosen(true);
	}
	
	void SetChosen(bool on) {
		Base.getChildObjectByName(gameObject, "b_checkbox_on").GetComponent<SpriteRenderer>().renderer.enabled = on;
	}
}
