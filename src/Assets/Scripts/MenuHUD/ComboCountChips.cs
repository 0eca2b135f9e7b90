/*
 * Shows a chip count as "+N" on the child textFade and plays its fade in and out, e.g. 3 shows +3.
 */
using UnityEngine;

public class ComboCountChips : MonoBehaviour {
	
	public void SetCountComboChips(int count) {
		
		Base.getChildObjectByName(
			gameObject,
			"textFade").GetComponent<TextFade>().SetText("+" + count.ToString()
		);
		
		Base.getChildObjectByName(gameObject, "textFade").GetComponent<TextFade>().FadeTextInOut();
	}
}
