/*
 * Forwards dragon hit and surprise events to HudMoves on the Hud_moves object.
 */
using UnityEngine;

public class CharacterDragon : MonoBehaviour {
	
	public void DragonHit(){
		Base.hudMoves().DragonHit();
	}
	
	public void DragonHitEnd(){
		Base.hudMoves().DragonHitEnd();
	}
	
	public void DragonSurpriseEnd(){
		Base.hudMoves().DragonSurpriseEnd();
	}
}
