/*
 * Enumerates four units with explicit values 0 through 3, fixing each member's integer.
 */
using UnityEngine;

public enum IngredientUnit {
	Spoon = 0,
	Cup = 1,
	Bowl = 2,
	Piece = 3
}
