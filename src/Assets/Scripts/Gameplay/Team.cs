using UnityEngine;
using System.Collections.Generic;

// A team in the race: its riders on the road and, when the game saves performance, its riders that ride only in the numbers.
public class Team
{
	public TeamData data;
	public List<Cyclist> Cyclists = new List<Cyclist>();
	public List<Cyclist> InactiveCyclists = new List<Cyclist>();
	public int PositioningFactor;

	public Team(TeamData teamData)
	{
		data = teamData;
	}

	public void AddCyclist(Cyclist cyclist)
	{
		cyclist.Team = this;
		Cyclists.Add(cyclist);
	}

	// The inactive riders follow the team: each one is as far behind the team's last active rider as an active teammate is
	// ahead of it (the way RankingList places them at the finish); they gain no points and share the team's energy.
	public void CalculateValuesForInactives()
	{
		// With no active riders the inactives keep their old values; this also avoids dividing by
		// zero and taking a modulo by zero.
		if (Cyclists.Count == 0)
		{
			return;
		}

		// The last entry of Cyclists is the reference, whatever its position on the road.
		Cyclist lastCyclist = Cyclists[Cyclists.Count - 1];
		float lastStageTime = GetStageTime(lastCyclist);

		float energy = 0.0f;
		foreach (Cyclist cyclist in Cyclists)
		{
			energy += cyclist.VirtualEnergy;
		}
		energy /= Cyclists.Count;

		for (int i = 0; i < InactiveCyclists.Count; i++)
		{
			Cyclist inactive = InactiveCyclists[i];
			// The teammates are reused in a cycle: with 3 active and 5 inactive riders, the
			// teammates are 0,1,2,0,1.
			Cyclist teammate = Cyclists[i % Cyclists.Count];

			inactive.Team = this;
			inactive.FakePosX = lastCyclist.Position.x - Mathf.Max(0.0f, teammate.Position.x - lastCyclist.Position.x);
			// For example, a reference time of 3600 and a teammate time of 3540 add 3600 + 60 =
			// 3660 to the inactive rider's total.
			inactive.VirtualTotalTime = inactive.data.TotalTime + lastStageTime + Mathf.Max(0.0f, lastStageTime - GetStageTime(teammate));
			inactive.VirtualGreenPoints = inactive.data.GreenPoints;
			inactive.VirtualPolkaPoints = inactive.data.PolkaPoints;
			inactive.VirtualEnergy = energy;
		}
	}

	// the time of a rider in this stage: at the finish line, or the estimate of the virtual ranking on the road
	private static float GetStageTime(Cyclist cyclist)
	{
		EtapeGateData finish = GameplayController.Instance.Map.LastGateData;
		if (finish != null)
		{
			int index = finish.Ranking.IndexOf(cyclist.AssignedId);
			if (index >= 0)
			{
				// Ranking and CyclistsTime are parallel lists, so they share the index.
				return finish.CyclistsTime[index];
			}
		}
		return cyclist.VirtualTotalTime - cyclist.data.TotalTime;
	}

	// the tournament points of the team: its best rider's rank in each of the four rankings, rewarded as TournamentResultsPanel does
	public float MultiplayerPoints()
	{
		StatisticsHelper statistics = Singleton<StatisticsHelper>.Instance;
		TournamentStaticData.MatchMakingDifficulty difficulty = Singleton<GameDataManager>.Instance.MultiplayerStateData.TournamentPlayed.CurrentDifficulty;

		float points = 0.0f;
		points += GetRankingPoints(statistics.YellowRanking, statistics.YellowAwards, difficulty.YellowReward);
		points += GetRankingPoints(statistics.GreenRanking, statistics.GreenAwards, difficulty.GreenReward);
		points += GetRankingPoints(statistics.PolkaRanking, statistics.PolkaAwards, difficulty.PolkaReward);
		points += GetRankingPoints(statistics.WhiteRanking, statistics.WhiteAwards, difficulty.WhiteReward);
		return points;
	}

	private float GetRankingPoints(Cyclist[] ranking, int[] awards, int reward)
	{
		// Only the team's best rider within the award places counts. For example, green second
		// with a reward of 80 gives 80 * 60 / 100 = 48.
		for (int i = 0; i < ranking.Length && i < awards.Length; i++)
		{
			if (ranking[i].Team == this)
			{
				return reward * awards[i] / 100.0f;
			}
		}
		return 0.0f;
	}
}
