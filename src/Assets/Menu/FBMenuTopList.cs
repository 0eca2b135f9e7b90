/*
 * Builds the friends leaderboard strip. When listOn is set, Start clears the Base top-friend lists
 * and asks the Facebook Graph API for the user's friends. friendsResponse stores those friends and
 * starts topList, which posts their ids to the game server and fills the top lists from the reply.
 * It then lays the ranked rows out left to right and pads the strip to four slots with random
 * invite rows. The buttons send connect, invite and share requests to InterfaceController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System;

public class FBMenuTopList : MonoBehaviour {
	
	public bool listOn = false;
	public GameObject friendTopRow;
	public GameObject friendTopRowInvite;
	
	private FBFriendTopRow rowscript;
	
	void Start() {
		if(listOn) {
			Base.topfriendId.Clear();
			Base.topfriendName.Clear();
			Base.topfriendScore.Clear();
			Base.topfriendBox.Clear();
			FB.API("/me/friends", Facebook.HttpMethod.GET, friendsResponse, null);
		}
	}
	

	void Update() {
		if(BaseController.touchEventBeganByObject(gameObject, "b_connect")) {
			// With a session, connect asks for permissions again; without one, it asks for a fresh
			// login.
			if(FB.IsLoggedIn) {
				Base.sendMessageToObject("InterfaceController", "CallFBReAskPermissions");
			} else {
				Base.sendMessageToObject("InterfaceController", "CallFBLogin");
			}
		}
		
		if(BaseController.touchEventBeganByObject(gameObject, "b_invite")) {
			Base.sendMessageToObject("InterfaceController", "OpenInviteFriends");
		}
		
		// Share reacts only while the phase is MenuComplete.
		if(BaseController.touchEventBeganByObject(gameObject, "b_share") && Base.GamePhase == Phases.MenuComplete) {
			Base.sendMessageToObject("InterfaceController", "ShareResults");
		}
		
	}
	
	void friendsResponse(FBResult result) {
		Dictionary<string, object> response = Json.Deserialize(result.Text) as Dictionary<string, object>;   
		List<object> listFriends = new List<object>();
		// A null response or one without data leaves the list empty, so no friend is stored and no
		// server request is made.
		if(response != null && response.ContainsKey("data")) listFriends = (List<object>) response["data"];

		string friendsid = string.Empty;
		if(listFriends.Count > 0) {
			for(int i=0; i<listFriends.Count; i++) {
				Dictionary<string, object> friend = (Dictionary<string, object>)listFriends[i];
				Base.friendId.Add((string)friend["id"]);
				Base.friendName.Add((string)friend["name"]);
				// Ids are joined with commas, so friends 11 and 22 give 11,22, which topList sends
				// as one field.
				if(friendsid == string.Empty) {
					friendsid = (string)friend["id"];
				} else {
					friendsid = friendsid + ","+ (string)friend["id"];
				}
			}
			try {
				StartCoroutine(topList(friendsid));
			} catch {
			}
		}
	}
	
	/// <summary>
	/// Returns the name of the last friend with this id, or an empty string if none matches. The
	/// player's own id always yields me.
	/// </summary>
	string getName(string id) {
		string name = string.Empty;
		for(int i = 0; i< Base.friendId.Count; i++) {
			if(Base.friendId[i] == id) {
				name = Base.friendName[i];
			}
		}
		if(id == FB.UserId.ToString()) {
			name = "me";
		}
		return name;
	}
	
	IEnumerator topList(string friends) {
		
		WWWForm form = new WWWForm();
		// The request is one comma-joined string: a leading 5, the game id, the current round, the
		// friend ids and the player's own id last.
		string par = "5," + Base.idGame + "," + Base.curRound.ToString() + "," + friends + "," + FB.UserId.ToString();
		form.AddField("paramstr", par);
		WWW connect = new WWW("https://bridarel.com/serv/api/gserv", form);   
		
		yield return connect;
		
		string resp = Base.respDeserialize(connect);
		
		// The reply is read as all ids followed by all scores. For example, 11,22,900,450 has
		// count 4, so ids 11 and 22 get scores 900 and 450. An empty reply splits into one empty
		// item, count/2 is 0 and no ranked row is added.
		string[] topfriends = resp.Split(',');
		int count = topfriends.Length;
		
		float x = gameObject.transform.position.x - 3f*gameObject.transform.lossyScale.x;
		float y = gameObject.transform.position.y - 0.3f*gameObject.transform.lossyScale.y;
		float z = gameObject.transform.position.z - 0.1f;
		
		//Add list friends
		for(int i=0; i<count/2;i++) {
			string id = topfriends[i];
			string score = topfriends[i + count/2];
			string name = getName(id);
			
			Base.topfriendId.Add(id);
			Base.topfriendName.Add(name);
			Base.topfriendScore.Add(score);
			// topfriendBox flags the player's own entry with 1 and every other entry with 0.
			if(id == FB.UserId.ToString()) {
				Base.topfriendBox.Add(1);
			} else {
				Base.topfriendBox.Add(0);
			}
		}
		
		// Rows start 3 scale units left of the strip and step 2 units right: x is -3, -1, 1, 3 for
		// scale 1 at x 0. The final x carries on into the invite rows.
		for(int j=0; j<count/2;j++) {
			Vector3 posfriendrow = new Vector3(x, y, z);
			GameObject friendrow = Instantiate(friendTopRow, posfriendrow, transform.rotation) as GameObject;
			rowscript = friendrow.GetComponent<FBFriendTopRow>();
			rowscript.numRow = j;
			friendrow.transform.localScale = gameObject.transform.lossyScale;
			friendrow.transform.parent = gameObject.transform;
			x += 2f*gameObject.transform.lossyScale.x;
		}
		
		//add friends invite
		int countrow = 4 - count/2;
		List<string> ids = new List<string>(Base.InviteFriendId);
		for(int j=0; j < countrow; j++) {
			// Each pick comes from a copy of the list and is removed from it, so no friend appears
			// twice. Once the copy is empty, the remaining slots stay blank.
			int ind = UnityEngine.Random.Range(0, ids.Count );
			if(ids.Count > 0) {
				Vector3 posfriendrow = new Vector3(x, y, z);
				GameObject friendrow = Instantiate(friendTopRowInvite, posfriendrow, transform.rotation) as GameObject;
				friendrow.GetComponent<FBFriendTopRowInvite>().numRow = getnumrow(ids[ind]);
				friendrow.transform.localScale = gameObject.transform.lossyScale;
				friendrow.transform.parent = gameObject.transform;
				x += 2f*gameObject.transform.lossyScale.x;
				ids.RemoveAt(ind);
			}
		}
	}
	
	/// <summary>
	/// Returns the id's index in Base.InviteFriendId, or 0 when the id is absent. The ids topList
	/// passes come from a copy of that list.
	/// </summary>
	int getnumrow (string iduser) {
		int index = 0;
		for(int i=0; i<Base.InviteFriendId.Count; i++) {
			if(Base.InviteFriendId[i] == iduser) {
				return i;
			}
		}
		return index;
	}
}
