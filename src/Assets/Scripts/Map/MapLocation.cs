/*
 * Controls one location node on the map, which is gated by three keys that unlock over time.
 * InitLocation reads the location record from the data controller and chooses one of several
 * outcomes: show it opened, open it now, grant keys by elapsed time, or leave it closed. It then
 * writes changes back and shows or hides the keys. Update opens the location menu on a tap. The
 * Open*Animated methods stagger child animations with Invoke and call back through the single
 * stored animendcallback.
 */
using UnityEngine;

public class MapLocation : MonoBehaviour {
	
	Location location;
	/// <summary>
	/// The values used for this field are "true", "false" and "opened".
	/// </summary>
	string activeLocation = "true";
	int numroundstart;
	bool buttonclick;
	string dateOpenLocation;
	string hoursUnlock;
	bool check;
	GameObject sun;
	/// <summary>
	/// A key value of "0" means not yet earned, and SetKeys hides that key; "-1" means earned.
	/// </summary>
	string key1;
	string key2;
	string key3;
	bool upd;
		
	public delegate void IsAnimationEndCallback();
	IsAnimationEndCallback animendcallback;
	
	void Start () {
		location = Base.gameController().GetLocation(gameObject);
		numroundstart = location.startRound;
	}
	
	void OnResume () {
	}

	// Update is called once per frame
	void Update () {
		// Taps count only in WaitUser and only when no request is pending; buttonclick is cleared
		// in the callback.
		if (BaseController.touchEventEndByObject(gameObject) && Base.GamePhase == Phases.WaitUser && buttonclick == false) {
			// For later locations the menu opens only if the round before the location's first
			// round has a score.
			if (numroundstart > 1) {
				buttonclick = true;
				// Информация о локации
				Base.dataController().GetScore(numroundstart - 1, (sdata) => {
					if (sdata.score > 0) {
						Base.interfaceController().OpenMenu (Base.interfaceController().locationMenu).GetComponent<MenuLocation>().numLocation = location.number;
					}
					buttonclick = false;
				});
				
			} else {
				Base.sendMessageToObject("InterfaceController", "OpenLocation");
			}
		}
	}
	
	// Инициализация локации
	public void InitLocation () {
		location = Base.gameController().GetLocation(gameObject);

		Base.dataController().GetLocation(location.number, (sdata) => {
			activeLocation = sdata.location_active;
			dateOpenLocation = sdata.location_date;
			key1 = sdata.location_key1;
			key2 = sdata.location_key2;
			key3 = sdata.location_key3;
			// When the previous round is scored, the date still holds the marker year, and no
			// new-location phase is queued, this saves "false" with the current time and keys "0",
			// which starts the key timer.
			if (location.startRound > 1 && Base.scores[location.startRound - 2] > 0 && dateOpenLocation.Contains("2099") 
				&& ! Base.PhasesStack.Contains(Phases.OpenNewLocation)) {
				Base.dataController().SetLocation(location.number, "false", System.DateTime.Now.ToString(), "0", "0", "0", (servresp) => {});
			}
			// A scored first round or an "opened" record shows the location as opened and saves
			// "-1" keys if the record was not already "opened".
			if (Base.scores[location.startRound - 1] > 0 || activeLocation == "opened") {
				SetLocationOpened();
				if (activeLocation != "opened") {
					Base.dataController().SetLocation(location.number, "opened", System.DateTime.Now.ToString(), "-1", "-1", "-1", (servresp) => {});
				}
			} else if (!dateOpenLocation.Contains("2099") && key1 != "0" && key2 != "0" && key3 != "0" && activeLocation != "opened") {
				AddEventOpenLocation ();
			} else if (!dateOpenLocation.Contains("2099") && activeLocation == "true") {
				if (key1 == "0" || key2 == "0" || key3 == "0") {
					// Elapsed minutes ignore seconds. Each key costs one interval of hoursUnlock ×
					// 60 + minutesUnlock minutes. With a 60-minute interval and 130 minutes
					// elapsed, key1 is granted (70 minutes left), key2 is granted (10 left), and
					// key3 stays "0".
					System.TimeSpan sp = System.DateTime.Now - System.DateTime.Parse(dateOpenLocation);
					int mins = sp.Days * 24 * 60 + sp.Hours * 60 + sp.Minutes;
					if (key1 == "0" && mins >= location.hoursUnlock * 60 + location.minutesUnlock) {
						key1 = "-1";
						upd = true;
						mins = mins - (location.hoursUnlock * 60 + location.minutesUnlock);
					} 
					if (key2 == "0" && mins >= location.hoursUnlock * 60 + location.minutesUnlock) {
						key2 = "-1";
						upd = true;
						mins = mins - (location.hoursUnlock * 60 + location.minutesUnlock);
					}
					if (key3 == "0" && mins >= location.hoursUnlock * 60 + location.minutesUnlock) {
						key3 = "-1";
						// The third key opens the location immediately, so the separate update
						// flag is cleared.
						upd = false;
						mins = mins - (location.hoursUnlock * 60 + location.minutesUnlock);
						AddEventOpenLocation ();
					}
				}
			}
			SetKeys();
		});
		
		if (upd) {
			Base.dataController().SetLocation(location.number, activeLocation, System.DateTime.Now.ToString(), key1, key2, key3, (servresp) => {});
		}

	}
	
