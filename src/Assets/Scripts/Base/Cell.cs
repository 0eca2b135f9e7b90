/*
 * Holds one board cell: serialized state, in/out flags and three layer prefabs, plus runtime-only
 * layer objects, field, position and grid index.
 */
using UnityEngine;

[System.Serializable]
public class Cell
{
	public enum fieldEnum {Normal, Block, Clear}
	
	public fieldEnum stateCell;
	public bool empty;
	public bool cellIn;
	public bool cellOut;
	public GameObject[] setObjLayers = new GameObject[3];
	/// <summary>
	/// ChipSimple reads index 0 as the bonus, 1 as the chip and 2 as the ice.
	/// </summary>
	[System.NonSerialized]
	public GameObject[] curObjLayers = new GameObject[3];
	[System.NonSerialized]
	public GameObject field;
	[System.NonSerialized]
	public float cellx;
	[System.NonSerialized]
	public float celly;
	[System.NonSerialized]
	public int row;
	[System.NonSerialized]
	public int column;
}
