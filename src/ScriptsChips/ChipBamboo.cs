/*
 * Handles a bamboo chip's removal. DeleteChip holds the round's animation delay, puts the optional
 * successor chip into layer 0 of its cell, hides its own sprite, spawns the optional exit effect
 * and adds 1000 score. After 0.2 seconds DestroyChip releases the delay and destroys the chip.
 */
using UnityEngine;

public class ChipBamboo : ChipBehaviour {

    public GameObject chipnext;

    private Round currentRound;

    public GameObject chipexit;

    // Use this for initialization
    void Start()
    {
        currentRound = Base.currentRound();
    }

    public override void DeleteChip(GameObject obj)
    {
        AddDelay();
        // The cell comes from the chip's world position, so the successor takes the same slot.
        int cell = currentRound.CellXY(gameObject.transform.position);
        if (chipnext != null)
        {
            currentRound.cells[cell].curObjLayers[0] = Instantiate(chipnext, gameObject.transform.position, Quaternion.identity) as GameObject;
            currentRound.cells[cell].curObjLayers[0].transform.parent = gameObject.transform.parent;
        }

        Vector3 pos = new Vector3(currentRound.CellX(cell), currentRound.CellY(cell), Base.zLayer(1) + 0.05f);

        Base.getChildObjectByName(gameObject, "sprite").GetComponent<SpriteRenderer>().renderer.enabled = false;

        if (chipexit != null)
        {
            Instantiate(chipexit, pos, Quaternion.identity);
        }

        Base.hudTarget().AddScore(1000);
        Invoke("DestroyChip", 0.2f);
    }

    public void DestroyChip()
    {
        RemoveDelay();
        Destroy(gameObject);
    }

    public void AddDelay()
    {
        // currentRound is fetched lazily because this can run before Start has set it.
        if (currentRound == null)
        {
            currentRound = Base.currentRound();
        }
        // The Contains check keeps a single entry per chip.
        if (!currentRound.animdelay.Contains(gameObject))
        {
            currentRound.animdelay.Add(gameObject);
        }
    }

    public void RemoveDelay()
    {
        if (currentRound == null)
        {
            currentRound = Base.currentRound();
        }
        currentRound.animdelay.Remove(gameObject);
    }
}
