/*
 * Sets the child "fantastic" sprite to the great or awesome image from atlas_menu03 to match the
 * text; any other text leaves the sprite unchanged.
 */
using UnityEngine;

public class ComboText : MonoBehaviour {
	
	public void SetComboText(string combotext) {
		
		if (combotext == "Great") {
			
			Base.getChildObjectByName(
				gameObject,
				"fantastic").GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu03", "great"
			);
			
		}
		
		if (combotext == "Awesome") {
			
			Base.getChildObjectByName(
				gameObject,
				"fantastic").GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu03", "awesome"
			);

		}
		
	}
}
