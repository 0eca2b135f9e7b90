/*
 * Drives the round HUD's moves counter and its character cloud, which holds a cat in Easy rounds
 * and a dragon in Boss rounds. Start reads the round type once, and most cat and dragon calls act
 * only for their own type. The moves count lives only in the text of textPivot/text: SetMoves and
 * AddMoves write it, and GetCountMoves parses it back. Rotation events place the moves panel and
 * the cloud that fits the orientation. CheckLifeDragon lowers the dragon's life and redraws the
 * bar and percentage.
 */
using UnityEngine;

public class HudMoves : MonoBehaviour {

    private GameObject hudmoveslandscape;
    private GameObject hudmovesportrait;
	private GameObject textpivot;

    private GameObject cloud_character_portrait;
    private GameObject cloud_character_landscape;
	private GameObject cat;
    private GameObject dragon;
    private GameObject dragon_life_portrait;
    private GameObject dragon_life_landscape;
    private GameObject dragon_life_perc_portrait;
    private GameObject dragon_life_perc_landscape;


    /// <summary>
    /// Read once in Start and used as the gate for cat-only and boss-only calls.
    /// </summary>
    private RoundType typround;
	
	void OnEnable() {
		InterfaceController.OnRotateSecond += setPosition;
	}
	
	void OnDisable() {
		InterfaceController.OnRotateSecond -= setPosition;
	}
	
