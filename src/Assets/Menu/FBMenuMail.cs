/*
 * Shows one row per friend message and switches the game phase to FBMail until the menu closes.
 * Start builds the rows from Base.friendId and Base.messageType. Each button handler first checks
 * that the phase is still FBMail, so taps are ignored once another menu has changed it. Every exit
 * goes through Close, which asks InterfaceController to send the message requests and then
 * destroys the menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBMenuMail : MonoBehaviour {
	
	private Phases prevPhase;
	private List<GameObject> messageRows = new List<GameObject>();
	public GameObject messageSendRow;
	public GameObject messageAskRow;
	public GameObject messageSendKeyRow;
	public GameObject messageAskKeyRow;
	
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
		Base.GamePhase = Phases.FBMail;
		GetListMessages();
    }
	
	// Update is called once per frame
	void Update () {		
		if(BaseController.touchEventBeganByObject(gameObject, "b_close") && Base.GamePhase == Phases.FBMail) {
			Base.GamePhase = prevPhase;
			Close();
		}
		
		if(BaseController.touchEventBeganByObject(gameObject, "b_acceptall") && Base.GamePhase == Phases.FBMail) {
			// Marks every message as accepted by writing 1 into Base.messageBox for each friend
			// index, the same flag a single row sets when it is tapped.
			for(int i=0; i<Base.friendId.Count; i++) {
				Base.messageBox[i] = 1;
			}
			Base.GamePhase = prevPhase;
			Close();
		}
		
		if(BaseController.touchEventBeganByObject(gameObject, "b_invitefriends") && Base.GamePhase == Phases.FBMail) {
			Base.GamePhase = prevPhase;
			Base.sendMessageToObject("InterfaceController", "OpenInviteFriends");
			Close();
		}
			
	}
	
	void Close() {
		Base.sendMessageToObject("InterfaceController", "SendMessagesReguests");
		Destroy(gameObject);	
	}
	
	void GetListMessages() {
		GameObject rows_pivot = Base.getChildObjectByName(gameObject, "rows_pivot");
		// Rows start 3.9 pivot-scale units above the menu and each next row sits 2 units lower,
		// with z 0.1 below the menu's. For example, a pivot scale of 1 and a menu y of 0 put the
		// rows at 3.9, 1.9, -0.1 and so on.
		float yCur = gameObject.transform.position.y + 3.9f*rows_pivot.transform.lossyScale.y;
		Vector3 vecmessrow = new Vector3(gameObject.transform.position.x, yCur, gameObject.transform.position.z - 0.1f);
		for(int i=0 ; i<Base.friendId.Count;i++) {
			GameObject messagerow;
			// messageType selects the prefab: 0 uses messageAskRow, 1 messageSendRow, 2
			// messageAskKeyRow, and any other value messageSendKeyRow.
			if(Base.messageType[i] == 0) {
				messagerow = Instantiate(messageAskRow, vecmessrow, transform.rotation) as GameObject;
			} else if(Base.messageType[i] == 1) {
				messagerow = Instantiate(messageSendRow, vecmessrow, transform.rotation) as GameObject;
			} else if(Base.messageType[i] == 2) {
				messagerow = Instantiate(messageAskKeyRow, vecmessrow, transform.rotation) as GameObject;
			} else {
				messagerow = Instantiate(messageSendKeyRow, vecmessrow, transform.rotation) as GameObject;
			}
			// numRow is the index into the shared friend and message lists that the row reads in
			// its own Start.
			messagerow.GetComponent<FBMessageRow>().numRow = i;
			messagerow.transform.localScale = rows_pivot.transform.lossyScale;
			messagerow.transform.parent = rows_pivot.transform;
			vecmessrow = new Vector3(vecmessrow.x, vecmessrow.y - 2f*rows_pivot.transform.lossyScale.y, vecmessrow.z);
		 	messageRows.Add(messagerow);
		}
    }
}
