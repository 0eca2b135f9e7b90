/*
 * Shows the energy count and the countdown to the next refill on the map, refreshed on every
 * OnEverySecond event. InitEnergy asks DataController for the stored energy and clears isInit
 * until the answer arrives, and while isInit is false nothing on screen changes. Display and
 * timing read the global Base.count_energy and Base.date_energy. Each SetEnergyCount request ends
 * by calling InitEnergy again.
 */
using UnityEngine;

public class HudMapEnergy : MonoBehaviour {

    private TextMesh textenergy;
    private TextMesh texttimer;
    private DataController datacontroller;

    public int countEnergy;
    public string dateEnergy;

    bool isInit;

    void OnEnable() {
        InterfaceController.OnEverySecond += CheckEnergyState;
    }

    void OnDisable() {
        InterfaceController.OnEverySecond -= CheckEnergyState;
    }
	
	// Use this for initialization
	void Start () {
	    datacontroller = GameObject.Find("DataController").GetComponent<DataController>();
        textenergy = GameObject.Find("textEnergy").GetComponent(typeof(TextMesh)) as TextMesh;
        texttimer = GameObject.Find("textTimerEnergy").GetComponent(typeof(TextMesh)) as TextMesh;
        InitEnergy();
	}
	
	// Update is called once per frame
	void Update () {
		if(BaseController.touchEventBeganByTag("b_map_plus_lives")){
            // The plus button opens the energy offer only in the WaitUser phase and while energy
            // is below the maximum of 5.
            if (Base.GamePhase == Phases.WaitUser && Base.count_energy < 5) {
                Base.sendMessageToObject("InterfaceController", "OpenEnergyPlus");
            }
		}
	}

    /// <summary>
    /// Elapsed time since Base.date_energy gives both the refill count (whole 15-minute blocks) and
    /// the countdown of 14 minus minutes and 59 minus seconds. For example, 3 min 20 s elapsed
    /// shows 11:39, and 20 minutes elapsed requests 1 energy.
    /// </summary>
    void CheckEnergyState()
    {
        if (isInit)
        {
            textenergy.text = Base.count_energy.ToString();
            if (Base.count_energy >= 5)
            {
                texttimer.text = "Full";
            }
            else
            {
                System.TimeSpan timediff = System.DateTime.Now - System.DateTime.Parse(Base.date_energy);

                int hours = timediff.Days * 24 + timediff.Hours;
                int minutes = timediff.Minutes;
                int seconds = timediff.Seconds;

                int minutestotal = timediff.Days * 24 * 60 + timediff.Hours * 60 + timediff.Minutes;
                int addenergy = minutestotal / 15;

                // Negating the whole hours means the timer text updates only when less than an
                // hour has passed.
                int showhours = 0 - hours;
                int showminutes = 14 - minutes;
                int showseconds = 59 - seconds;

                //add energy
                if (addenergy != 0)
                {
                    datacontroller.SetEnergyCount(addenergy, SetEnergyCountCallback);
                }

                string textminutes;
                if (showminutes < 10)
                {
                    textminutes = "0" + showminutes.ToString();
                }
                else
                {
                    textminutes = showminutes.ToString();
                }

                string textseconds;
                if (showseconds < 10)
                {
                    textseconds = "0" + showseconds.ToString();
                }
                else
                {
                    textseconds = showseconds.ToString();
                }
                // Once 15 or more minutes have passed, showminutes goes negative and the previous
                // text stays.
                if (showhours >= 0 & showminutes >= 0 & showseconds >= 0)
                {
                    texttimer.text = textminutes + ":" + textseconds;
                }
                // At exactly 14 min 59 s elapsed the countdown reads 00:00, which requests one
                // more energy.
                if (showhours == 0 & showminutes == 0 & showseconds == 0)
                {
                    datacontroller.SetEnergyCount(1, SetEnergyCountCallback);
                }
            }
        }

    }

    void InitEnergy () {
        isInit = false;
        datacontroller.GetEnergyCount(InitCallback);
	}

    /// <summary>
    /// Stores the returned values in the public fields and enables the per-second display.
    /// </summary>
    void InitCallback(DataResult sdata) {
        countEnergy = sdata.energy_count;
        dateEnergy = sdata.energy_date;
        isInit = true;
    }

    void SetEnergyCountCallback(DataResult sdata) {
        InitEnergy();
    }


}
