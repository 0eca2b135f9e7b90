/*
 * Ordered sub-phase steps from None (0) through Start and three steps to End (5).
 */
using UnityEngine;

public enum SubPhases
{
	None,
	Start,
	Step1,
	Step2,
	Step3,
	End
}
