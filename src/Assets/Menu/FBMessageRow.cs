/*
 * One row of the Facebook mail list, bound to friend index numRow. Start fetches the friend's
 * profile picture, shows the first name and records the row's start position. Update scrolls the
 * row with vertical drags when there are more than four friends. When the row is tapped, it marks
 * its message as handled.
 */
using UnityEngine;
using System.Collections;

public class FBMessageRow : MonoBehaviour {

	private int countRow;
	private float xCur;
	private float yCur;
	private float zCur;
	private float clampY1;
	private float clampY2;
	private float[] deltaPY = new float[2];
	private Vector3 scaleParent;
	private GameObject box;
	private SpriteRenderer checkBox;
	public int numRow = 0;
	private GameObject portrait;

	// Use this for initialization
	void Start () {
		StartCoroutine(getPhoto());
		string name = Base.friendName[numRow];
		TextMesh textName = Base.getChildObjectByName(gameObject, "name").GetComponent<TextMesh>();
		
		// Keeps only the text before the first space, so Ann Lee becomes Ann. A name with no
		// space, or one starting with a space, is kept whole.
		int ind = name.IndexOf(" ");
		if(ind > 0) {
			name = name.Substring(0, ind);
		}
		if(name.Length > 20) {
			name = name.Substring(0, 10);
		}
		textName.text = name;
		
		countRow = Base.friendName.Count;
		// Scrolling is clamped between the start height and the start height plus one unit per
		// friend.
		clampY1 = transform.position.y;
		clampY2 = transform.position.y + countRow;
		xCur = transform.position.x;
		zCur = transform.position.z;
		portrait = Base.getChildObjectByName(gameObject, "portrait");
	}
	
	// Update is called once per frame
	void Update () {

		if(BaseController.touchEvent(PhasesTouch.Moved) && countRow > 4) {
			yCur = transform.position.y;
			// Each drag pixel moves the row 0.012 units, so a 10 pixel drag moves it 0.12. Every
			// row reads the same input, so the whole list moves together.
			float deltapos = getDeltaPositionY() * 0.012f;
			transform.position = new Vector3(xCur, Mathf.Clamp(yCur + deltapos, clampY1, clampY2), zCur);
		}
		// Only a row whose messageBox entry is still 0 reacts. AskSendOff sets it to 1, so a
		// second tap does nothing.
		if(BaseController.touchEventBeganByObject(gameObject) && Base.messageBox[numRow] == 0) {
			AskSendOff();
		}
		
	}
	
	IEnumerator getPhoto() {
		string url = "https://graph.facebook.com/" + Base.friendId[numRow] +"/picture";
		url = url + "?access_token=" + FB.AccessToken;
		WWW www = new WWW(url);
		yield return www;
		Texture2D profilePic = www.texture;
		portrait.gameObject.renderer.material.mainTexture = profilePic;
	}
	
	float getDeltaPositionY() {
		float deltapos = 0f;
		if(!Base.isTouchable()) {
            if (Input.GetMouseButton(0)) {
                // With a mouse, deltaPY holds the current and previous y. The first pressed frame
                // only records y; the next frame yields current minus previous and clears both, so
                // a delta arrives every other frame. For example, 300 then 310 gives 10. Jumps of
                // 70 pixels or more give 0, and a y of exactly 0 counts as not set.
                if (deltaPY[1] == 0f) {
					deltaPY[1] = deltaPY[0];
				}
				deltaPY[0] = Input.mousePosition.y;
				if(deltaPY[0] != 0f && deltaPY[1] != 0f) {
					deltapos = deltaPY[0] - deltaPY[1];
					deltaPY[0] = 0;
					deltaPY[1] = 0;
					if(Mathf.Abs(deltapos) >= 70f) {
						deltapos = 0f;
					}
				}
			}
		} else if(Input.touchCount == 1){
			deltapos = Input.GetTouch(0).deltaPosition.y;
		}
		return deltapos;
	}
	
	public void AskSendOff() {
		Base.messageBox[numRow] = 1;
		// Swaps the heart sprite for the off version from atlas_menu02 so the tap shows on the
		// row.
		Base.getChildObjectByName(gameObject, "bb_heart").GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu02", "fb_heart_off");
    }
}
