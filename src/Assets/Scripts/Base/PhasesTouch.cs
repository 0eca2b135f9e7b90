/*
 * Three touch phases, with Ended at 1 and Moved at 2.
 */
using UnityEngine;

public enum PhasesTouch
{
	Began,
	Ended,
	Moved
}
