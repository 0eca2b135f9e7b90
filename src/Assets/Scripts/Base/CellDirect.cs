/*
 * Lists eight directions, four straight and four diagonal; CellTop shares CellUp's value.
 */
using UnityEngine;

public enum CellDirect
{
	CellUp,
	CellDown,
	CellLeft,
	CellRight,
	CellUpLeft,
	CellUpRight,
	CellDownLeft,
	CellDownRight,
	CellTop = CellUp
}
