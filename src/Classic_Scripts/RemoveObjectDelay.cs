/*
 * Destroys its own GameObject timeRemove seconds after Start runs.
 */
using UnityEngine;

public class RemoveObjectDelay : MonoBehaviour {
	
	public float timeRemove = 0.0f;
	
	// Use this for initialization
	void Start () {		
		Invoke("RemoveObject",timeRemove);
	}
	
	void RemoveObject() {
		Destroy(gameObject);
	}
}
