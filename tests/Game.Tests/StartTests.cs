using System;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void LoadingSceneLoadsTheDataAndGoesOnToTheMainMenu()
	{
		Player.Boot();
		Assert.Equal("Loading", Application.loadedLevelName);
		Player.Frames(60);
		Assert.Equal("OutTour", Application.loadedLevelName);
		Assert.Empty(PlayerLoop.Exceptions);
		Assert.NotEmpty(GameDataManager.Instance.SingleplayerStateData.EtapesDataList);
	}

	// The app sent to the background mid-race comes back to the game's pause panel; the player's stop
	// delivers OnApplicationQuit once (FlurryDataHelper ends its session).
	[Fact]
	public void TheAppSentToTheBackgroundMidRaceComesBackPausedAndTheStopQuitsOnce()
	{
		StartGame();
		Assert.True(Player.Send("OutTourView", "TourSelected"));
		Assert.True(Player.Until("nav_stages", 600));
		Player.Frames(30);
		Assert.True(Player.Click("1/StartButton"));
		Assert.True(Player.Until("Let's ride", 600));
		Assert.True(Player.Click("LoadingPanel/StartButton"));
		Player.Frames(30);
		Assert.Null(Player.Find("GameplayUI/PausePanel"));

		Player.Pause();
		Assert.NotNull(Player.Find("GameplayUI/PausePanel"));
		Assert.True(GameplayController.Instance.IsPaused());
		Func<string, int> logged = text => PlayerLoop.LogLines.Count(l => l.StartsWith(text));
		// One session at launch and one on coming back from the background give two start_session;
		// going to the background gives the one end_session.
		Assert.Equal(1, logged("FlurryAnalytics.logEvent end_session"));
		Assert.Equal(2, logged("FlurryAnalytics.logEvent start_session"));
		Assert.Equal(1, logged("NotificationServices.ClearLocalNotifications"));

		Player.Quit();
		// Quit is sent twice; the count below shows only one more end_session, so the quit is
		// delivered once.
		Player.Quit();
		Assert.True(PlayerLoop.QuitRequested);
		Assert.Equal(2, logged("FlurryAnalytics.logEvent end_session"));
		Assert.Empty(PlayerLoop.Exceptions);
	}

	// The reminders go to the device's NotificationServices, which keeps them until the options turn pushes off. The
	// game's own dates (2015 to 2024) have all passed, so the start schedules none of them.
	[Fact]
	public void RemindersAreKeptByTheDeviceUntilTheOptionsTurnPushesOff()
	{
		StartGame();
		Assert.Contains("NotificationServices.CancelAllLocalNotifications", PlayerLoop.LogLines);
		Assert.Empty(NotificationServices.scheduledLocalNotifications);
		// Tomorrow at 11:00 is always in the future, so the device keeps the reminder.
		DateTime time = DateTime.Today.AddDays(1).AddHours(11);
		Singleton<LocalNotificationManager>.Instance.ScheduleLocalNotification(Localization.Localize("ID_LOCAL_PUSH_27_XX"), time);
		// The list is read after the app has been to the background.
		Player.Pause();
		LocalNotification reminder = Assert.Single(NotificationServices.scheduledLocalNotifications);
		Assert.Equal("The tour is waiting for you!", reminder.alertBody);
		Assert.Equal(time, reminder.fireDate);

		Assert.True(Player.Click("OptionsToggle"));
		Player.Frames(20);
		Assert.True(Player.Click("PushToggle"));
		Player.Frames(20);
		Assert.Empty(NotificationServices.scheduledLocalNotifications);
		Assert.Contains("NotificationServices.ClearLocalNotifications", PlayerLoop.LogLines);
	}
}
