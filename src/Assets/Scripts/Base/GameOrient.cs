/*
 * Serializable choice between Portrait (0) and Landscape (1) orientation.
 */
using UnityEngine;

[System.Serializable]
public enum GameOrient
{
	Portrait,
	Landscape
}
