/*
 * Sends gameplay events to the GoogleAnalyticsV3 component on the GAv3 child object. Each public
 * method fixes the category and action, labels the event with the zero-padded level and passes the
 * raw level as the value.
 */
using UnityEngine;

public class AnalyticsController : MonoBehaviour {	
	
	/// <summary>
	/// The GAv3 child is looked up again on every event.
	/// </summary>
	void CreateEvent(string category, string action, string label, int param) {
		Base.getChildObjectByName(gameObject,"GAv3").GetComponent<GoogleAnalyticsV3>().LogEvent(category,action,label,param);		
	}		
	
	public void OpenLevelEvent(int level) {
		CreateEvent("Achievement","Unlocked","Level_"+Levelfull(level), level);		
	}	
	
	public void OutOfMovesEvent(int level) {
		CreateEvent("Achievement","OutMovesLevel","Level_"+Levelfull(level), level);		
	}	
	
	public void CompleteLevelEvent(int level) {
		CreateEvent("Achievement","CompleteLevel","Level_"+Levelfull(level), level);		
	}
	
	public void FailedLevelEvent(int level) {
		CreateEvent("Achievement","FailedLevel","Level_"+Levelfull(level), level);		
	}
	
	public void ReplayLevelEvent(int level) {
		CreateEvent("Achievement","ReplayLevel","Level_"+Levelfull(level), level);		
	}
	
	public void ExitLevelEvent(int level) {
		CreateEvent("Achievement","ExitLevel","Level_"+Levelfull(level), level);		
	}
			
	
	public void BoosterUseEvent(int numbooster, int level) {				
		CreateEvent("InnapsUse","Booster_"+numbooster,"Level_"+Levelfull(level),level);		
	}	
		
	public void Booster5MovesUseEvent(int level) {				
		CreateEvent("InnapsUse","Booster_5moves","Level_"+Levelfull(level), level);		
	}	
	
	public void BoosterBuyEvent(int numbooster, int level) {				
		CreateEvent("InnapsBuy","Booster_"+numbooster,"Level_"+Levelfull(level), level);		
	}	
	
	public void BoosterBuyMapEvent(int numbooster, int level) {				
		CreateEvent("InnapsBuyMap","Booster_"+numbooster,"Level_"+Levelfull(level), level);		
	}	
	
	public void LivesBuyEvent(int level) {				
		CreateEvent("InnapsBuy","Lives","Level_"+Levelfull(level), level);		
	}
		
	/// <summary>
	/// Pads to three digits: 7 gives "007", 42 gives "042" and 120 gives "120". Values of 1000 and
	/// up keep all their digits, and a negative level falls into the first branch, so -5 gives
	/// "00-5".
	/// </summary>
	string Levelfull(int level){
		if (level<10){
			return  "00"+level.ToString();
		}
		else if (level<100){
			return  "0"+level.ToString();
		}
		else{
			return level.ToString();
		}
	}
		
}
