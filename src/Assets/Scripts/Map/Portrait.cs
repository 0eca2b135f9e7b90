using UnityEngine;

// Портрет на карте (свой или друга)
public class Portrait
{
	public GameObject portrait;			// объект портрета на карте
	public int round;					// уровень, на котором стоит портрет
	public bool me;						// свой портрет
	
	/// <summary>
	/// The object is stored as given; null is not rejected.
	/// </summary>
	public Portrait(GameObject newportrait, int newround, bool newme){
		portrait = newportrait;
		round = newround;
		me = newme;
	}
}
