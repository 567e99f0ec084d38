using System;
using System.IO;
using UnityEngine;
using UnityPlayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh world for each test: its own GAME_DATA_PATH, the player's scene table, the first scene loaded.
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath;

	protected GameTest()
	{
		// A new folder for each test, so that the saves of one test never reach another.
		DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		PlayerLoop.LogToConsole = false;
		Player.NoteStatics();
		// The device's social platform of the last test (Google Play's, signed in or not) goes: the engine's default again.
		Social.Active = null;
		// The settings a test may change (the server's address, the Facebook user) start unset in each test.
		foreach (string setting in new string[] { "BELVINIA_URL", "FB_USER_ID", "FB_USER_NAME" })
			Environment.SetEnvironmentVariable(setting, null);
	}

	// Starts the game as the player does and runs until the main menu is up.
	protected void StartGame()
	{
		Player.Boot();
		// Fails if neither the welcome message nor the main menu comes within 600 frames.
		Assert.True(Player.Until("Msg welcome", 600) || Application.loadedLevelName == "OutTour");
	}

	// Starts the game again on the same saves, as after closing the app.
	protected void Restart()
	{
		// GAME_DATA_PATH is unchanged, so the game boots again on this test's saves.
		Player.ResetStatics();
		Player.Boot();
		Player.Frames(60);
	}

	protected static SingleplayerStateData Tour
	{
		get { return GameDataManager.Instance.SingleplayerStateData; }
	}

	protected static PlayerStateData Profile
	{
		get { return GameDataManager.Instance.PlayerStateData; }
	}

	// The four tutorial stages and the in-tour tutorials are behind: the tour stages are next.
	protected static void TutorialsDone()
	{
		Tour.CurrentTutorialId = 4;
		Profile.OutgameTutorialRestDayFeatureFinished = true;
		Profile.OutgameTutorialEnergyDistributionFinished = true;
		Profile.OutgameTutorialBikeFinished = true;
		Profile.OutgameTutorialChallengesFinished = true;
		Profile.OutgameTutorialEtapeDetailsFinished = true;
		Profile.OutgameTutorialInTourCurrentStep = MenuController.TutorialTour_States.NONE;
	}

	protected static void UntilScene(string scene, int frames = 600)
	{
		// Stops as soon as the scene is loaded. After the given frames, the assert fails with the
		// scene that is up instead.
		for (int i = 0; i < frames && Application.loadedLevelName != scene; i++)
			Player.Frames(1);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	// The text of the label at that path, or null when none is shown.
	protected static string Text(string path)
	{
		GameObject go = Player.Find(path);
		// The path must name a label: a shown object without a UILabel throws here rather than
		// giving null.
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	protected static bool Shown(string path)
	{
		return Player.Find(path) != null;
	}

	public virtual void Dispose()
	{
		PlayerLoop.Reset();
		Player.ResetStatics();
		// Only an IOException is ignored, which leaves the folder in the temp directory. Any other
		// failure to delete ends the test with an error.
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
