/*
 * Runs the map screen's button bar. Each touch on settings, watch-video, invite, send-lives or
 * mail is forwarded by name to a controller object, but only while the game is in the WaitUser
 * phase. On rotation events, SetPosition rescales the bar for the orientation and places it at
 * posX, posY through Base.objPositionCam. SetCountMail shows or hides the mail badge.
 */
using UnityEngine;

public class HudMap : MonoBehaviour {
	
	/// <summary>
	/// Screen placement values passed to Base.objPositionCam on every rotation.
	/// </summary>
	public float posX;
	public float posY;
	
	void OnEnable() {
		InterfaceController.OnRotateSecond += SetPosition;
	}
	
	void OnDisable() {
		InterfaceController.OnRotateSecond -= SetPosition;
	}
	
	void Start () {
		//hack не показываем кнопку просмотра видео
		GameObject b_watchvideo = Base.getChildObjectByName(this.gameObject,"b_watchvideo");
		// The null check lets this script run on a HUD that has no such child.
		if(b_watchvideo!=null){
			b_watchvideo.SetActive(false);	
		}
	}

	void OnLevelWasLoaded () {
		
	}
	
	void Update () {
		//hudsettings open
		if(BaseController.touchEventBeganByObject(this.gameObject,"b_settings")){
			// Each button below uses the same WaitUser test, so touches during other phases do
			// nothing.
			if(Base.GamePhase==Phases.WaitUser) Base.sendMessageToObject("InterfaceController","OpenSettings");
		}
		
		if(BaseController.touchEventBeganByObject(this.gameObject,"b_watchvideo")){
			// This handler stays in place even though Start hides the button.
			if(Base.GamePhase==Phases.WaitUser) Base.sendMessageToObject("AdsGameController","showRewardedVideoMainManu");
		}
		
		if(BaseController.touchEventBeganByObject(this.gameObject,"b_invitefriends")){
			if(Base.GamePhase==Phases.WaitUser) Base.sendMessageToObject("InterfaceController","OpenInviteFriends");
		}
		
		if(BaseController.touchEventBeganByObject(this.gameObject,"b_sendlives")){
			if(Base.GamePhase==Phases.WaitUser) Base.sendMessageToObject("InterfaceController","OpenSendLives");
		}
		
        if(BaseController.touchEventBeganByObject(this.gameObject,"b_mail")){
			if(Base.GamePhase==Phases.WaitUser) Base.sendMessageToObject("InterfaceController","OpenMail");
		}
        
	}

	void SetPosition(){
		
		// Landscape shrinks the bar to 0.6 and portrait restores 1; z scale is kept, and any other
		// orientation value leaves scale unchanged.
		if(Base.ScreenOrient()==GameOrient.Landscape ){
			this.gameObject.transform.localScale = new Vector3(0.6f,0.6f,this.gameObject.transform.localScale.z);
		}
		if(Base.ScreenOrient()==GameOrient.Portrait ){
			this.gameObject.transform.localScale = new Vector3(1f,1f,this.gameObject.transform.localScale.z);
		}
		
		transform.position = Base.objPositionCam(this.gameObject,posX,posY);		
	}
    public void SetCountMail(int count) {
        // Zero or a negative count hides the badge and clears its text, so the badge never shows
        // 0.
        if (count > 0) {
            Base.getChildObjectByName(this.gameObject, "mail_num").GetComponent<SpriteRenderer>().renderer.enabled = true;
            Base.getChildObjectByName(this.gameObject, "mail_text").GetComponent<TextMesh>().text = count.ToString();
        } else {
            Base.getChildObjectByName(this.gameObject, "mail_num").GetComponent<SpriteRenderer>().renderer.enabled = false;
            Base.getChildObjectByName(this.gameObject, "mail_text").GetComponent<TextMesh>().text = string.Empty;
        }
    }
}
