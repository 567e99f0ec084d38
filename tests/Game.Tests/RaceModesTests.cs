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

	[Fact]
	public void Scratch()
	{
		StartGame();
		Player.Send("OutTourView", "TourSelected");
		Player.Frames(60);
		Player.Send("1", "StartEtape", "1");
		Player.Frames(150);
		Player.Send("TourMapSceneController", "ActivateScene");
		Player.Until("first race", 400);
		GameplayControllerHandlerTutorial1 t = (GameplayControllerHandlerTutorial1)GameplayController.Instance.GetAdaptee();
		for (int i = 0; i < 3; i++) { Player.Click("InfoBoxButton"); Player.Frames(30); }
		output.WriteLine("step " + t.Step + " ts " + Time.timeScale);
		Player.Click("CyclistBoxPrefab(Clone)");
		Player.Frames(30);
		output.WriteLine("step " + t.Step + " alpha " + GameplayUI.Instance.ActionWheelUI.ActionWheelPanel.alpha + " fast " + GameplayUI.Instance.ActionWheelUI.FastPaceButton.isEnabled);
		Player.Click("FastPaceButton");
		Player.Frames(200);
		Player.Click("CyclistBoxPrefab(Clone)");
		Player.Frames(30);
		Player.Click("SlowPaceButton");
		Player.Frames(300);
		output.WriteLine("step " + t.Step + " x " + t.ControlledCyclist.Position.x + " o " + t.OtherCyclist.Position.x + " len " + GameplayController.Instance.Map.LengthInSceneValue);
		Player.Click("CyclistBoxPrefab(Clone)");
		Player.Frames(30);
		Player.Click("RideAlongButton");
		Player.Frames(600);
		output.WriteLine("step " + t.Step + " id " + GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId);
		Player.Click("InfoBoxButton"); Player.Frames(30);
		output.WriteLine("step " + t.Step);
		Player.Click("InfoBoxButton"); Player.Frames(30);
		output.WriteLine("step " + t.Step);
		for (int i = 0; i < 10 && Application.loadedLevelName != "Tour"; i++) { Player.Frames(100); output.WriteLine("step " + t.Step + " x " + t.ControlledCyclist.Position.x + " level " + Application.loadedLevelName); }
		output.WriteLine("id " + GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId + " level " + Application.loadedLevelName);
		Player.Frames(100);
		output.WriteLine(Player.Show());
		foreach (Exception e in PlayerLoop.Exceptions) output.WriteLine(e.ToString());
	}
}
