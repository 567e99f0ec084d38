using System;
using System.Linq;
using BelviniaServer;
using UnityEngine;
using UnityPlayer;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchShopfb : GameTest
{
	readonly ITestOutputHelper output;
	public ZzScratchShopfb(ITestOutputHelper output) { this.output = output; }
	static SingleplayerStateData Tour { get { return GameDataManager.Instance.SingleplayerStateData; } }

	[Fact]
	public void Explore()
	{
		BelviniaServerHost server = BelviniaServerHost.Start(0);
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:" + server.Port);
		FB.Logout();
		DateTime t0 = DateTime.Now;
		StartGame();
		Player.Send("OutTourView", "TourSelected");
		Tour.CurrentTutorialId = 4;
		Tour.CurrentEtapeId = 5;
		PlayerStateData profile = GameDataManager.Instance.PlayerStateData;
		profile.OutgameTutorialRestDayFeatureFinished = true;
		profile.OutgameTutorialEnergyDistributionFinished = true;
		profile.OutgameTutorialBikeFinished = true;
		profile.OutgameTutorialChallengesFinished = true;
		profile.OutgameTutorialEtapeDetailsFinished = true;
		profile.OutgameTutorialRankingsFinished = true;
		profile.OutgameTutorialInTourCurrentStep = MenuController.TutorialTour_States.NONE;
		for (int i = 0; i < 60 && Application.loadedLevelName != "Tour"; i++) Player.Frames(10);
		Player.Frames(60);
		Player.Click("StagesToggle");
		Player.Frames(30);
		Player.Click("5/StartButton");
		Player.Until("Let's ride", 900);
		Player.Click("StartButton");
		Player.Frames(30);
		Time.timeScale = 8f;
		output.WriteLine("results " + Player.Until("STAGE RESULTS", 3000) + " " + (DateTime.Now - t0));
		Time.timeScale = 1f;
		Player.Frames(90);
		output.WriteLine("cont " + Player.Click("ContinueButton"));
		Player.Frames(10);
		output.WriteLine(Player.Show());
		output.WriteLine(string.Join("\n", Player.ShowAll().Split((char)10).Where(l => l.Contains("Friends") || l.Contains("Reward"))));
		output.WriteLine("L1 " + FriendsRankingPanel.Instance.LabelReward1.text + " @ " + Player.PathOf(FriendsRankingPanel.Instance.LabelReward1.gameObject) + " " + FriendsRankingPanel.Instance.LabelReward1.gameObject.activeInHierarchy);
		output.WriteLine("login " + Player.Click("LoginButton"));
		output.WriteLine("until " + Player.Until("LoadRankings - success", 300));
		Player.Frames(30);
		output.WriteLine(Player.Show());
		output.WriteLine("invite " + Player.Click("InviteButton"));
		Player.Frames(10);
		output.WriteLine("money " + profile.Money + " " + (DateTime.Now - t0));
		foreach (Exception e in PlayerLoop.Exceptions) output.WriteLine(e.ToString());
		foreach (string l in PlayerLoop.LogLines.Where(l => l.Contains("Friends") || l.Contains("FB") || l.Contains("Belvinia"))) output.WriteLine(l);
		server.Stop();
		Environment.SetEnvironmentVariable("BELVINIA_URL", null);
	}
}
