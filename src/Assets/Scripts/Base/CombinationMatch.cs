/*
 * Collects the cell indices of a match; lookups are a linear list search.
 */
using System.Collections.Generic;

public class CombinationMatch
{
	public List<int> cells = new List<int>();
	
	public void AddToCells(int cell)
	{
		cells.Add(cell);
	}
	
	public bool ComboCellContains(int cell)
	{
		return cells.Contains(cell);
	}
}
