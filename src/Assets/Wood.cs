using UnityEngine;

public class Wood : MonoBehaviour {
	private GameObject chip;
	public GameObject done;
	private int idChip;
	private int typeChip;
	private int cell; //for cell

	void Start () {
		cell = SetLevel.getCellXY(transform.position.x, transform.position.y);
		InvokeRepeating("checkChangeState", 0, 0.2f);
	}

	/// <summary>
	/// Polled every 0.2 seconds.
	/// </summary>
	void checkChangeState () {
		//Check state
		int sel = 0;
		sel = SetLevel.checkWoodChange(cell);
		// The change is cleared first, so a later poll cannot count the same wood twice.
		if(sel==1) {
			//Delete from array
			SetLevel.deleteWoodChange(cell);
			//Detect the type of task
			if(SetLevel.getTaskType(1)==2) {
				//Only for task - destroy wood
				SetLevel.setTaskNumCur(1);
				//Call method
				checkCountTask();
			}
			//Add score for the broken wood
			int val = SetLevel.getScoreCur()+1000;
			SetLevel.setScoreCur(val);
			// FindWithTag returns null if no object is tagged "score", and the next line would
			// then throw.
			GameObject obj_text = GameObject.FindWithTag("score");
			TextMesh tm = obj_text.GetComponent(typeof(TextMesh)) as TextMesh;
			int scr = SetLevel.getScoreCur();
			tm.text = scr.ToString();

			//delete chip
			Destroy(gameObject);
		}
	}
	
	void checkCountTask () {
		GameObject obj_obs = GameObject.FindWithTag("task1");
		TextMesh tm = obj_obs.GetComponentInChildren<TextMesh>();
		int cur_count = SetLevel.getTaskNumCur(1);
		int count = SetLevel.getTaskNum(1);
		int result = count - cur_count;
		// Shows progress as "cur/count", for example "3/10".
		tm.text=cur_count.ToString()+"/"+count.ToString();
	}
}
