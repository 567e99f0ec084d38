using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;
using Xunit.Abstractions;

// TUNE's scratch measurement (temporary, removed before the report).
public class ZzScratchTune : GameTest
{
	readonly ITestOutputHelper Out;
	public ZzScratchTune(ITestOutputHelper o) { Out = o; }

	static string Desc()
	{
		var gs = GameplayController.Instance.Groups;
		return string.Join(" | ", gs.Select(g => g.Type + ":" + g.Cyclists.Count + "(p" + g.Cyclists.Count(c => c is CyclistPlayer) + ") " + g.GroupEnding.ToString("0.0") + ".." + g.GroupBegining.ToString("0.0")));
	}

	public static IEnumerable<object[]> Runs() { for (int i = 1; i <= 40; i++) yield return new object[] { i }; }

	[Theory]
	[MemberData(nameof(Runs))]
	public void T4(int run)
	{
		StartGame();
		UnityEngine.Random.seed = run * 7919;
		Assert.True(Player.Send("OutTourView", "TourSelected"));
		GameDataManager.Instance.SingleplayerStateData.CurrentTutorialId = 3;
		Assert.True(Player.Until("nav_stages", 600));
		Player.Frames(30);
		Assert.True(Player.Click("4/StartButton"));
		Assert.True(Player.Until("Let's ride", 600));
		var ps = GameplayController.Instance.PlayerCyclists;
		Out.WriteLine("run " + run + " start players: " + string.Join(" ", ps.Select(c => c.Position.x.ToString("0.00") + (c.data.IsLeader() ? "L" : ""))));
		var ai = GameplayController.Instance.Cyclists.Where(c => !(c is CyclistPlayer)).Select(c => c.Position.x).OrderBy(x => x).ToList();
		Out.WriteLine("ai n=" + ai.Count + " " + ai.First().ToString("0.0") + ".." + ai.Last().ToString("0.0") + " maxgap " + ai.Zip(ai.Skip(1), (a, b) => b - a).Max().ToString("0.00"));
		Assert.True(Player.Click("LoadingPanel/StartButton"));
		object h = GameplayController.Instance.GetAdaptee();
		Func<int> step = () => (int)h.GetType().GetField("Step").GetValue(h);
		for (int i = 0; i < 600 && step() != 0; i++) Player.Frames(1);
		Out.WriteLine("welcome players: " + string.Join(" ", ps.Select(c => c.Position.x.ToString("0.00") + (c.data.IsLeader() ? "L" : "") + " v" + c.Velocity.x.ToString("0.0"))));
		Out.WriteLine("groups: " + Desc());
		var px = ps.Select(c => c.Position.x).OrderByDescending(x => x).ToList();
		var ax = GameplayController.Instance.Cyclists.Where(c => !(c is CyclistPlayer)).Select(c => c.Position.x).OrderByDescending(x => x).ToList();
		Out.WriteLine("STAT " + run + " playermaxgap " + px.Zip(px.Skip(1), (a, b) => a - b).Max().ToString("0.00") + " aimaxgap " + ax.Zip(ax.Skip(1), (a, b) => a - b).Max().ToString("0.00") + " between " + (ax.Last() - px.First()).ToString("0.0"));
	}
}
