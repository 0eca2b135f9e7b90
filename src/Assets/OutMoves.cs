/*
 * On a touch whose ray from the main camera hits a collider tagged out_close, it instantiates the
 * level_failed prefab and destroys its own object.
 */
using UnityEngine;
using TexturePackerLoader;

public class OutMoves : MonoBehaviour {
	public GameObject level_failed;
	private GameObject Level_Failed;
	private RaycastHit hit;

	void Start () {

	}

	void Update () {
		if (SetLevel.touchEvent() == true) {
			if (Physics.Raycast(SetLevel.getRayBegan(Camera.main), out hit)) {
				string tag = hit.collider.tag;
				if (tag.Contains("out_close")) {
					// Keeps the prefab's x and z but takes the camera's y, so the panel appears in
					// the current view.
					Vector3 newPos = new Vector3(level_failed.transform.position.x, Camera.main.transform.position.y, level_failed.transform.position.z);
					Level_Failed = Instantiate(level_failed, newPos, Quaternion.identity) as GameObject;  
					Destroy(gameObject);
				}
			}
		}
	}
}
