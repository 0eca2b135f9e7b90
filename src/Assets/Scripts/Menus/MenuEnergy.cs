/*
 * Shows the out-of-lives dialog with a refill countdown and a buy button. Buying runs a chain of
 * data callbacks. First the coin balance is read; if it covers the price shown on the button,
 * lives are updated with 5, the HUD is refreshed, the price is deducted, and the energy-added
 * dialog replaces this one. Otherwise the store opens and this dialog stays.
 */
using UnityEngine;
using System;

public class MenuEnergy : MonoBehaviour {
	
	private Phases prevPhase;
	
	private HudMapEnergy hudmapenergy;
	
	private TextMesh texttimer;
	
	private int price;
	
	private DataController datacontroller;
	
	private void OnEnable() {
		InterfaceController.OnRotateSecond+=SetOrientScreen;
		InterfaceController.OnEverySecond+=CheckEnergyState;
	}
	
	private void OnDisable() {
		InterfaceController.OnRotateSecond-=SetOrientScreen;
		InterfaceController.OnEverySecond-=CheckEnergyState;
	}
	
	private void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	void Start(){
		SetOrientScreen();
		
		prevPhase=Base.GamePhase;
		
		datacontroller=GameObject.Find("DataController").GetComponent<DataController>();
		
		Base.GamePhase=Phases.Energy;
		hudmapenergy=GameObject.Find("HudMapEnergy").GetComponent<HudMapEnergy>();
		texttimer=Base.getChildObjectByName(gameObject,"textTimerEnergy").GetComponent<TextMesh>();
		
		string stringprice=Base.getChildObjectByName(Base.getChildObjectByName(gameObject,"map_m_buylives"),"price").GetComponent<TextMesh>().text;
		// The price is parsed from the displayed label, so the label must hold a plain integer or
		// int.Parse throws.
		price=int.Parse(stringprice);
		
		//init ask frineds button
		GameObject fb_b_ask_friends=GameObject.Find("fb_b_askfriends");
		// The ask-friends button is hidden when not logged in; its tap is also gated on
		// FB.IsLoggedIn in Update.
		if(!FB.IsLoggedIn)
		{
			Base.getChildObjectByName(fb_b_ask_friends,"text_ask").GetComponent<TextMesh>().renderer.enabled=false;
			Base.getChildObjectByName(fb_b_ask_friends,"b_facebook").GetComponent<SpriteRenderer>().renderer.enabled=false;
		}
		else
		{
			Base.getChildObjectByName(fb_b_ask_friends,"text_ask").GetComponent<TextMesh>().renderer.enabled=true;
			Base.getChildObjectByName(fb_b_ask_friends,"b_facebook").GetComponent<SpriteRenderer>().renderer.enabled=true;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		//close dialog
		if( BaseController.touchEventBeganByTag("b_close") && Base.GamePhase==Phases.Energy )
		{
			Base.GamePhase=prevPhase;
			Destroy(gameObject);
		}
		
		//buy button
		if( BaseController.touchEventBeganByTag("b_buy") && Base.GamePhase==Phases.Energy )
		{
			//get coins count
			datacontroller.GetCoinsCount(GetCoinsCountCallback);
		}
		
		//ask friends button
		if( BaseController.touchEventBeganByTag("fb_b_ask_friends") && Base.GamePhase==Phases.Energy && FB.IsLoggedIn )
		{
			//open ask friend window
			Base.sendMessageToObject("InterfaceController","OpenAskFriends");
			//close this dialog
			Base.GamePhase=prevPhase;
			Destroy(gameObject);
		}
		
	}
	
	/// <summary>
	/// Runs every second. With 5 or more lives it shows recharged; otherwise it counts down 15
	/// minutes from dateEnergy.
	/// </summary>
	private void CheckEnergyState()
	{
		if(hudmapenergy.countEnergy>=5)
		{
			texttimer.text="recharged";
		}
		else
		{
			TimeSpan timespan=DateTime.Now-DateTime.Parse(hudmapenergy.dateEnergy);
		
			int hours=timespan.Days*24+timespan.Hours;
			int minutes=timespan.Minutes;
			int seconds=timespan.Seconds;
		
			// Remaining time is 0h14:59 minus the elapsed time. For example, 3 min 20 s elapsed
			// gives 11:39. With 16 min elapsed, showminutes is -2, and any elapsed hour makes
			// showhours negative; in either case the check below leaves the previous text in
			// place.
			int showhours=0-hours;
			int showminutes=14-minutes;
			int showseconds=59-seconds;
			
			string textminutes;
		
			if(showminutes<10) textminutes="0"+showminutes.ToString();
			else textminutes=showminutes.ToString();
		
			string textseconds;
		
			if(showseconds<10) textseconds="0"+showseconds.ToString();
			else textseconds=showseconds.ToString();
		
			if(showhours>=0 & showminutes>=0 & showseconds>=0){
				texttimer.text=textminutes+":"+textseconds;
			}
		}
	}
	
	
	//callbacks
	private void SetEnergyCountCallback(DataResult sdata)
	{
		Base.sendMessageToObject("HudMapEnergy","InitEnergy");
		datacontroller.SetCoinsCount(-price,SetCoinsCountCallback);
	}
	
	private void SetCoinsCountCallback(DataResult sdata)
	{
		Base.sendMessageToObject("HudMapCoins","checkCoins");
		Base.sendMessageToObject("InterfaceController","OpenEnergyAdded");
		Destroy(gameObject);
	}
	
	private void GetCoinsCountCallback(DataResult sdata)
	{
		if(sdata.coins_count>=price)
		{
			// Restoring the phase before the async update stops later Update taps from matching
			// Phases.Energy.
			Base.GamePhase=prevPhase;
			datacontroller.SetEnergyCount(5,SetEnergyCountCallback);
			
			Base.analyticsController().LivesBuyEvent(Base.curRound);
		}
		else
		{
			//open store
			Base.sendMessageToObject("InterfaceController","OpenStore");
		}
	}
}
