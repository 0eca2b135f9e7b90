/*
 * Shows the player's coin balance on the map. Start requests the count once from DataController,
 * and the callback writes it into the textCoins object. Touching an object tagged b_map_plus_coins
 * opens the store, with no phase test.
 */
using UnityEngine;

public class HudMapCoins : MonoBehaviour {


    DataController datacontroller;

    // Use this for initialization
	void Start ()
    {
        datacontroller = GameObject.Find("DataController").GetComponent<DataController>();
        checkCoins();
	}

	void Update () {
		if(BaseController.touchEventBeganByTag("b_map_plus_coins")){	
            Base.sendMessageToObject("InterfaceController","OpenStore");
		
		}
	}
    private void checkCoins()
    {
        datacontroller.GetCoinsCount(this.GetCoinsCountCallback);
    }
	/// <summary>
	/// Runs whenever DataController answers; the text is not refreshed again after Start.
	/// </summary>
	void GetCoinsCountCallback(DataResult sdata)
    {
        GameObject go = GameObject.Find("textCoins");
        TextMesh tm = go.GetComponent(typeof(TextMesh)) as TextMesh;
        tm.text = sdata.coins_count.ToString();
    }
}
