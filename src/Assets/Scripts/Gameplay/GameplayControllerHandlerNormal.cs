/*
 * Runs a normal race stage and sets up the cyclists at its start. The field comes from the
 * multiplayer opponents or from the tour teams, with the player team first. On start the rankings
 * are created before the grid is built, because the grid is sorted by those rankings and jerseys.
 * While the stage runs, name labels refresh on a timer and the virtual yellow ranking updates
 * every five seconds. At the finish the handler notifies each cyclist, picks the next scene and
 * then hands over to the base sequence. Objectives and challenges are checked from each cyclist's
 * finishing position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameplayControllerHandlerNormal: GameplayControllerHandlerGeneric
{
	/// <summary>
	/// Starts at 1 so the first label refresh comes after one second; after that
	/// UpdateShownCyclistNames resets it to 3.
	/// </summary>
	private float DisplayedCyclistNamesTimer = 1;
	/// <summary>
	/// Countdown in seconds; UpdateVirtualYellowRanking resets it to 5 each time the ranking
	/// updates.
	/// </summary>
	private float VirtualYellowRankingUpdateTimes = 5;
	/// <summary>
	/// Latch so the CHAMPS sound plays at most once for this handler.
	/// </summary>
	private bool isChampsSoundPlaying = false;

	public GameplayControllerHandlerNormal(GameplayController proxy) : base(proxy) {}

	public override void Start()
	{
		base.Start();
		
		// Must come before SetStartPositionOfCyclists, which reads the yellow, green, polka and
		// white rankings built here.
		Singleton<StatisticsHelper>.Instance.StartRanking(Adapter.Cyclists);
		
		StartingProgress = 0.9f;
		
		SetStartPositionOfCyclists();
		
		// Set to 1 only after the grid is placed; 0.9 marks the point before positioning.
		StartingProgress = 1f;
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	public override void OnDestroy()
	{
		// Skips clearing when the singleton is no longer available.
		if (Singleton<StatisticsHelper>.Instance != null)
		{
			Singleton<StatisticsHelper>.Instance.ClearRanking();
		}
	}

	#region INITIALIZATION
	protected override void InstantiateCyclistsAndTeams()
	{
		List<TeamData> finalPlayerList;
		
		if (GameplayController.Instance.IsMultiplayer)
		{
			finalPlayerList = Singleton<GameDataManager>.Instance.MultiplayerStateData.CurrentMultiplayerOpponents;
		}
		else
		{
			// Sorting by a bool in descending order puts true first, so the player team leads;
			// LINQ ordering is stable, so the other teams keep their order.
			finalPlayerList = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams
				.OrderByDescending(t => t.IsPlayerTeam)
				.ToList();
		}
		
		Helpers.AssertError(finalPlayerList != null && finalPlayerList.Count > 0,
		                    "GameplayControllerHandlerNormal::InstantiateCyclistsAndTeams - player list is empty!");
			
		GameObject cyclistsNode = new GameObject("Cyclists");
		// Running index across all teams, inactive cyclists included, so each created cyclist gets
		// a distinct number.
		var count = 0;
		
		foreach (TeamData team in finalPlayerList)
		{
			Team teamInstance = new Team(team);
			
			if (Singleton<Controller>.Instance.ShouldOptimizePerformance)
			{
				// A leader gets a 10000 bonus on top of the sum of its four parameters. For
				// example, a leader whose parameters sum to 200 scores 10200, while a non-leader
				// summing 350 scores 350.
				List<CyclistData> sortedCyclists = team.Cyclists
					.OrderByDescending(c => (c.IsLeader() ? 10000 : 0) + c.StaticData.CardioParam + c.StaticData.SpeedParam + c.StaticData.StaminaParam + c.StaticData.StrengthParam)
					.ToList();
				
				Helpers.AssertError(sortedCyclists.Count == 5,
				                    "GameplayControllerHandlerNormal::InstantiateCyclistsAndTeams - wrong number of cyclists in a team!");
				
				// Player teams keep all five cyclists active, other teams only their top three.
				// The other two become inactive cyclists, which are created without the Cyclists
				// node.
				int toBeInstantiatedCount = team.IsPlayerTeam
					? 5
					: 3;
				
				for (int i = 0; i < sortedCyclists.Count; i++)
				{
					if (i < toBeInstantiatedCount)
					{
						Cyclist cyclist = CreateCyclistObject(sortedCyclists[i], cyclistsNode, count, team.IsPlayerTeam);
						count++;
						teamInstance.AddCyclist(cyclist);
					}
					else
					{
						Cyclist cyclist = CreateInactiveCyclistObject(sortedCyclists[i], count, team.IsPlayerTeam);
						count++;
						teamInstance.InactiveCyclists.Add(cyclist);
					}
				}
			}
			else
			{
				// Without optimization every cyclist is instantiated, with leaders first.
				List<CyclistData> sortedCyclists = team.Cyclists
					.OrderByDescending(c => c.IsLeader())
					.ToList();
				
				foreach (CyclistData cyclistRuntimeData in sortedCyclists)
				{
					Cyclist cyclist = CreateCyclistObject(cyclistRuntimeData, cyclistsNode, count, team.IsPlayerTeam);
					count++;
					teamInstance.AddCyclist(cyclist);
				}
			}
			
			Adapter.Teams.Add(teamInstance);
		}
	}
	#endregion

	#region START
	protected override void SetStartPositionOfCyclists()
	{
		// Team of the cyclist ranked first in each ranking, or null when that ranking is missing
		// or empty.
		TeamData yellowTeam = (Singleton<StatisticsHelper>.Instance != null && Singleton<StatisticsHelper>.Instance.YellowRanking != null && Singleton<StatisticsHelper>.Instance.YellowRanking.Length > 0) ? Singleton<StatisticsHelper>.Instance.YellowRanking[0].data.TeamData : null;
		TeamData greenTeam = (Singleton<StatisticsHelper>.Instance != null && Singleton<StatisticsHelper>.Instance.GreenRanking != null && Singleton<StatisticsHelper>.Instance.GreenRanking.Length > 0) ? Singleton<StatisticsHelper>.Instance.GreenRanking[0].data.TeamData : null;
		TeamData polkaTeam = (Singleton<StatisticsHelper>.Instance != null && Singleton<StatisticsHelper>.Instance.PolkaRanking != null && Singleton<StatisticsHelper>.Instance.PolkaRanking.Length > 0) ? Singleton<StatisticsHelper>.Instance.PolkaRanking[0].data.TeamData : null;
		TeamData whiteTeam = (Singleton<StatisticsHelper>.Instance != null && Singleton<StatisticsHelper>.Instance.WhiteRanking != null && Singleton<StatisticsHelper>.Instance.WhiteRanking.Length > 0) ? Singleton<StatisticsHelper>.Instance.WhiteRanking[0].data.TeamData : null;
		
		List<Team> teams = GameplayController.Instance.Teams;
		
		for (int i = 0; i < teams.Count; i++)
		{
			// The team data value, truncated to an int; it is subtracted from the sort key below.
			teams[i].PositioningFactor = (int)teams[i].data.GetValue();
		}
		
		// Lower keys start further forward. The key is the yellow index minus 10000 per jersey
		// held, minus 2000 for player cyclists, minus 1000 per jersey-leading team and minus
		// PositioningFactor. For example, a player cyclist at yellow index 40 in the yellow team
		// with factor 50 gets 40-(2000+1000+50) = -3010. An AI cyclist at index 3 with factor 60
		// gets -57.
		List<Cyclist> rankingCyclists = Adapter.Cyclists
			.OrderBy(c => Singleton<StatisticsHelper>.Instance.GetYellowIndex(c)
			        - ((c.data.IsYellowJersey ? 10000 : 0)
			        + ((c.data.IsGreenJersey && c.data.GreenPoints > 0) ? 10000 : 0)
			        + ((c.data.IsPolkaJersey && c.data.PolkaPoints > 0) ? 10000 : 0)
			        + (c.data.IsWhiteJersey ? 10000 : 0)
			        + ((c is CyclistPlayer) ? 2000 : 0)
			        + ((c.data.TeamData == yellowTeam) ? 1000 : 0)
			        + ((c.data.TeamData == greenTeam && c.data.GreenPoints > 0) ? 1000 : 0)
			        + ((c.data.TeamData == polkaTeam && c.data.PolkaPoints > 0) ? 1000 : 0)
			        + ((c.data.TeamData == whiteTeam) ? 1000 : 0)
			        + c.Team.PositioningFactor
			       )).ToList();
		
		for (int i = 0; i < rankingCyclists.Count; i++)
		{
			// Yellow takes the fixed front spot at x 18 in lane 8. Green and polka, only when they
			// have points, go to x 17 in lanes 4 and 12.
			if (rankingCyclists[i].data.IsYellowJersey)
			{
				rankingCyclists[i].Position = new Vector2(18f, 0);
				rankingCyclists[i].RoadLane = rankingCyclists[i].PreviousRoadLane =
					8;
				continue;
			}
			
			if (rankingCyclists[i].data.IsGreenJersey && rankingCyclists[i].data.GreenPoints > 0)
			{
				rankingCyclists[i].Position = new Vector2(17f, 0);
				rankingCyclists[i].RoadLane = rankingCyclists[i].PreviousRoadLane =
					4;
				continue;
			}
			
			if (rankingCyclists[i].data.IsPolkaJersey && rankingCyclists[i].data.PolkaPoints > 0)
			{
				rankingCyclists[i].Position = new Vector2(17f, 0);
				rankingCyclists[i].RoadLane = rankingCyclists[i].PreviousRoadLane =
					12;
				continue;
			}
			
			// White takes lane 4 when the green leader has no points, otherwise lane 12 when the
			// polka leader has none.
			if (Singleton<StatisticsHelper>.Instance.GreenRanking[0].data.GreenPoints <= 0 && rankingCyclists[i].data.IsWhiteJersey)
			{
				rankingCyclists[i].Position = new Vector2(17f, 0);
				rankingCyclists[i].RoadLane = rankingCyclists[i].PreviousRoadLane =
					4;
				continue;
			}
			
			if (Singleton<StatisticsHelper>.Instance.PolkaRanking[0].data.PolkaPoints <= 0 && rankingCyclists[i].data.IsWhiteJersey)
			{
				rankingCyclists[i].Position = new Vector2(17f, 0);
				rankingCyclists[i].RoadLane = rankingCyclists[i].PreviousRoadLane =
					12;
				continue;
			}
			
			// Otherwise, don't have a jersey, randomize all that are left!
			rankingCyclists[i].Position = new Vector2(17f
			                                          - MapHelpers.RoadElementWidthInSceneValues*i/5f
			                                          - Random.Range(0f, MapHelpers.RoadElementWidthInSceneValues*2f), 0);
			// The x above drops back a fifth of a road element per sort index, plus 0–2 elements
			// at random. The integer Random.Range excludes its maximum, so the lane is 0–15, and
			// PreviousRoadLane is set equal to it.
			rankingCyclists[i].RoadLane = rankingCyclists[i].PreviousRoadLane = Random.Range(0, 16);
		}
	}
	#endregion

	protected override void UpdateSounds()
	{
		// Fires once the first cyclist in Adapter.Cyclists is visible and within the last four
		// tiles, e.g. tile 96 or later on a 100-tile map.
		if (isChampsSoundPlaying == false && Adapter.Cyclists[0].renderer.isVisible && Adapter.Cyclists[0].GetCurrentTile() >= Adapter.Map.LengthInTiles - 4)
		{
			isChampsSoundPlaying = true;
			Singleton<SoundManager>.Instance.PlaySound("CHAMPS", false);
		}
	}
	
    protected override void UpdateShownCyclistNames()
    {
        DisplayedCyclistNamesTimer -= Time.deltaTime;

        if (DisplayedCyclistNamesTimer <= 0)
        {
            // Refreshes every 3 seconds after the first.
            DisplayedCyclistNamesTimer = 3f;

            foreach (var cyclist in Adapter.Cyclists)
            {
                // Clears every label except the player's before picking again.
                cyclist.NameLabelsParent.SetActive(cyclist is CyclistPlayer);
            }
        
            int count = 0;
			// Half-width of the window around the camera, taken from 1.5 screen widths, so the
			// window spans three screen widths.
			float onScreenHalfPosition = MapHelpers.PixelValueToSceneValue(Screen.width*1.5f);
			
			List<Cyclist> onScreenCyclists = Adapter.Cyclists.FindAll(c => c.Position.x > Adapter.GameCamera.Position.x - onScreenHalfPosition
			                                                          && c.Position.x < Adapter.GameCamera.Position.x + onScreenHalfPosition);
	        
	        // Priority to player cyclists, jersey leaders and first cyclist
	        foreach (var cyclist in onScreenCyclists)
	        {
                // This pass ignores the limit of 10, so count can already exceed it.
                if (cyclist is CyclistPlayer ||
			        Singleton<StatisticsHelper>.Instance.GetYellowIndex(cyclist) == 0 ||
			        Singleton<StatisticsHelper>.Instance.GetGreenIndex(cyclist) == 0 ||
			        Singleton<StatisticsHelper>.Instance.GetPolkaIndex(cyclist) == 0 ||
			        Singleton<StatisticsHelper>.Instance.GetWhiteIndex(cyclist) == 0 ||
			        Adapter.Cyclists[0] == cyclist)
			    {
			        cyclist.NameLabelsParent.SetActive(true);
			        count++;
			    }
	        }

            // Priority to breakaway cyclists
            foreach (var cyclist in onScreenCyclists)
            {
                if (count >= 10)
                {
                    break;
                }

                // Breakaway cyclists fill the remaining places up to 10.
                if (cyclist.IsOffensive() && !cyclist.NameLabelsParent.activeSelf)
                {
                    cyclist.NameLabelsParent.SetActive(true);
                    count++;
                }
            }
			
			// Priority to first ranked cyclists
			if (count < 10)
			{
				// Goes round robin through the yellow, green, polka and white rankings at the same
				// index. It labels on-screen cyclists not yet shown until 10 are shown or the
				// index reaches the cyclist count.
				var index = 0;
				
				while (true)
				{
					if (count >= 10) break;
					
					if (Singleton<StatisticsHelper>.Instance.YellowRanking.Length > index)
					{
						Cyclist yellowCyclist = Singleton<StatisticsHelper>.Instance.YellowRanking[index];
						
						if (!yellowCyclist.NameLabelsParent.activeSelf && onScreenCyclists.Contains(yellowCyclist))
						{
							yellowCyclist.NameLabelsParent.SetActive(true);
							count++;
						}
					}
					
					if (count >= 10) break;
					
					if (Singleton<StatisticsHelper>.Instance.GreenRanking.Length > index)
					{
						Cyclist greenCyclist = Singleton<StatisticsHelper>.Instance.GreenRanking[index];
						
						if (!greenCyclist.NameLabelsParent.activeSelf && onScreenCyclists.Contains(greenCyclist))
						{
							greenCyclist.NameLabelsParent.SetActive(true);
							count++;
						}
					}
					
					if (count >= 10) break;
					
					if (Singleton<StatisticsHelper>.Instance.PolkaRanking.Length > index)
					{
						Cyclist polkaCyclist = Singleton<StatisticsHelper>.Instance.PolkaRanking[index];
						
						if (!polkaCyclist.NameLabelsParent.activeSelf && onScreenCyclists.Contains(polkaCyclist))
						{
							polkaCyclist.NameLabelsParent.SetActive(true);
							count++;
						}
					}
					
					if (count >= 10) break;
					
					if (Singleton<StatisticsHelper>.Instance.WhiteRanking.Length > index)
					{
						Cyclist whiteCyclist = Singleton<StatisticsHelper>.Instance.WhiteRanking[index];
						
						if (!whiteCyclist.NameLabelsParent.activeSelf && onScreenCyclists.Contains(whiteCyclist))
						{
							whiteCyclist.NameLabelsParent.SetActive(true);
							count++;
						}
					}
					
					index++;
					
					if (index >= GameplayController.Instance.Cyclists.Count) break;
				}
			}
			
			if (Singleton<Controller>.Instance.ShouldOptimizePerformance)
			{
				foreach (Cyclist cyclist in Adapter.Cyclists)
				{
					// With optimization on, only cyclists showing a label keep their animations.
					cyclist.ShowAnimations(cyclist.NameLabelsParent.activeSelf);
				}
			}
		}
	}
	
    protected override void UpdateVirtualYellowRanking(bool force)
    {
		VirtualYellowRankingUpdateTimes -= Time.deltaTime;
		
        // force runs the update regardless of the timer, and the timer restarts either way.
        if (force || VirtualYellowRankingUpdateTimes <= 0)
        {
			VirtualYellowRankingUpdateTimes = 5f;
			
            Singleton<StatisticsHelper>.Instance.UpdateVirtualYellowRanking();
        }
    }

    protected override void HandlingCyclistJerseys()
    {
        Singleton<StatisticsHelper>.Instance.UpdateCyclistJerseys();
    }

	protected override void SetSceneToLoadAfterStageFinished()
	{
		// Sends the player to the bike screen while the summed bike levels are below the total
		// maximum; otherwise no subscreen is opened.
		if (Singleton<GameDataManager>.Instance.BikeStaticData.GetSumOfAllLevels(Singleton<GameDataManager>.Instance.PlayerStateData.BikeData) < Singleton<GameDataManager>.Instance.BikeStaticData.GetTotalMaximumLevel())
		{
			Globals.SUBSCREEN_TO_LOAD = "BikeScreen";
		}
		else
		{
			Globals.SUBSCREEN_TO_LOAD = null;
		}
			
		Globals.SCENE_TO_LOAD = "Tour";
	}

    protected override IEnumerator StageFinished()
    {
        foreach (var cyclist in Adapter.Cyclists)
        {
            // Every cyclist is told first, before the scene is chosen and the base sequence runs.
            cyclist.StageFinished();
        }
		
		SetSceneToLoadAfterStageFinished();
		
        // The base finish sequence runs as a coroutine and is awaited.
        yield return Coroutiner.StartCoroutine(base.StageFinished());
    }
	
	protected override void HandlingTourObjectives ()
	{
		// Built in Adapter.Cyclists order, so IndexOf gives each player-team cyclist's position in
		// that list, or -1 when it is absent.
		List<CyclistData> cyclistsDatas = new List<CyclistData>();
		
		foreach (Cyclist cyclist in Adapter.Cyclists)
		{
			cyclistsDatas.Add(cyclist.data);
		}
		
		foreach (CyclistData cyclistData in Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists)
		{
			Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.VerifyObjectiveTrigger(PlayerObjectiveEvent.FINISH_ETAPE, cyclistData, Adapter.Map.EtapeData.StaticData.EtapeTourId, EtapeGateType.NONE, cyclistsDatas.IndexOf(cyclistData));
		}
		
		// On the last normal stage, each player cyclist also reports FINISH_TOUR with its yellow
		// index.
		if (Adapter.Map.EtapeData.StaticData.EtapeTourId == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes())
		{
			foreach (Cyclist cyclist in Adapter.PlayerCyclists)
			{
				Singleton<GameDataManager>.Instance.SingleplayerStateData.TourObjectivesManager.VerifyObjectiveTrigger(PlayerObjectiveEvent.FINISH_TOUR, cyclist.data, Adapter.Map.EtapeData.StaticData.EtapeTourId, EtapeGateType.NONE, Singleton<StatisticsHelper>.Instance.GetYellowIndex(cyclist));
			}
		}
	}

	protected override void HandlingChallenges()
	{
		// Challenges are not checked in the tutorial.
		if (!Adapter.IsTutorial)
		{
			Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToFinishingStageForWholeTeam(this);
		}
	}
}
