/*
 * While the game is not marked as rated, shows the rate-app popup at one of three milestones, each
 * at most once through a saved flag. The checks run in a fixed order: etape 15 with a top-three
 * result, then the etape after the tour ends, then 15 or more launches. Only the first branch
 * whose condition holds runs on a call. The flag is set and saved even when no RateAppPopup
 * instance exists to show.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class RateAppPopupManager
{
	public static void DecideToShowRateAppPopup()
	{
		if (!GameDataManager.Instance.PlayerStateData.RateAppPopupGameRated)
		{
			// This branch runs only at etape id 15.
			if (!GameDataManager.Instance.PlayerStateData.RateAppPopupShownAfterStage10 && GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId == 15)
			{
				// The player qualifies with a top-three place in any of these lists: cyclists by
				// total time, by green points, by polka points, riders aged 25 or under by time,
				// or teams by total time. Each list is indexed 0–2, so it needs at least three
				// entries.
				List<CyclistData> sortedByTime = GameDataManager.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList();
				List<CyclistData> sortedByGreen = GameDataManager.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.GreenPoints).ToList();
				List<CyclistData> sortedByPolka = GameDataManager.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.PolkaPoints).ToList();
				List<CyclistData> cyclistsBelow25 = GameDataManager.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList();
				// The age limit is inclusive, so a 25-year-old counts.
				cyclistsBelow25 = cyclistsBelow25.FindAll(c => c.StaticData.Age <= 25);
				List<TeamData> sortedTeams = GameDataManager.Instance.SingleplayerStateData.TourTeams.OrderBy(t => t.TotalTime()).ToList();
				if (sortedByTime[0].TeamData.IsPlayerTeam || sortedByTime[1].TeamData.IsPlayerTeam || sortedByTime[2].TeamData.IsPlayerTeam ||
					sortedByGreen[0].TeamData.IsPlayerTeam || sortedByGreen[1].TeamData.IsPlayerTeam || sortedByGreen[2].TeamData.IsPlayerTeam ||
					sortedByPolka[0].TeamData.IsPlayerTeam || sortedByPolka[1].TeamData.IsPlayerTeam || sortedByPolka[2].TeamData.IsPlayerTeam ||
					cyclistsBelow25[0].TeamData.IsPlayerTeam || cyclistsBelow25[1].TeamData.IsPlayerTeam || cyclistsBelow25[2].TeamData.IsPlayerTeam ||
					sortedTeams[0].IsPlayerTeam || sortedTeams[1].IsPlayerTeam || sortedTeams[2].IsPlayerTeam)
				{
					ShowPopup();
					GameDataManager.Instance.PlayerStateData.RateAppPopupShownAfterStage10 = true;
					GameDataManager.Instance.PlayerStateData.SaveDynamicData();
				}
			}
			else if (!GameDataManager.Instance.PlayerStateData.RateAppPopupShownAfterTour && 
			         GameDataManager.Instance.SingleplayerStateData.CurrentEtapeId == (4 + GameDataManager.Instance.GetNumberOfNormalEtapes()) + 1)
			{
				ShowPopup();
				GameDataManager.Instance.PlayerStateData.RateAppPopupShownAfterTour = true;
				GameDataManager.Instance.PlayerStateData.SaveDynamicData();
			}
			else if (!GameDataManager.Instance.PlayerStateData.RateAppPopupShownAfter15thLaunch && 
			         GameDataManager.Instance.PlayerStateData.RateAppPopupLaunchCount >= 15)
			{
				ShowPopup();
				GameDataManager.Instance.PlayerStateData.RateAppPopupShownAfter15thLaunch = true;
				GameDataManager.Instance.PlayerStateData.SaveDynamicData();
			}
		}
	}
	
	private static void ShowPopup()
	{
		if(RateAppPopup.Instance != null)
		{
			RateAppPopup.Instance.Show(true);
		}
	}
	
	public static void OpenStore()
	{
		Application.OpenURL(Globals.RATE_APP_LINK);
	}
}
