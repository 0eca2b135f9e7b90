using UnityEngine;
using Xunit;

// A tap reaches a menu's named button through BaseController (touch -> camera ray -> the child's collider).
public class InputTests
{
	[Fact]
	public void TapOnOkClosesTheChestBoosterMenu()
	{
		Host.Reset();
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);

		var menu = new GameObject("menu_chest_booster");
		menu.transform.position = new Vector3(0, 0, -2);
		var ok = new GameObject("b_ok");
		ok.transform.parent = menu.transform;
		ok.transform.localPosition = new Vector3(0, -2, 0);
		ok.AddComponent<BoxCollider>();
		Base.GamePhase = Phases.WaitUser;
		menu.AddComponent<MenuChestBooster>();
		Host.Frame(); // Start: Phases.BoosterMenu
		Assert.Equal(Phases.BoosterMenu, Base.GamePhase);

		Tap(new Vector3(0, 2, 0)); // beside the button
		Assert.Contains(menu, Host.Objects);

		Tap(ok.transform.position);
		Assert.DoesNotContain(menu, Host.Objects);
		Assert.Equal(Phases.WaitUser, Base.GamePhase);
		Assert.Empty(Host.Errors);
	}

	static void Tap(Vector3 world)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		Input.SetTouch(0, new Vector2(p.x, p.y), TouchPhase.Began);
		Host.Frame();
		Input.SetTouch(0, new Vector2(p.x, p.y), TouchPhase.Ended);
		Host.Frame();
	}
}
