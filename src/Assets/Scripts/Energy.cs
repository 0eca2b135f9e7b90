/*
 * Refreshes an energy counter and its refill timer once a second from values kept by SetGame, and
 * adds energy for the whole hours passed since the stored date.
 */
using System;
using UnityEngine;

public class Energy : MonoBehaviour
{
	GameObject en_text;
	TextMesh textenergy;
	GameObject en_timer;
	TextMesh texttimer;

	void Start()
	{
		en_text = GameObject.Find ("textEnergy");
		textenergy = (en_text.GetComponent (typeof(TextMesh)) as TextMesh);
		
		en_timer = GameObject.Find ("textTimerEnergy");
		texttimer = (en_timer.GetComponent (typeof(TextMesh)) as TextMesh);
		
		InvokeRepeating ("setEnergyText", 0.0f, 1f);
	}
	
	void setEnergyText ()
	{
		int count = SetGame.getEnergyCount ();
		textenergy.text = count.ToString ();
		// At 5 or more the timer shows Full, and no refill is computed.
		if (count >= 5) {
			texttimer.text = "Full";
		} else {
			System.TimeSpan ts = DateTime.Now - DateTime.Parse (SetGame.getEnergyDate());
			// Whole days count as hours: 1 day and 2 hours gives 26.
			int hours = ts.Days * 24 + ts.Hours;
			int minutes = ts.Minutes;
			int seconds = ts.Seconds;
			// hoursLeft is 0 within the first hour and negative after it, so the countdown shows
			// only the rest of the current hour; 12 min 30 s elapsed shows 00:47:29.
			int hoursLeft = 0 - hours;
			int minutesLeft = 59 - minutes;
			int secondsLeft = 59 - seconds;

			// Passes 5 - count when the elapsed hours would reach the cap, otherwise the hour
			// count, and restarts the date so those hours are not counted again.
			if (count + hours >= 5) {
				SetGame.setEnergyCount (5 - count);
				SetGame.setEnergyDate ();
			} else {
					if (hours != 0) {
					SetGame.setEnergyCount (hours);
					SetGame.setEnergyDate ();
				}
			}
			
			string hoursText;
			if (hoursLeft < 10) {
				hoursText = "0" + hoursLeft.ToString();
			} else {
				hoursText = hoursLeft.ToString();
			}
			string minutesText;
			if (minutesLeft < 10) {
				minutesText = "0" + minutesLeft.ToString();
			} else {
				minutesText = minutesLeft.ToString();
			}
			string secondsText;
			if (secondsLeft < 10) {
				secondsText = "0" + secondsLeft.ToString();
			} else {
				secondsText = secondsLeft.ToString();
			}
			if (hoursLeft >= 0 & minutesLeft >= 0 & secondsLeft >= 0) {
				texttimer.text = string.Concat(new string[]
				                               {
					hoursText,
					":",
					minutesText,
					":",
					secondsText
				});
			}
			
			// At 59 min 59 s elapsed the countdown reaches zero and one more unit is granted.
			if (hoursLeft == 0 & minutesLeft == 0 & secondsLeft == 0) {
				SetGame.setEnergyCount (1);
				SetGame.setEnergyDate ();
			}
		}
	}
}
