/*
 * Shows one round marker on the map. It shows the stars and sprite for the round's score, marks
 * the current round with a sun object, plays the star reveal, and on a tap decides whether the
 * round may open. numRound is 1-based and indexes GameController.rounds and Base.scores at
 * numRound - 1. OnLevelWasLoaded fills gamecontroller and datacontroller, and CheckStateRound also
 * fills gamecontroller. SetMaxRound and OpenStarsAnimated need gamecontroller set first, and a tap
 * needs datacontroller. A tap counts only when it ends on the marker while Base.GamePhase is
 * WaitUser.
 */
using UnityEngine;

public class MapRound : MonoBehaviour {
	
	public int numRound; // Номер этого круга
	
	private GameController gamecontroller;
	private DataController datacontroller;
	private GameObject sun;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Меняет значения после загрузки уровня
	void OnLevelWasLoaded() {
		gamecontroller = GameObject.Find("GameController").GetComponent<GameController>();
		datacontroller = GameObject.Find("DataController").GetComponent<DataController>();
	}
	
	// Update is called once per frame
	void Update () {
		
		if (BaseController.touchEventEndByObject(gameObject) && Base.GamePhase == Phases.WaitUser) {
			
			// Прочитать результат круга
			if (numRound > 1) {
				datacontroller.GetScore(numRound - 1, new DataController.ServDelegate(GetScoreCallback));
			}
			else {
				Base.curRound = numRound;
				Base.sendMessageToObject("InterfaceController", "OpenLevelDetails");
			}
		}
	}
	
	// Проверяет состояние круга
	public void CheckStateRound(int score) {		
		gamecontroller = GameObject.Find("GameController").GetComponent<GameController>();
		
		int star1 = gamecontroller.rounds[numRound-1].GetComponent<Round>().grid.star1;
		int star2 = gamecontroller.rounds[numRound-1].GetComponent<Round>().grid.star2;
		int star3 = gamecontroller.rounds[numRound-1].GetComponent<Round>().grid.star3;
		
		RoundType rt = gamecontroller.rounds[numRound-1].GetComponent<Round>().typround;
		
		// Each star shows when the score reaches its threshold. Example: with thresholds 1000,
		// 2000 and 3000, a score of 2500 shows stars 1 and 2.
		if (score < star1) {
			Base.getChildObjectByName(gameObject, "round_star1").GetComponent<SpriteRenderer>().renderer.enabled = false;
		}
		else {
			Base.getChildObjectByName(gameObject, "round_star1").GetComponent<SpriteRenderer>().renderer.enabled = true;
		}
		if (score < star2) {
			Base.getChildObjectByName(gameObject, "round_star2").GetComponent<SpriteRenderer>().renderer.enabled = false;
		}
		else {
			Base.getChildObjectByName(gameObject, "round_star2").GetComponent<SpriteRenderer>().renderer.enabled = true;
		}
		if (score < star3) {
			Base.getChildObjectByName(gameObject, "round_star3").GetComponent<SpriteRenderer>().renderer.enabled = false;
		}
		else {
			Base.getChildObjectByName(gameObject, "round_star3").GetComponent<SpriteRenderer>().renderer.enabled = true;
		}
		
		// Any positive score marks the round as played. Boss rounds use their own sprites from
		// atlas_menu03. The sun is removed afterwards.
		if (score > 0) {
			if (rt != RoundType.Boss)
				gameObject.GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu02", "map_round_on");
			if (rt == RoundType.Boss)
				gameObject.GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu03", "map_round_on_boss");
		} 
		else {
			if (rt != RoundType.Boss)
				gameObject.GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu02", "map_round_off");
			if (rt == RoundType.Boss)
				gameObject.GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu03", "map_round_off_boss");
		}
		
		// Убрать солнце
		if (sun != null)
			Destroy(sun);
	}
	
