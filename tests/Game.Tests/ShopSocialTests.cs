/*
 * Plays the game through its UI: StartGame and Restart boot it, Player clicks objects by name and
 * runs frames, and the checks read texts shown, the player's money and what the player records
 * (opened URLs, log lines, exceptions). Each instance makes the engine's local platform the active
 * social platform, and achievement progress is read from it. Only the Facebook login test starts a
 * server. Dispose stops that server when there is one and unsets both environment variables.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using BelviniaServer;
using Prime31;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityPlayer;
using Xunit;

// The shop (Google billing), the Facebook login of the options, the challenge notifications and Google Play achievements,
// the push registration of the options and the debug console.
public class ShopSocialTests : GameTest
{
	/// <summary>
	/// The product id of the third pack, whose purchase is completed directly in the paid pack
	/// test.
	/// </summary>
	const string Pack3 = "fr.selrolor.fenvalin2015.pack3";

	// The engine's local platform, behind Google Play: it keeps the achievements reported.
	readonly Local social = new Local();
	/// <summary>
	/// Stays null unless a test starts it, which is why Dispose checks it.
	/// </summary>
	BelviniaServerHost server;

	public ShopSocialTests()
	{
		// Set in the constructor so that reports made while the game starts reach this instance's
		// progress table.
		Social.Active = social;
	}

	static int Money
	{
		get { return GameDataManager.Instance.PlayerStateData.Money; }
	}

	static bool Shows(string text)
	{
		// Substring match over all texts on screen.
		return Player.Texts().Any(t => t.Value.Contains(text));
	}

	void OpenShop()
	{
		StartGame();
		Assert.True(Player.Click("ShopButton"));
		Player.Frames(5);
	}

	[Fact]
	public void TheShopListsThePacksAndAPurchaseIsRefusedAsUnpaid()
	{
		OpenShop();
		// Packs 1 to 7 are each listed; no entry containing playpass is.
		for (int pack = 1; pack <= 7; pack++)
			Assert.True(Shows("fr.selrolor.fenvalin2015.pack" + pack));
		Assert.False(Shows("playpass"));

		// Buying with no purchase completed leaves the money at 0 and shows the failure.
		Assert.True(Player.Click("003"));
		Player.Frames(5);
		Assert.Equal(0, Money);
		Assert.True(Shows("Purchase failed"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void APaidPackGrantsItsCoinsOnceAndTheFacebookCoinsOnlyOnce()
	{
		OpenShop();
		// Completes the purchase as the billing service would; the pack adds 110000 to the
		// starting 0.
		GoogleIABManager.TestCompletePurchase(Pack3);
		Player.Frames(5);
		Assert.Equal(110000, Money);
		Assert.False(Shows("Purchase failed"));

		Assert.True(Player.Click("FacebookFreeCoins"));
		// Clicked twice, but the money rises by 10000 only once (110000 to 120000), and only one
		// URL is opened.
		Assert.True(Player.Click("FacebookFreeCoins"));
		Player.Frames(2);
		Assert.Equal(120000, Money);
		Assert.True(Shows("Claimed"));
		Assert.Single(PlayerLoop.OpenedUrls);

		// Kept, and not granted again, after a restart.
		Restart();
		Assert.Equal(120000, Money);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void ACompletedChallengeIsNotifiedOnceAndReportedToGooglePlay()
	{
		StartGame();
		// What the bikes screen does when an upgrade is bought: the pedals go from level 1 to 2.
		GameDataManager.Instance.PlayerStateData.BikeData.IncreaseLevel(BikePartType.PEDAL);
		// Frames for the check and the notice to appear.
		Player.Frames(40);
		Assert.True(Shows("Challenge completed!"));
		// 100.0 is full progress for that achievement id.
		Assert.Equal(100.0, social.progress["ACHIEVEMENT_ID_17"]);

		// It fades after its time; another part at level 2 does not notify the challenge already achieved again.
		Player.Frames(300);
		Assert.False(Shows("Challenge completed!"));
		GameDataManager.Instance.PlayerStateData.BikeData.IncreaseLevel(BikePartType.WHEEL);
		Player.Frames(40);
		Assert.False(Shows("Challenge completed!"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void TheFacebookLoginFromTheOptionsShowsTheUserAndGivesTheFirstLoginCoins()
	{
		// Port 0, as in the service tests. Only this test needs the server.
		server = BelviniaServerHost.Start(0);
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:" + server.Port);
		// The Facebook user name shown once logged in.
		Environment.SetEnvironmentVariable("FB_USER_NAME", "Anna Test");
		StartGame();
		Assert.True(Player.Click("OptionsToggle"));
		Player.Frames(5);
		// The first-login reward is shown before logging in.
		Assert.True(Shows("10000 coins"));

		Assert.True(Player.Click("LoginButton"));
		// Waits up to 300 frames for the name to appear.
		Assert.True(Player.Until("Anna Test", 300));
		Player.Frames(5);
		Assert.True(Shows("Logged in as\nAnna Test"));
		Assert.NotNull(Player.Find("FB_LoggedIn_ProfilePhoto").GetComponent<UITexture>().mainTexture);
		// The first-login reward, 10000, added to the starting 0.
		Assert.Equal(10000, Money);

		Assert.True(Player.Click("LogoutButton"));
		Player.Frames(5);
		Assert.False(Shows("Anna Test"));
		Assert.False(FB.IsLoggedIn);
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void AFacebookLoginTheServerDoesNotAnswerShowsTheConnectionErrorAndGivesNoCoins()
	{
		// An address where the test expects no server to answer.
		Environment.SetEnvironmentVariable("BELVINIA_URL", "http://127.0.0.1:1");
		StartGame();
		Assert.True(Player.Click("OptionsToggle"));
		Player.Frames(5);
		Assert.True(Player.Click("LoginButton"));
		Player.Frames(60);
		Assert.True(Shows("Connection error"));
		Assert.False(Shows("Logged in as"));
		Assert.Equal(0, Money);
		// The error's button takes the waiting sign away.
		Assert.NotNull(Player.Find("InfiniteLoading"));
		Assert.True(Player.Click("OkButton"));
		Player.Frames(30);
		Assert.Null(Player.Find("InfiniteLoading"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	[Fact]
	public void PushRegistrationFollowsTheOptionsSwitchAndTheNextStart()
	{
		StartGame();
		// At start, the game registers for push notifications with the option on.
		Assert.Contains("Upsight.registerForPushNotifications", PlayerLoop.LogLines);
		Assert.True(Player.Click("OptionsToggle"));
		Player.Frames(20);
		Assert.True(Player.Click("PushToggle"));
		Player.Frames(20);
		Assert.Contains("Upsight.deregisterForPushNotifications", PlayerLoop.LogLines);

		Restart();
		// The switched-off option is kept across the restart, so the game does not register at
		// start.
		Assert.DoesNotContain("Upsight.registerForPushNotifications", PlayerLoop.LogLines);
		Assert.True(Player.Click("OptionsToggle"));
		Player.Frames(20);
		Assert.True(Player.Click("PushToggle"));
		Player.Frames(20);
		Assert.Contains("Upsight.registerForPushNotifications", PlayerLoop.LogLines);
	}

	[Fact]
	public void TheDebugConsoleOfADebugBuildWritesItsLogToAFile()
	{
		// A debug build: the console's flag, once its class has set it from the build's.
		RuntimeHelpers.RunClassConstructor(typeof(DebugConsole).TypeHandle);
		// Set after the class constructor has run, so that constructor cannot overwrite the flag
		// later.
		DebugConsole.ENABLE_CONSOLE = true;
		try
		{
			StartGame();
			Player.Gui("Debug");
			Player.Frames(2);
			Assert.True(Player.Click("ShopButton"));
			Player.Gui("Debug");
			Player.Frames(2);
		}
		finally
		{
			// Reset even if a step fails, so other tests find the console off.
			DebugConsole.ENABLE_CONSOLE = false;
		}
		// Exactly one log file ending in __1 must exist in the data path.
		string log = File.ReadAllText(Directory.GetFiles(DataPath, "ConsoleLog__*__1.txt").Single());
		Assert.Contains("Log || ", log);
		Assert.Contains("nav_shop", log);
		Assert.Contains("StopDebug", log);
	}

	public override void Dispose()
	{
		Environment.SetEnvironmentVariable("FB_USER_NAME", null);
		Environment.SetEnvironmentVariable("BELVINIA_URL", null);
		if (server != null)
			server.Stop();
		base.Dispose();
	}
}
