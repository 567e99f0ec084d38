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
}
