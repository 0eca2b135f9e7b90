/*
 * Serializable struct holding an array of chip game objects for a boss throw.
 */
using UnityEngine;

[System.Serializable]
public struct BossThrow
{
	public GameObject []chips;
}
