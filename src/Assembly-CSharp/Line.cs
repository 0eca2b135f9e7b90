/// <summary>
/// Pairs a board cell index with its line object.
/// </summary>
public class Line
{
	public int cell;					// игровая клетка
	public UnityEngine.GameObject line;		// Префаб линии
	
	public Line(int newcell, UnityEngine.GameObject newline){
		cell = newcell;
		line = newline;
	}
}
