/*
 * Same accelerating move as Transporter with faster defaults, but the object stays where it lands.
 * ismovedone lets the callback fire once per MoveTo, even though Update keeps checking the arrived
 * position every frame.
 */
using UnityEngine;

public class TransporterComp : MonoBehaviour {
	
	float speed;        
	float startTime;	
	Vector3 spritePosition;
	Vector3 spriteDestination;
	public float chipSpeed = 1.8f;
	public float acceleration = 0.05f;		
	int isMoving = 0; // 2 - move
	float journeyLength;
	
	public delegate void IsMovedCallback();
	IsMovedCallback movedone;
	
	bool ismovedone = false;
	
	// Update is called once per frame
	void Update () {		
		if (isMoving == 2){
			speed+=acceleration;
			float distCovered = (Time.time - startTime)* speed;        
			if (journeyLength !=0 ){
				float fracJourney = distCovered / journeyLength;        
				gameObject.transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);	
			}
			if (gameObject.transform.position == spriteDestination){
				// Runs on every frame after arrival, not just once.
				if (Base.gameController().curRound!=null) Base.currentRound().animdelay.Remove(gameObject);
				if (!ismovedone){
					ismovedone = true;
					movedone();				
				}
			}			
		}
	}
	
	public void MoveTo(Vector3 to, IsMovedCallback callback){
		movedone = callback;
		// Reset so that a new MoveTo on the same object gets its own callback call.
		ismovedone = false;
		if (Base.gameController().curRound!=null) Base.currentRound().animdelay.Add(gameObject);
		
		spritePosition = gameObject.transform.position;
		spriteDestination = to;
		startTime = Time.time;
		journeyLength = Vector3.Distance(spritePosition, spriteDestination);
		speed = chipSpeed;
		isMoving = 2;
	}	
	
}
