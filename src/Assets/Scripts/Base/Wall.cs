/*
 * Serializable wall linking two integer cells; wallcur is left out of serialization.
 */
using UnityEngine;

[System.Serializable]
public struct Wall
{
	public int cell1;
	public int cell2;
	public GameObject wall;
	[System.NonSerialized]
	public GameObject wallcur;
}
