/*
 * Moves its GameObject to a target point with a speed that grows every frame, then runs a callback
 * and destroys itself. While it moves it is listed in the current round's animdelay, if a round
 * exists, and it is removed from that list on arrival before the callback runs.
 */
using UnityEngine;

public class Transporter : MonoBehaviour {	

	float speed;        
	float startTime;	
	Vector3 spritePosition;
	Vector3 spriteDestination;
	public float chipSpeed = 0.1f;
	public float acceleration = 0.2f;		
	/// <summary>
	/// Only the value 2 means moving; 0 leaves Update idle.
	/// </summary>
	int isMoving = 0; // 2 - move
	float journeyLength;
	
	public int param1;
	public int param2;		
	
	public delegate void IsMovedCallback();
	IsMovedCallback movedone;
	
	
	// Update is called once per frame
	void Update () {		
		if (isMoving == 2){
			speed+=acceleration;
			// Distance covered is elapsed time times the current speed; with the defaults the
			// speed is 2.1 after 10 frames. The lerp fraction clamps at 1, so the object ends
			// exactly on the target.
			float distCovered = (Time.time - startTime)* speed;        
			if (journeyLength !=0 ){
				float fracJourney = distCovered / journeyLength;        
				gameObject.transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);	
			}
			if (gameObject.transform.position == spriteDestination){
				if (Base.gameController().curRound!=null) Base.currentRound().animdelay.Remove(gameObject);
				// MoveTo must be given a non-null callback, because it is invoked without a check.
				movedone();
				Destroy(gameObject);
			}			
		}
	}
	
	public void MoveTo(Vector3 to, IsMovedCallback callback){
		movedone = callback;
		if (Base.gameController().curRound!=null) Base.currentRound().animdelay.Add(gameObject);
		
		spritePosition = gameObject.transform.position;
		spriteDestination = to;
		startTime = Time.time;
		journeyLength = Vector3.Distance(spritePosition, spriteDestination);
		speed = chipSpeed;
		isMoving = 2;
	}	
	
}
