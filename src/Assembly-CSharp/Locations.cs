/*
 * Location holds inspector-set data for a map location: its round range, unlock time and prefab.
 * LocationData is the per-location record kept in the Locations list, which XmlSerializer writes
 * under a Locations root.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class Location
{
	public int number;					// номер локации
	public int startRound;				// о первого круга
	public int endRound;					// до последнего круга
	public int hoursUnlock;				// открыт от (часы)
	public int minutesUnlock;			// открыт от (минуты)
	public GameObject mapObject;		// префаб локации
}

public class LocationData
{
	public int num;
	public string active;
	public string dateopen;
	public string key1;
	public string key2;
	public string key3;

	/// <summary>
	/// This parameterless constructor lets XmlSerializer create records while reading.
	/// </summary>
	public LocationData ()
	{
	}
	
	public LocationData (int newnum, string newopen, string newdateopen, string newkey1, string newkey2, string newkey3)
	{
		num = newnum;
		active = newopen;
		dateopen = newdateopen;
		key1 = newkey1;
		key2 = newkey2;
		key3 = newkey3;
	}
}
[XmlRootAttribute("Locations")]
public class Locations
{
	public List<LocationData> locationsData = new List<LocationData>();

	public Locations ()
	{
	}

}
