/*
 * Serializable pairing of a task game object with an integer count.
 */
using UnityEngine;

[System.Serializable]
public struct Tasks
{
	public GameObject task;
	public int count;
}
