/*
 * Drags the map camera by touch along the axes chosen by direct and clamps it inside the map_begin
 * and map_end markers. SetCameraPosition computes those clamp bounds and centres the view on a
 * round; before it runs, the bounds are zero. Moves happen only in MoveMap or WaitUser. A drag
 * over 0.05 units switches the phase to MoveMap, and one second after the touch ends the phase
 * returns to WaitUser. SetCamera resizes the view on each rotation event.
 */
using UnityEngine;
 
public class CameraControllerMap : MonoBehaviour {

	public mapDirect direct;
	public float widthMap;
	public int heightMap;

	private float xCur;
	private float yCur;
	private float cumDeltaY;
	private float cumDeltaX;
	/// <summary>
	/// Touch delta times 0.012 gives the world shift, so a 50-unit delta moves the camera 0.6.
	/// </summary>
	private float speed = 0.012f;
	private float clampBeginX;
	private float clampEndX;
	private float clampBeginY;
	private float clampEndY;

	// Subscribing on evens of rotation of the screen
	void OnEnable() {
		InterfaceController.OnRotate += SetCamera;
	}

	// Cancelling subsription
	void OnDisable() {
		InterfaceController.OnRotate -= SetCamera;
	}	

	// Use this for initialization
	void Start () {
	}
	
	void Update () {
	
		if (BaseController.touchEvent(PhasesTouch.Moved) && (Base.GamePhase == Phases.MoveMap || Base.GamePhase == Phases.WaitUser)) {
				if (direct.ToString() == "Vertical") {
					yCur = transform.position.y;
					float deltay = BaseController.getDeltaPositionY(1)*speed;
					cumDeltaY += Mathf.Abs( deltay );
					if (cumDeltaY > 0.05) {
						Base.GamePhase = Phases.MoveMap;
					}
					// Subtracting the delta moves the map with the finger; x stays 0 and z stays
					// -10 in this mode.
					transform.position = new Vector3(0, Mathf.Clamp (yCur - deltay, clampBeginY, clampEndY), -10);
				}
				if (direct.ToString() == "Horisontal") {
			
					xCur = transform.position.x;
					float deltax = BaseController.getDeltaPositionX(1)*speed;
					cumDeltaX += Mathf.Abs( deltax );
					if (cumDeltaX > 0.05) {
						Base.GamePhase = Phases.MoveMap;
					}
					transform.position = new Vector3(Mathf.Clamp (xCur - deltax, clampBeginX, clampEndX), 0, -10);
				}
				if (direct.ToString() == "TwoDimensions") {
			
					xCur = transform.position.x;
					float deltax = BaseController.getDeltaPositionX(1)*speed;
					cumDeltaX += Mathf.Abs( deltax );
					yCur = transform.position.y;
					float deltay = BaseController.getDeltaPositionY(1)*speed;
					cumDeltaY += Mathf.Abs( deltay );
					if (cumDeltaX > 0.05f || cumDeltaY > 0.05f) {
						Base.GamePhase = Phases.MoveMap;
					}
					transform.position = new Vector3(Mathf.Clamp (xCur - deltax, clampBeginX, clampEndX), Mathf.Clamp (yCur - deltay, clampBeginY, clampEndY), -10);
				}
		} else {
			// Any frame without a Moved touch in an allowed phase resets the sums, so the 0.05
			// threshold measures one continuous drag.
			cumDeltaX = 0;
			cumDeltaY = 0;
		}
		
		if (BaseController.touchEvent(PhasesTouch.Ended)) {
			// WaitUser после небольшой задержки
			if (Base.GamePhase == Phases.MoveMap) {
				// Each ended touch during MoveMap schedules its own delayed call; SetPhaseWaitUser
				// rechecks the phase, so any phase set in the meantime is kept.
				Invoke("SetPhaseWaitUser", 1f);
			}
		}
	}

	// Подстроить камеру к экрану
	void SetCamera()
	{
		if (direct.ToString() == "Vertical") {
			// Example: a 1080x1920 screen with widthMap 1080 gives 1920/1/2/100 = 9.6;
			// TwoDimensions maps are not resized here.
			camera.orthographicSize = (Screen.height/(Screen.width/widthMap))/2/100;	
		}
		if (direct.ToString() == "Horisontal") {
			camera.orthographicSize = heightMap/2f/100;
		}
	}
	
	
	/// <summary>
	/// The bounds are inset by half the current view, so they depend on the orthographic size set
	/// before this call.
	/// </summary>
	public void SetCameraPosition(GameObject mapround) {
		// Рассчитать возможный диапазон перемещений для карты
		clampBeginX = GameObject.Find("map_begin").transform.position.x + Base.cameraWidth()/2;
		clampEndX = GameObject.Find("map_end").transform.position.x - Base.cameraWidth()/2; 
		clampBeginY = GameObject.Find("map_begin").transform.position.y + Base.cameraHight()/2;
		clampEndY = GameObject.Find("map_end").transform.position.y - Base.cameraHight()/2;
		
		Vector3 position = mapround.transform.position;
		if (direct.ToString() == "Vertical") {
			transform.position = new Vector3(0, Mathf.Clamp (position.y, clampBeginY, clampEndY), -10);
		}
		if (direct.ToString() == "Horisontal") {
			transform.position = new Vector3(Mathf.Clamp (position.x, clampBeginX, clampEndX), 0, -10);
		}
		if (direct.ToString() == "TwoDimensions") {
			transform.position = new Vector3(Mathf.Clamp (position.x, clampBeginX, clampEndX), Mathf.Clamp (position.y, clampBeginY, clampEndY), -10);
		}
	}

	// Назначит фазу WaitUser, если рущей фазой была MoveMap
	void SetPhaseWaitUser() {
		if (Base.GamePhase == Phases.MoveMap) {
			Base.GamePhase = Phases.WaitUser;
		}
	}

}