	// Вернулись данные о круге-предыдущем
	private void GetScoreCallback(DataResult sdata) {
		
		// A non-zero numLoc adds a second check: the location it names must have all three
		// location keys different from "0", and the previous round's score must be positive. When
		// numLoc is 0, a positive previous score is enough to open the round.
		int numLoc = Base.gameController().BeginOfLocation(numRound);
		if (numLoc != 0) {
			// Получить данные о последнем раунде предыдущей локации
			datacontroller.GetLocation(numLoc, delegate(DataResult ssdata){
				// sdata is the previous round's result, taken from the outer callback; ssdata
				// holds the location data.
				if (ssdata.location_key1 != "0" && ssdata.location_key2 != "0" && ssdata.location_key3 != "0" && sdata.score > 0) {
					Base.curRound = numRound;
					Base.sendMessageToObject("InterfaceController", "OpenLevelDetails");
				}
			});
		}
		else {
			if (sdata.score > 0) {
				Base.curRound = numRound;
				Base.sendMessageToObject("InterfaceController", "OpenLevelDetails");
			}
		}
	}
	
	// Устанавливает текущий круг
	public void SetMaxRound() {
		// Needs gamecontroller to be set already by OnLevelWasLoaded or CheckStateRound.
		RoundType rt = gamecontroller.rounds[numRound-1].GetComponent<Round>().typround;
		if (rt != RoundType.Boss) {
			gameObject.GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu02", "map_round_active");
		}
		if (rt == RoundType.Boss) {
			gameObject.GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu03", "map_round_active_boss");
		}
		
		// Пересоздать солнце
		if (sun != null)
			Destroy(sun);
		// Any earlier sun of this marker was destroyed just above, so each marker holds at most
		// one sun.
		sun = Instantiate(gamecontroller.roundsun, gameObject.transform.position, Quaternion.identity) as GameObject;
	}
	
	public delegate void IsAnimationEndCallback();
	private IsAnimationEndCallback animendcallback;
	/// <summary>
	/// animcallback must not be null, because AnimCallback calls it without a check.
	/// </summary>
	public void OpenStarsAnimated(IsAnimationEndCallback animcallback) {
		
		animendcallback = animcallback;
		
		Base.getChildObjectByName(gameObject, "round_star1").transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		Base.getChildObjectByName(gameObject, "round_star2").transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		Base.getChildObjectByName(gameObject, "round_star3").transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		int star1 = gamecontroller.rounds[numRound-1].GetComponent<Round>().grid.star1;
		int star2 = gamecontroller.rounds[numRound-1].GetComponent<Round>().grid.star2;
		int star3 = gamecontroller.rounds[numRound-1].GetComponent<Round>().grid.star3;
		float delay = 0.1f;
		// Stars are revealed 0.7 s apart. Example with all three earned: star 1 plays at once,
		// star 2 at 0.8 s, star 3 at 1.5 s and the callback runs at 2.9 s. With none earned, the
		// callback runs at 0.8 s.
		if (Base.scores[numRound-1] >= star1) {
			PlayStar1();
			delay += 0.7f;
		}
		if (Base.scores[numRound-1] >= star2) {
			// Invoke finds methods by name, so renaming PlayStar2, PlayStar3 or AnimCallback also
			// needs these strings changed.
			Invoke("PlayStar2", delay);
			delay += 0.7f;
		}
		if (Base.scores[numRound-1] >= star3) {
			Invoke("PlayStar3", delay);
			delay += 0.7f;
		}
		
		delay += 0.7f;
		
		Invoke("AnimCallback", delay);
	}
	
	// Вызов колбэка завершения анимации
	private void AnimCallback() {
		animendcallback();
	}
	
	private void PlayStar1() {
		Base.getChildObjectByName(gameObject, "round_star1").animation.Play();
	}
	private void PlayStar2() {
		Base.getChildObjectByName(gameObject, "round_star2").animation.Play();
	}
	private void PlayStar3() {
		Base.getChildObjectByName(gameObject, "round_star3").animation.Play();
	}
}
