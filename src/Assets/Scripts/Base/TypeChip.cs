/*
 * Chip kinds valued in order from 0; None comes after the others and ChipNormal aliases
 * ChipSimple.
 */
using UnityEngine;

[System.Serializable]
public enum TypeChip
{
	ChipSimple,
	ChipHard,
	ChipCannon,
	ChipIce,
	ChipWrap,
	ChipBullet,
	ChipWall,
	ChipCross,
	ChipPlus,
	ChipRainbow,
	ChipScores,
	ChipWood,
	ChipCrystal,
	ChipBomb,
	ChipVDin,
	ChipHDin,
	ChipSplashDin,
	ChipSandwich,
	ChipBamboo,
	ChipStone,
	ChipBottle,
	None,
	ChipNormal = ChipSimple
}
