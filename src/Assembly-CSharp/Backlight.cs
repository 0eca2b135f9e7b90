/// <summary>
/// Pairs a game cell number with the highlight GameObject shown for it.
/// </summary>
public class Backlight
{
	public int cell;					// игровая клетка
	public UnityEngine.GameObject backlight;		// Префаб подсветки
	
	public Backlight(int newcell, UnityEngine.GameObject newbacklight){
		cell = newcell;
		backlight = newbacklight;
	}
}
