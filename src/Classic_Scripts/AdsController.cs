/*
 * Drives ad display and ad settings refresh around scene loads. On each load it finds the
 * DataController. In the Menu scene it may show one ad for a pending place and caches a main-menu
 * rewarded video. In the Round scene it caches a game-screen video and, for each of places 1 to 3
 * whose stored date is four or more hours old, starts coroutines that fetch new settings from the
 * server. showAds and showSelfRandomAds pick an entry by a weighted percentage roll over
 * comma-separated lists held by DataController, and completed rewarded videos credit coins through
 * DataController.
 */
using UnityEngine;
using System.Collections;

public class AdsController : MonoBehaviour {

	/// <summary>
	/// Prefab spawned by showSelfAds; it must carry a MenuAdsOur component, whose id_game is set
	/// right after spawning.
	/// </summary>
	public GameObject ourads;
	
	/// <summary>
	/// Found by name on every scene load, so it stays null until the first OnLevelWasLoaded; the
	/// reward handler and every ad routine here read it.
	/// </summary>
	private DataController datacontroller;
	
	// Use this for initialization
	void Start () {		
	}
	
	void Update () {
	}	
	
	/// <summary>
	/// The handler is subscribed only while enabled, and OnDisable removes the same handler, so
	/// re-enabling doesn't register it twice.
	/// </summary>
	void OnEnable() {
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;		
    }

    void OnDisable() {
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
    }
	
