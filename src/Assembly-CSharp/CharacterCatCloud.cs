/*
 * Holds three cat prefabs and, on Start, looks up the Round on the object tagged round and the
 * HudMoves on Hud_moves.
 */
using UnityEngine;

public class CharacterCatCloud : MonoBehaviour {
	public GameObject cat_sit;
	public GameObject cat_stomp;
	public GameObject cat_jump;
	private GameObject cat_cur;
	
	private Round currentRound;
	private HudMoves hudmoves;

	// Use this for initialization
	void Start () {
		// FindGameObjectWithTag returns null when no object has the tag, so GetComponent would
		// then throw.
		currentRound = GameObject.FindGameObjectWithTag("round").GetComponent<Round>();
		hudmoves = GameObject.Find("Hud_moves").GetComponent<HudMoves>();
	}

	public void CheckState() {
	}

	// Определить состояние кота
	private bool CurStateCat(string state) {
		return false;
	}
	
	private void CreateCatCloud(GameObject catprefab) {
	}
	
	public void DeleteCat() {	
	}
}
