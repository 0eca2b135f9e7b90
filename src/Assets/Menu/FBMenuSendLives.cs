/*
 * Lists every friend as a selectable row and sends lives to the chosen ones. Start takes over the
 * phase as FBSendLives, clears the select-all box and builds one FBFriendRow per entry of
 * Base.friendId. The rows are kept in friendRows so the select-all button can set every checkbox
 * at once. Send asks InterfaceController to issue the requests; then, as with close, the menu
 * restores the earlier phase, resets the sub-phase and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBMenuSendLives : MonoBehaviour {
	
	private Phases prevPhase;
	private List<GameObject> friendRows = new List<GameObject>();
	public GameObject friendRow;
	
	void OnEnable() {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	
	void OnDisable() {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}
	
	void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}

	// Use this for initialization
	void Start() {
		SetOrientScreen();
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.FBSendLives;
		CheckBoxOnOff(false);
		getListAskFriends();
    }
	
	// Update is called once per frame
	void Update () {
		
		if(BaseController.touchEventBeganByObject(gameObject, "b_close") && Base.GamePhase == Phases.FBSendLives) {
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
		
		if(BaseController.touchEventBeganByObject(gameObject, "b_select_all") && Base.GamePhase == Phases.FBSendLives) {
			// The header box's own visibility is the toggle state. If it is off, the header and
			// every row are switched on; otherwise all are switched off. A partly selected list
			// therefore becomes fully selected on the first tap.
			if(!IsSelectAll()) {
				CheckBoxOnOff(true);
				CheckBoxRowsOnOff(true);
			} else {
				CheckBoxOnOff(false);
				CheckBoxRowsOnOff(false);				
			}
		}
		
		if(BaseController.touchEventBeganByObject(gameObject, "b_send") && Base.GamePhase == Phases.FBSendLives) {
			Base.sendMessageToObject("InterfaceController", "SendLivesReguests");
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Uses the same layout as the mail list: the first row is 3.9 pivot-scale units above the menu
	/// and each next one is 2 units lower. For example, scale 1 and menu y 0 give rows at 3.9, 1.9,
	/// -0.1.
	/// </summary>
	void getListAskFriends() {
		GameObject rows_pivot = Base.getChildObjectByName(gameObject, "rows_pivot");
		float yCur = gameObject.transform.position.y + 3.9f*rows_pivot.transform.lossyScale.y;
		Vector3 vecmessrow = new Vector3(gameObject.transform.position.x, yCur, gameObject.transform.position.z - 0.1f);
		for(int i=0 ; i<Base.friendId.Count;i++) {
			GameObject friendrow = Instantiate(friendRow, vecmessrow, transform.rotation) as GameObject;
			friendrow.GetComponent<FBFriendRow>().numRow = i;
			friendrow.transform.localScale = rows_pivot.transform.lossyScale;
			friendrow.transform.parent = rows_pivot.transform;
			vecmessrow = new Vector3(vecmessrow.x, vecmessrow.y - 2f*rows_pivot.transform.lossyScale.y, vecmessrow.z);
		 	friendRows.Add(friendrow);
		}
    }
	
	void CheckBoxRowsOnOff(bool on) {
		foreach( GameObject row in friendRows) {
			row.GetComponent<FBFriendRow>().CheckBoxOnOff(on);
		}
	}
	
	void CheckBoxOnOff(bool on) {
		// The select-all state exists only as whether the b_checkbox_on sprite renders;
		// IsSelectAll reads the same flag back.
		Base.getChildObjectByName(gameObject, "b_checkbox_on").GetComponent<SpriteRenderer>().renderer.enabled = on;
    }
	
	
	bool IsSelectAll() {
		return Base.getChildObjectByName(gameObject, "b_checkbox_on").GetComponent<SpriteRenderer>().renderer.enabled;
    }
	
}
