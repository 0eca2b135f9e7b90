/*
 * Sets the Animator's StateChip integer back to 0 whenever resetState is called.
 */
using UnityEngine;

public class ChipsAnimCallback : MonoBehaviour {
	
	public void resetState()
	{	
		GetComponent<Animator>().SetInteger("StateChip",0);		
	}
}
