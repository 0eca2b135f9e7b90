// Stands in for the Pushwoosh Android Unity plug-in (PushNotificationsAndroid, a component on "PushController").
// The local notifications the game schedules are kept in PushNotificationsAndroid.Scheduled (the phone's list,
// shared by every scene) and printed; clearLocalNotifications empties it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
	public class Notification
	{
		public int id;
		public string message;
		public int seconds;
		public DateTime due;
		public override string ToString() { return "#" + id + " \"" + message + "\" in " + seconds + " s (" + due + ")"; }
	}

	public static readonly List<Notification> Scheduled = new List<Notification>();
	static int lastId;

	public void clearLocalNotifications()
	{
		Scheduled.Clear();
		Debug.Log("[Push] local notifications cleared");
	}

	public int scheduleLocalNotification(string message, int seconds)
	{
		var n = new Notification { id = ++lastId, message = message, seconds = seconds, due = DateTime.Now.AddSeconds(seconds) };
		Scheduled.Add(n);
		Debug.Log("[Push] scheduled " + n);
		return n.id;
	}
}
