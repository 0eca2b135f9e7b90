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
		int num = SetGame.getEnergyCount ();
		textenergy.text = num.ToString ();
		if (num >= 5) {
			texttimer.text = "Full";
		} else {
			System.TimeSpan ts = DateTime.Now - DateTime.Parse (SetGame.getEnergyDate());
			int num2 = ts.Days * 24 + ts.Hours;
			int num3 = ts.Minutes;
			int num4 = ts.Seconds;
			int num5 = 0 - num2;
			int num6 = 59 - num3;
			int num7 = 59 - num4;

			if (num + num2 >= 5) {
				SetGame.setEnergyCount (5 - num);
				SetGame.setEnergyDate ();
			} else {
					if (num2 != 0) {
					SetGame.setEnergyCount (num2);
					SetGame.setEnergyDate ();
				}
			}
			
			string text;
			if (num5 < 10) {
				text = "0" + num5.ToString();
			} else {
				text = num5.ToString();
			}
			string text2;
			if (num6 < 10) {
				text2 = "0" + num6.ToString();
			} else {
				text2 = num6.ToString();
			}
			string text3;
			if (num7 < 10) {
				text3 = "0" + num7.ToString();
			} else {
				text3 = num7.ToString();
			}
			if (num5 >= 0 & num6 >= 0 & num7 >= 0) {
				texttimer.text = string.Concat(new string[]
				                               {
					text,
					":",
					text2,
					":",
					text3
				});
			}
			
			if (num5 == 0 & num6 == 0 & num7 == 0) {
				SetGame.setEnergyCount (1);
				SetGame.setEnergyDate ();
			}
		}
	}
}
