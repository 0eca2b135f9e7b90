using UnityEngine;

/// <summary>
/// Serializable, so Unity shows and saves these fields in the inspector.
/// </summary>
[System.Serializable]
public class Chest
{
	public int number;					// номер сундука
	public int startRound;				// о первого круга
	public GameObject mapObject;		// префаб сундука
}
