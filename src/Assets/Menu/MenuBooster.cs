/*
 * Purchase dialog for booster numbooster. Start takes the phase as BoosterMenu, reads the price
 * from the buy button's label and loads the booster's count and renew date. Inside a round these
 * come from the round HUD; elsewhere they come from DataController. When hoursRenew is positive,
 * CheckBoosterState runs every second to show the time left until recharge. Buying first fetches
 * the coin balance. GetCoinsCountCallback either opens the store or activates the booster for the
 * current scene and deducts the price; SetCoinsCountCallback then refreshes the coin display and
 * closes the dialog.
 */
using UnityEngine;
using System;

public class MenuBooster : MonoBehaviour {

    public int numbooster;
    public int hoursRenew;
	private Phases prevPhase;
    private TextMesh textTime;
    private TextMesh textRecharge;
    private int countBooster = 0;
	private string dateBooster;
	private HudBosters hudboosters;
	private DataController datacontroller;
	private int price;

	void OnEnable() {
		InterfaceController.OnRotateSecond += SetOrientScreen;
		// Only boosters that renew over time listen to the per-second tick. hoursRenew is read
		// here, before Start, so it must already be set on the prefab.
		if(hoursRenew > 0) {
			InterfaceController.OnEverySecond += CheckBoosterState;
		}
	}
	
	void OnDisable() {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
		if(hoursRenew > 0) {
			InterfaceController.OnEverySecond -= CheckBoosterState;
		}
	}
    
    void Start () {
        SetOrientScreen();
		datacontroller = GameObject.Find("DataController").GetComponent<DataController>();	
        prevPhase = Base.GamePhase;
        Base.GamePhase = Phases.BoosterMenu;
        textTime = Base.getChildObjectByName(Base.getChildObjectByName(this.gameObject,"m_booster"),"textTime").GetComponent<TextMesh>();
        textRecharge = Base.getChildObjectByName(Base.getChildObjectByName(this.gameObject, "m_booster"), "textRecharge").GetComponent<TextMesh>();
		// hudboosters is only looked up in the Round scene; InitBooster and the purchase callback
		// use it behind the same scene check.
		if(Application.loadedLevelName == "Round") {
			hudboosters = GameObject.Find("Hud_boosters").GetComponent<HudBosters>();
		}
		string pricetext = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_buy"), "price").GetComponent<TextMesh>().text;
		// The price shown on the button is the price charged. A label that is not a whole number
		// makes int.Parse throw.
		price = int.Parse(pricetext);
		InitBooster();
		if(hoursRenew == 0) {
			textRecharge.text = string.Empty;
		}
		textTime.text = string.Empty;
    }
    
	void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
    void Update () { 
		// Both buttons act only while the phase is still BoosterMenu, so taps are ignored once
		// another menu has changed the phase.
		if (BaseController.touchEventBeganByObject(this.gameObject, "b_close") && Base.GamePhase == Phases.BoosterMenu) {
			Base.GamePhase = prevPhase;
			Destroy(gameObject);
		} 
		if(BaseController.touchEventBeganByObject(this.gameObject, "b_buy") && Base.GamePhase == Phases.BoosterMenu) {
			datacontroller.GetCoinsCount(GetCoinsCountCallback);
		}		
    }

    void CheckBoosterState() {
        // Any booster in stock means there is nothing to count down.
        if (countBooster >= 1) {
            textTime.text = "recharged";
        }
        else {
			DateTime curdate = DateTime.Now;
			DateTime renewdate = DateTime.Parse(dateBooster);
			TimeSpan tms = curdate - renewdate;
			// Elapsed time since the renew date, split into whole hours (days included), minutes
			// and seconds.
			int hours = tms.Days * 24 + tms.Hours;
			int minutes = tms.Minutes;
			int seconds = tms.Seconds;
			
			// The remaining time counts down to the second. With hoursRenew 3 and 1 h 20 min 5 s
			// elapsed, this gives 1, 39 and 54, shown as 01:39:54. The minus 1 and the 59s borrow
			// an hour and a minute so the minutes and seconds count down from 59.
			int hoursresive = hoursRenew - 1 - hours;
			int minutesresive = 59 - minutes;
			int secondsresive = 59 - seconds;

            string hoursres = string.Empty;
            string minutesres = string.Empty;
            string secondsres = string.Empty;
			
			if(hoursresive < 10) {
				hoursres = "0" + hoursresive.ToString();
			} else {
				hoursres = hoursresive.ToString();
			}
			if(minutesresive < 10) {
				minutesres = "0" + minutesresive.ToString();
			} else {
				minutesres = minutesresive.ToString();
			}
			if(secondsresive < 10) {
				secondsres = "0" + secondsresive.ToString();
			} else {
				secondsres = secondsresive.ToString();
			}
						
			// Once the elapsed time reaches hoursRenew hours, the hour part goes negative and the
			// label keeps its last text.
			if(hoursresive >= 0 & minutesresive >= 0 & secondsresive >= 0) {
            	textTime.text = hoursres + ":" + minutesres + ":" + secondsres;            
        	} 
			// At exactly 00:00:00 the label switches to recharged.
			if(hoursresive == 0 & minutesresive == 0 & secondsresive == 0) {
				textTime.text = "recharged";
			}
        }
	}
	
	void InitBooster() {
		// Inside a round the HUD already holds the booster state, so a DataResult is filled from
		// it and passed straight to InitCallback. Elsewhere, DataController delivers the state to
		// the same callback.
		if(Application.loadedLevelName == "Round") {
			DataResult sdata = new DataResult();
			sdata.booster_count[numbooster] = hudboosters.GetCountBooster(numbooster);
			sdata.booster_date[numbooster] = hudboosters.GetDateBooster(numbooster);
			InitCallback (sdata);		
		} else {
			datacontroller.GetBoosterCount(numbooster, InitCallback);
		}
	}
	
	void InitCallback(DataResult sdata) {
		countBooster = sdata.booster_count[numbooster];
		dateBooster = sdata.booster_date[numbooster];
	}
	
	void GetCoinsCountCallback(DataResult sdata) {
		// Too few coins opens the store and leaves this dialog open.
		if(sdata.coins_count < price) {
			Base.sendMessageToObject("InterfaceController", "OpenStore");
		} else {
			// Inside a round the booster is activated on the HUD; on the Menu scene it is
			// activated in the level details. The deduction runs after the scene-specific step.
			if(Application.loadedLevelName == "Round") {
				hudboosters.ActivateBooster(numbooster);
				Base.analyticsController().BoosterBuyEvent(numbooster, Base.curRound);
			} 
			if(Application.loadedLevelName == "Menu"){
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
