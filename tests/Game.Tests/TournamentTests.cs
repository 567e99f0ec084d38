using System;
using System.IO;
using System.Linq;
using BelviniaServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The online tournaments: the login from the main menu, the tournament file, the play passes, the multiplayer race and
// its score in the tournament's ranking, the prize of a finished tournament; with the server stand-in in-process.
public class TournamentTests : GameTest
{
	/// <summary>
	/// The game's requests go to the port the host reports, not to the number passed here.
	/// </summary>
	readonly BelviniaServerHost server = BelviniaServerHost.Start(0);

	public TournamentTests()
	{
		// xUnit makes a new instance for each test, so each test starts its own server and points
		// the game at it before LogIn starts the game.
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:" + server.Port);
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

	static BelviniaManager Belvinia
	{
		get { return BelviniaManager.Instance; }
	}

	// The names shown by the rows of a ranking list, from the top.
	static string[] Rows(string list)
	{
		// The order from the top rests on the rows' object paths sorting as text.
		return Player.Texts().Where(t => t.Key.Contains(list + "/Grid/") && t.Key.EndsWith("/Rider")).OrderBy(t => t.Key).Select(t => t.Value).ToArray();
	}

	// Runs frames until the call's callback has run.
	static void Await(Action<Action> call)
	{
		bool done = false;
		call(() => done = true);
		// Gives up after 300 frames so that a callback that never runs fails the test instead of
		// hanging it.
		for (int i = 0; i < 300 && !done; i++)
			Player.Frames(1);
		Assert.True(done);
	}

	// From the main menu's tournament tile, the Facebook login, then the Tournament scene once the file is downloaded.
	void LogIn()
	{
		StartGame();
		Assert.True(Player.Send("OutTourView", "MultiplayerSelected"));
		Player.Frames(5);
		Assert.True(Player.Click("TournamentPanel/LoginButton"));
		Assert.True(Player.Until("GetTournamentInfo successed", 300));
		Assert.True(Player.Until("Weekly Cup", 300));
		Player.Frames(10);
	}

	// Another player of the tournament, made on the server through the game's services as its own device would: its
	// Facebook account and name, its participation (with its team) and its score; then our session again.
	static void AddPlayer(string facebookId, string name, int score)
	{
		// Registering and connecting below replace the current session; ours is put back at the
		// end so later requests are sent as the local player again.
		Session mine = ServiceManager.Instance.CurrentSession;
		string token = "token-" + facebookId;
		Await(done => AccountServices.RegisterWithFacebook((s, e) => done(), null, token, facebookId));
		Await(done => AccountServices.ConnectWithFacebook((s, e) => done(), null, token, facebookId));
		Await(done => ProfileServices.UpdateProfile((s, e) => done(), null, new Profile[] { new Profile("player", new KeyValue[] { new KeyValue("name", name) }) }));
		// Uses the current tournament's tag, so this needs LogIn to have loaded the tournament
		// file first.
		Await(done => Belvinia.SendParticipation(1, Multiplayer.CurrentTournament.LeaderboardTag, done, null));
		Await(done => Belvinia.PostTournamentScore(score, done, null));
		ServiceManager.Instance.CurrentSession = mine;
	}

	[Fact]
	public void ATournamentRaceFromTheMenuIsScoredAndRankedAmongThePlayers()
	{
		LogIn();
		Assert.Equal("Tournament", Application.loadedLevelName);
		Assert.Equal(10000, GameDataManager.Instance.PlayerStateData.Money);
		Assert.Equal("Local Player", Text("PlayPanel/RiderNameLabel"));
		Assert.EndsWith("left", Text("PlayPanel/TournamentTimeLeftLabel"));
		Assert.True(Player.Click("RewardsToggle"));
		Assert.Equal("50000", Text("RewardsPanel/RewardPrize1"));
		// The rewards tab's help; a tap closes it.
		Assert.True(Player.Click("TournamentOverView/helpButton"));
		Assert.True(Player.Click("HelpController/Panels4"));
		Assert.False(Shown("HelpController/Panels4"));
		// The scores 5000 and 100 bracket the race's score, which is checked to be between them,
		// so the player ends second, between the two.
		AddPlayer("200000000000001", "Anna Fast", 5000);
		AddPlayer("200000000000002", "Bert Slow", 100);

		// Easy: the lower half of the ranking, the player first, then the fake players up to 21.
		Assert.True(Player.Click("PlayToggle"));
		Assert.True(Player.Click("InfoBoxWindow/InfoBoxButton"));
		Assert.True(Player.Click("EasyButton"));
		Assert.True(Player.Until("Bert Slow", 300));
		Assert.Equal("Easy", Text("TournamentMatchmakingPanel/DifficultyLabel"));
		string[] opponents = Rows("TournamentMatchmakingPanel/Ranking");
		Assert.Equal(new[] { "Local Player", "Bert Slow" }, opponents.Take(2));
		Assert.Equal(21, Multiplayer.CurrentMultiplayerOpponents.Count);

		// Go spends a play pass and a participation, then the race of the tournament's stage.
		Assert.True(Player.Click("GoButton"));
		Assert.True(Player.Until("Let's ride", 300));
		// Passes start at three (three spends empty them in the play pass test), so one Go leaves
		// 2.
		Assert.Equal(2, Multiplayer.PlayPassAvailable);
		Assert.Equal(1, Multiplayer.TournamentParticipation);
		Assert.True(Player.Send("TourMapSceneController", "ActivateScene"));
		Assert.IsType<GameplayControllerHandlerNormalMultiplayer>(GameplayController.Instance.GetAdaptee());
		Assert.True(Player.Until("ShowMultiplayerEndRanking", 4000));
		Assert.Equal("Tournament", Globals.SCENE_TO_LOAD);
		Player.Frames(5);

		// The rankings tutorial, then the tournament's results: the points of the four jerseys, posted as the score.
		Assert.True(Player.Click("TutorialInfoBox/InfoBoxButton"));
		Assert.True(Player.Click("EndRankingPanel/SelectionToggle"));
		Player.Frames(5);
		Assert.True(Player.Click("EndRankingPanel/ContinueButton"));
		Player.Frames(150);
		int score = int.Parse(Text("TournamentResultsPanel/TotalPointsLabel"));
		Assert.True(score > 100 && score < 5000);
		Assert.True(Player.Click("TournamentResultsPanel/OkButton"));
		// The label changes only once the posted score comes back from the server.
		for (int i = 0; i < 300 && Text("PlayPanel/ScoreLabel") != score.ToString(); i++)
			Player.Frames(1);
		Assert.Equal(score.ToString(), Text("PlayPanel/ScoreLabel"));
		Assert.Equal("2", Text("PlayPanel/RankLabel"));

		// The tournament's ranking: the score among the others'.
		Assert.True(Player.Click("RankingToggle"));
		Assert.True(Player.Until("Bert Slow", 300));
		Assert.Equal(new[] { "Anna Fast", "Local Player", "Bert Slow" }, Rows("TournamentRankingPanel/Ranking"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AScoreTheServerDoesNotTakeIsKeptWithTheOneStillUnsent()
	{
		LogIn();
		// An earlier race's score that the server did not take is kept to go with the next one.
		SaveHelper.SaveData("UnsentTournamentScore", "700");
		Assert.True(Player.Click("PlayToggle"));
		Assert.True(Player.Click("InfoBoxWindow/InfoBoxButton"));
		Assert.True(Player.Click("EasyButton"));
		Assert.True(Player.Until("Easy", 300));
		Assert.True(Player.Click("GoButton"));
		Assert.True(Player.Until("Let's ride", 300));
		Assert.True(Player.Send("TourMapSceneController", "ActivateScene"));
		Assert.True(Player.Until("ShowMultiplayerEndRanking", 4000));
		Player.Frames(5);
		Assert.True(Player.Click("TutorialInfoBox/InfoBoxButton"));
		Assert.True(Player.Click("EndRankingPanel/SelectionToggle"));
		Player.Frames(5);

		// The server is out of reach when the results post the score: both scores stay unsent.
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:1");
		Assert.True(Player.Click("EndRankingPanel/ContinueButton"));
		Player.Frames(150);
		int score = int.Parse(Text("TournamentResultsPanel/TotalPointsLabel"));
		Assert.True(score > 0);
		Assert.Equal((700 + score).ToString(), SaveHelper.LoadData("UnsentTournamentScore"));
	}

	[Fact]
	public void TheTournamentFileIsDownloadedOnlyWhenTheServersMd5IsNotTheStoredOne()
	{
		LogIn();
		string path = Path.Combine(DataPath, "tournaments_config");
		Assert.Equal(Helpers.Md5Sum(File.ReadAllText(path)), SaveHelper.LoadData("TournamentsMD5"));
		Assert.Equal(3, SaveHelper.LoadStaticTournamentsData().Count);

		// The same file: not downloaded again.
		Await(done => Belvinia.GetTournamentInfo(done, null));
		// An empty URL means no download was started.
		Assert.True(string.IsNullOrEmpty(Belvinia.FileURL));

		// A file that is not the one of the stored MD5 is ignored; another MD5 on the server downloads the file again.
		File.AppendAllText(path, " ");
		Assert.Empty(SaveHelper.LoadStaticTournamentsData());
		SaveHelper.SaveData("TournamentsMD5", "an older file");
		Await(done => Belvinia.GetTournamentInfo(done, null));
		Assert.EndsWith("/tournament/config", Belvinia.FileURL);
		// The URL empties once the download is done.
		for (int i = 0; i < 300 && !string.IsNullOrEmpty(Belvinia.FileURL); i++)
			Player.Frames(1);
		Assert.Equal(Helpers.Md5Sum(File.ReadAllText(path)), SaveHelper.LoadData("TournamentsMD5"));
		Assert.Equal(3, SaveHelper.LoadStaticTournamentsData().Count);
	}

	[Fact]
	public void PlayPassesAreSpentAndComeBackEveryThreeHoursOfServerTime()
	{
		LogIn();
		for (int i = 0; i < 3; i++)
			Multiplayer.ConsumePlayPass();
		Assert.Equal(0, Multiplayer.PlayPassAvailable);

		// Out of passes: the difficulty leads to the play pass offer, with the time to the next pass.
		Assert.True(Player.Click("EasyButton"));
		for (int i = 0; i < 300 && Player.Find("PlayPassRefill") == null; i++)
			Player.Frames(1);
		Assert.StartsWith("02:58:", Text("PlayPanel/NextTimeLabel"));
		Assert.Null(Player.Find("TournamentMatchmakingPanel"));

		// Three hours later one pass is back: waiting, then the difficulty again, leads to the matched opponents.
		Multiplayer.PlayPassLastRefillTime = Multiplayer.PlayPassLastRefillTime.AddHours(-3);
		Player.Frames(2);
		Assert.Equal(1, Multiplayer.PlayPassAvailable);
		Assert.True(Player.Click("WaitButton"));
		Assert.True(Player.Click("EasyButton"));
		for (int i = 0; i < 300 && Player.Find("TournamentMatchmakingPanel") == null; i++)
			Player.Frames(1);
		Assert.Null(Player.Find("PlayPassRefill"));

		// Never more than three.
		Multiplayer.PlayPassLastRefillTime = Multiplayer.PlayPassLastRefillTime.AddHours(-12);
		// Twelve hours would be four passes, but the count stops at three.
		Player.Frames(2);
		Assert.Equal(3, Multiplayer.PlayPassAvailable);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AFinishedTournamentsPrizeIsShownAndTakenAtTheNextLogin()
	{
		LogIn();
		// The player scored in last week's tournament, the last one the game saw.
		TournamentStaticData last = GameDataManager.Instance.TournamentsStaticDataList.Single(t => t.EndTime < DateTime.Now);
		string board = null;
		Await(done => LeaderboardServices.GetLeaderboards((s, e) => { board = e.Leaderboards[0].LeaderboardID; done(); }, null, last.LeaderboardTag));
		Await(done => LeaderboardServices.PostScore((s, e) => done(), null, board, 900));
		// Marks the ended tournament as the player's last one, so the next login looks up its
		// prize.
		SaveHelper.SaveData("TournamentTag", last.LeaderboardTag);

		// Still logged in to Facebook, the tournament tile logs in at once.
		Restart();
		Assert.True(Player.Send("OutTourView", "MultiplayerSelected"));
		// "50000" is the first place's prize shown on the rewards tab.
		Assert.True(Player.Until("50000", 300));
		Assert.Equal(last.Name, Text("RewardPopupPanel/TournamentNameLabel"));
		Assert.Equal("1", Text("RewardPopupPanel/RankLabel"));
		Assert.Equal("900", Text("RewardPopupPanel/ScoreLabel"));
		// The popup fades in (a touch reaches it once it shows).
		Player.Frames(30);
		Assert.True(Player.Click("RewardPopupPanel/Button"));
		// The 10000 the player started with plus the 50000 prize.
		Assert.Equal(60000, GameDataManager.Instance.PlayerStateData.Money);
		Assert.Null(SaveHelper.LoadData("OldTournamentTag"));
	}
}
