/*
 * Runs a round's booster button. At start it loads its count from the data controller. A release
 * during the wait-for-user phase either hands the booster to the HUD or, when none are left, opens
 * the purchase menu. Use and purchase change the shown count at once, then send the change and
 * reload the stored count.
 */
using UnityEngine;

// Кнопка бустера в раунде (HudBosters), numbooster = 0 - замок (booster_lock)
public class Booster : MonoBehaviour {
	
	public int numbooster;									// номер бустера 1..8
	public int countBooster = 0;							// количество бустеров
	public string dateBooster = "1/1/2000 11:59:59 PM";		// дата последнего изменения количества
	
	void Start () {
		if (numbooster > 0) {
			Base.dataController().GetBoosterCount(numbooster, GetBoosterCountCallback);
		}
	}
	
	void Update () {
		if (numbooster > 0 && Base.GamePhase == Phases.WaitUser && BaseController.touchEventEndByObject(gameObject)) {
			if (countBooster > 0) {
				Base.hudBosters().BoosterTouch(numbooster);
			} else {
				// меню покупки бустера
				Base.sendMessageToObject("InterfaceController", "OpenBooster" + numbooster);
			}
		}
	}
	
	// Бустер использован
	public void UseBooster() {
		countBooster--;
		SetCountText();
		Base.dataController().SetBoosterCount(numbooster, -1, SetBoosterCountCallback);
	}
	
	// Бустер куплен
	public void ActivateBooster() {
		countBooster++;
		SetCountText();
		Base.dataController().SetBoosterCount(numbooster, 1, SetBoosterCountCallback);
	}
	
	/// <summary>
	/// Reloading after every write makes countBooster match the stored total, not the local guess.
	/// </summary>
	void SetBoosterCountCallback(DataResult sdata) {
		Base.dataController().GetBoosterCount(numbooster, GetBoosterCountCallback);
	}
	
	void GetBoosterCountCallback(DataResult sdata) {
		// Both arrays are indexed directly by numbooster, so it must stay below their length.
		countBooster = sdata.booster_count[numbooster];
		dateBooster = sdata.booster_date[numbooster];
		SetCountText();
	}
	
	void SetCountText() {
		Base.getChildObjectByName(gameObject, "text").GetComponent<TextMesh>().text = countBooster.ToString();
	}
}
