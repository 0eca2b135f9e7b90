/*
 * Shows the free-coins popup. Start saves the current phase, sets MenuEarned and writes the coin
 * count into text_earned, which SetCoins and ResetCoins later rewrite. Tapping b_ok restores the
 * phase and credits countcoins through the data controller.
 */
using UnityEngine;

public class MenuEarnedCoins : MonoBehaviour {
	
	public int countcoins;
	
	private Phases prevPhase;
	
	private void OnEnable() {
		InterfaceController.OnRotateSecond+=SetOrientScreen;
	}
	
	private void OnDisable() {
		InterfaceController.OnRotateSecond-=SetOrientScreen;
	}
	
	private void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	void Start(){
		prevPhase=Base.GamePhase;
		Base.GamePhase=Phases.MenuEarned;
		
		SetOrientScreen();
		
		Base.getChildObjectByName(gameObject,"text_earned").GetComponent<TextMesh>().text="you got free "+countcoins.ToString();
	}
	
	void Update () {
		if( BaseController.touchEventBeganByObject(gameObject,"b_ok") && Base.GamePhase==Phases.MenuEarned )
		{
			Base.GamePhase=prevPhase;
			
			// Restoring the phase first means further taps no longer match MenuEarned. The HUD
			// refresh and the destroy happen only in the callback, after the credit.
			Base.dataController().SetCoinsCount(countcoins,SetCoinsCountCallback);
		}
	}
	
	private void SetCoinsCountCallback(DataResult sdata)
	{
		Base.sendMessageToObject("HudMapCoins","checkCoins");
		Destroy(gameObject);
	}
	
	public void ResetCoins() {
		countcoins=0;
		Base.getChildObjectByName(gameObject,"text_earned").GetComponent<TextMesh>().text="you got free "+countcoins.ToString();
	}
	
	public void SetCoins(int count) {
		countcoins=count;
		Base.getChildObjectByName(gameObject,"text_earned").GetComponent<TextMesh>().text="you got free "+countcoins.ToString();
	}
	
}
