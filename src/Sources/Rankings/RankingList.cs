/*
 * Shows ranking tables as a scrolling list of reusable row cells: standings by time, points or
 * distance, team, multiplayer, friends, tournament and matchmaking. On startup Init builds or
 * reuses one cell per tour cyclist and stacks them vertically, showing a loading bar as it goes.
 * Each Load method then fills rows from index 0 upward through a Fill helper. SetCellActive
 * colours each row and records it in ActiveCells. Update uses ActiveCells to hide rows outside a
 * vertical window around the list's position. RefreshList finally hides leftover pooled rows and
 * resets the scroll view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RankingList : MonoBehaviour
{
	public GameObject RankingCellPrefab;
	public GameObject TopCell;
	public LoadingBar LoadingBar;
	/// <summary>
	/// Pool of every cell created so far, in row order; row N is Ranks[N] because cells are
	/// requested by sequential indexes and GenerateCell appends.
	/// </summary>
	public List<GameObject> Ranks = new List<GameObject>();
	/// <summary>
	/// Rows the current ranking shows; Update toggles only these, so rows left out stay hidden.
	/// </summary>
	public List<GameObject> ActiveCells = new List<GameObject>();
	public UIGrid Grid;
	public Color AlternateCellColor;
	
	/// <summary>
	/// Set at the end of Init; gates Update's culling and stops OnEnable from starting Init again.
	/// </summary>
	public  bool	CellsCreated = false;

	private void Awake() 
	{
		StartCoroutine(Init());
	}

	private void Update()
	{
		// A cell is hidden when it sits more than 700 units above or more than 1000 units below
		// this object's local y. Example: list y 500 and cell y -1600 gives 1600 > 1500, so it is
		// hidden; cell y -100 gives 100 + 700 = 800, not below 500, and 100 is not above 1500, so
		// it is shown.
		if(CellsCreated)
		{
			foreach(GameObject cell in ActiveCells)
			{
				if((-cell.transform.localPosition.y + 700f < transform.localPosition.y) || (-cell.transform.localPosition.y > transform.localPosition.y + 1000f))
				{
					cell.SetActive(false);
				}
				else
				{
					cell.SetActive(true);
				}
			}
		}
	}

	void OnDisable()
	{
	}

	void OnEnable()
	{
		if(!CellsCreated)
		{
			StartCoroutine(Init());
		}
	}

	/// <summary>
	/// Reuses pooled cells or creates new ones so that each tour cyclist has a row. Each row is
	/// placed at index * -cellHeight, for example index 3 at height 100 goes to y -300, and starts
	/// hidden.
	/// </summary>
	public IEnumerator Init()
	{
		LoadingBar.LoadingBarSprite.fillAmount = 0.1f;
		LoadingBar.gameObject.SetActive(true);
		yield return null;
		
		for(int index = 0; index < Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Count; ++ index)
		{
			var rankCellObject = Ranks.ElementAtOrDefault(index) ?? GenerateCell();

			// Also updates the field used by CenterOn, which ends up holding the sprite height of
			// the last cell.
			cellHeight = rankCellObject.GetComponent<UISprite>().height;
			rankCellObject.transform.localPosition = new Vector3(0, index * -cellHeight, 0);
			// Zero-padded names such as "00042" keep the name order the same as the row order.
			rankCellObject.name = index.ToString("00000");
			rankCellObject.SetActive(false);

			// Yields a frame every 25 cells so the loading bar can redraw; with 200 cyclists the
			// bar is at 0.5 after row 100.
			if((index + 1) % 25 == 0)
			{
				LoadingBar.LoadingBarSprite.fillAmount = (float)(index + 1) / Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Count;
				yield return null;
			}
		}

		LoadingBar.LoadingBarSprite.fillAmount = 1;
		yield return null;
		LoadingBar.gameObject.SetActive(false);

		GetComponent<UIScrollView>().ResetPosition();
		CellsCreated = true;
	}

	int cellHeight = 100;
	public void CenterOn(int position)
	{
		// Scrolls by whole rows; position 5 with a cell height of 100 moves the view 500 units up.
		GetComponent<UIScrollView>().MoveRelative(new Vector3(0, position * cellHeight, 0));
	}

	/// <summary>
	/// The gap is measured against cyclists[0], so the input must be sorted leader-first and must
	/// not be empty. Rank is the position in the full list while index counts only the rows shown.
	/// Example: with displayAll false and player riders at positions 4 and 9, rows 0 and 1 show
	/// ranks 5 and 10.
	/// </summary>
	public void LoadYellowRanking(Cyclist[] cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float timeCyclist1 = cyclists[0].VirtualTotalTime;
		for (int i = 0; i < cyclists.Length; i++)
		{
			if(displayAll || cyclists[i].data.TeamData.IsPlayerTeam)
			{
				int rank = i + 1;
				float timeCyclist2 = cyclists[i].VirtualTotalTime;
				float timeDiff = timeCyclist2 - timeCyclist1;

				// Player-team riders show the name stored in the player's state, keyed by
				// CyclistId; other riders use their static full name.
				FillRowWithData(index, rank, cyclists[i].data.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].data.StaticData.CyclistId] : cyclists[i].data.StaticData.FullName, cyclists[i].data.TeamData, cyclists[i].data.StaticData.Nationality, timeCyclist2, timeDiff, displayAll);
				index++;
			}
		}

		RefreshList(index);
	}

	/// <summary>
	/// Same as the Cyclist[] overload but reads stored TotalTime from CyclistData instead of the
	/// virtual total time.
	/// </summary>
	public void LoadYellowRanking(List<CyclistData> cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float timeCyclist1 = cyclists[0].TotalTime;
		for (int i = 0; i < cyclists.Count; i++)
		{
			if(cyclists[i].TeamData.IsPlayerTeam || displayAll)
			{
				int rank = i + 1;
				float timeCyclist2 = cyclists[i].TotalTime;
				float timeDiff = timeCyclist2 - timeCyclist1;

				FillRowWithData(index, rank, cyclists[i].TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].StaticData.CyclistId] : cyclists[i].StaticData.FullName, cyclists[i].TeamData, cyclists[i].StaticData.Nationality, timeCyclist2, timeDiff, displayAll);
				index++;
			}
		}

		RefreshList(index);
	}

	/// <summary>
	/// Points rows compare with the leader, so riders behind get a negative gap. Example: leader
	/// 200 and rider 150 gives -50, shown as "-50".
	/// </summary>
	public void LoadGreenRanking(Cyclist[] cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float p1 = cyclists[0].VirtualGreenPoints;
		for (int i = 0; i < cyclists.Length; i++)
		{
			if(displayAll || cyclists[i].data.TeamData.IsPlayerTeam)
			{
				int rank = i + 1;
				float p2 = cyclists[i].VirtualGreenPoints;
				float diff = p2 - p1;

				FillRowWithData(index, rank, cyclists[i].data.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].data.StaticData.CyclistId] : cyclists[i].data.StaticData.FullName, cyclists[i].data.TeamData, cyclists[i].data.StaticData.Nationality, p2, diff, displayAll, true);
				index++;
			}
		}

		RefreshList(index);
	}

	public void LoadGreenRanking(List<CyclistData> cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float p1 = cyclists[0].GreenPoints;
		for (int i = 0; i < cyclists.Count; i++)
		{
			if(cyclists[i].TeamData.IsPlayerTeam || displayAll)
			{
				int rank = i + 1;
				float p2 = cyclists[i].GreenPoints;
				float diff = p2 - p1;

				FillRowWithData(index, rank, cyclists[i].TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].StaticData.CyclistId] : cyclists[i].StaticData.FullName, cyclists[i].TeamData, cyclists[i].StaticData.Nationality, p2, diff, displayAll, true);
				index++;
			}
		}

		RefreshList(index);
	}

	public void LoadPolkaRanking(Cyclist[] cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float p1 = cyclists[0].VirtualPolkaPoints;

		for (int i = 0; i < cyclists.Length; i++)
		{
			if(displayAll || cyclists[i].data.TeamData.IsPlayerTeam)
			{
				int rank = i + 1;
				float p2 = cyclists[i].VirtualPolkaPoints;
				float diff = p2 - p1;

				FillRowWithData(index, rank, cyclists[i].data.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].data.StaticData.CyclistId] : cyclists[i].data.StaticData.FullName, cyclists[i].data.TeamData, cyclists[i].data.StaticData.Nationality, p2, diff, displayAll, true);
				index++;
			}
		}

		RefreshList(index);
	}

	public void LoadPolkaRanking(List<CyclistData> cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float p1 = cyclists[0].PolkaPoints;

		for (int i = 0; i < cyclists.Count; i++)
		{
			if(cyclists[i].TeamData.IsPlayerTeam || displayAll)
			{
				int rank = i + 1;
				float p2 = cyclists[i].PolkaPoints;
				float diff = p2 - p1;

				FillRowWithData(index, rank, cyclists[i].TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].StaticData.CyclistId] : cyclists[i].StaticData.FullName, cyclists[i].TeamData, cyclists[i].StaticData.Nationality, p2, diff, displayAll, true);
				index++;
			}
		}

		RefreshList(index);
	}

	public void LoadWhiteRanking(Cyclist[] cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float timeCyclist1 = cyclists[0].VirtualTotalTime;

		for (int i = 0; i < cyclists.Length; i++)
		{
			if(displayAll || cyclists[i].data.TeamData.IsPlayerTeam)
			{
				int rank = i + 1;
				float timeCyclist2 = cyclists[i].VirtualTotalTime;
				float timeDiff = timeCyclist2 - timeCyclist1;

				FillRowWithData(index, rank, cyclists[i].data.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].data.StaticData.CyclistId] : cyclists[i].data.StaticData.FullName, cyclists[i].data.TeamData, cyclists[i].data.StaticData.Nationality, timeCyclist2, timeDiff, displayAll);
				index++;
			}
		}

		RefreshList(index);
	}

	public void LoadWhiteRanking(List<CyclistData> cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float timeCyclist1 = cyclists[0].TotalTime;

		for (int i = 0; i < cyclists.Count; i++)
		{
			if(cyclists[i].TeamData.IsPlayerTeam || displayAll)
			{
				int rank = i + 1;
				float timeCyclist2 = cyclists[i].TotalTime;
				float timeDiff = timeCyclist2 - timeCyclist1;

				FillRowWithData(index, rank, cyclists[i].TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclists[i].StaticData.CyclistId] : cyclists[i].StaticData.FullName, cyclists[i].TeamData, cyclists[i].StaticData.Nationality, timeCyclist2, timeDiff, displayAll);
				index++;
			}
		}

		RefreshList(index);
	}

	/// <summary>
	/// Unlike the cyclist rankings, the reference time is taken from the first team that is shown.
	/// With displayAll false, gaps are therefore relative to the best player team, not to the
	/// overall leader.
	/// </summary>
	public void LoadTeamRanking(List<TeamData> teams, bool displayAll)
	{
		int index = 0;
		float timeTeam1 = 0;
		ActiveCells.Clear();

		for (int i = 0; i < teams.Count; i++)
		{
			if(teams[i].IsPlayerTeam || displayAll)
			{
				int rank = i + 1;
				float timeTeam2 = teams[i].TotalTime();
				timeTeam1 = index == 0 ? teams[i].TotalTime() : timeTeam1;
				float timeDiff = teams[i].TotalTime() - timeTeam1;

				FillRowWithData(index, rank, teams[i].FullName, teams[i], teams[i].Nationality, timeTeam2, timeDiff, displayAll);
				index++;
			}
		}

		RefreshList(index);
	}

	/// <summary>
	/// Points are shown raw, with no gap, prize or highlight; the 10-argument overload passes
	/// showPrize false.
	/// </summary>
	public void LoadMultiplayerRanking(List<Team> teams, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		for (int i = 0; i < teams.Count; i++)
		{
			if(teams[i].data.IsPlayerTeam || displayAll)
			{
				int rank = i + 1;
				float points = teams[i].MultiplayerPoints();

				FillTournamentCellWithData(index, rank, teams[i].data.MultiplayerFacebookName, teams[i].data.Jersey.JerseyDataId, teams[i].data.Nationality, points, 0, null, false, teams[i].data.GetValue());
				index++;
			}
		}

		RefreshList(index);
	}

	/// <summary>
	/// Entries with a score of 0 or less are skipped and do not use up a rank, because rank comes
	/// from index and not from i. The gap is always measured from friends[0], even when that entry
	/// is skipped.
	/// </summary>
	public void LoadFriendsRanking(List<BelviniaLeaderboardValue> friends)
	{
		int index = 0;
		float timeTeam1 = 0;
		ActiveCells.Clear();

		for(int i = 0; i < friends.Count; ++ i)
		{
			int rank = index + 1;
			float timeTeam2 = friends[i].Score;
			timeTeam1 = friends[0].Score;
			float timeDiff = timeTeam2 - timeTeam1;
			if(timeTeam2 <= 0)
			{
				continue;
			}

			// The row is highlighted when the entry's user ID matches the signed-in user.
			FillFriendWithData(index, rank, friends[i].User.FBUser.Name, friends[i].JerseyId, (Nationality)friends[i].NationalityId, timeTeam2, timeDiff, friends[i].User.FBUser.Photo, friends[i].User.ID == Singleton<BelviniaManager>.Instance.User.ID, friends[i].TeamValue);
			index ++;
		}
		
		RefreshList(index);
	}

	public void LoadTournamentRanking(List<BelviniaLeaderboardValue> users)
	{
		int index = 0;
		ActiveCells.Clear();
		for(int i = 0; i < users.Count; ++ i)
		{
			float points = users[i].Score;
			
			// Rank comes from the leaderboard entry, so rows keep server ranks; showPrize is true,
			// so each row gets the prize for its rank.
			FillTournamentCellWithData(index, (int)users[i].Rank, users[i].Name, users[i].JerseyId, (Nationality)users[i].NationalityId, points, 0f, null, false, true, users[i].TeamValue);
			index ++;
		}
		
		RefreshList(index);
	}

	public void LoadMatchmakingRanking(List<BelviniaLeaderboardValue> users)
	{
		int finalIndex = 0;
		ActiveCells.Clear();
		for(int i = 0; i < users.Count; ++ i)
		{
			// Entries without bike levels are skipped entirely.
			if (users[i].BikeLevels != null)
			{
				int rank = (int)users[i].Rank;
				int level = 0;
				for(int b = 0; b < users[i].BikeLevels.Length; b ++)
				{
					// Each bike level counts as level + 1. Example: levels [0, 2, 1] give 1 + 3 +
					// 2 = 6.
					level += users[i].BikeLevels[b] + 1;
				}

				// Only users[0] is highlighted; if that entry is skipped, no row is highlighted.
				FillTournamentCellWithData(finalIndex, rank, users[i].Name, users[i].JerseyId, (Nationality)users[i].NationalityId, level, 0, null, i == 0, users[i].TeamValue);
				finalIndex ++;
			}
		}
		
		RefreshList(finalIndex);
	}


	/// <summary>
	/// Returns the gate positions of the team's first three cyclists in finishing order, at most
	/// three of them; expects the team to have at least three cyclists.
	/// </summary>
	private List<int> FindCyclistsIndexInsideGate(Team team, EtapeGateData gate)
	{
		List<int> indexes = new List<int>();
		for(int i = 0; i < gate.Ranking.Count; i ++)
		{
			if (gate.Ranking[i] == team.Cyclists[0].AssignedId ||
				gate.Ranking[i] == team.Cyclists[1].AssignedId ||
				gate.Ranking[i] == team.Cyclists[2].AssignedId)
			{
				indexes.Add(i);
				if (indexes.Count == 3)
				{
					break;
				}
			}
		}

		return indexes;
	}

	/// <summary>
	/// Inserts before the first strictly greater time, which keeps CyclistsTime ascending and puts
	/// a tie after existing equal times. Example: times [10, 20, 30] with 20 inserted become [10,
	/// 20, 20, 30]. With no greater time the entry is appended.
	/// </summary>
	private void AddFakeRiderInsideGate(int assignedId, float time, EtapeGateData gate)
	{
		for(int i = 0; i < gate.CyclistsTime.Count; i ++)
		{
			var t = gate.CyclistsTime[i];
			if (t > time)
			{
				gate.Ranking.Insert(i, assignedId);
				gate.CyclistsTime.Insert(i, time);
				return;
			}
		}
		
		gate.Ranking.Add(assignedId);
		gate.CyclistsTime.Add(time);
	}

	/// <summary>
	/// Expects a non-empty gate. The leader time is read before any inserted riders, who are placed
	/// after teammates and so do not change index 0.
	/// </summary>
	public void LoadStageRanking(EtapeGateData gate, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float timeCyclist1 = gate.CyclistsTime[0];

		// When fewer riders crossed the gate than are in the tour, each non-player team gets two
		// inactive riders added to the gate's own lists. Their times are extrapolated beyond the
		// team's last ranked rider. Example: teammates at 100, 110 and 130 give 130 + 30 = 160 and
		// 130 + 20 = 150. Each such team must have three riders in the gate, or indexes[2] throws.
		if (Singleton<Controller>.Instance.ShouldOptimizePerformance && gate.Ranking.Count < Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Count)
		{
			var teams = GameplayController.Instance.Teams;
			foreach(var team in teams)
			{
				if (!team.data.IsPlayerTeam)
				{
					var indexes = FindCyclistsIndexInsideGate(team, gate);
					float t1 = gate.CyclistsTime[indexes[2]] + (gate.CyclistsTime[indexes[2]] - gate.CyclistsTime[indexes[0]]);
					float t2 = gate.CyclistsTime[indexes[2]] + (gate.CyclistsTime[indexes[2]] - gate.CyclistsTime[indexes[1]]);

					AddFakeRiderInsideGate(team.InactiveCyclists[0].AssignedId, t1, gate);
					AddFakeRiderInsideGate(team.InactiveCyclists[1].AssignedId, t2, gate);
				}
			}
		}

		for (int i = 0; i < gate.Ranking.Count; i++)
		{
			CyclistData cyclistData = null;
			if (GameplayController.Instance.IsTimeTrial)
			{
				int assignedId = gate.Ranking[i];
				Helpers.AssertError(assignedId >= 0 && assignedId < Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Count, "RankingList::LoadStageRanking - error - assigned id: " + assignedId + " is out of bounds!");
				cyclistData = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists[assignedId];
			}
			else
			{
				// In other stages, entries are looked up as cyclist ids through the gameplay
				// controller.
				cyclistData = GameplayController.Instance.GetCyclistById(gate.Ranking[i], true).data;
			}

			if (cyclistData.TeamData.IsPlayerTeam || displayAll)
			{
				int rank = i + 1;
				float timeCyclist2 = gate.CyclistsTime[i];
				float timeDiff = timeCyclist2 - timeCyclist1;

				FillRowWithData(index, rank, cyclistData.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclistData.StaticData.CyclistId] : cyclistData.StaticData.FullName, cyclistData.TeamData, cyclistData.StaticData.Nationality, timeCyclist2, timeDiff, displayAll);
				index++;
			}
		}

		RefreshList(index);
	}

	public void LoadIntermediateStageRanking(List<Cyclist> cyclists, bool displayAll)
	{
		int index = 0;
		ActiveCells.Clear();
		float distance = Helpers.KilometersInMilesIfNecessary(GameplayController.Instance.Map.EtapeData.StaticData.DistanceKM);

		for (int i = 0; i < cyclists.Count; i++)
		{
			if(cyclists[i].data.TeamData.IsPlayerTeam || displayAll)
			{
				CyclistData cyclistData = cyclists[i].data;
				int rank = i + 1;
				// Remaining distance is the stage length minus the distance covered, with both the
				// covered distance and the result clamped at zero.
				float distanceRemaining = Mathf.Max(0, distance - Mathf.Max(0, GameplayController.Instance.Map.SceneDistanceInKmOrMiles(cyclists[i].Position.x)));
				// The gap converts the distance behind cyclists[0] into seconds at 30 km/h, or the
				// miles equivalent. Example: 0.5 km behind gives 0.5 / 30 * 3600 = 60 s, shown as
				// "+01'00''".
				float timeDiff = (GameplayController.Instance.Map.SceneDistanceInKmOrMiles(cyclists[0].Position.x - cyclists[i].Position.x) / Helpers.KilometersInMilesIfNecessary(30)) * 3600;

				// Both flags set make the time column show distance with two decimals and a
				// localized suffix, while the gap is still formatted as time.
				FillRowWithData(index, rank, cyclistData.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[cyclistData.StaticData.CyclistId] : cyclistData.StaticData.FullName, cyclistData.TeamData, cyclistData.StaticData.Nationality, distanceRemaining, timeDiff, displayAll, true, true);
				index++;
			}
		}

		RefreshList(index);
	}

	/// <summary>
	/// Formats one standard row. Time adds days into hours, so 93784 s shows "26h03m04s". A time
	/// gap adds hours into minutes, so 3725 s shows "+62'05''". A zero gap always shows "-".
	/// </summary>
	private void FillRowWithData(int index, int rank, string name, TeamData team, Nationality nationality, float timeOrPoints, float gap, bool displayAll, bool isPointsInsteadOfTime = false, bool isDistanceInsteadOfPoints = false)
	{
		var cell = GetRankingCell(index);

		cell.Rank.text = rank.ToString();
		cell.Rider.text = name;
		// Sprite names are built from the jersey id and the nationality's integer value and must
		// match the atlas names.
		cell.TeamJerseySprite.spriteName = "team_icon_small_" + team.Jersey.JerseyDataId;
		cell.FlagSprite.spriteName = "" + (int)nationality;
		if(isPointsInsteadOfTime)
		{
			cell.TimeLabel.text = timeOrPoints.ToString(isDistanceInsteadOfPoints ? "0.00 " + Localization.Localize("ID_DISTANCE_SUFFIX") : "0");
		}
		else
		{
			System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(timeOrPoints);
			cell.TimeLabel.text = string.Format("{0}h{1:D2}m{2:D2}s", timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
		}

		if(isPointsInsteadOfTime && !isDistanceInsteadOfPoints)
		{
			// Point gaps print as whole numbers; a negative value keeps its minus sign and gets no
			// plus sign.
			cell.Gap.text = gap == 0 ? "-" : gap.ToString("0");
		}
		else
		{
			System.TimeSpan gapTimeSpan = System.TimeSpan.FromSeconds(gap);
			cell.Gap.text = gap == 0 ? "-" : "+" + string.Format("{0:D2}'{1:D2}''", gapTimeSpan.Minutes + gapTimeSpan.Hours * 60, gapTimeSpan.Seconds);
		}

		SetCellActive(cell.gameObject, team.IsPlayerTeam, index, displayAll);
	}

	/// <summary>
	/// Friend cells may lack the jersey, flag or team-value widgets, so each one is null-checked.
	/// The score is always formatted as a time.
	/// </summary>
	private void FillFriendWithData(int index, int rank, string name, int jerseyId, Nationality nationality, float timeOrPoints, float gap, Texture texture, bool isUser, float teamValue)
	{
		var cell = GetRankingCell(index);

		cell.PlayerPicture.mainTexture = texture;
		cell.Rank.text = rank.ToString();
		cell.Rider.text = name;
		if(cell.TeamJerseySprite != null)
		{
			cell.TeamJerseySprite.spriteName = "team_icon_small_" + jerseyId;
		}
		if(cell.FlagSprite != null)
		{
			cell.FlagSprite.spriteName = "" + (int)nationality;
		}
		if(cell.TournamentTeamValueLabel != null)
		{
			cell.TournamentTeamValueLabel.text = teamValue.ToString("0.0");
		}
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(timeOrPoints);
		cell.TimeLabel.text = string.Format("{0}h{1:D2}m{2:D2}s", timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);

		System.TimeSpan gapTimeSpan = System.TimeSpan.FromSeconds(gap);
		cell.Gap.text = gap == 0 ? "-" : "+" + string.Format("{0:D2}'{1:D2}''", gapTimeSpan.Minutes + gapTimeSpan.Hours * 60, gapTimeSpan.Seconds);

		SetCellActive(cell.gameObject, isUser, index, true);
	}

	private void FillTournamentCellWithData(int index, int rank, string name, int jerseyId, Nationality nationality, float timeOrPoints, float gap, Texture texture, bool isUser, bool showPrize, float teamValue)
	{
		var cell = GetRankingCell(index);

		// A negative rank shows "-" in place of a number.
		if(rank < 0)
		{
			cell.Rank.text = "-";
		}
		else
		{
			cell.Rank.text = rank.ToString();
		}
		cell.Rider.text = name;
		if(cell.TeamJerseySprite != null)
		{
			cell.TeamJerseySprite.spriteName = "team_icon_small_" + jerseyId;
		}
		if(cell.FlagSprite != null)
		{
			cell.FlagSprite.spriteName = "" + (int)nationality;
		}
		if(cell.TournamentTeamValueLabel != null)
		{
			cell.TournamentTeamValueLabel.text = teamValue.ToString("0.0");
		}
		// Points use the default float-to-string conversion, not a fixed format.
		cell.TimeLabel.text = "" + timeOrPoints;

		if(showPrize)
		{
			cell.SetPrize(rank);
		}

		SetCellActive(cell.gameObject, isUser, index, true);
	}

	private void FillTournamentCellWithData(int index, int rank, string name, int jerseyId, Nationality nationality, float timeOrPoints, float gap, Texture texture, bool isUser, float teamValue)
	{
		FillTournamentCellWithData(index, rank, name, jerseyId, nationality, timeOrPoints, gap, texture, isUser, false, teamValue);
	}

	/// <summary>
	/// Player rows are blue, are always tracked and are shown at once if within the first 16 rows.
	/// Other rows alternate black and AlternateCellColor by index parity and are shown or tracked
	/// only when displayAll is true. Update later adjusts visibility of tracked rows.
	/// </summary>
	private void SetCellActive(GameObject rankCellObject, bool isPlayer, int index, bool displayAll)
	{
		RankingCell cell = rankCellObject.GetComponent<RankingCell>();
		if(isPlayer)
		{
			cell.SetColor(Color.blue);
			if(index <= 15)
			{
				rankCellObject.SetActive(true);
			}
			ActiveCells.Add(rankCellObject);
		}
		else
		{
			cell.SetColor(index % 2 == 0 ? Color.black : AlternateCellColor);
			rankCellObject.SetActive(index <= 15 && displayAll);
			if(displayAll)
			{
				ActiveCells.Add(rankCellObject);
			}
		}
	}

	/// <summary>
	/// Hides pooled rows from index onward that a previous, longer ranking left filled, then resets
	/// the scroll view.
	/// </summary>
	private void RefreshList(int index)
	{
		for (int i = index; i < Ranks.Count; i++)
		{
			var rankObj = Ranks.ElementAtOrDefault(i);
			rankObj.SetActive(false);
		}

		GetComponent<UIScrollView>().ResetPosition();
	}

	private RankingCell GetRankingCell(int index)
	{
		// Reuses the pooled cell at this index or creates one. Because rows are filled in order
		// from 0, a new cell lands at position index in Ranks.
		var rankCellObject = Ranks.ElementAtOrDefault(index) ?? GenerateCell();
		rankCellObject.name = index.ToString("00000");
		return rankCellObject.GetComponent<RankingCell>();
	}

	private GameObject GenerateCell()
	{
		GameObject cell = Instantiate(RankingCellPrefab) as GameObject;
		cell.transform.parent = Grid.transform;
		cell.transform.localPosition = Vector3.zero;
		cell.transform.localScale = Vector3.one;
		// Copies TopCell's left and right anchors so each new row stretches to the same width as
		// the header.
		cell.GetComponent<UIWidget>().leftAnchor = TopCell.GetComponent<UIWidget>().leftAnchor;
		cell.GetComponent<UIWidget>().rightAnchor = TopCell.GetComponent<UIWidget>().rightAnchor;
		Ranks.Add(cell);
		
		return cell;
	}
}
