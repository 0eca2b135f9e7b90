/*
 * Offers five extra moves for coins when a round runs out of moves. The price is read from the
 * b_buy5moves price label. A tap checks the coin balance asynchronously: with enough coins it adds
 * the moves, deducts the price and, once that is saved, resumes play; with too few it opens the
 * store. Closing opens the failed menu instead.
 */
using UnityEngine;

public class MenuOutOfMoves : MonoBehaviour {
	
	private Phases prevPhase;
	private int priceFor5Moves;
	private DataController datacontroller;
	
	void OnEnable () {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	void OnDisable () {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}
	
	/// <summary>
	/// Runs at start and on each rotation event, so the data controller, the phase and the price
	/// are set here rather than only in Start; int.Parse throws if the label text is not a whole
	/// number.
	/// </summary>
	private void SetOrientScreen() {
		datacontroller = GameObject.Find("DataController").GetComponent<DataController>();
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.OutOfMoves;
		Base.SetMenuOrientScreen(gameObject);
		
		string pricestr = Base.getChildObjectByName(Base.getChildObjectByName(gameObject, "b_buy5moves"), "price").GetComponent<TextMesh>().text;
		priceFor5Moves = int.Parse(pricestr);
	}
	

	void Start () {
		SetOrientScreen();
		Base.hudMoves().DeleteCat();
		Base.analyticsController().OutOfMovesEvent(Base.curRound);		
	}
	
	
	void Update () {
		if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {
			Base.GamePhase = prevPhase;
			Base.sendMessageToObject("InterfaceController", "OpenFailed");
			Destroy(gameObject);
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_buy5moves")) {
			datacontroller.GetCoinsCount(GetCoinsCountCallback);	
		}
						
	}
	
    void GetCoinsCountCallback(DataResult sdata) {
		if (sdata.coins_count >= priceFor5Moves) {	
			GameObject.Find("Hud_moves").GetComponent<HudMoves>().AddMoves(5);
			datacontroller.SetCoinsCount(-priceFor5Moves, SetCoinsCountCallback);
			Base.analyticsController().Booster5MovesUseEvent(Base.curRound);
		}
		else {
			Base.sendMessageToObject("InterfaceController", "OpenStore");		
		}			
	}
	void SetCoinsCountCallback(DataResult sdata) {
		Base.hudMoves().CheckStateCat();
		Base.GamePhase = Phases.WaitUser;	
		Destroy(gameObject);
	}
		
}
