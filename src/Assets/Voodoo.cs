using UnityEngine;

public class Voodoo : MonoBehaviour {
	private int cell_cur; //for cell
	private int cell_to; //for to cell

	private int isMoving=0; //status change position

	//Position
	private Vector3 spritePosition;
	private Vector3 spriteDestination;
	
	//speed
	private float speed;
	private float startTime;
	private float journeyLength;

	//Speed game
	private float chipSpeed = 0.22f; //Speed chip

	/// <summary>
	/// The cell is recomputed every frame from the current position.
	/// </summary>
	void Update () {
		cell_cur = SetLevel.getCellXY(transform.position.x, transform.position.y);
		cell_to = SetLevel.checkVoodooChange(cell_cur); //get to_cell

		// A new target is taken only while not moving, so a move in progress is never redirected.
		if((cell_to!=0)&&(isMoving==0)) {
			//Store target cell in tag
			gameObject.tag=cell_to.ToString();

			//BLOCK GEM FOR DELETE
			SetLevel.setCellState(cell_to, 9);
			//Lock
			SetLevel.setGemm(int.Parse(gameObject.tag), 1);
			//Save gem in field
			SetLevel.setGemc(cell_to, gameObject.GetInstanceID());

			//Create position for chip movement
			float posz = gameObject.transform.position.z;
			spritePosition = gameObject.transform.position;
			// The tag now holds the target cell number, and LateUpdate parses it back to unlock.
			// It must stay numeric, and Unity requires the tag to be defined in the project.
			spriteDestination = new Vector3(SetLevel.getCellX(cell_to), SetLevel.getCellY(cell_to), posz);

			//Move-speed
			startTime = Time.time;
			journeyLength = Vector3.Distance(spritePosition, spriteDestination);
			speed = chipSpeed; //Speed chip
			isMoving=1;
		}
	}

	void LateUpdate(){
		if(isMoving==1) {
			// Speed grows per frame, not per second. After 10 frames it is 0.22 + 6 = 6.22.
			speed=speed+0.6f;
			float distCovered = (Time.time-startTime) * speed;
			// A zero length would divide by zero. Position already equals the destination then, so
			// the check below stops the move.
			if(journeyLength!=0) {
				float fracJourney = distCovered / journeyLength;
				transform.position = Vector3.Lerp(spritePosition, spriteDestination, fracJourney);	
			}
		
			// Lerp clamps the fraction to 1, so overshooting lands exactly on spriteDestination.
			if (transform.position == spriteDestination) {
				//Stop movement
				isMoving = 0;
				//Unlock gem
				SetLevel.setGemm(int.Parse(gameObject.tag), 0);
			}
		}
	}
}
