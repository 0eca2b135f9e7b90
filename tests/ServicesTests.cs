using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ServicesTests
{
	readonly ITestOutputHelper o;
	public ServicesTests(ITestOutputHelper o) { this.o = o; }

	void Dump(string what)
	{
		o.WriteLine("-- " + what + " " + Screen.orientation + " cam " + Camera.main.transform.position + " size " + Camera.main.orthographicSize);
		foreach (string n in new[] { "hud_top_right", "HudMapEnergy", "HudMapCoins", "m_level_details(Clone)", "Hud_moves", "hud_moves_portrait", "hud_cloud_character_portrait", "hud_cloud_character_landscape", "hud_boosters_portrait", "hud_boosters_landscape", "hud_target_portrait", "hud_target_landscape", "round1(Clone)", "b_pause" })
		{
			GameObject g = GameObject.Find(n);
			if (g != null) o.WriteLine(n + " " + g.transform.position + " " + g.transform.localScale);
		}
	}

	[Fact]
	public void Scratch()
	{
		Game.Start();
		Game.Tap("b_play");
		Dump("menu");
		Host.SetOrientation(DeviceOrientation.LandscapeLeft); Host.Run(1);
		Dump("menu");
		Game.Tap("level1");
		Dump("details");
		Host.SetOrientation(DeviceOrientation.Portrait); Host.Run(1);
		Dump("details");
		Game.Tap("b_play");
		Dump("round");
		Host.SetOrientation(DeviceOrientation.LandscapeLeft); Host.Run(1);
		Dump("round");
		Game.Tap("b_pause");
		o.WriteLine(string.Join(",", Host.Errors));
	}
}
