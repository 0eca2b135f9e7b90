/*
 * Enumerates four texture identifiers with explicit values 0 through 3, fixing each integer.
 */
using UnityEngine;

public enum MyTextures {
	play = 0,
	t_share = 1,
	f_share = 2,
	b_share = 3
}
