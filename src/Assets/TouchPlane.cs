using UnityEngine;

public class TouchPlane : MonoBehaviour {
	private int cell; //for cell
	void Start () {
		cell = SetLevel.getCellXY(transform.position.x, transform.position.y);
		//Check cell state
		InvokeRepeating("checkDestroy", 0, 0.1f);
	}

	void checkDestroy () {
		// The cell is fixed at Start. Polled every 0.1 seconds until the cell reads 0.
		if(SetLevel.checkInCd(cell)==0) {
			//Destroy plane!
			Destroy(gameObject);
		}
	}
}
