using System;

// фишка в клетке cell с порядком падения moveOrder; сортировка по убыванию порядка
public class ChipFloatDesc : IComparable<ChipFloatDesc>
{
	public int cell;
	public int moveOrder;
	
	public ChipFloatDesc(int cell, int moveOrder)
	{
		this.cell = cell;
		this.moveOrder = moveOrder;
	}
	
	public int CompareTo(ChipFloatDesc other)
	{
		return other.moveOrder.CompareTo(moveOrder);
	}
}