	public void showRewardedVideoMainManu() {
		ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.MainMenu);
	}
	
	public void showRewardedVideoGameScreen() {
		ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.GameScreen);
	}
	
	void OnLevelWasLoaded(){		
		datacontroller = GameObject.Find("DataController").GetComponent<DataController>();		
		if (Application.loadedLevelName == "Load"){		
		}	
		if (Application.loadedLevelName == "Menu"){			
					
			// Stays 0 when the parameter is missing or not a number, so any round above 0
			// qualifies.
			int advFromLevel = 0;
			try{
				advFromLevel = int.Parse(datacontroller.GetAddParam("adv_from_level"));
			}	
			catch{}			
			// activateAdsPlace is a one-shot request set elsewhere; it is cleared after the
			// attempt, so the ad is tried at most once per request even when the roll in showAds
			// shows nothing.
			if ((Base.activateAdsPlace>0)&&(Base.curRound>advFromLevel)){				
				showAds(Base.activateAdsPlace);
				Base.activateAdsPlace = 0;
			}		
			ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.MainMenu);			
		}
		if (Application.loadedLevelName == "Round"){
			ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.GameScreen);			
			int updateAds = 0;
			for (int  i = 1;i<=3;i++) {
				// Whole hours since the stored date for place i, with minutes dropped: 1 day 3 h
				// 59 min gives 27, while 3 h 59 min gives 3, which doesn't trigger a refresh.
				System.TimeSpan diff = System.DateTime.Now - System.DateTime.Parse(datacontroller.getAdvDate(i));
				int hours = diff.Days * 24 + diff.Hours;
				if (hours>=4){									
					StartCoroutine(setAdvParam(i));
					StartCoroutine(setAdvSelfParam(i));
					updateAds = 1;
				}
			}
			// URLs and banners are fetched once, however many places were stale; the message is
			// sent as soon as the coroutines start, before their replies arrive.
			if (updateAds==1){
				updateAds = 0;
				StartCoroutine(setAdvUrl());
				StartCoroutine(setAdvBanners());
				Base.sendMessageToObject("InterfaceController","GetAdditionalParameters");
			}
		}
	}			
	
	/// <summary>
	/// Acts only when Base.isTouchable() is true; operator 3 shows a Chartboost interstitial only
	/// for places 1 and 2.
	/// </summary>
	void showOperAds(int num_oper,int num_place) {		
		if (Base.isTouchable()){
			if (num_oper==1){
				showSelfRandomAds(num_place);
			}
			if (num_oper==2){
			}
			if (num_oper==3){
				if (num_place==1){
					ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.LevelComplete);
				}
				if (num_place==2){
					ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.GameOver);
				}
			}			
			if (num_oper==4){
				Base.sendMessageToObject("AdMob","RequestInterstitial");
			}
		}			
	}
	
	void showSelfAds(int id_game){		
		// Spawned 0.2 units above the main camera's center, at z -3.
		Vector3 posads = new Vector3(UnityEngine.Camera.main.transform.position.x,UnityEngine.Camera.main.transform.position.y+0.2f,-3f);
		GameObject ourads_created = Instantiate(ourads, posads, Quaternion.identity) as GameObject;
		MenuAdsOur menuads = ourads_created.GetComponent<MenuAdsOur>();
		menuads.id_game = id_game;
	}
	
	void showSelfRandomAds(int num_place){		
		// The list has game ids in its first half and percent weights in its second, e.g.
		// "5,8,60,40": a roll of 1-60 shows game 5 and 61-100 game 8. With an odd count the last
		// entry is ignored, and if the weights sum to less than 100 a high roll shows nothing.
		string[] par = datacontroller.getAdvSelfParams(num_place).Split(',');
		int ads_rand = UnityEngine.Random.Range(1,101);
		int csize = par.Length;
		int range_begin = 1;
		int range_end = 0;
		for(int i=0;i<(csize/2);i++)
		{
			int id_game = int.Parse(par[i]);
			range_end += int.Parse(par[i+(csize/2)]);
			if ((ads_rand>=range_begin)&&(ads_rand<=range_end)){
				showSelfAds(id_game);		
				break;
			}
			else{
				range_begin = range_end + 1;
			}																					
		}
		
	}
	
	void showAds(int num_place){
		// par[0] is the percent chance of showing any ad; the rest splits into operator ids and
		// then weights. For example, with "50,1,3,70,30" a first roll of 50 or less proceeds, and
		// then 1-70 picks operator 1 and 71-100 operator 3.
		string[] par = datacontroller.getAdvParams(num_place).Split(',');		
		int ads_value = int.Parse(par[0]);		
		
		int ads_rand = UnityEngine.Random.Range(1,101);
		if (ads_rand<=ads_value){
				
		  int csize = par.Length -1;				
			  
		  int oper_rand = UnityEngine.Random.Range(1,101);
		  int range_begin = 1;
		  int range_end = 0;
		  for(int i=1;i<=(csize/2);i++)
		  {					
				int num_oper = int.Parse(par[i]);
			    range_end += int.Parse(par[i+(csize/2)]);
				if ((oper_rand>=range_begin)&&(oper_rand<=range_end)){
					showOperAds(num_oper,num_place);		
					break;
				}
				else{
					range_begin = range_end + 1;
				}									
		  }
		  
		}
	}
	
	/// <summary>
	/// The HUD coin display is told to recheck only once DataController runs the callback.
	/// </summary>
	void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward) {
		datacontroller.SetCoinsCount(reward,SetCoinsCountCallback);		
	}
	
	void SetCoinsCountCallback(DataResult sdata	){
		Base.sendMessageToObject("HudMapCoins","checkCoins");
	}
	
	/// <summary>
	/// Posts a paramstr of request code, game id and place to Base.SMGurl, waits for the reply, and
	/// stores the deserialized text for that place; an exception while storing is discarded.
	/// </summary>
	IEnumerator setAdvParam(int num_place){
		WWWForm form = new WWWForm();								
		string par = "1,"+Base.idGame.ToString()+","+num_place.ToString();
		form.AddField("paramstr", par);
	    WWW connect = new WWW(Base.SMGurl, form);		
	    yield return connect; 
		if (connect.isDone){	     							
				
		}
		else if(connect.error != null) {
			
		}
		
		string resp = Base.respDeserialize(connect);
		try{
		 datacontroller.setAdvParams(num_place,resp);
		}
		catch{}
	}
	/// <summary>
	/// Same request shape as setAdvParam under its own code; the reply becomes the id and weight
	/// list read by showSelfRandomAds.
	/// </summary>
	IEnumerator setAdvSelfParam(int num_place){
		WWWForm form = new WWWForm();								
		string par = "12,"+Base.idGame.ToString()+","+num_place.ToString();
		form.AddField("paramstr", par);
	    WWW connect = new WWW(Base.SMGurl, form);		
	    yield return connect; 
		if (connect.isDone){	     							
				
		}
		else if(connect.error != null) {
			
		}
		
		string resp = Base.respDeserialize(connect);
		try{
		 datacontroller.setAdvSelfParams(num_place,resp);
		}
		catch{}
	}
	
	IEnumerator setAdvUrl(){
		WWWForm form = new WWWForm();								
		string par = "13,1";
		form.AddField("paramstr", par);
	    WWW connect = new WWW(Base.SMGurl, form);		
	    yield return connect; 
		if (connect.isDone){	     							
				
		}
		else if(connect.error != null) {
			
		}
		
		string resp = Base.respDeserialize(connect);
		try{
			// The reply is split on commas and stored as an array.
			string[] urls = resp.Split(',');
			datacontroller.setAdvUrl(urls);				
		}
		catch{}
	}
	IEnumerator setAdvBanners(){
		WWWForm form = new WWWForm();								
		string par = "14";
		form.AddField("paramstr", par);
	    WWW connect = new WWW(Base.SMGurl, form);		
	    yield return connect; 
		if (connect.isDone){	     							
				
		}
		else if(connect.error != null) {
			
		}
		
		string resp = Base.respDeserialize(connect);
		try{
			string[] banners = resp.Split(',');
			datacontroller.setAdvBanners(banners);				
		}
		catch{}
	}
}
