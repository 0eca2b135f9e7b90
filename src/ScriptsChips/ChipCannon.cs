/*
 * A cannon chip whose Shot spawns a bullet 0.05 lower on z than the cannon, gives it the cannon's
 * direction, turns it to face that way and plays the gunshot sound.
 */
using UnityEngine;

public class ChipCannon : ChipBehaviour {
    
	public GameObject bullet;
	public CellDirect direct;

	public void Shot() {
        
        Vector3 spawnpoint = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z-0.05f);
		GameObject bullet_created = Instantiate(bullet, spawnpoint, Quaternion.identity) as GameObject;
		// Set immediately after Instantiate, so it is in place before the bullet's Start or
		// FixedUpdate runs.
		bullet_created.GetComponent<ChipBullet> ().direct = direct;

		// Right maps to 0°, Top to 90°, Down to -90° and Left to 180° about z; any other direction
		// keeps zero rotation.
		Vector3 eulers = new Vector3 (0, 0, 0);
		if (direct == CellDirect.CellTop) {
			eulers = new Vector3 (0, 0, 90);
		}
		if (direct == CellDirect.CellDown) {
			eulers = new Vector3 (0, 0, -90);
		}
		if (direct == CellDirect.CellLeft) {
			eulers = new Vector3 (0, 0, 180);
		}
		if (direct == CellDirect.CellRight) {
			eulers = new Vector3 (0, 0, 0);
		}
		bullet_created.transform.rotation = Quaternion.Euler (eulers);
		Base.playSound (GameObject.Find ("sound_gunshot"));
		
    }
    
}