	// Use this for initialization
	void Start () {
        hudmoveslandscape = Base.getChildObjectByName(this.gameObject, "hud_moves_landscape");
        hudmovesportrait = Base.getChildObjectByName(this.gameObject, "hud_moves_portrait");
        textpivot = Base.getChildObjectByName(this.gameObject, "textPivot");

        //round hud
        cloud_character_portrait = Base.getChildObjectByName(this.gameObject, "hud_cloud_character_portrait");
        cloud_character_landscape = Base.getChildObjectByName(this.gameObject, "hud_cloud_character_landscape");
        cat = Base.getChildObjectByName(this.gameObject, "cat");
        dragon = Base.getChildObjectByName(this.gameObject, "dragon");

        dragon_life_portrait = Base.getChildObjectByName(cloud_character_portrait, "boss_life");
        dragon_life_landscape = Base.getChildObjectByName(cloud_character_landscape, "boss_life");
        
        dragon_life_perc_portrait = Base.getChildObjectByName(cloud_character_portrait, "boss_life_text");
        dragon_life_perc_landscape = Base.getChildObjectByName(cloud_character_landscape, "boss_life_text");

        //cat or dragon
        typround = Base.currentRound().typround;
        // Boss rounds swap both clouds to the boss sprite; Easy rounds blank both life percentage
        // texts.
        if (typround == RoundType.Boss) {
            Base.getChildObjectByName(cloud_character_portrait, "cloud").GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu03","hud_cloud_boss");   
            Base.getChildObjectByName(cloud_character_landscape, "cloud").GetComponent<SpriteRenderer>().sprite = Base.getSpriteFromAtlas("atlas_menu03","hud_cloud_boss");   
        }
        if (typround == RoundType.Easy) {
            dragon_life_perc_portrait.GetComponent<TextMesh>().text = string.Empty;
            dragon_life_perc_landscape.GetComponent<TextMesh>().text = string.Empty; 
        }
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void setPosition(){
		hudmovesportrait.transform.position = Base.objPositionCam(this.gameObject, 0, 100);

        // The cloud for the other orientation is parked at fixed world coordinates rather than
        // hidden, and the cat and dragon follow the active cloud.
        if (Base.ScreenOrient() == GameOrient.Landscape){
            cloud_character_portrait.transform.position = new Vector3(50, 0, this.gameObject.transform.position.z);
            cloud_character_landscape.transform.position = Base.objPositionCam(this.gameObject, 0, 40);
            cat.transform.position = Base.getChildObjectByName(cloud_character_landscape, "cloud").transform.position;
            dragon.transform.position = Base.getChildObjectByName(cloud_character_landscape, "cloud").transform.position;
        }else{
            cloud_character_landscape.transform.position = new Vector3(50, 0, this.gameObject.transform.position.z);
            cloud_character_portrait.transform.position = Base.objPositionCam(this.gameObject, 50, 100);
            cat.transform.position = Base.getChildObjectByName(cloud_character_portrait, "cloud").transform.position;
            dragon.transform.position = Base.getChildObjectByName(cloud_character_portrait, "cloud").transform.position;
        }
	}
    /// <summary>
    /// Returns the active cloud's position, chosen by the same orientation test as setPosition.
    /// </summary>
    public Vector3 CharacterPosition() {
        Vector3 pos = new Vector3(0,0,0);
        if (Base.ScreenOrient() == GameOrient.Landscape) {
            pos = Base.getChildObjectByName(cloud_character_landscape, "cloud").transform.position;
        } else {
            pos = Base.getChildObjectByName(cloud_character_portrait, "cloud").transform.position;
        }
        return pos;
    }

	/// <summary>
	/// Writes the round's starting moves into the text counter, then lets the cat check its state
	/// (Easy rounds) or creates the dragon (Boss rounds).
	/// </summary>
	public void SetMoves(){
		Round round = Base.gameController().curRound.GetComponent<Round>();
        Base.getChildObjectByName(textpivot, "text").GetComponent<TextMesh>().text = round.moves.ToString();
        CheckStateCat();
        CreateDragon();
	}

    public void CheckStateCat() {
        if (typround == RoundType.Easy) {
            cat.GetComponent<CharacterCatCloud>().CheckState();
        }
    }
    public void DeleteCat() {
        if (typround == RoundType.Easy) {
            cat.GetComponent<CharacterCatCloud>().DeleteCat();
        }
    }
    public void CreateDragon() {
        if (typround == RoundType.Boss) {
            dragon.GetComponent<CharacterDragonCloud>().CreateDragon();
        }
    }
    public void CheckStateDragon() {
        if (typround == RoundType.Boss) {
            dragon.GetComponent<CharacterDragonCloud>().CheckState(false);
        }
    }
    /// <summary>
    /// Subtracts countdiff from the dragon's current life and writes it back before scaling the
    /// bars. For example, lifeCount 40, lifeCur 30 and countdiff 5 leave 25, giving a bar x scale
    /// of 0.625 and the text 62%.
    /// </summary>
    public void CheckLifeDragon(int countdiff) {
        if (typround == RoundType.Boss) {
            dragon.GetComponent<CharacterDragonCloud>().DragonSurprise();
            dragon.GetComponent<CharacterDragonCloud>().AddLifeDiffCount(countdiff);
            
            int lifecount = dragon.GetComponent<CharacterDragonCloud>().lifeCount;
            int lifecur = dragon.GetComponent<CharacterDragonCloud>().lifeCur-countdiff;
            dragon.GetComponent<CharacterDragonCloud>().lifeCur = lifecur;
            dragon.GetComponent<CharacterDragonCloud>().CheckLifPerc();

            float lifeperc = lifecur * 1f / lifecount;
            dragon_life_portrait.transform.localScale = new Vector3(lifeperc, 1, 1);
            dragon_life_landscape.transform.localScale = new Vector3(lifeperc, 1, 1);
            int lifepercount = (int)(lifeperc * 100);
            // Only the text is clamped at 0%; the bar takes the raw fraction.
            lifepercount = lifepercount < 0 ? 0 : lifepercount;
            dragon_life_perc_portrait.GetComponent<TextMesh>().text = lifepercount + "%";
            dragon_life_perc_landscape.GetComponent<TextMesh>().text = lifepercount + "%";

        }
    }
    /// <summary>
    /// These three forward to the dragon without checking the round type.
    /// </summary>
    public void DragonHit() {
        dragon.GetComponent<CharacterDragonCloud>().DragonHit();
    }
    public void DragonHitEnd() {
        dragon.GetComponent<CharacterDragonCloud>().DragonHitEnd();
    }
    public void DragonSurpriseEnd() {
        dragon.GetComponent<CharacterDragonCloud>().DragonSurpriseEnd();
    }
    /// <summary>
    /// Done means the dragon component's own lifeperc is below 0.01, and reporting done also runs
    /// the dragon's final state check.
    /// </summary>
    public bool isDragonDone() {
        if (dragon.GetComponent<CharacterDragonCloud>().lifeperc < 0.01f) {
            CheckStateDragon();
            return true;
        }
        return false;
    }

	/// <summary>
	/// Clamps at zero, so 3 moves plus -5 shows 0. Only the displayed text changes, and that text
	/// is what GetCountMoves reads.
	/// </summary>
	public void AddMoves(int count){
		
		int curcount = GetCountMoves();		
		if((curcount+count)<=0) {
			curcount = 0;
		}else{
			curcount = curcount + count;
		}
		
		Base.getChildObjectByName(Base.getChildObjectByName(this.gameObject, "textPivot"), "text").GetComponent<TextMesh>().text = curcount.ToString();

        if (typround == RoundType.Easy) {
            cat.GetComponent<CharacterCatCloud>().CheckState();
        }
	}
	
	/// <summary>
	/// Empty or non-numeric text parses as 0, so IsMovesDone also reports true in that case.
	/// </summary>
	public int GetCountMoves(){
		string textmoves=string.Empty;
		int curcount= 0;
		textmoves = Base.getChildObjectByName(textpivot, "text").GetComponent<TextMesh>().text;	
		try {
			curcount = int.Parse(textmoves);
		} catch{
			curcount= 0;
		}
		return curcount;
	}
	
	public bool IsMovesDone(){
		if(GetCountMoves()==0){
			return true;
		}else{
			return false;
		}
	}

    public Vector3 GetPositionTextMoves() {
        return Base.getChildObjectByName(this.gameObject, "textPivot").transform.position;
    }
}
