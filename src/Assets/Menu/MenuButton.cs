using UnityEngine;

public class MenuButton : MonoBehaviour {
    public GameObject parentMenu;

    void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Sends this button's name to the parent menu's OnClickedEnd, so the parent can tell which
    /// button finished.
    /// </summary>
    void ClickAnimEnd() {
        parentMenu.SendMessage("OnClickedEnd", this.gameObject.name);
    }
}
