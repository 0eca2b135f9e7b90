/*
 * Groups the cells of one match with a count of simple chips.
 */
using System.Collections.Generic;

public class Combination
{
	public int countcombochipsSimple;
	public List<int> cells = new List<int>();
	
	public bool ComboCellContains(int cell)
	{
		return cells.Contains(cell);
	}
}
