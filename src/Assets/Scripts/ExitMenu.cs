/*
 * Handles taps on an exit dialog: close removes the dialog, while exit resets the game state,
 * passes -1 to setEnergyCount and loads the Menu scene.
 */
using System;
using UnityEngine;

public class ExitMenu : MonoBehaviour
{
	RaycastHit hit;
	int layerMask;

	void Start()
	{
		// -513 has every bit set except bit 9, so the raycast ignores layer 9.
		layerMask = -513;
	}
	
	void Update()
	{
		if (SetLevel.touchEvent() == true) {
			if (Physics.Raycast(SetLevel.getRayEnd (Camera.main), out hit, Mathf.Infinity, layerMask)) {
				string tag = hit.collider.tag;
				if (tag.Contains ("exit_close")) {
					Destroy (this.gameObject);
				}
				if (tag.Contains ("exit_exit")) {
					SetGame.setStateMove(0);
					if(SetGame.getStateGame() != 6){
						SetGame.setStateGame (0);
					}
					SetGame.setEnergyCount(-1);
					Application.LoadLevel("Menu");
				}
			}
		}
	}
}
