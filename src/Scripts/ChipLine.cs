/*
 * A plain data component that holds a subtype number and a cell index and has no behaviour.
 */
using UnityEngine;

public class ChipLine : MonoBehaviour {

	public int subtypeChip;
	public int cellcur;
    
}
