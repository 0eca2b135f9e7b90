/*
 * Shows a map chest as opened, either on request or when its round state says it should be open.
 */
using UnityEngine;

public class MapChest : MonoBehaviour {
	
	private Chest chest;
	
	void Start () {
		chest = Base.gameController().GetChest(this.gameObject);
	}
	
	public void SetChestOpen () {
		Base.getChildObjectByName(this.gameObject, "sprite").GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_animations", "chest_open");
		Base.getChildObjectByName(this.gameObject, "sprite").GetComponent<Animator>().enabled = false;
	}
	
	public void CheckStateChest () {
		chest = Base.gameController().GetChest(this.gameObject);
		// Base.scores[startRound - 2] is the score of round startRound - 1; for startRound 5 that
		// is index 3, the score of round 4.
		if ((Base.GamePhase != Phases.OpenNewLevel && chest.startRound == Base.curRound) || Base.scores[chest.startRound - 2] > 0) {
			SetChestOpen();
		}
	}
}
