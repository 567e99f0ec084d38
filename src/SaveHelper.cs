/*
 * Wraps ES2 key-value storage for a data version and small string flags, and turns bundled
 * Resources text assets into static game data objects. Most loaders read a CSV through
 * CsvReader.SplitCsvGrid into a grid indexed [field, record], skip record 0 as the header and
 * build one object per record. The stage loader also parses a Tiled XML map for each stage to get
 * road heights, gates and messages. Some loaders need earlier results: jerseys must be loaded
 * before teams, and teams before cyclists, because each cyclist is attached to the team object it
 * references. Tournament data is JSON, read from the bundled resource or from a file in the
 * persistent data path, and is parsed only when its MD5 matches a stored or embedded hash.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;

/// <summary>
/// Holds no fields, so each call re-reads and re-parses its resource and returns new objects that
/// share nothing with the results of earlier calls.
/// </summary>
public static class SaveHelper {
	
	//------------------------------------------------------------
	// Data Version
	
	public static void SaveDataVersion(string version) {
		// Stored under the fixed key "DataVersion", the same key LoadDataVersion checks.
		ES2.Save(version, "DataVersion");
	}
	
	public static string LoadDataVersion() {
		string key = ("DataVersion");
		// Returns string.Empty rather than null when no version has been saved, so a first run
		// compares as an empty version.
		return ES2.Exists (key) ? ES2.Load<string>(key) : string.Empty;
	}
	
	public static void SaveData(string key) {
		// Stores the literal string "true" as a marker; presence is what HasSavedData tests, and
		// nothing here reads the value back as a bool.
		ES2.Save<string>("true", key);
	}

	public static void SaveData(string key, string value) {
		// The arguments are reversed relative to ES2.Save, which takes the value first and the key
		// second.
		ES2.Save<string>(value, key);
	}
	
	public static bool HasSavedData(string key) {
		return ES2.Exists(key);
	}
	
	public static string LoadData(string key) {
		// Unlike LoadDataVersion, a missing key yields null here; LoadStaticTournamentsData relies
		// on this through string.IsNullOrEmpty.
		return ES2.Exists(key) ? ES2.Load<string>(key) : null; 
	}
	
	public static void DeleteData(string key) {
		ES2.Delete(key);
	}
	
	//------------------------------------------------------------
	// Static data loaders
	//------------------------------------------------------------
	
	// returns a list with the tourObjectiveStaticData objects
	public static List<TourObjectiveStaticData> LoadAllStaticTourObjectivesData() {
		
		// ID is the record index, so reordering rows in the objectives file changes every
		// objective's ID. Field 0 is never read, and only the stage-number field tolerates an
		// empty cell (it becomes 0); any other empty numeric cell makes Convert throw a
		// FormatException.
		List<TourObjectiveStaticData> t_tourObjectiveStaticDataList = new List<TourObjectiveStaticData>();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/TourObjectives/objectives", typeof(TextAsset));

		// The grid's first index is the field and the second is the record; records start at 1 so
		// the header record is skipped.
		string[,] t_gridBoard = CsvReader.SplitCsvGrid(t_textAsset.text);

		// parse the objectives grid to a list of tourObjectiveStaticData objects
		for (int t_column = 1; t_column < t_gridBoard.GetUpperBound(1); t_column++) {
		
			// create new tour objective static data object
			TourObjectiveStaticData t_tourObjectiveStaticData = new TourObjectiveStaticData{
				ID = t_column,
				Category = (PlayerObjectiveCategory) Convert.ToInt16(t_gridBoard[1, t_column]),
				ObjectiveEvent = (PlayerObjectiveEvent) Convert.ToInt16(t_gridBoard[2, t_column]),
				Type = (PlayerObjectiveType) Convert.ToInt16(t_gridBoard[3, t_column]),
				ValidationNumber = Convert.ToInt16(t_gridBoard[4, t_column]),
				EtapeNumber = (t_gridBoard[5, t_column] != String.Empty ? Convert.ToInt16(t_gridBoard[5, t_column]) : 0),
				LocalizationID = t_gridBoard[6, t_column],
				CashReward = Convert.ToInt32(t_gridBoard[7, t_column]),
				MinimumTeamValue = Helpers.StringToFloat(t_gridBoard[8, t_column])
			};

			// attach to the list
			t_tourObjectiveStaticDataList.Add(t_tourObjectiveStaticData);
		}
	
		return t_tourObjectiveStaticDataList;
		
	} // end LoadAllStaticTourObjectivesData
	
	
	// returns a list with the challengeStaticData objects
	public static List<ChallengeStaticData> LoadStaticChallengesData() {
		
		// ChallengeType comes from field 0 and field 1 is skipped; all numeric fields are
		// converted without an empty-cell check.
		List<ChallengeStaticData> t_challengeStaticDataList = new List<ChallengeStaticData>();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Challenges/challenges", typeof(TextAsset));

		string[,] t_gridBoard = CsvReader.SplitCsvGrid(t_textAsset.text);

		// parse the challenges grid to a list of challengeStaticData objects
		for (int t_column = 1; t_column < t_gridBoard.GetUpperBound(1); t_column++) {
		
			// create new challenge static data object
			ChallengeStaticData t_challengeStaticData = new ChallengeStaticData{
				ChallengeType = (ChallengeType) Convert.ToInt16(t_gridBoard[0, t_column]),
				DescriptionLocalizationId = t_gridBoard[2, t_column],
				DescriptionLocalizationSpecialParameter = Convert.ToInt16(t_gridBoard[3, t_column]),
				DescriptionLocalizationAdditionalParameter = Convert.ToInt16(t_gridBoard[4, t_column]),
				DescriptionLocalizationAdditionalCATParameter = Convert.ToInt16(t_gridBoard[5, t_column]),
				TitleLocalizationId = t_gridBoard[6, t_column],
				CashReward = Convert.ToInt32(t_gridBoard[7, t_column]),
				Icon = Convert.ToInt16(t_gridBoard[8, t_column])
			};

			// attach to the list
			t_challengeStaticDataList.Add(t_challengeStaticData);
		}
	
		return t_challengeStaticDataList;
		
	} // end LoadStaticChallengesData

	
	// returns a dictionary with the jerseyStaticData objects
	public static Dictionary<int, JerseyStaticData> LoadStaticJerseysData() {		
		// Jerseys are keyed by the ID in field 0, not by record index; a repeated ID makes
		// Dictionary.Add throw ArgumentException.
		Dictionary<int, JerseyStaticData> t_jerseyStaticDataDictionary = new Dictionary<int, JerseyStaticData>();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Jerseys/jerseys", typeof(TextAsset));

		string[,] t_gridBoard = CsvReader.SplitCsvGrid(t_textAsset.text);

		// parse the jerseys grid to a list of jerseyStaticData objects
		for (int t_column = 1; t_column < t_gridBoard.GetUpperBound(1); t_column++) {
		
			// create new jersey static data object
			JerseyStaticData t_jerseyStaticData = new JerseyStaticData();
			t_jerseyStaticData.JerseyDataId = Convert.ToInt32(t_gridBoard[0, t_column]);
			// The three colours go into the list in field order 1, 2, 3, so their list positions
			// follow the file's column order.
			t_jerseyStaticData.JerseyColors.Add(Helpers.GetColorFromHex(t_gridBoard[1, t_column]));
			t_jerseyStaticData.JerseyColors.Add(Helpers.GetColorFromHex(t_gridBoard[2, t_column]));
			t_jerseyStaticData.JerseyColors.Add(Helpers.GetColorFromHex(t_gridBoard[3, t_column]));
			t_jerseyStaticData.JerseyPatternId = Convert.ToInt32(t_gridBoard[4, t_column]);
			t_jerseyStaticData.Cost = Convert.ToInt32(t_gridBoard[5, t_column]);
			t_jerseyStaticData.Name = t_gridBoard[6, t_column];
			int t_leagueId = Convert.ToInt32(t_gridBoard[7, t_column]);
			// League code 1 gives PRO, 2 gives PRO_TOUR, and any other value, including 0, falls
			// back to SEMI_PRO.
			t_jerseyStaticData.League = t_leagueId == 1 ? LeagueCategory.PRO : (t_leagueId == 2 ? LeagueCategory.PRO_TOUR : LeagueCategory.SEMI_PRO);

			// attach to the list
			t_jerseyStaticDataDictionary.Add(t_jerseyStaticData.JerseyDataId, t_jerseyStaticData);
		}
	
		// This dictionary is the input LoadStaticTeamsData needs to resolve each team's jersey.
		return t_jerseyStaticDataDictionary;
		
	} // end LoadStaticJerseysData
	
	
	// returns a bikeUpgradeStaticData instance
	public static BikeStaticData LoadStaticBikeData() {
		
		// All parts go into one BikeStaticData through AddPart, rather than into a list of
		// separate objects.
		BikeStaticData t_bikeData = new BikeStaticData();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Bikes/bikeUpgrade", typeof(TextAsset));

		string[,] t_gridBoard = CsvReader.SplitCsvGrid(t_textAsset.text);

		// parse the bike upgrades grid to bike parts
		for (int t_column = 1; t_column < t_gridBoard.GetUpperBound(1); t_column++) {
		
			// create new bike part object
			BikePart t_bikePart = new BikePart();
			
			string t_typeString = t_gridBoard[0, t_column];
			// The type names are compared case-sensitively and must match exactly, so "pedals"
			// would not be recognised.
			if (t_typeString.Equals("Pedals")) {
				t_bikePart.Type = BikePartType.PEDAL;
			} else if (t_typeString.Equals("Wheels")) {
				t_bikePart.Type = BikePartType.WHEEL;
			} else if (t_typeString.Equals("Handlebars")) {
				t_bikePart.Type = BikePartType.HANDLEBAR;
			} else if (t_typeString.Equals("Frames")) {
				t_bikePart.Type = BikePartType.FRAME;
			} else if (t_typeString.Equals("Shifters")) {
				t_bikePart.Type = BikePartType.SHIFTER;
			} else {
				// An unrecognised type ends the whole loop, not just this record, so every record
				// after the first unknown one is ignored.
				break;	
			}
			
			t_bikePart.Description = t_gridBoard[1, t_column];
			// An empty cell counts as 0 for price and for each stat, so a part may leave out the
			// stats it does not change.
			t_bikePart.Price = (!t_gridBoard[2, t_column].Equals(String.Empty) ? Convert.ToInt32(t_gridBoard[2, t_column]) : 0);
			t_bikePart.Stamina = (!t_gridBoard[3, t_column].Equals(String.Empty) ? Convert.ToInt32(t_gridBoard[3, t_column]) : 0);
			t_bikePart.Speed = (!t_gridBoard[4, t_column].Equals(String.Empty) ? Convert.ToInt32(t_gridBoard[4, t_column]) : 0);
			t_bikePart.Cardio = (!t_gridBoard[5, t_column].Equals(String.Empty) ? Convert.ToInt32(t_gridBoard[5, t_column]) : 0);
			t_bikePart.Strenght = (!t_gridBoard[6, t_column].Equals(String.Empty) ? Convert.ToInt32(t_gridBoard[6, t_column]) : 0);
			
			// attach to the bike data
			t_bikeData.AddPart(t_bikePart);
		}
	
		return t_bikeData;
		
	} // end LoadStaticBikeData
	
	
	// returns a dictionary with the teamStaticData objects
	public static Dictionary<int, TeamStaticData> LoadStaticTeamsData(Dictionary<int, JerseyStaticData> jerseyStaticDataDictionary) {
		
		// Needs the jersey dictionary from LoadStaticJerseysData, because each team refers to a
		// jersey by ID.
		Dictionary<int, TeamStaticData> t_teamStaticDataDictionary = new Dictionary<int, TeamStaticData>();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Teams/teams", typeof(TextAsset));

		string[,] t_gridBoard = CsvReader.SplitCsvGrid(t_textAsset.text);

		// parse the team grid to a list of teamStaticData objects
		for (int t_column = 1; t_column < t_gridBoard.GetUpperBound(1); t_column++) {

			// create new team static data object
			TeamStaticData t_teamStaticData = new TeamStaticData();
			
			t_teamStaticData.TeamId = Convert.ToInt16(t_gridBoard[0, t_column]);
			t_teamStaticData.FullName = t_gridBoard[1, t_column];
			// The file has no separate short name or code name, so ShortName copies FullName and
			// CodeName is left empty.
			t_teamStaticData.ShortName = t_teamStaticData.FullName;
			t_teamStaticData.CodeName = String.Empty;
			t_teamStaticData.Nationality = (Nationality) Convert.ToInt16(t_gridBoard[2, t_column]);
			
			int t_jerseyId = Convert.ToInt16(t_gridBoard[3, t_column]);
			// The assertion reports a missing jersey; even past it, the dictionary indexer below
			// throws KeyNotFoundException for an unknown ID.
			Helpers.AssertError(jerseyStaticDataDictionary != null && jerseyStaticDataDictionary.Count > 0 
				&& jerseyStaticDataDictionary.ContainsKey(t_jerseyId), "SaveHelper::LoadStaticTeamsData error - no such jersey type found or jersey dictionary is null!" );
			// The team shares the jersey object from the dictionary rather than holding its own
			// copy.
			t_teamStaticData.JerseyStaticData = jerseyStaticDataDictionary[t_jerseyId];
			t_teamStaticData.DefaultBikeUpgrade = Convert.ToInt16(t_gridBoard[4, t_column]);

			// attach to the list
			t_teamStaticDataDictionary.Add(t_teamStaticData.TeamId, t_teamStaticData);
		}
	
		return t_teamStaticDataDictionary;
		
	} // end LoadStaticTeamsData
	
	
	// returns a list with the cyclistStaticData objects
	public static List<CyclistStaticData> LoadStaticCyclistsData(Dictionary<int, TeamStaticData> teamsStaticDataDictionary) {
		
		// Needs the team dictionary from LoadStaticTeamsData, and it changes those team objects by
		// adding cyclists and setting leaders.
		List<CyclistStaticData> t_cyclistStaticDataList = new List<CyclistStaticData>();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Cyclists/cyclists", typeof(TextAsset));

		string[,] t_gridBoard = CsvReader.SplitCsvGrid(t_textAsset.text);

		// parse the cyclists grid to a list of cyclistStaticData objects
		for (int t_column = 1; t_column < t_gridBoard.GetUpperBound(1); t_column++) {
		
			// create new cyclist static data object
			CyclistStaticData t_cyclistStaticData = new CyclistStaticData();
			// CyclistId is the record index, so cyclist IDs follow the row order of the file.
			t_cyclistStaticData.CyclistId = t_column;
			t_cyclistStaticData.FullName = t_gridBoard[0, t_column];
			// The same name field fills both FullName and ShortName.
			t_cyclistStaticData.ShortName = t_gridBoard[0, t_column];
			
			t_cyclistStaticData.Age = Convert.ToInt32(t_gridBoard[1, t_column]);
			t_cyclistStaticData.Nationality = (Nationality) Convert.ToInt32(t_gridBoard[2, t_column]);
			t_cyclistStaticData.StaminaParam = Helpers.StringToFloat(t_gridBoard[3, t_column]);
			t_cyclistStaticData.SpeedParam = Helpers.StringToFloat(t_gridBoard[4, t_column]);
			t_cyclistStaticData.CardioParam = Helpers.StringToFloat(t_gridBoard[5, t_column]);
			t_cyclistStaticData.StrengthParam = Helpers.StringToFloat(t_gridBoard[6, t_column]);
			t_cyclistStaticData.CyclistValue = Convert.ToInt32(t_gridBoard[7, t_column]);
			t_cyclistStaticData.Reactiveness = Convert.ToInt32(t_gridBoard[8, t_column]);
			t_cyclistStaticData.Cost = Convert.ToInt32(t_gridBoard[9, t_column]);
			t_cyclistStaticData.Type = (CyclistType) Convert.ToInt32(t_gridBoard[10, t_column]);
			
			// get a reference to the team and attach the cyclist.
			int t_teamId = Convert.ToInt32(t_gridBoard[11, t_column]);
			// An unknown team ID makes the indexer throw KeyNotFoundException.
			TeamStaticData t_teamStaticData = teamsStaticDataDictionary[t_teamId];
			t_teamStaticData.CyclistsStaticDataList.Add(t_cyclistStaticData);
			// A record whose leader flag is 1 replaces the team's current leader, so when several
			// records of one team are flagged, the last one wins; otherwise the leader is kept.
			t_teamStaticData.LeaderCyclistStaticData = Convert.ToInt32(t_gridBoard[12, t_column]) == 1 ? t_cyclistStaticData : t_teamStaticData.LeaderCyclistStaticData;
			// Links are set both ways: the team lists the cyclist and the cyclist points back to
			// the team.
			t_cyclistStaticData.TeamStaticData = t_teamStaticData;
							
			t_cyclistStaticData.CyclistOverallValue = Convert.ToInt32(t_gridBoard[13, t_column]);
			t_cyclistStaticData.LeagueLevel = (LeagueCategory) Convert.ToInt32(t_gridBoard[14, t_column]);

			// attach to the list
			t_cyclistStaticDataList.Add(t_cyclistStaticData);
		}
	
		return t_cyclistStaticDataList;
		
	} // end LoadStaticCyclistsData

	
	// returns a list with EtapeStaticData objects
	public static List<EtapeStaticData> LoadStaticEtapesData() {
		
		// Each stage is filled from the CSV and then from its own map file, so the number of
		// stages also sets how many XML files are parsed.
		List<EtapeStaticData> t_etapeStaticDataList = new List<EtapeStaticData>();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Maps/etapes", typeof(TextAsset));

		string[,] t_gridBoard = CsvReader.SplitCsvGrid(t_textAsset.text);

		// parse the etapes grid to a list of etapeStaticData objects
		int t_tourStartColumn = -1;
		for (int t_column = 1; t_column < t_gridBoard.GetUpperBound(1); t_column++) {
			
			// Records with an empty name are skipped, but EtapeId still uses the record index, so
			// stage IDs can have gaps.
			if (t_gridBoard[0, t_column] == null || t_gridBoard[0, t_column] == String.Empty) continue;
			
			// create new etape static data object
			EtapeStaticData t_etapeStaticData = new EtapeStaticData();
			t_etapeStaticData.EtapeId = t_column;
			t_etapeStaticData.Name = t_gridBoard[0, t_column];
			// Empty date cells become 0 instead of throwing.
			t_etapeStaticData.DayOfTheWeek = (t_gridBoard[1, t_column] != String.Empty ? Convert.ToInt32(t_gridBoard[1, t_column]) : 0);
			t_etapeStaticData.DayOfTheMonth = (t_gridBoard[2, t_column] != String.Empty ? Convert.ToInt32(t_gridBoard[2, t_column]) : 0); 
			t_etapeStaticData.Month = (t_gridBoard[3, t_column] != String.Empty ? Convert.ToInt32(t_gridBoard[3, t_column]) : 0);
			t_etapeStaticData.StartCity = t_gridBoard[4, t_column];
			t_etapeStaticData.EndCity = t_gridBoard[6, t_column];
			t_etapeStaticData.DistanceKM = Helpers.StringToFloat(t_gridBoard[8, t_column]);
			t_etapeStaticData.Type = (EtapeType) Convert.ToInt32(t_gridBoard[9, t_column]);
			t_etapeStaticData.MapFileName = t_gridBoard[10, t_column];
			t_etapeStaticData.EnvironmentType = Convert.ToInt32(t_gridBoard[11, t_column]);
			// An empty finish-type cell is cast from 0.
			t_etapeStaticData.FinishType = (EtapeFinishType) (t_gridBoard[12, t_column] != String.Empty ? Convert.ToInt32(t_gridBoard[12, t_column]) : 0);
			t_etapeStaticData.TimeFakingMultiplicator = Helpers.StringToFloat(t_gridBoard[13, t_column]);
			t_etapeStaticData.TerrainType = (EtapeTerrainType) Convert.ToInt32(t_gridBoard[14, t_column]);
			// Only the exact text "1" marks a stage as mythical; any other value, including
			// "true", gives false.
			t_etapeStaticData.IsMythical = (t_gridBoard[15, t_column] == "1" ? true : false);
			t_etapeStaticData.Country = (Nationality) Convert.ToInt32(t_gridBoard[16, t_column]);

			// Training stages get no EtapeTourId. The first non-training record sets the base, and
			// later ones count from it. For example, with the base at record 4, record 4 gets 1
			// and record 6 gets 3, even if record 5 was empty or a training stage.
			if (t_etapeStaticData.Type != EtapeType.TRAINING) {
				
				if (t_tourStartColumn < 0) {
					t_tourStartColumn = t_column;
				}
				
				t_etapeStaticData.EtapeTourId = t_column - t_tourStartColumn + 1;
			}
			
			// fill in the gates and messages
			t_etapeStaticData = LoadStaticEtapeGatesAndMessages(t_etapeStaticData);
			
			// attach to the list
			t_etapeStaticDataList.Add(t_etapeStaticData);
		}
	
		return t_etapeStaticDataList;
		
	} // end LoadStaticEtapesData
	
	
	// fills in the etapeStaticData gates and messages from the tiled map file (XML format) 
	private static EtapeStaticData LoadStaticEtapeGatesAndMessages(EtapeStaticData etapeData) {
	
		// Gates and messages are keyed by tile index along the road, so at most one gate and one
		// message can sit on each tile.
		Dictionary<int, EtapeGateStaticData> t_etapeGateStaticeDataDictionary = new Dictionary<int, EtapeGateStaticData>();
		Dictionary<int, EtapeMessageStaticData> t_etapeMessageStaticeDataDictionary = new Dictionary<int, EtapeMessageStaticData>();
		// Map object x coordinates are divided by this value to turn them into tile indices.
		int tileSize = 32;
		
		// take the XML file from Resources
		TextAsset t_textAsset = Resources.Load("Data/Maps/" + etapeData.MapFileName) as TextAsset;
		
		// unpack the xml file to a string
		StringReader  t_stringReader = new StringReader(t_textAsset.text);
		
		// decode the XML file
		using (XmlReader reader = XmlReader.Create(t_stringReader)) {
			
			// Only start elements are handled, and only the "data" and "objectgroup" elements;
			// everything else is read past.
			while (reader.Read()) {
				if (reader.IsStartElement()) {
					switch (reader.Name) {
						// selects the maps from the map tiled file
						case "data":
							
							// advance the reader one element to read the value of data in the XML
							reader.Read();
							
							// reader.Value is the text of the data element after the Read above.
							// Its first line is skipped, the next line holds the road tiles, and
							// the line after that holds the gate codes.
							StringReader t_reader = new StringReader(reader.Value);
							// pass the first "decode line"
							t_reader.ReadLine();
							
							// decode the map 
							string[] t_values = t_reader.ReadLine().Split(',');
							// The height array holds one entry per comma-separated piece. Slot 0
							// is the starting height 0, and the loop fills slots 1 onward from the
							// first Length-1 pieces.
							int[] t_loadedMap = new int[t_values.Length];
							int t_index = 1;
							int t_height = 0;
							t_loadedMap[0] = t_height;
							// Each road tile changes a running height: light ascent +1, hard
							// ascent +2, light descent -1, hard descent -2, any other tile 0. For
							// example, light ascent, hard ascent, light descent gives [0, 1, 3,
							// 2].
							for (int t_i = 0; t_i < t_values.Length-1; t_i++) {
								string t_value = t_values[t_i];
								MapRoadType t_mapInfo = MapRoadType_TMXMapping.GetMapRoadType(t_value);
								if (t_mapInfo == MapRoadType.LIGHT_ASC) {
									t_height++;
								}else if (t_mapInfo == MapRoadType.HARD_ASC) {
									t_height += 2;
								}else if (t_mapInfo == MapRoadType.LIGHT_DESC) {
									t_height--;
								}else if (t_mapInfo == MapRoadType.HARD_DESC) {
									t_height -= 2;
								}
								t_loadedMap[t_index] = t_height;
								t_index++;
							}							
							// RawData holds cumulative heights, not tile codes.
							etapeData.RawData = t_loadedMap;
							
							// decode the gates
							string[] t_gates = t_reader.ReadLine().Split(',');
							// Gate codes line up with the same tile positions as the road line;
							// the last piece is not processed here either.
							for (int t_i = 0; t_i < t_gates.Length-1; t_i++) {
								EtapeGateType t_etapeGateType = EtapeGateType.NONE;
								// A non-numeric piece makes Convert.ToInt32 throw FormatException.
								int t_gate = Convert.ToInt32(t_gates[(t_i)]);
								// Only these seven codes produce a gate; any other code gives NONE
								// and no gate is added.
								switch (t_gate) {
									case 21: 
										t_etapeGateType = EtapeGateType.GATE_TYPE_RESTOCK;
										break;
									case 20: 
										t_etapeGateType = EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT;
										break;
									case 33:
										t_etapeGateType = EtapeGateType.GATE_TYPE_POLKA_HC;
										break;
									case 34:
										t_etapeGateType = EtapeGateType.GATE_TYPE_POLKA_1;
										break;
									case 35:
										t_etapeGateType = EtapeGateType.GATE_TYPE_POLKA_2;
										break;
									case 36:
										t_etapeGateType = EtapeGateType.GATE_TYPE_POLKA_3;
										break;
									case 37:
										t_etapeGateType = EtapeGateType.GATE_TYPE_POLKA_4;
										break;
								}
								
								if (t_etapeGateType != EtapeGateType.NONE) {
									EtapeGateStaticData t_gateStaticData = new EtapeGateStaticData();
									t_gateStaticData.Type = t_etapeGateType;
									t_gateStaticData.TilePosition = t_i;
								
									t_etapeGateStaticeDataDictionary.Add(t_i, t_gateStaticData);
								}
								
								// The last processed tile always ends as the finish line. If a
								// gate already sits there it is flagged as the finish and keeps
								// its type; otherwise a new finish gate named after the end city
								// is added.
								if (t_i == t_gates.Length-2) {
									if (!t_etapeGateStaticeDataDictionary.ContainsKey(t_i)) {
										EtapeGateStaticData t_gateStaticData = new EtapeGateStaticData();
										t_gateStaticData.Type = EtapeGateType.GATE_TYPE_FINISH_LINE;
										t_gateStaticData.Name = etapeData.EndCity;
										t_gateStaticData.TilePosition = t_i;
										t_gateStaticData.IsFinishLine = true;
											
										t_etapeGateStaticeDataDictionary.Add(t_i, t_gateStaticData);
										etapeData.LastGateStaticData = t_gateStaticData;
									} else {
										t_etapeGateStaticeDataDictionary[t_i].IsFinishLine = true;
										etapeData.LastGateStaticData = t_etapeGateStaticeDataDictionary[t_i];
									}
								}
								
								// A start-line gate named after the start city is added at tile 0.
								// This runs after the finish check, so with a single gate entry
								// the finish check has already added tile 0, and Add then throws
								// ArgumentException.
								if (t_i == 0) {
									EtapeGateStaticData t_gateStaticData = new EtapeGateStaticData();
									t_gateStaticData.Type = EtapeGateType.GATE_TYPE_START_LINE;
									t_gateStaticData.Name = etapeData.StartCity;
									t_gateStaticData.TilePosition = t_i;
									t_gateStaticData.IsFinishLine = false;
										
									t_etapeGateStaticeDataDictionary.Add(t_i, t_gateStaticData);
								}
							}
							
							break;
							
							
						// selects the maps from the ObjectLayer layer
						case "objectgroup":
							
							// Reads the children of objectgroup until the reader reaches a node
							// named "objectgroup" again, which is its end tag; end tags of inner
							// elements are skipped.
							while ((reader.Read()) && reader.Name != "objectgroup") {
									
								if (reader.NodeType == XmlNodeType.EndElement) continue;
								
								if (reader.Name == "object") {	
									reader.MoveToAttribute("x");
									// Integer division rounds down, so an object at x = 100 lands
									// on tile 3 (100 / 32).
									int t_x = Convert.ToInt32(reader.Value) / tileSize;

									bool t_hasFilledAsGatePosition = false;
									// An object on the same tile as a gate adds its properties to
									// that gate and creates no message.
									foreach (EtapeGateStaticData t_etapeGateStaticData in t_etapeGateStaticeDataDictionary.Values) {
										// inserting the object info inside the gate
										if (t_etapeGateStaticData.TilePosition == t_x) {
											
											t_hasFilledAsGatePosition = true;
											
											// ReadToFollowing moves to the next properties
											// element, and the loop reads properties until its
											// closing tag.
											reader.ReadToFollowing("properties");
											while ((reader.Read()) && reader.Name != "properties") {
											
												if (reader.Name == "property") {
													reader.MoveToAttribute("name");
													
													switch (reader.Value) {
														// insert gate Name that it has in the tiled
														case "name":
															reader.MoveToAttribute("value");
															t_etapeGateStaticData.Name = reader.Value;
															break;
														case "summitlength":
															reader.MoveToAttribute("value");
															// Commas are turned into dots before parsing, so
															// "7,5" in the map is read as 7.5.
															t_etapeGateStaticData.SummitLength = Helpers.StringToFloat(reader.Value.Replace(",", "."));
															break;
														case "summitpercent":
															reader.MoveToAttribute("value");
															t_etapeGateStaticData.SummitPercentage = Helpers.StringToFloat(reader.Value.Replace(",", "."));
															break;
													}
												}
											}
										}
									}
									
									// Objects that match no gate tile become messages; name and
									// speech are the only properties read.
									if (!t_hasFilledAsGatePosition) {
										EtapeMessageStaticData t_messageStaticData = new EtapeMessageStaticData();
										t_messageStaticData.TilePosition = t_x;
								
										reader.ReadToFollowing("properties");
										while ((reader.Read()) && reader.Name != "properties") {
											
											if (reader.Name == "property") {
												reader.MoveToAttribute("name");
												
												switch (reader.Value) {
													// insert info message name that it has in the tiled
													case "name":
														reader.MoveToAttribute("value");
														t_messageStaticData.Name = reader.Value;
														break;
													case "speech":
														reader.MoveToAttribute("value");
														t_messageStaticData.LocalizationTag = reader.Value;
														break;
												}
											}
										}
										// A second message on the same tile makes Dictionary.Add
										// throw ArgumentException.
										t_etapeMessageStaticeDataDictionary.Add(t_x, t_messageStaticData);
									}
								}
							}
							break;
					}
				}
			}
			reader.Close();
		}
		
		// The dictionaries are set only after the XML has been fully read, so a throw part-way
		// leaves etapeData without them.
		etapeData.EtapeGateStaticeDataDictionary = t_etapeGateStaticeDataDictionary;
		etapeData.EtapeMessageStaticDataDictionary = t_etapeMessageStaticeDataDictionary;
		// Each gate gets a back-reference to its stage, so a gate can reach its stage data.
		foreach (EtapeGateStaticData t_gateStaticData in t_etapeGateStaticeDataDictionary.Values) {
			t_gateStaticData.EtapeStaticData = etapeData;	
		}
		
		return etapeData;	
	}
	
	
	// returns a first dimension array indexed by EtapeTerrainType with the
	// total cooldown time and damage multiplication factor inside the second array
	public static int[][] LoadStaticGapOverPelotonParametersData() {
		
		// The array has one slot per EtapeTerrainType value; slots for terrain types not assigned
		// below stay null.
		int[][] t_gapOverPelotonParametersByTerrainType = new int[Enum.GetValues(typeof(EtapeTerrainType)).Length][];
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Gameplay/GapOverPeloton", typeof(TextAsset));

		// read the text file as a string[columns, rows] with the values
		string[,] t_textBoard = CsvReader.SplitCsvGrid(t_textAsset.text);
		
		// Field 1 holds the mountain values, field 2 the hilly values and field 3 the flat values;
		// records 1 and 2 give the two numbers for each.
		int[] t_gapOverPelotonParametersByMountainTerrain = {
			Convert.ToInt32(t_textBoard[1, 1]),
			Convert.ToInt32(t_textBoard[1, 2])
		};
		
		int[] t_gapOverPelotonParametersByHillyTerrain = {
			Convert.ToInt32(t_textBoard[2, 1]),
			Convert.ToInt32(t_textBoard[2, 2])
		};
		
		int[] t_gapOverPelotonParametersByFlatTerrain = {
			Convert.ToInt32(t_textBoard[3, 1]),
			Convert.ToInt32(t_textBoard[3, 2])
		};
		
		// Insert the values that were found in the csv file. 
		t_gapOverPelotonParametersByTerrainType[((int) EtapeTerrainType.MOUNTAIN)] = t_gapOverPelotonParametersByMountainTerrain;
		// MOUNTAIN and HILLY_MOUNTAIN share one array instance, as do FLAT_HILLY and FLAT, so
		// changing an element through one slot changes it for the other.
		t_gapOverPelotonParametersByTerrainType[((int) EtapeTerrainType.HILLY_MOUNTAIN)] = t_gapOverPelotonParametersByMountainTerrain;
		t_gapOverPelotonParametersByTerrainType[((int) EtapeTerrainType.HILLY)] = t_gapOverPelotonParametersByHillyTerrain;
		t_gapOverPelotonParametersByTerrainType[((int) EtapeTerrainType.FLAT_HILLY)] = t_gapOverPelotonParametersByFlatTerrain;
		t_gapOverPelotonParametersByTerrainType[((int) EtapeTerrainType.FLAT)] = t_gapOverPelotonParametersByFlatTerrain;		
	
		return t_gapOverPelotonParametersByTerrainType;
		
	} // end LoadStaticGapOverPelotonParametersData() 
	
	
	// get the cyclist logic data from a file and return a first dimension array indexed
	// by CyclistActionType containing a CyclistStaticActionData object
	public static CyclistStaticActionData[] LoadStaticCyclistLogicData() {
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Cyclists/cyclistLogic", typeof(TextAsset));

		// read the text file as a string[columns, rows] with the values
		string[,] t_textBoard = CsvReader.SplitCsvGrid(t_textAsset.text);
		
		// Indexed by the cast action type value, with one extra slot; only indices 1 to 7 are
		// filled, so any other slot stays null.
		CyclistStaticActionData[] t_staticActionDataArray = new CyclistStaticActionData[Enum.GetValues(typeof(CyclistActionType)).Length + 1];

		// active action values
		int t_rowIndexBase1 = 2;
		// action value portions
		int t_rowIndexBase2 = 6;
		// terrain bonuses and penalties
		int t_rowIndexBase3 = 29;
		// group bonuses table
		int t_rowIndexBase4 = 48;
		// Percentage cells lose a trailing '%' before parsing and are then divided by 100.
		char[] t_percentageChar = new char[]{'%'};
		
		// The action count is fixed at 7, and each action's data is read from the first index of
		// the grid.
		for (int t_actionTypeId = 1; t_actionTypeId <= 7; t_actionTypeId++) {
			
			int t_rowIndex = t_actionTypeId;
			
			CyclistStaticActionData t_actionData = new CyclistStaticActionData();
			t_actionData.Type = (CyclistActionType)t_actionTypeId;
			
			// get action time, cooldown and maximum heartbeat and insert in the static data
			t_actionData.SetDefaultActionTime(Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase1]));
			// Time, cooldown and maximum heartbeat come from three consecutive cells starting at
			// offset 2.
			t_actionData.SetDefaultActionCooldownTime(Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase1 + 1]));
			t_actionData.SetDefaultMaximumHeartbeat(Convert.ToInt32(t_textBoard[t_rowIndex, t_rowIndexBase1 + 2]));
			
			// get the values for advance, energy avarage, heartbeat avarage and speed acceleration
			// for the action row (columns are: Flat, Hill, DescHill, AscHill and Wind)
			t_actionData.EnergyDefaultConsumption[CurrentTerrainType.FLAT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2]);
			// Fifteen cells from offset 6 form three blocks of five terrain columns: energy, then
			// heartbeat, then acceleration.
			t_actionData.EnergyDefaultConsumption[CurrentTerrainType.HILL] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 1]);
			t_actionData.EnergyDefaultConsumption[CurrentTerrainType.DESCENDING_SUMMIT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 2]);
			t_actionData.EnergyDefaultConsumption[CurrentTerrainType.ASCENDING_SUMMIT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 3]);
			t_actionData.EnergyDefaultConsumption[CurrentTerrainType.WIND] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 4]);
			
			t_actionData.HeartbeatDefaultChange[CurrentTerrainType.FLAT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 5]);
			t_actionData.HeartbeatDefaultChange[CurrentTerrainType.HILL] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 6]);
			t_actionData.HeartbeatDefaultChange[CurrentTerrainType.DESCENDING_SUMMIT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 7]);
			t_actionData.HeartbeatDefaultChange[CurrentTerrainType.ASCENDING_SUMMIT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 8]);
			t_actionData.HeartbeatDefaultChange[CurrentTerrainType.WIND] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 9]);
			
			t_actionData.AccelerationDefault[CurrentTerrainType.FLAT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 10]);
			t_actionData.AccelerationDefault[CurrentTerrainType.HILL] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 11]);
			t_actionData.AccelerationDefault[CurrentTerrainType.DESCENDING_SUMMIT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 12]);
			t_actionData.AccelerationDefault[CurrentTerrainType.ASCENDING_SUMMIT] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 13]);
			t_actionData.AccelerationDefault[CurrentTerrainType.WIND] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase2 + 14]);
			
			// Twelve cells from offset 29 give speed, stamina, cardio and strength bonuses for
			// flat, descending and ascending roads in that order; for example, "15%" becomes 0.15.
			t_actionData.BonusesOrPenaltiesOnAverageFlatRoad[(int) CyclistAbilityParameter.SPEED] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageFlatRoad[(int) CyclistAbilityParameter.STAMINA] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 1].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageFlatRoad[(int) CyclistAbilityParameter.CARDIO] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 2].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageFlatRoad[(int) CyclistAbilityParameter.STRENGTH] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 3].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageDescendingRoad[(int) CyclistAbilityParameter.SPEED] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 4].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageDescendingRoad[(int) CyclistAbilityParameter.STAMINA] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 5].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageDescendingRoad[(int) CyclistAbilityParameter.CARDIO] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 6].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageDescendingRoad[(int) CyclistAbilityParameter.STRENGTH] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 7].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageAscendingRoad[(int) CyclistAbilityParameter.SPEED] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 8].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageAscendingRoad[(int) CyclistAbilityParameter.STAMINA] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 9].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageAscendingRoad[(int) CyclistAbilityParameter.CARDIO] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 10].TrimEnd(t_percentageChar)) / 100;
			t_actionData.BonusesOrPenaltiesOnAverageAscendingRoad[(int) CyclistAbilityParameter.STRENGTH] = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase3 + 11].TrimEnd(t_percentageChar)) / 100;

			// get the group bonus or penalty parameter
			t_actionData.GroupBonusForBeingInPeleton = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase4].TrimEnd(t_percentageChar)) / 100;
			// The three group bonuses come from consecutive cells starting at offset 48, as
			// fractions like the terrain bonuses.
			t_actionData.GroupBonusForBeingInEchapeOrFollowersOf3To5Riders = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase4 + 1].TrimEnd(t_percentageChar)) / 100;
			t_actionData.GroupBonusForBeingInEchapeOrFollowersOf1To2Riders = Helpers.StringToFloat(t_textBoard[t_rowIndex, t_rowIndexBase4 + 2].TrimEnd(t_percentageChar)) / 100;

			// The slot is chosen by the action's type value, which here equals the loop counter.
			t_staticActionDataArray[((int)t_actionData.Type)] = t_actionData;
		}
	
		return t_staticActionDataArray;
		
	} // end LoadStaticCyclistLogicData() 
	
		
	// returns a list with the tournament's fake player data objects
	public static List<TournamentFakePlayerStaticData> LoadStaticTournamentsFakePlayersData() {
		
		// Field 0 is never read; each record gives a name, nationality, jersey and five cyclist
		// IDs.
		List<TournamentFakePlayerStaticData> t_tournamentFakePlayerDataList = new List<TournamentFakePlayerStaticData>();
		
		// load all the static data	
		TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Tournaments/tournamentsAdditionalPlayers", typeof(TextAsset));

		// read the text file as a string[columns, rows] with the values
		string[,] t_textBoard = CsvReader.SplitCsvGrid(t_textAsset.text);
		
		for (int t_column = 1; t_column < t_textBoard.GetUpperBound(1); t_column++) {
			
			TournamentFakePlayerStaticData t_tournamentFakePlayerData = new TournamentFakePlayerStaticData();
			// Records are grouped in blocks of 20: records 1 to 20 get Type 1 and 21 to 40 get
			// Type 2. For example, record 21 gives (21 - 1) / 20 + 1 = 2.
			t_tournamentFakePlayerData.Type = ((t_column-1) / 20) + 1;
			
			t_tournamentFakePlayerData.Name = t_textBoard[1, t_column];
			
			t_tournamentFakePlayerData.Nationality = (Nationality) Convert.ToInt16(t_textBoard[2, t_column]);
			t_tournamentFakePlayerData.JerseyId = Convert.ToInt16(t_textBoard[3, t_column]);
			t_tournamentFakePlayerData.Cyclist1Id = Convert.ToInt16(t_textBoard[4, t_column]);
			t_tournamentFakePlayerData.Cyclist2Id = Convert.ToInt16(t_textBoard[5, t_column]);
			t_tournamentFakePlayerData.Cyclist3Id = Convert.ToInt16(t_textBoard[6, t_column]);
			t_tournamentFakePlayerData.Cyclist4Id = Convert.ToInt16(t_textBoard[7, t_column]);
			t_tournamentFakePlayerData.Cyclist5Id = Convert.ToInt16(t_textBoard[8, t_column]);
			
			t_tournamentFakePlayerDataList.Add(t_tournamentFakePlayerData);
		}
		
		return t_tournamentFakePlayerDataList;
		
	} // end LoadStaticTournamentsFakePlayersData
	
		
	// returns a list with the tournament's data objects
	public static List<TournamentStaticData> LoadStaticTournamentsData() {
		
		
		Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - 1");
		List<TournamentStaticData> t_tournamentDataList = new List<TournamentStaticData>();
		
		// The flag is always false, so the checks that test it below reduce to their other
		// conditions.
		bool c_mustUseEmbarkedTournaments = false;
		
		// LoadData returns null when nothing is stored, which the next check catches.
		string t_storedTournamentsMD5 = LoadData("TournamentsMD5");
		
		// firstly configure the MD5 if nil
		if (!c_mustUseEmbarkedTournaments && string.IsNullOrEmpty(t_storedTournamentsMD5)) {
			Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - 2");
			// On first run the embedded hash is stored, so the check below chooses the bundled
			// resource.
			SaveData("TournamentsMD5", "da930af986a80d88be10dca2b7d0768a");
			t_storedTournamentsMD5 = "da930af986a80d88be10dca2b7d0768a";
		}
		
			
		// load all the static data	
		string t_jsonText = null;
		
		// if we haven't found a new version of the file it means that no new game data file was found or loaded correctly. use embarked
		if (!c_mustUseEmbarkedTournaments && t_storedTournamentsMD5.Equals("da930af986a80d88be10dca2b7d0768a")
				|| !File.Exists(Path.Combine(Application.persistentDataPath, "tournaments_config"))) { 
			// Reached when the stored hash equals the embedded one, or when no tournaments_config
			// file exists in the persistent data path.
			Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - 3A");

			TextAsset t_textAsset = (TextAsset) Resources.Load("Data/Tournaments/tournaments", typeof(TextAsset));
			
			t_jsonText = t_textAsset.text;
			
		} else { // else load the device json file
			Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - 3B");
						
			// Reached only when a different hash is stored and the downloaded file exists.
			string t_path = Path.Combine(Application.persistentDataPath, "tournaments_config");
			Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - data path: " + t_path);
			
			// if we have a new file, load it
			t_jsonText = Helpers.ReadAllText(t_path);
			
		} 
		
		
		// The hash is taken of whichever text was chosen above.
		string t_jsonTextFileMD5 = Helpers.Md5Sum(t_jsonText);
		// The text passes if its hash matches either the stored hash or the embedded one.
		bool t_jsonGameFileAndStoredMD5AreEqual = t_jsonTextFileMD5.Equals(t_storedTournamentsMD5) || t_jsonTextFileMD5.Equals("da930af986a80d88be10dca2b7d0768a");
		Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - jsonTextMD5: " + t_jsonTextFileMD5 + ", tournamentsMD5: " + t_storedTournamentsMD5 + ", embarkedMD5: da930af986a80d88be10dca2b7d0768a, isEqual: " + t_jsonGameFileAndStoredMD5AreEqual.ToString());
		
		// we have a new game file and the stored MD5 and loaded md5 are equal, configure parse
		if (!string.IsNullOrEmpty(t_jsonText) && t_jsonGameFileAndStoredMD5AreEqual) {
			// On a hash mismatch this block is skipped and an empty list is returned.
			Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - 4");
			// decode the json text to a array list of tournaments hashtables
			ArrayList t_tournamentsArrayList = (ArrayList) MiniJSON.JsonDecode(t_jsonText);
			
			// A null decode result is reported, and the if below then skips parsing.
			Helpers.AssertError(t_tournamentsArrayList != null, "SaveHelpers::LoadStaticTournamentsData - (decoded from provided json) tournament list is null!");
			
			// iterate through the tournaments
			if (t_tournamentsArrayList != null) {
				foreach (object t_tournamentObject in t_tournamentsArrayList) {
					// Each array element must be a JSON object; anything else makes this cast
					// throw InvalidCastException.
					Hashtable t_tournamentHashtable = (Hashtable) t_tournamentObject;
					
					// define the tournament data instance
					TournamentStaticData t_tournamentData = new TournamentStaticData();
										
					// find the names of the tournament by language
					ArrayList t_namesArrayList = (ArrayList) t_tournamentHashtable["names"];
					
					// A name in the current language always wins. English is used only while no
					// name is set: if English comes first in the list it is later replaced by the
					// current language, and if the current language comes first English is
					// ignored.
					foreach (object t_localizedNameObject in t_namesArrayList) {
						Hashtable t_localizedNameHashtable = (Hashtable) t_localizedNameObject;
						string t_language = ((string) t_localizedNameHashtable["language"]);
						
						if (t_language.Equals(Localization.instance.currentLanguage)) {
							t_tournamentData.Name = (string) t_localizedNameHashtable["name"];
						}
						
						if (string.IsNullOrEmpty(t_tournamentData.Name) && t_language.Equals("English")) {
							t_tournamentData.Name = (string) t_localizedNameHashtable["name"]; 
						}	
					}
															
					// get the leaderboard tag
					t_tournamentData.LeaderboardTag = (string) t_tournamentHashtable["leaderboard_tag"];

					// get the start and end times
					t_tournamentData.StartTime = DateTime.Parse((string) t_tournamentHashtable["start_date"]);
					// DateTime.Parse follows the current culture's format rules, so dates should
					// be in a format that every device locale can read.
					t_tournamentData.EndTime = DateTime.Parse((string) t_tournamentHashtable["end_date"]);
					
					// get the stage id
					t_tournamentData.EtapeId = Convert.ToInt32(t_tournamentHashtable["etape_id"]);
					
					// get the participations
					t_tournamentData.Participations = new TournamentStaticData.ParticipationReward[3];
					// Fixed at three entries: fewer leave the remaining slots at their default,
					// and more make the index throw IndexOutOfRangeException. Prizes and
					// difficulties below follow the same rule.
					ArrayList t_participationsArrayList = (ArrayList) t_tournamentHashtable["participation_rewards"];
					for (int t_i = 0; t_i < t_participationsArrayList.Count; t_i++) {
						Hashtable t_participationHashtable = (Hashtable) t_participationsArrayList[t_i];
						TournamentStaticData.ParticipationReward t_participationStaticData = new TournamentStaticData.ParticipationReward();
						t_participationStaticData.ParticipationNumber = Convert.ToInt32(t_participationHashtable["nbparticipations"]);
						t_participationStaticData.RewardAmount =  Convert.ToInt32(t_participationHashtable["reward_amount"]);
						
						t_tournamentData.Participations[t_i] = t_participationStaticData;
					}
					
					// get the prizes
					t_tournamentData.Prizes = new TournamentStaticData.PrizeReward[3];
					ArrayList t_prizesArrayList = (ArrayList) t_tournamentHashtable["prizes"];
					for (int t_i = 0; t_i < t_prizesArrayList.Count; t_i++) {
						Hashtable t_prizeHashtable = (Hashtable) t_prizesArrayList[t_i];
						TournamentStaticData.PrizeReward t_prizeStaticData = new TournamentStaticData.PrizeReward();
						t_prizeStaticData.Rank = Convert.ToInt32(t_prizeHashtable["rank"]);
						t_prizeStaticData.HigherRank = Convert.ToInt32(t_prizeHashtable["higher_rank"]);
						t_prizeStaticData.LowerRank = Convert.ToInt32(t_prizeHashtable["lower_rank"]);
						t_prizeStaticData.RewardAmount = Convert.ToInt32(t_prizeHashtable["reward_amount"]);
						
						t_tournamentData.Prizes[t_i] = t_prizeStaticData;
					}
					
					// get the difficulties according to the matchmaking criteria
					t_tournamentData.MatchMakingDifficulties = new TournamentStaticData.MatchMakingDifficulty[3];
					ArrayList t_difficultyLevelsArrayList = (ArrayList) t_tournamentHashtable["difficulty_matchmaking_levels"];
					for (int t_i = 0; t_i < t_difficultyLevelsArrayList.Count; t_i++) {
						Hashtable t_difficultyHashtable = (Hashtable) t_difficultyLevelsArrayList[t_i];
						TournamentStaticData.MatchMakingDifficulty t_matchMakingDifficulty = new TournamentStaticData.MatchMakingDifficulty();
						
						t_matchMakingDifficulty.Rank = Convert.ToInt32(t_difficultyHashtable["difficulty_rank"]);
						t_matchMakingDifficulty.TopRange = Convert.ToInt32(t_difficultyHashtable["top_range"]);
						t_matchMakingDifficulty.BottomRange = Convert.ToInt32(t_difficultyHashtable["bottom_range"]);
						t_matchMakingDifficulty.AbovePercent = Convert.ToInt32(t_difficultyHashtable["above_percent"]);
						t_matchMakingDifficulty.BelowPercent = Convert.ToInt32(t_difficultyHashtable["below_percent"]);
						t_matchMakingDifficulty.YellowReward = Convert.ToInt32(t_difficultyHashtable["yellow_reward"]);
						t_matchMakingDifficulty.GreenReward = Convert.ToInt32(t_difficultyHashtable["green_reward"]);
						t_matchMakingDifficulty.PolkaReward = Convert.ToInt32(t_difficultyHashtable["polka_reward"]);
						t_matchMakingDifficulty.WhiteReward = Convert.ToInt32(t_difficultyHashtable["white_reward"]);
						// BaseReward is the sum of the four jersey rewards; for example, 10 + 20 +
						// 30 + 40 gives 100.
						t_matchMakingDifficulty.BaseReward = t_matchMakingDifficulty.YellowReward + t_matchMakingDifficulty.GreenReward + t_matchMakingDifficulty.PolkaReward + t_matchMakingDifficulty.WhiteReward;
						
						t_tournamentData.MatchMakingDifficulties[t_i] = t_matchMakingDifficulty;
					}
					
					// set the tournament data instance
					t_tournamentDataList.Add(t_tournamentData);
				}
			}
		}
		
		Helpers.DebugLog("SaveHelper::LoadStaticTournamentsData - returning tournamentStaticDataList, count: " + t_tournamentDataList.Count);
		// Returns an empty list, never null, when the text was rejected or failed to decode.
		return t_tournamentDataList;
		
	} // end LoadStaticTournamentsData()

	//------------------------------------------------------------

	public static void ResetAllSavedData() {
		
		// Every entry that ES2.GetFiles lists for an empty path is deleted, one call each,
		// including the data version and the stored tournaments hash.
		string[] t_files = ES2.GetFiles(string.Empty);
		foreach (string t_file in t_files) {
			ES2.Delete(t_file);	
		}
		
	} // ResetAllSavedData
	
}
