using UnityEngine;

/// <summary>
/// Shows the remaining count for one task and places the done image once it reaches zero.
/// </summary>
public class TaskCount : MonoBehaviour {
	//Image shown when the task is done
	public GameObject done;
	private GameObject chip;
	private int typeChip;
	private int numb; //numb - number from game field
	private int done_task=0;

	/// <summary>
	/// Polls every 0.5 seconds, starting immediately.
	/// </summary>
	void Start () {
		chip = gameObject;
		//Detect the type of chip (need for the collect tasks)
		typeChip = SetLevel.chipType(gameObject.name);
		//Get number from game field
		numb = SetLevel.getTaskNumb(typeChip);
		//Call method
		InvokeRepeating("checkCountTask", 0, 0.5f);
	}

	//Check all tasks
	void checkCountTask () {
		// done_task is set to 1 after the first completion, so the done image is created only
		// once.
		if(done_task==0) {
			TextMesh tm = chip.GetComponentInChildren<TextMesh>();
			int cur_count = SetLevel.getTaskNumCur(numb);
			int count = SetLevel.getTaskNum(numb);
			// Example: count 10, cur_count 12 gives -2. The text still updates but is already
			// transparent.
			int result = count - cur_count;
			//If a task is done
			if(result<=0) {
				//Hide counter
				tm.color = new Color(1f, 1f, 1f, 0f);
				
				//Create the DONE IMG
				Vector3 scale = chip.transform.localScale;
				float px = chip.transform.position.x;
				float py = chip.transform.position.y;
				Vector3 done_pos = new Vector3(px, py, chip.transform.position.z);
				GameObject done_instance = Instantiate(done, tm.transform.position, Quaternion.identity) as GameObject;
				// A chip scale of (2,2,1) gives the done image (3,3,1.5).
				done_instance.transform.localScale = scale*1.5f;
				done_task = 1;
			}
			tm.text=result.ToString();
		}
	}
}
