/*
 * Serializable choice of Vertical, Horisontal or TwoDimensions, valued 0 to 2.
 */
using UnityEngine;

[System.Serializable]
public enum mapDirect{Vertical, Horisontal, TwoDimensions}
