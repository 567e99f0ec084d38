using System;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;
using Xunit.Abstractions;

// Issue 9: the race's other modes, each through its own handler: the time trials, the four tutorial stages, quitting.
public class RaceModesTests : GameTest
{
	readonly ITestOutputHelper output;

	public RaceModesTests(ITestOutputHelper output)
	{
		this.output = output;
	}

	static SingleplayerStateData Tour { get { return GameDataManager.Instance.SingleplayerStateData; } }

	void Start(int etapeId, Action setup)
	{
		StartGame();
		Player.Send("OutTourView", "TourSelected");
		if (setup != null) setup();
		Player.Until("nav_stages", 600);
		Player.Frames(30);
		output.WriteLine("click " + Player.Click(etapeId + "/StartButton"));
		output.WriteLine("ready " + Player.Until("Let's ride", 600));
		output.WriteLine("start " + Player.Click("LoadingPanel/StartButton"));
	}

	// The player does what the tutorial asks: the glowing button or rider box, else the info box's button.
	static string Follow()
	{
		GameObject glow = PlayerLoop.AllObjects().FirstOrDefault(g => g.activeInHierarchy && Player.PathOf(g).StartsWith("GameplayUI/")
			&& (g.name.EndsWith("Glow") && g.transform.parent.Find(g.name.Substring(0, g.name.Length - 4)) != null || g.name == "GlowOpened" || g.name == "GlowClosed" || g.name == "Blink"));
		if (glow != null)
		{
			Transform hinted = glow.name.EndsWith("Glow") ? glow.transform.parent.Find(glow.name.Substring(0, glow.name.Length - 4)) : glow.transform.parent;
			GameObject target = hinted.gameObject;
			string path = Player.PathOf(target);
			int nth = PlayerLoop.AllObjects().Where(g => g.activeInHierarchy && Player.PathOf(g) == path).ToList().IndexOf(target) + 1;
			return Player.Click(path + "#" + nth) ? path + "#" + nth : null;
		}
		if (Player.Click("InfoBoxButton"))
			return "InfoBoxButton";
		Player.Frames(1);
		return null;
	}

	[Theory]
	[InlineData(4)]
	public void Scratch(int n)
	{
		Start(n, () => Tour.CurrentTutorialId = n - 1);
		object t = GameplayController.Instance.GetAdaptee();
		string last = "";
		for (int f = 0; f < 3000 && Application.loadedLevelName != "Tour"; f++)
		{
			string c = Follow();
			if (c != null && !c.Contains("ActionWheel")) output.WriteLine(Time.frameCount + " click " + c);
			if (PlayerLoop.Exceptions.Count > 0) break;
			if (c != null && c.Contains("Groups1")) { GameObject g1 = Player.Find(c); output.WriteLine(string.Join(",", PlayerLoop.ComponentsOf(g1).Select(x => x.GetType().Name + ":" + ((x is Behaviour) ? ((Behaviour)x).enabled.ToString() : ""))) + " follow " + GameplayController.Instance.GameCamera.CameraFollowedCyclist.name + " group " + g1.GetComponent<MiniMapGroup>().Group); break; }
			string s = t.GetType().GetField("Step").GetValue(t).ToString();
			if (s != last) { output.WriteLine(Time.frameCount + " " + s + " | " + GameplayUI.Instance?.InfoBox.InfoBoxMessageLabel.text); last = s; f = 0; }
		}
		output.WriteLine(Application.loadedLevelName + " " + Tour.CurrentTutorialId);
		foreach (Exception e in PlayerLoop.Exceptions) output.WriteLine(e.ToString());
	}
}
