/*
 * Multiplayer variant of the normal stage: it returns to the Tournament scene, runs its own finish
 * sequence, skips tour objectives and checks only multiplayer challenges.
 */
using UnityEngine;
using System.Collections;

public class GameplayControllerHandlerNormalMultiplayer: GameplayControllerHandlerNormal
{
    public GameplayControllerHandlerNormalMultiplayer(GameplayController proxy) : base(proxy) {}

	protected override void SetSceneToLoadAfterStageFinished()
	{
		Globals.SCENE_TO_LOAD = "Tournament";
	}

	/// <summary>
	/// Does not call the base sequence or each cyclist's StageFinished. Each yield spreads the
	/// saves, hiding and garbage collection over separate frames.
	/// </summary>
	protected override IEnumerator StageFinished()
	{
		HandlingChallenges();
		Singleton<StatisticsHelper>.Instance.UpdateHighestRankings();
		
		SetSceneToLoadAfterStageFinished();
		GameplayUI.Instance.ShowEndRanking();

		yield return null;
		
	    Singleton<GameDataManager>.Instance.SingleplayerStateData.SaveDynamicData();

		yield return null;

		Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();

		yield return null;
		
		Adapter.Map.gameObject.SetActive(false);
		
		yield return null;
		
		Adapter.Cyclists[0].transform.parent.gameObject.SetActive(false);
		
		yield return null;
		
		System.GC.Collect();
		
		yield return null;
	}

	protected override void HandlingTourObjectives () {}

	protected override void HandlingChallenges()
	{
		Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToMultiplayer();
	}
}
