/*
 * Tests the client's service classes against a server started in-process for each test instance,
 * with BELVINIA_URL pointing the client at it. Every call gets Got as both its success and its
 * error callback. Got stores whichever argument arrives in answer, and Wait runs player frames
 * until answer is set, then clears it and checks its type. Calls must therefore alternate
 * strictly: one request, then its Wait, then the next request. The logged-in account lives in the
 * ServiceManager singleton. Each SignUp or LogIn switches it, so whichever account logged in last
 * makes the next calls.
 */
using System;
using System.Collections;
using System.Linq;
using BelviniaServer;
using UnityEngine;
using UnityPlayer;
using Xunit;

// The game's server: the *Services classes through ServiceManager and WWWRequest (coroutines over WWW, run by the
// player's frames) against the server stand-in started in-process on a free port; and the developers' GUITest screen.
public class ServiceTests : GameTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test has its own server, and no account,
	/// board or application leaks between tests; Dispose stops it.
	/// </summary>
	readonly BelviniaServerHost server = BelviniaServerHost.Start(0);
	/// <summary>
	/// Null means no reply yet. A second request sent before its Wait would overwrite the first
	/// reply.
	/// </summary>
	object answer;

	/// <summary>
	/// The ServiceManager singleton is shared by all tests, so a session left by an earlier test is
	/// dropped before this one starts.
	/// </summary>
	public ServiceTests()
	{
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:" + server.Port);
		ServiceManager.Instance.CurrentSession = null;
	}

	/// <summary>
	/// Unsets the variable and the session first, then stops the server, so nothing later in the
	/// run points at a port that is closed.
	/// </summary>
	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("BELVINIA_URL", null);
		ServiceManager.Instance.CurrentSession = null;
		server.Stop();
		base.Dispose();
	}

	// Any callback of a service (success or error): keeps what it was given.
	void Got<T>(object sender, T e)
	{
		// Generic so that one method group fits both the success and the error delegate of any
		// service; the runtime type of e tells which one fired.
		answer = e;
	}

	// Runs frames until the request has answered; the answer must be a T.
	T Wait<T>()
	{
		// At most 30 frames. If nothing answers, got stays null, and the type check below fails
		// with an empty message ("" + null) instead of hanging.
		for (int i = 0; i < 30 && answer == null; i++)
			PlayerLoop.Frame();
		object got = answer;
		// Cleared so that the next request's Wait starts from null again.
		answer = null;
		// The message is the reply's own text, so an error reply of the wrong type shows its
		// server message in the failure.
		Assert.True(got is T, "" + got);
		return (T)got;
	}

	SessionEventArgs LogIn(string name, string password = "pw")
	{
		AccountServices.Login(Got, Got, name + "@test.com", password);
		return Wait<SessionEventArgs>();
	}

	// Registers name@test.com and logs it in: its account id.
	string SignUp(string name)
	{
		AccountServices.Register(Got, Got, name, name + "@test.com", "pw", "test");
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);
		// Logging in after registering makes the new account the current session, which is what
		// later calls in the tests rely on.
		return LogIn(name).AccountID;
	}

	[Fact]
	public void AnAccountRegistersLogsInReadsItselfChangesItsPasswordAndLogsOut()
	{
		string id = SignUp("ann");
		Assert.Equal(id, ServiceManager.Instance.CurrentSession.AccountID);

		AccountServices.GetAccountInfo(Got, Got, id);
		AccountEventArgs account = Wait<AccountEventArgs>();
		// The four fields are compared as one array, so a single assertion reports every field
		// that differs.
		Assert.Equal(new object[] { id, "ann", "ann@test.com", true }, new object[] { account.AccountID, account.FullName, account.EmailAddress, account.IsConnected });

		AccountServices.ChangePassword(Got, Got, "pw", "new");
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);
		AccountServices.Logout(Got, Got);
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);
		// Logging in again with the new password shows that the change was stored by the server,
		// not only in the client.
		Assert.Equal(id, LogIn("ann", "new").AccountID);
	}

	[Fact]
	public void WithoutSessionOrWithAWrongPasswordTheServerRefusesAndAnUnexpectedBodyIsNoSuccess()
	{
		ProfileServices.GetProfile(Got, Got, "team");
		// No one is logged in yet, so the server's 401 must appear in the error text.
		Assert.Contains("401", Wait<BelviNiaEventArgs>().ToString());

		string id = SignUp("bob");
		AccountServices.Login(Got, Got, "bob@test.com", "wrong");
		BelviNiaEventArgs refused = Wait<BelviNiaEventArgs>();
		Assert.Contains("wrong email address or password", refused.ToString());
		Assert.NotNull(refused.Exception);
		// The refused login leaves the session of the account that SignUp opened in place.
		Assert.Equal(id, ServiceManager.Instance.CurrentSession.AccountID);

		// A server answering something else at these addresses (every path lands on /version).
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:" + server.Port + "/version?path=");
		AccountServices.GetAccountInfo(Got, Got, id);
		AccountEventArgs account = Wait<AccountEventArgs>();
		// The body is a valid reply of another shape. The services report IsSucceed false instead
		// of throwing, and the message carries that body.
		Assert.False(account.IsSucceed);
		Assert.Contains("version", account.ErrorMessage);
		ProfileServices.GetProfile(Got, Got, "team");
		Assert.False(Wait<ProfileEventArgs>().IsSucceed);
		LeaderboardServices.GetLeaderboardScores(Got, Got, "board");
		Assert.False(Wait<GetScoresEventArgs>().IsSucceed);
		FriendServices.GetFriendRequests(Got, Got, "from_everyone");
		Assert.False(Wait<GetFriendRequestEventArgs>().IsSucceed);
	}

	[Fact]
	public void AProfileSectionIsWrittenAndReadBack()
	{
		SignUp("cid");
		Profile team = new Profile { Name = "team", Properties = new KeyValue[] { new KeyValue("name", "Blue"), new KeyValue("value", "1200") } };
		// A second section with no properties is written in the same call. Single() below then
		// checks that asking for team returns that section alone.
		ProfileServices.UpdateProfile(Got, Got, new Profile[] { team, new Profile { Name = "other", Properties = new KeyValue[0] } });
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);

		ProfileServices.GetProfile(Got, Got, "team");
		Profile read = Wait<ProfileEventArgs>().Profiles.Single();
		Assert.Equal("team", read.Name);
		// The properties come back in the order they were written.
		Assert.Equal(new[] { "name=Blue", "value=1200" }, read.Properties.Select(p => p.Key + "=" + p.Value));
	}

	[Fact]
	public void TwoPlayersScoresAreReadRankedFromANewLeaderboard()
	{
		SignUp("dan");
		// The board is created in the current session's application, the one both accounts post
		// to.
		string app = ServiceManager.Instance.CurrentSession.ApplicationID;
		// The eng text becomes the board's name, which is looked up at the end. With desc, the
		// higher score ranks first.
		LeaderboardServices.Create(Got, Got, app, new KeyValue[] { new KeyValue("eng", "Points") }, "desc", false);
		string board = Wait<CreateLeaderboardEventArgs>().LeaderboardID;
		LeaderboardServices.PostScore(Got, Got, board, 50);
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);
		// The second SignUp switches the session, so the score of 80 is posted by the new account.
		SignUp("eve");
		LeaderboardServices.PostScore(Got, Got, board, 80);
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);

		LeaderboardServices.GetLeaderboardScores(Got, Got, board);
		Score[] scores = Wait<GetScoresEventArgs>().Scores;
		Assert.Equal(new[] { "1 eve 80", "2 dan 50" }, scores.Select(s => s.Rank + " " + s.AccountName + " " + s.Value));
		LeaderboardServices.GetLeaderboardsScoresCount(Got, Got, board);
		// Two scores, one for each account.
		Assert.Equal(2, Wait<GetLeaderboardsScoreCountEventArgs>().ScoreCount);
		LeaderboardServices.GetLeaderboards(Got, Got, app);
		Assert.Equal(board, Wait<GetLeaderboardsEventArgs>().Leaderboards.Single(l => l.Name == "Points").LeaderboardID);
	}

	[Fact]
	public void AFriendRequestIsNotifiedAcceptedAndBothAreFriends()
	{
		string fay = SignUp("fay");
		string gus = SignUp("gus");
		// Sent while the second account is logged in, and addressed to the first account's id.
		FriendServices.CreateFriendRequest(Got, Got, new OutgoingFriendRequest[] { new OutgoingFriendRequest { Account_id = fay, Message = "Ride with me" } });
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);

		// Logging back in as the addressee lets it read the notification and the request.
		LogIn("fay");
		BelviniaNotificationServices.GetNotifications(Got, Got);
		Notification note = Wait<NotificationEventArgs>().Notifications.Single();
		Assert.Equal(new[] { "friend_request", gus, "Ride with me" }, new[] { note.NotificationType, note.SenderID, note.Payload });
		FriendServices.GetFriendRequests(Got, Got, "from_everyone");
		Assert.Equal(gus, Wait<GetFriendRequestEventArgs>().FriendRequests.Single().Requester_id);
		// The request is accepted by naming its requester's id.
		FriendServices.AcceptFriendRequest(Got, Got, new AcceptedFriendRequest[] { new AcceptedFriendRequest { Account_id = gus } });
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);

		// Friendship is checked from the requester's side, which shows that both accounts are now
		// friends.
		LogIn("gus");
		FriendServices.GetFriends(Got, Got);
		Assert.Equal("fay", Wait<GetFriendEventArgs>().Friends.Single().Fullname);
	}

	[Fact]
	public void AnApplicationIsRegisteredAndAnAchievementOfTheGameUnlocked()
	{
		string id = SignUp("hal");
		ApplicationServices.Register(Got, Got, "Tour", "A game", "android");
		string app = Wait<RegisterApplicationEventArgs>().ApplicationID;
		ApplicationServices.GetApplications(Got, Got);
		Assert.Contains(Wait<GetApplicationsEventArgs>().Applications, a => a.AppicationID == app && a.Name == "Tour");

		// The achievement goes into the session's application and not into the one just
		// registered. Unlock looks achievements up by the session's application, as
		// LockAchievement on the server does.
		string game = ServiceManager.Instance.CurrentSession.ApplicationID;
		KeyValue[] texts = { new KeyValue("eng", "Winner"), new KeyValue("fr", "Vainqueur") };
		// The same texts serve as title and as both descriptions, with a value of 10.
		AchievementServices.Create(Got, Got, game, "win", texts, texts, texts, 10);
		Assert.True(Wait<CreateAchievementEventArgs>().IsSucceed);
		AchievementServices.Unlock(Got, Got, "win");
		Assert.True(Wait<BooleanEventArgs>().IsSucceed);
		AchievementServices.GetAchievements(Got, Got, game, id);
		CyvaTia.Achievement win = Wait<GetAchievementsEventArgs>().Achievements.Single();
		// the French title is the one shown
		Assert.Equal("win Vainqueur True", win.AchievementCode + " " + win.Title + " " + win.IsUnlocked);

		// a hidden one is listed only when hidden ones are asked for
		AchievementServices.Create(Got, Got, game, "secret", texts, texts, texts, 5, true);
		Assert.True(Wait<CreateAchievementEventArgs>().IsSucceed);
		// The last argument leaves hidden achievements out, so only win remains.
		AchievementServices.GetAchievements(Got, Got, game, id, false);
		Assert.Equal("win", Wait<GetAchievementsEventArgs>().Achievements.Single().AchievementCode);
	}

	[Fact]
	public void APushRegistrationAndATurnBasedMatch()
	{
		SignUp("ivy");
		PushNotificationServices.Registration(Got, Got, "android", new string[] { "news" }, "eng");
		// The server must give the registration a non-empty id.
		Assert.False(string.IsNullOrEmpty(Wait<PushNotificationRegistrationEventArgs>().ID));

		TurnBasedGameServices.CreateMatch(Got, Got, 3, "device");
		BelviNiaEventArgs created = Wait<BelviNiaEventArgs>();
		Assert.Null(created.Exception);
		// The generic event args only expose the raw reply, so its text is decoded as JSON to read
		// response.match_id.
		object match = ((Hashtable)((Hashtable)MiniJSON.JsonDecode(created.ToString()))["response"])["match_id"];
		TurnBasedGameServices.GetMatchList(Got, Got, 3);
		// Spaces are removed so that the match id is found whatever spacing the list reply uses.
		Assert.Contains("\"match_id\":" + match, Wait<BelviNiaEventArgs>().ToString().Replace(" ", ""));
	}

	/// <summary>
	/// Clicks a button of the GUITest screen and returns what the screen wrote. Unlike Wait, it
	/// runs exactly 4 frames, so the request must answer within them.
	/// </summary>
	string Press(string caption)
	{
		GUITest.ResultString = string.Empty;
		Player.Gui(caption);
		Player.Frames(4);
		return GUITest.ResultString;
	}

	[Fact]
	public void TheTestScreensButtonsRunTheServicesForTwoPlayers()
	{
		Player.Boot("GUITest");
		Assert.Equal("There is no session", Press("Get acc. info"));
		Assert.StartsWith("success", Press("Register"));
		Assert.Contains("IsSucceed=True", Press("Login"));
		Assert.Contains("EmailAddress=tester2@test.com", Press("Get acc. info"));
		Assert.StartsWith("success", Press("Update profiles"));
		Assert.Contains("Name=Test,", Press("Get profile"));
		Assert.Contains("IsSucceed=True", Press("Create l.board"));
		Assert.StartsWith("success", Press("Post score"));

		// A second player logs in (through AccountServices): its score, and its friend request to the account read last.
		SignUp("kim");
		// The score is posted by the account that SignUp just logged in, which the screen now
		// uses.
		Assert.StartsWith("success", Press("Post score"));
		Assert.StartsWith("success", Press("Do Friend Req."));
		// The second account ranks second, below the screen's own account.
		Assert.Contains("AccountName=kim, Rank=2", Press("Get l.b. scores"));
		Assert.Contains("kim", Press("Get acc. info"));
		// The first player accepts the request of the account read last.
		Assert.StartsWith("success", Press("Login"));
		Assert.Contains("IsSucceed=True", Press("Accept Req."));
		Assert.Contains("Fullname=kim", Press("Get Friends"));

		// The password is changed and the session logged out, so the screen's next Login uses a
		// password the server no longer accepts.
		Assert.StartsWith("success", Press("Change Pass"));
		Assert.StartsWith("success", Press("Logout"));
		// The text is exactly the 401 error body the server's Fail writes.
		Assert.Equal("error: 401 Unauthorized {\"error\":{\"code\":401,\"message\":\"wrong email address or password\"}}", Press("Login"));
		// The check covers exceptions thrown by the screen's coroutines during any of the frames
		// above.
		Assert.Empty(PlayerLoop.Exceptions);
	}
}
