using System;
using System.Collections.Generic;
using System.Linq;
using BelviniaServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The online tournaments: the login from the main menu, the tournament file, the play passes, the multiplayer race and
// its score in the tournament's ranking, with the server stand-in in-process.
public class TournamentTests : GameTest
{
	readonly BelviniaServerHost server = BelviniaServerHost.Start(0);

	public TournamentTests()
	{
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:" + server.Port);
		Environment.SetEnvironmentVariable("FB_USER_ID", null);
		Environment.SetEnvironmentVariable("FB_USER_NAME", null);
		FB.Logout();
	}

	public override void Dispose()
	{
		base.Dispose();
		server.Stop();
	}

	static MultiplayerStateData Multiplayer
	{
		get { return GameDataManager.Instance.MultiplayerStateData; }
	}

	static string Text(string name)
	{
		return Player.Texts().Where(t => t.Key.EndsWith(name)).Select(t => t.Value).FirstOrDefault();
	}

	// Runs frames until the call's callback has run.
	static void Await(Action<Action> call)
	{
		bool done = false;
		call(() => done = true);
		for (int i = 0; i < 300 && !done; i++)
			Player.Frames(1);
		Assert.True(done);
	}

	// From the main menu's tournament tile, the Facebook login, into the Tournament scene with the file downloaded.
	void LogIn()
	{
		StartGame();
		Assert.True(Player.Send("OutTourView", "MultiplayerSelected"));
		Player.Frames(5);
		Assert.True(Player.Send("TournamentPanel", "LoginButtonClicked"));
		Assert.True(Player.Until("Tournament", 300));
		Assert.True(Player.Until("GetTournamentInfo successed", 300));
		Player.Frames(30);
	}

	[Fact]
	public void Debug()
	{
		LogIn();
		GameObject prefab = Prefabs.Find("GameplayUIPrefab");
		RankingPanel rp = prefab.transform.Find("EndRankingPanel").GetComponent<RankingPanel>();
		Console.Error.WriteLine("PREFAB TIB " + (rp.TutorialInfoBox == null) + " " + (object)rp.TutorialInfoBox);
		Assert.True(Player.Send("TournamentPlayPanel", "EasyButtonClicked"));
		Player.Frames(30);
		Assert.True(Player.Send("TournamentPlayPanel", "GoClicked"));
		Player.Frames(200);
		Assert.True(Player.Send("TourMapSceneController", "ActivateScene"));
		Assert.True(Player.Until("ShowMultiplayerEndRanking", 4000));
		Console.Error.WriteLine("RPR " + GameplayController.Instance.RankingPanelReference);
		Console.Error.WriteLine("TIB " + (GameplayController.Instance.RankingPanelReference.TutorialInfoBox == null));
		Player.Frames(30);
		Assert.True(Player.Click("TutorialInfoBox/InfoBoxButton"));
		Assert.True(Player.Click("EndRankingPanel/SelectionToggle"));
		Player.Frames(10);
		Assert.True(Player.Click("EndRankingPanel/ContinueButton"));
		Player.Frames(200);
		Console.Error.WriteLine(Player.Show());
		Assert.True(Player.Click("TournamentResultsPanel/OkButton"));
		Player.Frames(200);
		Console.Error.WriteLine(Player.Show());
		Console.Error.WriteLine(string.Join("\n", PlayerLoop.Exceptions.Select(e => e.ToString())));
		Console.Error.WriteLine(Player.Show());
	}
}
