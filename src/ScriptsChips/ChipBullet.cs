/*
 * A projectile that gets a force of 10 toward its direct direction on every physics step.
 * DeleteChip spawns a blast particle where it stands and destroys it. The spawner sets direct
 * right after Instantiate.
 */
using UnityEngine;

public class ChipBullet : MonoBehaviour {

	public CellDirect direct;
    public GameObject blastparticle;
    
    void Start() {
    }

    void FixedUpdate () {
        // A direct value matching none of the four directions adds no force, so the bullet stays
        // put.
        if (direct == CellDirect.CellRight) {
        	rigidbody.AddForce (Vector3.right * 10);
		}
		if (direct == CellDirect.CellLeft) {
			rigidbody.AddForce (Vector3.left * 10);
		}
		if (direct == CellDirect.CellTop) {
			rigidbody.AddForce (Vector3.up * 10);
		}
		if (direct == CellDirect.CellDown) {
			rigidbody.AddForce (Vector3.down * 10);
		}
		
    }
    public void DeleteChip() {
        Instantiate(blastparticle, gameObject.transform.position, Quaternion.identity); 
        Destroy(gameObject);
    }
}
