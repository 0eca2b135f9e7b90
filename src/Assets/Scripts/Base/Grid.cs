/*
 * Serializable struct holding three integers, one for each star level.
 */
using UnityEngine;

[System.Serializable]
public struct Grid
{
	public int star1;
	public int star2;
	public int star3;
}
