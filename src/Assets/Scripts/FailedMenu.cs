/*
 * Shows the level-failed screen. Start lays out one chip and a progress text for each level task,
 * and a tap on close or try-again returns to the Menu scene with game state 0 or 6, sometimes
 * loading an ad first. Spawned objects are tagged by task number, so clearTask can remove them
 * when this menu is destroyed.
 */
using System;
using UnityEngine;

public class FailedMenu : MonoBehaviour
{
	public GameObject[] chips;
	public GameObject taskText;

	RaycastHit hit;
	
	void Start()
	{
		createTaskComplete ();

		int roundNum = SetGame.getRoundNum ();
		GameObject textFailed = GameObject.Find ("textFailed1");
		TextMesh textFailedMesh = (textFailed.GetComponent (typeof(TextMesh)) as TextMesh);
		textFailedMesh.text = "Level " + roundNum;
	}

	void showLeadboltAds()
	{
		// Random.Range(0, 2) returns 0 or 1, so an ad is requested half the time, through the
		// current Android activity and an Android plugin object; the Java handles are disposed
		// afterward.
		int rand = UnityEngine.Random.Range (0, 2);
		if (rand == 1) {
			AndroidJavaClass playerClass;
			AndroidJavaObject activity;
			playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			
			using (AndroidJavaObject pluginClass = new AndroidJavaObject("com.unity.wrapper.LeadBoltUnity", activity)) {
				pluginClass.Call("loadAd", "YOUR_LEADBOLT_AD_ID");
			}
			activity.Dispose();
			playerClass.Dispose();
			
		}
	}
	void showChartboostAds()
	{

	}
	
	void Update()
	{
		if (SetLevel.touchEvent() == true) {
			if (Physics.Raycast(SetLevel.getRayBegan (Camera.main), out hit)) {
				string tag = hit.collider.tag;
				// Tags are matched by substring, so any tag containing these words triggers the
				// action.
				if (tag.Contains ("failed_close")) {
					showLeadboltAds();
					SetGame.setStateGame (0);
					Application.LoadLevel ("Menu");
				}
				if (tag.Contains ("try_again")) {
					showLeadboltAds();
					SetGame.setStateGame (6);
					Application.LoadLevel ("Menu");
				}
			}
		}
	}

	void createTaskComplete () {
		int taskCount = SetLevel.getTaskCount ();
		for (int i = 1; i <= taskCount; i++) {
			int typeIndex = this.chipIndexTask(i);
			float taskX = this.chipTaskX(taskCount, i);
			
			Vector3 position = new Vector3(taskX, -1.9f, -4f);
			
			// The prefab index comes from the task type, and the x slot depends on how many tasks
			// there are.
			GameObject ctcChipCount = (UnityEngine.Object.Instantiate(chips[typeIndex], position, UnityEngine.Quaternion.identity) as GameObject);
			ctcChipCount.gameObject.tag = "ftaskchip" + i.ToString();

			Vector3 textPosition = new Vector3(taskX - 0.1f, -2.2f, -4f);
			
			GameObject ctcTextCount = (UnityEngine.Object.Instantiate(taskText, textPosition, UnityEngine.Quaternion.identity) as GameObject);
			ctcTextCount.gameObject.tag = "ftaskchipnum" + i.ToString();
			
			TextMesh ctcTextCountMesh = (ctcTextCount.GetComponent (typeof(TextMesh)) as TextMesh);

			int countCur = SetLevel.getTaskNumCur (i);
			int count = SetLevel.getTaskNum (i);
			
			// For task type 1 the current value is the score, not the task counter.
			if (SetLevel.getTaskType (i) == 1){ countCur = SetLevel.getScoreCur();}

			ctcTextCountMesh.text = countCur.ToString () + "/" + count.ToString ();
				
		}
	}
	
	/// <summary>
	/// Maps task types 1 to 6 to prefab indexes 0 to 5, and types 9, 19 and 23 to 6, 7 and 8; any
	/// other type above 6 falls back to index 0.
	/// </summary>
	int chipIndexTask (int num)
	{
		int result = 0;
		int taskType = SetLevel.getTaskType (num);
		if (taskType <= 6) {
			result = taskType - 1;
		} else {
			if (taskType == 9) {
				result = 6;
			}
			if (taskType == 19) {
				result = 7;
			}
			if (taskType == 23) {
				result = 8;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Horizontal slots for 1 to 4 tasks; three tasks sit at -1.05, 0 and 1.05. Any other count
	/// gets 0.
	/// </summary>
	float chipTaskX (int count, int num)
	{
		float result = 0f;
		if (count == 1) {
			result = 0f;
		}
		if (count == 2) {
			if (num == 1){ result = -0.71f;}
			if (num == 2){ result = 0.49f;}
		}
		if (count == 3) {
			if (num == 1){ result = -1.05f;}
			if (num == 2){ result = 0f;}
			if (num == 3){ result = 1.05f;}
		}
		if (count == 4) {
			if (num == 1){ result = -1.9f;}
			if (num == 2){ result = -0.71f;}
			if (num == 3){ result = 0.49f;}
			if (num == 4){ result = 1.69f;}
		}
		return result;
	}
	
	void clearTask () {
		// Checks tags 1 to 4, the most tasks chipTaskX lays out, and skips any tag with no object.
		for (int i = 1; i <= 4; i++) {
			GameObject ctask = GameObject.FindWithTag ("ftaskchip" + i.ToString ());
			GameObject ctaskcount = GameObject.FindWithTag ("ftaskchipnum" + i.ToString ());
			if (ctask != null) {
				Destroy (ctask);
			}
			if (ctaskcount != null) {
				Destroy (ctaskcount);
			}
		}
	}

	void OnDestroy () {
		this.clearTask ();
	}
}
