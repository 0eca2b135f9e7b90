/*
 * Runs the unlock dialog for one map location, which opens once three keys are held. On start it
 * loads the location's saved state through DataController, and every later reload goes through
 * InitLocation, which redraws the price, the key slots and the search button and then sets isInit.
 * A once-a-second tick counts down to the next key and, at zero, saves that key and reloads. After
 * the third key, or after paying coins, the location is saved as opened, its first level is
 * opened, the previous game phase is restored and the dialog destroys itself. Taps act only while
 * the game phase is MenuLocation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MenuLocation : MonoBehaviour {
	
	public	int				numLocation;
	private	Phases			prevPhase;
	private DataController  datacontroller;

	private TextMesh		textTime;
	private TextMesh		textRecharge;
	
	/// <summary>
	/// Coins asked for the missing keys, set in InitLocation to 12, 8, 4 or 0 depending on how many
	/// keys are still missing, counted from key1 on.
	/// </summary>
	private	int				price;
	
	/// <summary>
	/// Buttons compare activeLocation with "true" and "false"; only "false" lets b_search start a
	/// search.
	/// </summary>
	private	string			activeLocation = "true";
	/// <summary>
	/// For each key, "0" means not yet held, "-1" earned by the timer, "-2" bought; InitKey treats
	/// any other value as a user id and shows that user's picture in the slot.
	/// </summary>
	private string			key1 = string.Empty;
	private string			key2 = string.Empty;
	private string			key3 = string.Empty;	
	
	private	Location		location;
	
	/// <summary>
	/// Start of the current search, stored as DateTime.Now.ToString() and parsed back on each tick
	/// in CheckLocationState.
	/// </summary>
	private	string			dateOpenLocation;
	private	GameObject		button_search;
	private	GameObject		gkey1;
	private	GameObject		gkey2;
	private	GameObject		gkey3;
	/// <summary>
	/// False while a reload is pending, so CheckLocationState does nothing until InitLocation's
	/// callback sets it; it is also cleared when a key is granted, so later ticks cannot grant the
	/// same key again.
	/// </summary>
	private	bool			isInit = false;
	
	void OnEnable () {
		InterfaceController.OnRotateSecond += SetOrientScreen;
		InterfaceController.OnEverySecond += CheckLocationState;
	}
	/// <summary>
	/// Unsubscribing keeps a destroyed dialog from receiving rotation and per-second events.
	/// </summary>
	void OnDisable () {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
		InterfaceController.OnEverySecond -= CheckLocationState;
	}
	
	void Start () {
		SetOrientScreen();
		
		datacontroller = GameObject.Find("DataController").GetComponent<DataController>();
	    
		// The phase is saved before switching, so closing, buying and the final key can restore
		// it.
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.MenuLocation;
		
		textTime = Base.getChildObjectByName(
			Base.getChildObjectByName(gameObject, "m_location"),
			"textTime"
		).GetComponent<TextMesh>();
		textRecharge = Base.getChildObjectByName(
			Base.getChildObjectByName(gameObject, "m_location"),
			"textRecharge"
		).GetComponent<TextMesh>();
		
		// The location supplies hoursUnlock, minutesUnlock and number, which drive the countdown.
		location = Base.gameController().GetLocation(numLocation);
		
		button_search = Base.getChildObjectByName(gameObject, "b_search");
		
		textRecharge.text = string.Empty;
		textTime.text = string.Empty;
		
		gkey1 = Base.getChildObjectByName(gameObject, "key1");
		gkey2 = Base.getChildObjectByName(gameObject, "key2");
		gkey3 = Base.getChildObjectByName(gameObject, "key3");
		
		// InitLocation runs last because its callback uses datacontroller, the text meshes,
		// button_search and the three key objects set above.
		InitLocation();
	}
	
	
	void Update () {
		if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {
			if (Base.GamePhase == Phases.MenuLocation) {
				Base.GamePhase = prevPhase;
				Destroy(gameObject);
			}
		}
		if (BaseController.touchEventBeganByObject(gameObject, "b_buy")) {
			if (Base.GamePhase == Phases.MenuLocation) {
				// Buying needs a non-zero price, so when all keys are held the button does
				// nothing. The coin check is asynchronous: too few coins opens the store and keeps
				// this dialog; otherwise WaitUser is pushed, the price is deducted and the HUD
				// coin display is refreshed afterwards.
				if (price > 0) {
					datacontroller.GetCoinsCount(delegate(DataResult sdata)
					{
						if (sdata.coins_count < price) {
							Base.sendMessageToObject("InterfaceController", "OpenStore");
						}
						else {
						Base.PhasesStack.Push(Phases.WaitUser);
						datacontroller.SetCoinsCount(-price, delegate(DataResult cdata) { Base.sendMessageToObject("HudMapCoins", "checkCoins"); });
						
							// Bought keys become "-2" from the first missing key on: 12 marks all
							// three, 8 marks key2 and key3, 4 marks key3 only; the other keys keep
							// their values.
							if (price == 12) {
								key1 = "-2";
								key2 = "-2";
								key3 = "-2";
							}
							if (price == 8) {
								key2 = "-2";
								key3 = "-2";
							}
							if (price == 4) {
								key3 = "-2";
							}
							
							// The first level opens and the dialog closes only once this save has
							// answered.
							Base.dataController().SetLocation( numLocation, "opened", DateTime.Now.ToString(), key1, key2, key3, delegate( DataResult servresp ) {
									Base.gameController().OpenFirstLevelLocation(numLocation);
									Base.GamePhase = prevPhase;
									Destroy(gameObject);
							});							
						}
					});
				}
			}
		}
		if (BaseController.touchEventBeganByObject(gameObject, "b_askfriends")) {
			if (Base.GamePhase == Phases.MenuLocation) {
				// Asking friends needs at least one missing key and a login.
				if (key1 == "0" || key2 == "0" || key3 == "0") {
		            if (FB.IsLoggedIn) {
						Base.sendMessageToObject("InterfaceController", "OpenAskKeyFriends");
					}
				}
			}
		}
		if (BaseController.touchEventBeganByObject(gameObject, "b_search")) {
			if (Base.GamePhase == Phases.MenuLocation) {
				// A search starts only when idle and while a key is missing. Saving "true" with
				// the current time as the start date resets the countdown, and InitLocation then
				// reloads the state.
				if (activeLocation == "false") {
					if (key1 == "0" || key2 == "0" || key3 == "0") {
						textRecharge.text = "Searching...";
						datacontroller.SetLocation( numLocation, "true", DateTime.Now.ToString(), key1, key2, key3, delegate( DataResult sdata ) {
							InitLocation();
						}
						);
						
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Called every second. Locations with neither unlock hours nor unlock minutes never count
	/// down.
	/// </summary>
	private void CheckLocationState() {
		
		if (location.hoursUnlock > 0 | location.minutesUnlock > 0) {
			
			if (isInit) {
				
				if (activeLocation == "false") {
					textTime.text = string.Empty;
				}
				else {

				if (key1 == "0" || key2 == "0" || key3 == "0") {
					
					// Remaining time is (hoursUnlock - 1 - elapsed hours):(59 - minutes):(59 -
					// seconds), with elapsed days folded into hours. With hoursUnlock 3 and 1 h 20
					// min 5 s elapsed this gives 1, 39, 54, shown as 01:39:54.
					TimeSpan rez = DateTime.Now - DateTime.Parse(dateOpenLocation);
					
					int h = (rez.Days * 24 + rez.Hours);
					int m = rez.Minutes;
					int s = rez.Seconds;
	
					int hoursTime = (location.hoursUnlock - 1) - h;
					int minutesTime = 59 - m;
					int secondsTime = 59 - s;
				
					// Location 1 ignores hoursUnlock and uses a countdown of under two minutes;
					// with 30 s elapsed it shows 00:01:29.
					if (location.number == 1) {
						hoursTime = 0;
						minutesTime = 1 - m;
					}
						
					string H = string.Empty;
					string M = string.Empty;
					string S = string.Empty;
					
					if (hoursTime < 10) {
						H = "0" + hoursTime.ToString();
					}
					else {
						H = hoursTime.ToString();
					}
					if (minutesTime < 10) {
						M = "0" + minutesTime.ToString();
					}
					else {
						M = minutesTime.ToString();
					}
					if (secondsTime < 10) {
						S = "0" + secondsTime.ToString();
					}
					else {
						S = secondsTime.ToString();
					}
					

					// The label updates only while every part is non-negative, so it keeps its
					// last value once the time has run out.
					if (hoursTime >= 0 & minutesTime >= 0 & secondsTime >= 0) {
						textTime.text = H + ":" + M + ":" + S;
					}


					// The total drops to zero or below when the time is up. If more time has
					// passed, for example while the app was closed, hoursTime is negative and the
					// key is still granted on the first tick.
					if (hoursTime * 3600 + minutesTime * 60 + secondsTime <= 0) {
						
						// Only the first missing key is granted per tick. The save writes the keys
						// before it as they are, this key as "-1" and the keys after it as "0",
						// with a new start time that restarts the countdown for the next key.
						if (key1 == "0") {
							key1 = "-1";
							isInit = false;
							datacontroller.SetLocation(numLocation, "true", DateTime.Now.ToString(), "-1", "0", "0",  delegate( DataResult servresp ) {
								InitLocation();
							});							
						}
						else
						if (key2 == "0") {
							key2 = "-1";
							isInit = false;
							datacontroller.SetLocation(numLocation, "true", DateTime.Now.ToString(), key1, "-1", "0",  delegate( DataResult servresp ) {
								InitLocation();
							});							
						}
						else
						if (key3 == "0") {
							key3 = "-1";
							isInit = false;
							// The third key completes the location: it is saved as opened, and
							// once the save answers, the first level opens and the dialog closes
							// as after a purchase.
							datacontroller.SetLocation(numLocation, "opened", DateTime.Now.ToString(), key1, key2, "-1",  delegate( DataResult servresp ) {
								Base.PhasesStack.Push(Phases.WaitUser);
								Base.gameController().OpenFirstLevelLocation(numLocation);
								Base.GamePhase = prevPhase;
								Destroy(gameObject);
							});
							textTime.text = string.Empty;
						}
						
					}
					
				}
				
				}
			}
		}
	}
	
	
	/// <summary>
	/// Reloads the saved state; isInit stays false until the callback has copied the values and
	/// redrawn the price, the keys and the search button.
	/// </summary>
	private void InitLocation() {
		
		isInit = false;
		
		datacontroller.GetLocation(numLocation, delegate(DataResult sdata) {
			
			activeLocation = sdata.location_active;
			dateOpenLocation = sdata.location_date;
			key1 = sdata.location_key1;
			key2 = sdata.location_key2;
			key3 = sdata.location_key3;
			
			// For example, keys "-1","0","0" give 8, while key1 "0" gives 12 whatever key2 and
			// key3 hold.
			if (key1 == "0") {
				price = 12;			
			}
			if (key1 != "0" && key2 == "0") {
				price = 8;			
			}
			if (key1 != "0" && key2 != "0" && key3 == "0") {
				price = 4;			
			}
			if (key1 != "0" && key2 != "0" && key3 != "0") {
				price = 0;			
			}
			
			Base.getChildObjectByName(
				Base.getChildObjectByName(gameObject, "b_buy"),
				"price"
			).GetComponent<TextMesh>().text = price.ToString();
			
	
			InitKey(1);
			InitKey(2);
			InitKey(3);
	
			ButtonSearchOff();
			
			isInit = true;
			
		});
	}
	

	/// <summary>
	/// Hides the search button while a search runs and shows "Searching...". When all keys are held
	/// the button is hidden as well, and because this second check runs last, its empty recharge
	/// text wins.
	/// </summary>
	private void ButtonSearchOff() {
		
		if (activeLocation == "true") {
			Base.getChildObjectByName(button_search, "back_button").GetComponent<SpriteRenderer>().renderer.enabled = false;
			Base.getChildObjectByName(button_search, "text").GetComponent<TextMesh>().text = string.Empty;
			textRecharge.text = "Searching...";
		}
		
		if (key1 != "0" && key2 != "0" && key3 != "0") {
			Base.getChildObjectByName(button_search, "back_button").GetComponent<SpriteRenderer>().renderer.enabled = false;
			Base.getChildObjectByName(button_search, "text").GetComponent<TextMesh>().text = string.Empty;			
		    textRecharge.text = string.Empty;
		}
	}
	
	
	private void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	
    /// <summary>
    /// Downloads a user's picture from the graph picture endpoint into the portrait of the given
    /// key slot; on a request error nothing changes. The texture is cached with AddUserPhoto, so
    /// InitKey can skip the download next time.
    /// </summary>
    private IEnumerator getPhoto(string iduser, GameObject gkey)  {
        string url = "https://graph.facebook.com/" + iduser + "/picture";
        url += "?access_token=" + FB.AccessToken;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) yield break;
        Texture2D profilePic = ( www ).texture;
        Base.getChildObjectByName(gkey, "portrait").GetComponent<MeshRenderer>().renderer.material.mainTexture = profilePic;
		Base.AddUserPhoto(iduser, profilePic);
    }
		
	
	/// <summary>
	/// Draws one key slot; num picks key1, key2 or key3 together with its slot object.
	/// </summary>
	private void InitKey(int num) {
		
		string key = string.Empty;
		GameObject gkey = null;
		
		if (num == 1) {
			key = key1;
			gkey = gkey1;
		}
		if (num == 2) {
			key = key2;
			gkey = gkey2;
		}
		if (num == 3) {
			key = key3;
			gkey = gkey3;
		}
		
		if (key != "0") {
			
			// Keys earned by the timer or bought show the unlocked sprite.
			if (key == "-1" || key == "-2") {
				Base.getChildObjectByName(gkey, "portraitlock").GetComponent<SpriteRenderer>().renderer.enabled = false;
				Base.getChildObjectByName(gkey, "portraitunlock").GetComponent<SpriteRenderer>().renderer.enabled = true;
				Base.getChildObjectByName(gkey, "portraitdefault").GetComponent<SpriteRenderer>().renderer.enabled = false;
			}
			else {
				// Any other held value is a user id: its cached picture is shown, or downloaded
				// when it is not cached. Without a login only the portrait mesh is hidden.
				Base.getChildObjectByName(gkey, "portraitlock").GetComponent<SpriteRenderer>().renderer.enabled = false;
				Base.getChildObjectByName(gkey, "portraitunlock").GetComponent<SpriteRenderer>().renderer.enabled = false;
				
				if (FB.IsLoggedIn) {
					Base.getChildObjectByName(gkey, "portraitdefault").GetComponent<SpriteRenderer>().renderer.enabled = false;
					Texture2D profilePic = Base.GetUserPhoto(key);
					if (profilePic == null) {
						StartCoroutine(getPhoto(key, gkey));
					}
					else {
					    Base.getChildObjectByName(gkey, "portrait").GetComponent<MeshRenderer>().renderer.material.mainTexture = profilePic;
					}
				}
				else {
					Base.getChildObjectByName(gkey, "portrait").GetComponent<MeshRenderer>().renderer.enabled = false;
				}
				
			}
			
		}
		else {
			// A missing key hides the portrait, the unlocked and the default sprites, leaving the
			// lock sprite as the scene set it.
			Base.getChildObjectByName(gkey, "portrait").GetComponent<MeshRenderer>().renderer.enabled = false;
			Base.getChildObjectByName(gkey, "portraitunlock").GetComponent<SpriteRenderer>().renderer.enabled = false;
			Base.getChildObjectByName(gkey, "portraitdefault").GetComponent<SpriteRenderer>().renderer.enabled = false;
		}
		
	}
	
}
