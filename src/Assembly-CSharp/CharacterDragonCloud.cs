/*
 * Drives a boss dragon shown as one swapped child prefab. CreateDragon seeds life and throw lists
 * from the current round, and CheckState picks which prefab (idle, stomp, stun, rage or hit) to
 * show from the life fraction and two countdowns. Other code feeds damage through AddLifeDiffCount
 * and lifeCur, and each CheckState(false) call then uses up one step of the stun and throw
 * countdowns. DragonHit flies a boss throw's chips onto random bonus cells and restarts the throw
 * countdown. DragonSurprise interrupts with a surprise cloud, and DragonSurpriseEnd re-evaluates
 * with backstate set, which mutes sounds and leaves the counters untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CharacterDragonCloud : MonoBehaviour {

    /// <summary>
    /// Number of CheckState(false) calls that keep the stun cloud up after a big burst of damage.
    /// </summary>
    private const int StunCount = 3;
    /// <summary>
    /// Countdown of CheckState(false) calls before rage (at 1) and hit (at 0); CreateDragon and
    /// DragonHit reset it.
    /// </summary>
    private const int ThrowCount = 4;

	public GameObject dragon_idle;
	public GameObject dragon_stomp;
	public GameObject dragon_stun;
	public GameObject dragon_hit;
	public GameObject dragon_rage;
	public GameObject dragon_surprise;

	public GameObject blast_particle;

    /// <summary>
    /// The single tracked dragon child; its instance name tells which state is showing.
    /// </summary>
    private GameObject dragon_cur;
    private Round currentRound;
    private HudMoves hudmoves;
    private HudTarget hudtarget;

    [NonSerialized]
    public int lifeCount;
    [NonSerialized]
    public int lifeCur;
    [NonSerialized]
    public int lifeDiffCount;

    private int stunCount;
    private int throwCount;

    private Vector3 dragonpos;
    /// <summary>
    /// State name saved when a surprise starts, so DragonSurpriseEnd can bring rage back.
    /// </summary>
    private string dragon_before_surprise_str;
    private GameObject dragon_before_surprise;

    public float lifeperc;

    /// <summary>
    /// Local copies of the round's throws: scripted ones are consumed in order, random ones are
    /// reused.
    /// </summary>
    private List<BossThrow> bossthrowsset = new List<BossThrow>();
    private List<BossThrow> bossthrowsrand = new List<BossThrow>();
    /// <summary>
    /// Cells picked during the latest DragonHit; the transporter callbacks index into it by chip
    /// number.
    /// </summary>
    private List<int> cells = new List<int>();
	
	// Use this for initialization
	void Start () {
        currentRound = Base.currentRound();
        hudmoves = Base.hudMoves();
        hudtarget = Base.hudTarget();
	}

    public void CreateDragon()
    {
        // Boss life is the HUD target's task difference count, so lifeperc starts at 1.
        lifeCount = hudtarget.GetTasksCountDiff();
        lifeCur = lifeCount;

        throwCount = ThrowCount;

        if (!CurStateDragon("dragon_idle"))
        {
            CreateDragonCloud(dragon_idle);
        }

        // Copied so DragonHit can remove scripted throws without touching the round's own lists.
        foreach (BossThrow bt in currentRound.bossThrowsSet)
        {
            bossthrowsset.Add(bt);
        }
        foreach (BossThrow bt in currentRound.bossThrowsRand)
        {
            bossthrowsrand.Add(bt);
        }
    }

	public void CheckLifPerc()
	{
		// Float multiply avoids integer division: 5 of 20 left gives 0.25, which falls in the
		// stomp band.
		lifeperc = lifeCur * 1.0f / lifeCount;
	}

	public void CheckState(bool backstate)
	{
		CheckLifPerc();

        // A burst above 10% of full life restarts the stun; with 20 life, 3 damage gives 0.15 and
        // stuns, 2 gives 0.1 and does not.
        if (lifeDiffCount * 1.0f / lifeCount > 0.1f)
        {
            stunCount = StunCount;
            throwCount = ThrowCount;
        }

        if (stunCount != 0)
        {
            if (!CurStateDragon("dragon_stun"))
            {
                CreateDragonCloud(dragon_stun);
            }
        }
        else
        {
            // Rage and hit apply only while throws remain; with none left the dragon falls through
            // to the life-based states.
            if ((throwCount == 1) && ((bossthrowsset.Count > 0) || (bossthrowsrand.Count > 0)))
            {
                if (!CurStateDragon("dragon_rage"))
                {
                    if (!backstate)
                    {
                        Base.playSound(GameObject.Find("sound_bossrage"));
                    }
                    CreateDragonCloud(dragon_rage);
                }
            }
            else if (throwCount == 0 && ((bossthrowsset.Count > 0) || (bossthrowsrand.Count > 0)))
            {
                // After a surprise the hit is not replayed; rage returns only if it was showing
                // before, otherwise the current cloud stays.
                if (backstate)
                {
                    if (!CurStateDragon("dragon_rage"))
                    {
                        if (dragon_before_surprise_str == "dragon_rage")
                        {
                            CreateDragonCloud(dragon_rage);
                        }
                    }
                }
                else
                {
                    if (!CurStateDragon("dragon_hit"))
                    {
                        CreateDragonCloud(dragon_hit);
                        Base.playSound(GameObject.Find("sound_bosshit"));
                    }
                }
            }
            else if (lifeperc <= 0.33f && lifeperc >= 0.01f)
            {
                if (!CurStateDragon("dragon_stomp"))
                {
                    if (!backstate)
                    {
                        Base.playSound(GameObject.Find("sound_bossstomp"));
                    }
                    CreateDragonCloud(dragon_stomp);
                }
            }
            else
            {
                if (lifeperc < 0.01f)
                {
                    if (!CurStateDragon("dragon_stun"))
                    {
                        CreateDragonCloud(dragon_stun);
                    }
                }
                else
                {
                    if (!CurStateDragon("dragon_idle"))
                    {
                        CreateDragonCloud(dragon_idle);
                    }
                }
            }
        }

        // Only real turns consume counters. Trace: stunCount 3 shows stun for three calls; the
        // third drops it to 0 and throwCount from 4 to 3, so two calls follow on life-based
        // states, then rage at 1, then hit at 0.
        if (!backstate)
        {
            lifeDiffCount = 0;
            if (stunCount > 0)
            {
                --stunCount;
            }
            if (stunCount == 0 &&  ((bossthrowsset.Count > 0) || (bossthrowsrand.Count > 0)))
            {
                --throwCount;
            }
        }
	}

    public void AddLifeDiffCount(int count)
    {
        lifeDiffCount += count;
    }

    /// <summary>
    /// Takes the next scripted throw or, once none are left, a random one that stays in its list,
    /// then flies each chip from the character's HUD position to its own bonus cell.
    /// </summary>
    public void DragonHit()
    {
        BossThrow bossthrow;
        if (bossthrowsset.Count > 0)
        {
            bossthrow = bossthrowsset[0];
            bossthrowsset.RemoveAt(0);
        }
        else
        {
            int ind = UnityEngine.Random.Range(0, bossthrowsrand.Count);
            bossthrow = bossthrowsrand[ind];
        }

        int cell = -1;
        cells.Clear();

        for (int i = 0; i < bossthrow.chips.Length; ++i)
        {
            GameObject chipprefab = bossthrow.chips[i];

            // A chip is skipped when no free bonus cell exists.
            if (Base.currentRound().ExistFreeCellBonus())
            {
                cell = currentRound.RandomCellBonus();
                // Rerolls until the cell differs from those already taken by earlier chips of this
                // throw.
                while (cells.Contains(cell))
                {
                    cell = currentRound.RandomCellBonus();
                }
                cells.Add(cell);

                float xpos = currentRound.CellWorldPosX(cell);
                float ypos = currentRound.CellWorldPosY(cell);
                float zpos = 0;
                int curLayer = 0;
                // Hard chips land in layer 1 at z layer 2 and all others in layer 2 at z layer 3;
                // in flight they sit at z layer 4.
                if (chipprefab.GetComponent<ChipBehaviour>().typeChip == TypeChip.ChipHard)
                {
                    zpos = Base.zLayer(2);
                    curLayer = 1;
                }
                else
                {
                    zpos = Base.zLayer(3);
                    curLayer = 2;
                }

                Vector3 start = hudmoves.CharacterPosition();
                Vector3 current = new Vector3(start.x, start.y, Base.zLayer(4));

                GameObject transporter = Instantiate(Base.gameController().transporter, current, Quaternion.identity) as GameObject;
                GameObject chip = Instantiate(chipprefab, current, Quaternion.identity) as GameObject;

                chip.transform.parent = transporter.transform;
                // Index and layer are stored on the transporter for the arrival callback to read.
                transporter.GetComponent<Transporter>().param1 = i;
                transporter.GetComponent<Transporter>().param2 = curLayer;
                transporter.GetComponent<Transporter>().MoveTo(new Vector3(xpos, ypos, zpos),
                delegate ()
                {
                    int index = transporter.GetComponent<Transporter>().param1;
                    int layer = transporter.GetComponent<Transporter>().param2;
                    // On arrival the chip leaves the transporter, takes the cell's layer slot and
                    // moves to that layer's depth; only a layer 1 occupant is destroyed first.
                    chip.transform.parent = currentRound.transform;
                    GameObject objtodstr = currentRound.cells[cells[index]].curObjLayers[layer];
                    if (layer == 1 && objtodstr != null)
                    {
                        Destroy(objtodstr);
                    }
                    currentRound.cells[cells[index]].curObjLayers[layer] = chip;
                    chip.transform.position = new Vector3(chip.transform.position.x, chip.transform.position.y, Base.zLayer(layer + 1));
                });
            }
        }

        // Restarts the countdown so the next rage and hit come after a full cycle.
        throwCount = ThrowCount;
    }

    public void DragonHitEnd()
    {
        CheckState(false);
    }

    public void DragonSurprise()
    {
        // Skipped while already surprised or stunned, so a stun is not interrupted and the saved
        // state is never surprise itself.
        if (!CurStateDragon("dragon_surprise") && !CurStateDragon("dragon_stun"))
        {
            dragon_before_surprise_str = CurStateDragonStr();
            Base.playSound(GameObject.Find("sound_bossbawl"));
            CreateDragonCloud(dragon_surprise);
        }
    }

    public void DragonSurpriseEnd()
    {
        CheckState(true);
    }

    bool CurStateDragon(string state)
    {
        // Substring match ignores the "(Clone)" suffix Unity adds to instantiated names, and a
        // destroyed dragon compares equal to null, so it matches nothing.
        if (dragon_cur != null && dragon_cur.name.Contains(state))
        {
            return true;
        }
        return false;
    }

    string CurStateDragonStr()
    {
        if (dragon_cur != null)
        {
            if (dragon_cur.name.Contains("dragon_idle"))
            {
                return "dragon_idle";
            }
            if (dragon_cur.name.Contains("dragon_stomp"))
            {
                return "dragon_stomp";
            }
            if (dragon_cur.name.Contains("dragon_stun"))
            {
                return "dragon_stun";
            }
            if (dragon_cur.name.Contains("dragon_rage"))
            {
                return "dragon_rage";
            }
            if (dragon_cur.name.Contains("dragon_hit"))
            {
                return "dragon_hit";
            }
            if (dragon_cur.name.Contains("dragon_surprise"))
            {
                return "dragon_surprise";
            }
        }
        // Empty when there is no dragon or its name matches no known state.
        return string.Empty;
    }

    void CreateDragonCloud(GameObject dragonprefab)
    {
        // The old cloud is destroyed before the new one is parented under this object at its
        // position.
        DeleteDragon();
        dragon_cur = Instantiate(dragonprefab, gameObject.transform.position, Quaternion.identity) as GameObject;
		dragon_cur.transform.parent = gameObject.transform;
    }

    public void DeleteDragon()
    {
        // dragon_cur is not cleared here; once Unity destroys the object the reference compares
        // equal to null.
        if (dragon_cur != null)
        {
            Destroy(dragon_cur);
        }
    }
}
