using UnityEngine;

public class MenuRateUs : MonoBehaviour {
	
	private Phases prevPhase;
	
	void OnEnable () {
		InterfaceController.OnRotateSecond += SetOrientScreen;
	}
	void OnDisable () {
		InterfaceController.OnRotateSecond -= SetOrientScreen;
	}
	
	private void SetOrientScreen() {
		Base.SetMenuOrientScreen(gameObject);
	}
	
	
	void Start () {
		SetOrientScreen();
		prevPhase = Base.GamePhase;
		Base.GamePhase = Phases.MenuRateus;
	}
	
	
	void Update () {
		if (BaseController.touchEventBeganByObject(gameObject, "b_close")) {
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
		
		if (BaseController.touchEventBeganByObject(gameObject, "b_rateus")) {			
			string adv_url = Base.dataController().getAdvUrl(Base.idGame);
			Application.OpenURL(adv_url);			
			Base.GamePhase = prevPhase;
			Base.SubGamePhase = SubPhases.None;
			Destroy(gameObject);
		}
		
	}
	
}
