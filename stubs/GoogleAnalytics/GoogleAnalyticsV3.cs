// Stands in for the Google Analytics v3 Unity plug-in (GoogleAnalyticsV3, a component on "AnalyticsController/GAv3").
// Nothing is sent anywhere: each event is kept in GoogleAnalyticsV3.Logged (readable by tests and the player) and printed.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public class LoggedEvent
	{
		public string category, action, label;
		public long value;
		public override string ToString() { return category + "/" + action + "/" + label + "/" + value; }
	}

	public static readonly List<LoggedEvent> Logged = new List<LoggedEvent>();

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		var e = new LoggedEvent { category = eventCategory, action = eventAction, label = eventLabel, value = value };
		Logged.Add(e);
		Debug.Log("[Analytics] event " + e);
	}
}
