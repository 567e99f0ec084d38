using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

// The four rankings of the race (yellow: time, green: points, polka: mountain points, white: the best young rider by time),
// the points of the gates, the jersey holders after a stage, the AI's view of the rankings and the tournament awards.
public class StatisticsHelper : Singleton<StatisticsHelper>
{
	/// <summary>
	/// The bound is inclusive, so a rider aged exactly 25 still counts for the white ranking and
	/// the white jersey.
	/// </summary>
	public const int WHITE_JERSEY_MAX_AGE = 25;

	// the pace at which a gap on the road is turned into time, as RankingList shows it
	public const float GAP_VELOCITY_KM_PER_HOUR = 30.0f;
	// the most time a rider can gain per remaining kilometre of the stage
	public const float MAX_TIME_GAIN_SECONDS_PER_KM = 6.0f;

	// points by rank (index 0 is the first)
	public static readonly int[] INTERMEDIATE_SPRINT_POINTS = { 20, 17, 15, 13, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
	/// <summary>
	/// Each finish table covers 15 places. PointsForRank gives 0 from rank 16 on.
	/// </summary>
	public static readonly int[] FINISH_FLAT_POINTS = { 45, 35, 30, 26, 22, 20, 18, 16, 14, 12, 10, 8, 6, 4, 2 };
	public static readonly int[] FINISH_MEDIUM_MOUNTAIN_POINTS = { 30, 25, 22, 19, 17, 15, 13, 11, 9, 7, 6, 5, 4, 3, 2 };
	public static readonly int[] FINISH_HIGH_MOUNTAIN_POINTS = { 20, 17, 15, 13, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
	public static readonly int[] FINISH_TIME_TRIAL_POINTS = { 20, 17, 15, 13, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 1 };
	/// <summary>
	/// The tables get shorter as the climb gets easier: an HC climb scores 10 places, a category 4
	/// climb only the first.
	/// </summary>
	public static readonly int[] POLKA_HC_POINTS = { 25, 20, 16, 14, 12, 10, 8, 6, 4, 2 };
	public static readonly int[] POLKA_1_POINTS = { 10, 8, 6, 4, 2, 1 };
	public static readonly int[] POLKA_2_POINTS = { 5, 3, 2, 1 };
	public static readonly int[] POLKA_3_POINTS = { 2, 1 };
	public static readonly int[] POLKA_4_POINTS = { 1 };
	/// <summary>
	/// This applies only when the climb gate is the finish line. For example, winning an HC summit
	/// finish gives 25 * 2 = 50.
	/// </summary>
	public const int SUMMIT_FINISH_POLKA_POINTS_MULTIPLIER = 2;

	/// <summary>
	/// These start as empty arrays rather than null, so the Length and IndexOf checks work before
	/// StartRanking; ClearRanking restores this state.
	/// </summary>
	public Cyclist[] YellowRanking = new Cyclist[0];
	public Cyclist[] GreenRanking = new Cyclist[0];
	public Cyclist[] PolkaRanking = new Cyclist[0];
	public Cyclist[] WhiteRanking = new Cyclist[0];

	// the best rank (1 is the first) of the player's riders at the end of a tournament stage; 0: no rider in that ranking
	public int HighestYellowRank;
	public int HighestGreenRank;
	public int HighestPolkaRank;
	public int HighestWhiteRank;

	// the percent of a tournament reward pool won by the best rank (index 0 is the first)
	public int[] YellowAwards = { 100, 75, 50, 40, 30, 20, 10 };
	public int[] GreenAwards = { 100, 60, 30, 15 };
	public int[] PolkaAwards = { 100, 60, 30, 15 };
	public int[] WhiteAwards = { 100, 50, 25 };

	protected StatisticsHelper()
	{
	}

	#region Rankings

	public void StartRanking(List<Cyclist> cyclists)
	{
		// The orders come from the virtual values, so those must be set before this call. OrderBy
		// is stable, so equal values keep the list's order; green and polka ties go to the lower
		// total time.
		YellowRanking = cyclists.OrderBy(c => c.VirtualTotalTime).ToArray();
		GreenRanking = cyclists.OrderByDescending(c => c.VirtualGreenPoints).ThenBy(c => c.VirtualTotalTime).ToArray();
		PolkaRanking = cyclists.OrderByDescending(c => c.VirtualPolkaPoints).ThenBy(c => c.VirtualTotalTime).ToArray();
		// White is a filtered subset, so its indices are not the same as yellow's.
		WhiteRanking = cyclists.Where(c => c.data.StaticData.Age <= WHITE_JERSEY_MAX_AGE).OrderBy(c => c.VirtualTotalTime).ToArray();

		// The best player ranks are zeroed here, but ClearRanking leaves them as they are.
		HighestYellowRank = 0;
		HighestGreenRank = 0;
		HighestPolkaRank = 0;
		HighestWhiteRank = 0;
	}

	public void ClearRanking()
	{
		YellowRanking = new Cyclist[0];
		GreenRanking = new Cyclist[0];
		PolkaRanking = new Cyclist[0];
		WhiteRanking = new Cyclist[0];
	}

	// The riders on the road get their estimated total time: the race time plus their gap to the first rider still racing;
	// the finished riders keep the time they got at the finish line.
	public void UpdateVirtualYellowRanking()
	{
		GameplayController controller = GameplayController.Instance;
		// The first unfinished rider in the list is taken as the leader on the road, which relies
		// on the list being ordered by x from the front.
		Cyclist first = controller.Cyclists.Find(c => !c.Finished);
		// If every rider has finished, no time is changed, but both rankings are still re-sorted.
		if (first != null)
		{
			float raceTime = controller.GetCurrentRaceTime();
			foreach (Cyclist cyclist in YellowRanking)
			{
				if (!cyclist.Finished)
				{
					// A rider ahead of the leader gives a negative gap, which
					// SceneDistanceInSeconds turns into 0 seconds.
					cyclist.VirtualTotalTime = cyclist.data.TotalTime + raceTime + SceneDistanceInSeconds(first.Position.x - cyclist.Position.x);
				}
			}
		}

		// White holds the same Cyclist objects as yellow, so it only needs re-sorting after the
		// times above change.
		YellowRanking = YellowRanking.OrderBy(c => c.VirtualTotalTime).ToArray();
		WhiteRanking = WhiteRanking.OrderBy(c => c.VirtualTotalTime).ToArray();
	}

	public void ReorderGreenRanking(Cyclist cyclist)
	{
		Reorder(GreenRanking, cyclist, c => c.VirtualGreenPoints);
	}

	public void ReorderPolkaRanking(Cyclist cyclist)
	{
		Reorder(PolkaRanking, cyclist, c => c.VirtualPolkaPoints);
	}

	// Moves the rider up the ranking past the riders with fewer points.
	static void Reorder(Cyclist[] ranking, Cyclist cyclist, Func<Cyclist, int> points)
	{
		// The ranking is changed in place and is only ever moved upward, so call this after a
		// rider's points rise. Equal points leave the rider behind, and a rider not in the ranking
		// (index -1) is left alone.
		int index = Array.IndexOf(ranking, cyclist);
		while (index > 0 && points(ranking[index - 1]) < points(cyclist))
		{
			ranking[index] = ranking[index - 1];
			ranking[index - 1] = cyclist;
			index--;
		}
	}

	/// <summary>
	/// These indexes are 0-based and are -1 when the rider is not in that ranking.
	/// </summary>
	public int GetYellowIndex(Cyclist cyclist)
	{
		return Array.IndexOf(YellowRanking, cyclist);
	}

	public int GetGreenIndex(Cyclist cyclist)
	{
		return Array.IndexOf(GreenRanking, cyclist);
	}

	public int GetPolkaIndex(Cyclist cyclist)
	{
		return Array.IndexOf(PolkaRanking, cyclist);
	}

	public int GetWhiteIndex(Cyclist cyclist)
	{
		return Array.IndexOf(WhiteRanking, cyclist);
	}

	// the rider at a place of a ranking (the nearest place there is)
	public Cyclist GetYellowJersey(int index)
	{
		return GetRanked(YellowRanking, index);
	}

	public Cyclist GetGreenJersey(int index)
	{
		return GetRanked(GreenRanking, index);
	}

	public Cyclist GetPolkaJersey(int index)
	{
		return GetRanked(PolkaRanking, index);
	}

	public Cyclist GetWhiteJersey(int index)
	{
		return GetRanked(WhiteRanking, index);
	}

	private static Cyclist GetRanked(Cyclist[] ranking, int index)
	{
		// A place past the end gives the last rider. For example, GetYellowJersey(49) among 30
		// riders returns the 30th.
		if (ranking.Length == 0)
		{
			return null;
		}
		return ranking[Mathf.Clamp(index, 0, ranking.Length - 1)];
	}

	// after a stage: the jersey holders of the tour, the one of the yellow jersey wearing it above the others; the stage winner
	public void UpdateCyclistJerseys()
	{
		// This reads the stored totals, not the virtual values of the race.
		List<CyclistData> cyclists = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists;
		if (cyclists.Count == 0)
		{
			return;
		}

		foreach (CyclistData cyclistData in cyclists)
		{
			cyclistData.JerseyType = JerseyType.TEAM;
			cyclistData.IsYellowJersey = false;
			cyclistData.IsPolkaJersey = false;
			cyclistData.IsGreenJersey = false;
			cyclistData.IsWhiteJersey = false;
		}

		// Each later assignment overwrites JerseyType, so a rider holding several jerseys wears
		// yellow over polka over green over white. All the Is flags stay set.
		CyclistData white = cyclists.Where(c => c.StaticData.Age <= WHITE_JERSEY_MAX_AGE).OrderBy(c => c.TotalTime).FirstOrDefault();
		if (white != null)
		{
			white.IsWhiteJersey = true;
			white.JerseyType = JerseyType.WHITE;
		}

		// First() cannot throw here, since the list was checked to be non-empty above.
		CyclistData green = cyclists.OrderByDescending(c => c.GreenPoints).ThenBy(c => c.TotalTime).First();
		green.IsGreenJersey = true;
		green.JerseyType = JerseyType.GREEN;

		CyclistData polka = cyclists.OrderByDescending(c => c.PolkaPoints).ThenBy(c => c.TotalTime).First();
		polka.IsPolkaJersey = true;
		polka.JerseyType = JerseyType.POLKA;

		CyclistData yellow = cyclists.OrderBy(c => c.TotalTime).First();
		yellow.IsYellowJersey = true;
		yellow.JerseyType = JerseyType.YELLOW;

		EtapeGateData finish = GameplayController.Instance.Map.LastGateData;
		if (finish != null && finish.Ranking.Count > 0)
		{
			// Inactive riders are also searched, so a stage won by one of them is counted.
			Cyclist winner = GameplayController.Instance.GetCyclistById(finish.Ranking[0], true);
			if (winner != null)
			{
				winner.data.EtapesWon++;
			}
		}
	}

	public void UpdateHighestRankings()
	{
		// The virtual yellow times are brought up to date before any rank is read.
		UpdateVirtualYellowRanking();

		HighestYellowRank = GetHighestPlayerRank(YellowRanking);
		HighestGreenRank = GetHighestPlayerRank(GreenRanking);
		HighestPolkaRank = GetHighestPlayerRank(PolkaRanking);
		HighestWhiteRank = GetHighestPlayerRank(WhiteRanking);
	}

	private static int GetHighestPlayerRank(Cyclist[] ranking)
	{
		for (int i = 0; i < ranking.Length; i++)
		{
			// Ranks here are 1-based, with 0 meaning no player rider in that ranking.
			if (ranking[i] is CyclistPlayer)
			{
				return i + 1;
			}
		}
		return 0;
	}

	#endregion

	#region Gate points

	// the green points of a rank (1 is the first) at a gate: the intermediate sprints and the finish line by the stage's kind
	public int GreenPointForGate(EtapeStaticData etape, EtapeGateStaticData gate, int rank)
	{
		int[] points = null;
		// A finish line is recognised either by the flag or by the gate type.
		if (gate.IsFinishLine || gate.Type == EtapeGateType.GATE_TYPE_FINISH_LINE)
		{
			if (etape.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL)
			{
				// A team time trial gives no green points at the finish.
				points = null;
			}
			else if (etape.Type == EtapeType.ETAPE_TIME_TRIAL)
			{
				points = FINISH_TIME_TRIAL_POINTS;
			}
			else if (etape.FinishType == EtapeFinishType.ETAPE_FINISH_HIGH_MOUNTAIN)
			{
				points = FINISH_HIGH_MOUNTAIN_POINTS;
			}
			else if (etape.FinishType == EtapeFinishType.ETAPE_FINISH_MEDIUM_MOUNTAIN)
			{
				points = FINISH_MEDIUM_MOUNTAIN_POINTS;
			}
			else
			{
				points = FINISH_FLAT_POINTS;
			}
		}
		else if (gate.Type == EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT)
		{
			points = INTERMEDIATE_SPRINT_POINTS;
		}
		return PointsForRank(points, rank);
	}

	// the mountain points of a rank (1 is the first) at a climb, doubled at a summit finish
	public int PolkaPointForGate(EtapeStaticData etape, EtapeGateStaticData gate, int rank)
	{
		int[] points = null;
		switch (gate.Type)
		{
			case EtapeGateType.GATE_TYPE_POLKA_HC:
				points = POLKA_HC_POINTS;
				break;
			case EtapeGateType.GATE_TYPE_POLKA_1:
				points = POLKA_1_POINTS;
				break;
			case EtapeGateType.GATE_TYPE_POLKA_2:
				points = POLKA_2_POINTS;
				break;
			case EtapeGateType.GATE_TYPE_POLKA_3:
				points = POLKA_3_POINTS;
				break;
			case EtapeGateType.GATE_TYPE_POLKA_4:
				points = POLKA_4_POINTS;
				break;
		}
		// A gate that is not a climb gives 0, and doubling 0 is still 0.
		return PointsForRank(points, rank) * (gate.IsFinishLine ? SUMMIT_FINISH_POLKA_POINTS_MULTIPLIER : 1);
	}

	private static int PointsForRank(int[] points, int rank)
	{
		// For example, rank 16 at a flat finish, or rank 0, gives 0 points.
		if (points == null || rank < 1 || rank > points.Length)
		{
			return 0;
		}
		return points[rank - 1];
	}

	// the most points a rider can still win at the gates ahead of him
	private int RemainingPoints(Cyclist cyclist, bool polka)
	{
		Map map = GameplayController.Instance.Map;
		int tile = cyclist.GetCurrentTile();
		int points = 0;
		foreach (Gate gate in map.Gates)
		{
			// A gate on the rider's current tile still counts as ahead of him.
			if (gate.Data.StaticData.TilePosition >= tile)
			{
				// This is the next place still open at the gate. For example, with 3 riders
				// already through an intermediate sprint, the rider is scored as 4th, for 13
				// points.
				int rank = gate.Data.Ranking.Count + 1;
				points += polka
					? PolkaPointForGate(map.EtapeData.StaticData, gate.Data.StaticData, rank)
					: GreenPointForGate(map.EtapeData.StaticData, gate.Data.StaticData, rank);
			}
		}
		return points;
	}

	#endregion

	#region AI

	public bool IsVirtualYellowJersey(Cyclist cyclist)
	{
		return YellowRanking.Length > 0 && YellowRanking[0] == cyclist;
	}

	public bool IsVirtualGreenJersey(Cyclist cyclist)
	{
		// Requiring points above zero stops a rider from leading green (or polka below) just by
		// list order while everyone has 0.
		return GreenRanking.Length > 0 && GreenRanking[0] == cyclist && cyclist.VirtualGreenPoints > 0;
	}

	public bool IsVirtualPolkaJersey(Cyclist cyclist)
	{
		return PolkaRanking.Length > 0 && PolkaRanking[0] == cyclist && cyclist.VirtualPolkaPoints > 0;
	}

	public bool IsVirtualWhiteJersey(Cyclist cyclist)
	{
		return WhiteRanking.Length > 0 && WhiteRanking[0] == cyclist;
	}

	public bool IsPossibleToGetYellow(Cyclist cyclist)
	{
		return CanCatchUp(cyclist, GetYellowJersey(0));
	}

	public bool IsPossibleToGetWhite(Cyclist cyclist)
	{
		return CanCatchUp(cyclist, GetWhiteJersey(0));
	}

	public bool IsPossibleToGetTopFiveYellow(Cyclist cyclist)
	{
		int index = GetYellowIndex(cyclist);
		// Indices 0 to 4 are the top five; otherwise the rider is compared with fifth place,
		// clamped to the last rider.
		return (index >= 0 && index < 5) || CanCatchUp(cyclist, GetYellowJersey(4));
	}

	public bool IsPossibleToGetTop50Yellow(Cyclist cyclist)
	{
		int index = GetYellowIndex(cyclist);
		return (index >= 0 && index < 50) || CanCatchUp(cyclist, GetYellowJersey(49));
	}

	// the rider can still win the stage: he is close enough to the first rider on the road
	public bool IsPossibleToGetFirstPlace(Cyclist cyclist)
	{
		List<Cyclist> cyclists = GameplayController.Instance.Cyclists;
		if (cyclist.Finished || cyclists.Count == 0)
		{
			return false;
		}
		return SceneDistanceInSeconds(cyclists[0].Position.x - cyclist.Position.x) <= MaxTimeGain(cyclist);
	}

	public bool HasEnoughRemainingPointsToGetPolka(Cyclist cyclist)
	{
		Cyclist holder = GetPolkaJersey(0);
		// The rider has to pass the holder: equalling his points is not enough.
		return holder != null && cyclist.VirtualPolkaPoints + RemainingPoints(cyclist, true) > holder.VirtualPolkaPoints;
	}

	public bool HasEnoughRemainingPointsToGetGreen(Cyclist cyclist)
	{
		Cyclist holder = GetGreenJersey(0);
		return holder != null && cyclist.VirtualGreenPoints + RemainingPoints(cyclist, false) > holder.VirtualGreenPoints;
	}

	public bool HasEnoughRemainingPointsToGetTopFivePolka(Cyclist cyclist)
	{
		return HasEnoughRemainingPointsToGetPlace(cyclist, true, 5);
	}

	public bool HasEnoughRemainingPointsToGetTopFiveGreen(Cyclist cyclist)
	{
		return HasEnoughRemainingPointsToGetPlace(cyclist, false, 5);
	}

	public bool HasEnoughRemainingPointsToGetTop50Polka(Cyclist cyclist)
	{
		return HasEnoughRemainingPointsToGetPlace(cyclist, true, 50);
	}

	public bool HasEnoughRemainingPointsToGetTop50Green(Cyclist cyclist)
	{
		return HasEnoughRemainingPointsToGetPlace(cyclist, false, 50);
	}

	// the rider can still win a point, and be (or stay) within the first places of the ranking
	private bool HasEnoughRemainingPointsToGetPlace(Cyclist cyclist, bool polka, int places)
	{
		int remaining = RemainingPoints(cyclist, polka);
		// With no points left to win, the answer is false even for a rider already within the
		// places.
		if (remaining <= 0)
		{
			return false;
		}

		int index = polka ? GetPolkaIndex(cyclist) : GetGreenIndex(cyclist);
		if (index >= 0 && index < places)
		{
			return true;
		}

		Cyclist placed = polka ? GetPolkaJersey(places - 1) : GetGreenJersey(places - 1);
		return placed != null && (polka
			? cyclist.VirtualPolkaPoints + remaining > placed.VirtualPolkaPoints
			: cyclist.VirtualGreenPoints + remaining > placed.VirtualGreenPoints);
	}

	public bool IsPossibleToLostPolka()
	{
		Cyclist holder = GetPolkaJersey(0);
		Cyclist second = GetPolkaJersey(1);
		// With one rider, place 1 clamps to the holder, and with none both are null, so holder !=
		// second short-circuits to false.
		return holder != second && second.VirtualPolkaPoints + RemainingPoints(second, true) > holder.VirtualPolkaPoints;
	}

	public bool IsPossibleToLostGreen()
	{
		Cyclist holder = GetGreenJersey(0);
		Cyclist second = GetGreenJersey(1);
		return holder != second && second.VirtualGreenPoints + RemainingPoints(second, false) > holder.VirtualGreenPoints;
	}

	public bool CurrentEtapeIsTheLastOne()
	{
		// The stage tour ids are taken as 1-based, so the last normal stage's id equals the number
		// of normal stages.
		return GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes();
	}

	public bool CurrentEtapeHasWinner()
	{
		EtapeGateData finish = GameplayController.Instance.Map.LastGateData;
		return finish != null && finish.Ranking.Count > 0;
	}

	// the stage suits the rider's speciality
	public bool CurrentEtapeMatches(Cyclist cyclist)
	{
		EtapeStaticData etape = GameplayController.Instance.Map.EtapeData.StaticData;
		CyclistType type = cyclist.data.StaticData.Type;

		// Time trials ignore the terrain: only a rouleur matches.
		if (etape.Type == EtapeType.ETAPE_TIME_TRIAL || etape.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL)
		{
			return type == CyclistType.ROULEUR;
		}

		switch (etape.TerrainType)
		{
			case EtapeTerrainType.PLAINS:
				return type == CyclistType.SPRINTER || type == CyclistType.ROULEUR;
			case EtapeTerrainType.ACCIDENTAL:
				return type == CyclistType.BAROUDEUR || type == CyclistType.ROULEUR;
			case EtapeTerrainType.FLAT_MOUNTAINS:
				return type == CyclistType.BAROUDEUR;
			case EtapeTerrainType.MOUNTAINS_DESCENTS:
				return type == CyclistType.BAROUDEUR || type == CyclistType.CLIMBER;
			case EtapeTerrainType.MOUNTAINOUS:
				return type == CyclistType.CLIMBER;
		}
		return false;
	}

	public bool CurrentEtapeIsMythical()
	{
		return GameplayController.Instance.Map.EtapeData.StaticData.IsMythical;
	}

	// the rider is the last one on the road
	public bool IsLastOne(Cyclist cyclist)
	{
		List<Cyclist> cyclists = GameplayController.Instance.Cyclists;
		// This relies on the list being ordered front to back.
		return cyclists.Count > 0 && cyclists[cyclists.Count - 1] == cyclist;
	}

	// the rider can make up his time behind another one in what remains of the stage
	private bool CanCatchUp(Cyclist cyclist, Cyclist other)
	{
		if (other == null)
		{
			return false;
		}
		// A rider already ahead has a negative difference, which always passes.
		return other == cyclist || cyclist.VirtualTotalTime - other.VirtualTotalTime <= MaxTimeGain(cyclist);
	}

	private float MaxTimeGain(Cyclist cyclist)
	{
		Map map = GameplayController.Instance.Map;
		// The progress is x / length clamped to 0..1. For example, halfway along a 200 km stage
		// leaves 100 km * 6 = 600 s.
		float remainingKm = map.EtapeData.StaticData.DistanceKM * (1.0f - Mathf.Clamp01(cyclist.Position.x / map.LengthInSceneValue));
		return remainingKm * MAX_TIME_GAIN_SECONDS_PER_KM;
	}

	// the seconds a gap on the road takes at the pace of the race
	private static float SceneDistanceInSeconds(float sceneDistance)
	{
		Map map = GameplayController.Instance.Map;
		// For example, a gap of 1% of the map on a 200 km stage is 2 km, which is 2 / 30 * 3600 =
		// 240 s.
		return Mathf.Max(0.0f, sceneDistance) / map.LengthInSceneValue * map.EtapeData.StaticData.DistanceKM / GAP_VELOCITY_KM_PER_HOUR * 3600.0f;
	}

	#endregion
}