	// Добавить событие асинхронно с сервера
	private void AddEventOpenLocation () {
		GameObject mploc = GameObject.FindWithTag("m_location");
		// Runs only when no object tagged "m_location" exists. It pushes WaitUser onto the phase
		// stack, starts the opening, and saves the location as "opened".
		if (mploc == null) {
			Base.PhasesStack.Push(Phases.WaitUser);
			Base.gameController().OpenFirstLevelLocation(location.number);
			Base.dataController().SetLocation(location.number, "opened", System.DateTime.Now.ToString(), key1, key2, key3, (servresp) => {	
			});
		}
	}

	// Метод установки закрытой локации, если подошла пора ее закрывать!
	public void SetLocationClosed () {
		if (sun != null) {
			Destroy(sun);
		}
		// Any previous overlay is destroyed, so at most one overlay from this component exists.
		sun = Instantiate(Base.gameController().roundsun, this.gameObject.transform.position, Quaternion.identity) as GameObject;
	}
	
	public void SetLocationOpenedAnimated () {
		if (sun != null) {
			Destroy(sun);
		}
		// Hides the door and lets each cloud play its exit animation.
		Base.getChildObjectByName(this.gameObject, "door").GetComponent<SpriteRenderer>().renderer.enabled = false;
		GameObject cloud = Base.getChildObjectByName (this.gameObject, "clouds");
		foreach (Transform child in cloud.transform) {
			Base.getChildObjectByName(child.gameObject, "sprite").GetComponent<MapCloud>().CloudOut();
		}
		
	}
	
	// Метод установки открытой локации
	public void SetLocationOpened () {
		if (sun != null) {
			Destroy(sun);
		}
		// Swaps the arc sprite and hides the clouds instantly, with no animation.
		Base.getChildObjectByName(this.gameObject, "arc").GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu02", "map_door");
		GameObject cloud = Base.getChildObjectByName (this.gameObject, "clouds");
		foreach (Transform child in cloud.transform) {
			Base.getChildObjectByName(child.gameObject, "sprite").GetComponent<SpriteRenderer>().renderer.enabled = false;
		}
	}

	private void SetKeys () {
		if (key1 == "0") {
			Base.getChildObjectByName(this.gameObject, "key1").transform.localScale = new Vector3(0, 0, 0);
		}
		if (key2 == "0") {
			Base.getChildObjectByName(this.gameObject, "key2").transform.localScale = new Vector3(0, 0, 0);
		}
		if (key3 == "0") {
			Base.getChildObjectByName(this.gameObject, "key3").transform.localScale = new Vector3(0, 0, 0);
		}
		
		// While the date holds the marker year, every key place and key is hidden.
		if (dateOpenLocation.Contains("2099")) {
			Base.getChildObjectByName(this.gameObject, "key_place1").transform.localScale = new Vector3(0, 0, 0);
			Base.getChildObjectByName(this.gameObject, "key_place2").transform.localScale = new Vector3(0, 0, 0);
			Base.getChildObjectByName(this.gameObject, "key_place3").transform.localScale = new Vector3(0, 0, 0);
			Base.getChildObjectByName(this.gameObject, "key1").transform.localScale = new Vector3(0, 0, 0);
			Base.getChildObjectByName(this.gameObject, "key2").transform.localScale = new Vector3(0, 0, 0);
			Base.getChildObjectByName(this.gameObject, "key3").transform.localScale = new Vector3(0, 0, 0);
		}
	}

	// Открыть мест под ключи
	public void OpenKeysPlacesAnimated (IsAnimationEndCallback animcallback) {
		animendcallback = animcallback;
		
		// The first key place plays at once, the others at 0.8 s and 1.5 s, and the callback fires
		// at 2.9 s. Invoke finds these methods by name, so renaming them breaks the sequence.
		float tm = 0.1f;
		PlayKeyPlace1();
		tm += 0.7f;
		Invoke("PlayKeyPlace2", tm);
		tm += 0.7f;
		Invoke("PlayKeyPlace3", tm);
		tm += 0.7f;
		
		tm += 0.7f;
		Invoke("AnimCallback", tm);
	}
	
	private void AnimCallback () {
		// The callback field is overwritten by each new sequence, so starting another one before
		// 2.9 s makes both scheduled calls run the newer callback.
		animendcallback();
	}
	
	private void PlayKey1() {
		Base.getChildObjectByName(this.gameObject, "key1").animation.Play();
	}

	private void PlayKey2() {
		Base.getChildObjectByName(this.gameObject, "key2").animation.Play();
	}

	private void PlayKey3() {
		Base.getChildObjectByName(this.gameObject, "key3").animation.Play();
	}
	
	private void PlayKeyPlace1() {
		Base.getChildObjectByName(this.gameObject, "key_place1").animation.Play();
	}
	

	private void PlayKeyPlace2() {
		Base.getChildObjectByName(this.gameObject, "key_place2").animation.Play();
	}

	private void PlayKeyPlace3() {
		Base.getChildObjectByName(this.gameObject, "key_place3").animation.Play();
	}

	
	// Открыть ключи
	public void OpenKeysAnimated (IsAnimationEndCallback animcallback) {
		animendcallback = animcallback;
		
		// Same timing as the key places: keys play at 0.1 s, 0.8 s and 1.5 s after the call, and
		// the callback fires at 2.9 s.
		float tm = 0.1f;
		PlayKey1();
		tm += 0.7f;
		Invoke("PlayKey2", tm);
		tm += 0.7f;
		Invoke("PlayKey3", tm);
		tm += 0.7f;
		tm += 0.7f;
		Invoke("AnimCallback", tm);
		
	}

}
