/*
 * Scales and vertically places a round's backdrop and loads its sprite by the current round's
 * number. It does this once on Start and again each time InterfaceController raises
 * OnRotateSecond.
 */
using UnityEngine;

public class RoundBackground : MonoBehaviour
{

	void OnEnable()
	{
		// Subscribed only while enabled, matching the removal in OnDisable.
		InterfaceController.OnRotateSecond += SetBackground;
	}

	void OnDisable()
	{
		InterfaceController.OnRotateSecond -= SetBackground;
	}

	void Start ()
	{
		SetBackground ();
	}
	
	void SetBackground ()
	{
        gameObject.transform.localScale = Base.GetBoxScale();

		gameObject.transform.position = new Vector3(gameObject.transform.position.x, Base.objPositionCamY (100f), gameObject.transform.position.z);

		string nlocation = "";

		// Round bands pick the resource name; e.g. round 30 passes only the 24–38 test, so level3
		// is loaded.
		if ( Base.curRound <= 12) {
			nlocation = "level1";
		}

		if ( Base.curRound > 12 && Base.curRound <= 24 ) {
			nlocation = "level2";
		}

		if ( Base.curRound > 24 && Base.curRound <= 38 ) {
			nlocation = "level3";
		}

		if ( Base.curRound > 38 && Base.curRound <= 52 ) {
			nlocation = "level4";
		}

		if ( Base.curRound > 52 && Base.curRound <= 69 ) {
			nlocation = "level5";
		}

		if ( Base.curRound > 69 && Base.curRound <= 100 ) {
			nlocation = "level6";
		}

		Base.getChildObjectByName (gameObject, "sprite").GetComponent<SpriteRenderer> ().sprite = Resources.Load<Sprite>(nlocation);
	}
}
