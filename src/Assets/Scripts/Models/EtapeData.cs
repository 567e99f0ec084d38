/*
 * Tracks one stage's per-gate results, keeping one EtapeGateData per static gate keyed by tile
 * position. SaveToJson writes each gate's ranking ids and times as comma-terminated strings.
 * LoadFromJson parses them back into the existing entries, so it relies on the constructor having
 * built the dictionary first. Reset clears results and flags between runs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class EtapeData {
	public EtapeStaticData StaticData;
	public Dictionary<int, EtapeGateData> EtapeGateDataDictionary = new Dictionary<int, EtapeGateData>();
	
	public EtapeData(EtapeStaticData etapeData) {
		this.StaticData = etapeData;
		
		if (EtapeGateDataDictionary.Count <= 0) {
			foreach (EtapeGateStaticData gateData in this.StaticData.EtapeGateStaticeDataDictionary.Values) {
				// Dictionary.Add throws if two static gates share a tile position.
				EtapeGateDataDictionary.Add(gateData.TilePosition, new EtapeGateData(gateData));
			}
		}
	}

	/**
	 * Load the dynamic attributes from json
	 */
	public void LoadFromJson(string json) {
		
		Hashtable hashtable = (Hashtable)MiniJSON.JsonDecode(json);
		ArrayList listOfGates = (ArrayList)hashtable["Gates"];
		
		// Gates are matched by tile position. Unknown positions are logged and skipped, and gates
		// missing from the JSON keep their current data.
		foreach (Hashtable gateHashtable in listOfGates) {
			int gateTilePosition = int.Parse((string)gateHashtable["TilePosition"]);

			if (this.EtapeGateDataDictionary.ContainsKey(gateTilePosition)) {
				EtapeGateData gateData = this.EtapeGateDataDictionary[gateTilePosition];

				//Ranking
				gateData.Ranking.Clear();
				string rankingString = (string)gateHashtable["Ranking"];
				string[] cyclistsIds = rankingString.Split(new char[] { ',' });
				// Stops one short because each saved value ends with a comma, so Split leaves an
				// empty last piece. "12,5,7," yields 12, 5 and 7, and an empty string yields
				// nothing. The times loop below does the same.
				for (int i = 0; i < cyclistsIds.Length - 1; i++) {
					string cyclitIndexStr = cyclistsIds[i];
					gateData.Ranking.Add(int.Parse(cyclitIndexStr));
				}

				//CyclistsTime
				gateData.CyclistsTime.Clear();
				string cyclitsTimeString = (string)gateHashtable["CyclistsTime"];
				string[] cyclistsTimes = cyclitsTimeString.Split(new char[] { ',' });
				for (int i = 0; i < cyclistsTimes.Length - 1; i++) {
					string cyclitTimeStr = cyclistsTimes[i];
					gateData.CyclistsTime.Add(float.Parse (cyclitTimeStr, NumberFormatInfo.InvariantInfo));
				}
			} else {
				Debug.LogError("Etape gate data loading error of map etape number: " + StaticData.EtapeId
				               + ", tourId: " + StaticData.EtapeTourId + ", errorTilePosition: " + gateTilePosition);
			}			
		}
	}
	
	/**
	 * Save the dynamic attributes to json
	 */
	public string SaveToJson() {
		Hashtable hashtable = new Hashtable();
		
		ArrayList listOfGates = new ArrayList();
		foreach (EtapeGateData gateData in this.EtapeGateDataDictionary.Values) {
			Hashtable gateHashtable = new Hashtable();
			
			// Only the ranking and times are saved. FlagNoMorePoints and PlayerCyclistCrossedGate
			// are not written, so loading never restores them.
			gateHashtable["TilePosition"] = "" + gateData.StaticData.TilePosition;

			//Ranking
			string cyclistsRankingsListStr = string.Empty;
			foreach (int cyclistId in gateData.Ranking) {
				cyclistsRankingsListStr = cyclistsRankingsListStr + cyclistId + ",";
			}
			gateHashtable["Ranking"] = cyclistsRankingsListStr;

			//CyclistsTimes
			string cyclistsTimesListStr = string.Empty;
			foreach (float time in gateData.CyclistsTime) {
				cyclistsTimesListStr = cyclistsTimesListStr + time.ToString(NumberFormatInfo.InvariantInfo) + ",";
			}
			gateHashtable["CyclistsTime"] = cyclistsTimesListStr;

			listOfGates.Add(gateHashtable);
		}
		hashtable["Gates"] = listOfGates;
		
		return MiniJSON.JsonEncode(hashtable);
	}

	public void Reset() {
		foreach (EtapeGateData gateData in this.EtapeGateDataDictionary.Values) {
			//Ranking
			gateData.CyclistsTime.Clear();
			gateData.Ranking.Clear();
			gateData.FlagNoMorePoints = false;
			gateData.PlayerCyclistCrossedGate = false;
		}
	}
}
