/*
 * Holds the live results of one gate: ranked cyclist ids, their times and two flags, plus a check
 * against the points tables.
 */
using System.Collections.Generic;

public class EtapeGateData {
	
	public EtapeGateStaticData StaticData;
	public bool FlagNoMorePoints;
	public bool PlayerCyclistCrossedGate;
	
	public List<int> Ranking = new List<int>();
	public List<float> CyclistsTime = new List<float>();
	
	public EtapeGateData(EtapeGateStaticData data) {
		StaticData = data;
	}

	/// <summary>
	/// Asks for the points of the next place, Ranking.Count + 1. The gate stays valid while either
	/// table still awards that place any points.
	/// </summary>
	public bool IsValid() {
		int greenPointsForGate = Singleton<StatisticsHelper>.Instance.GreenPointForGate(
			StaticData.EtapeStaticData, StaticData, this.Ranking.Count + 1);
		int polkaPointsForGate = Singleton<StatisticsHelper>.Instance.PolkaPointForGate(
			StaticData.EtapeStaticData, StaticData, this.Ranking.Count + 1);
		
		return (greenPointsForGate > 0 || polkaPointsForGate > 0);
	}
}
