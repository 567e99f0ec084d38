using System.IO;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class DataTests : GameTest
{
	[Fact]
	public void TheWholeCatalogueLoadsWithItsLinks()
	{
		StartGame();
		GameDataManager data = GameDataManager.Instance;
		Assert.Empty(PlayerLoop.Exceptions);

		// jerseys 1..K and the player's default 1000; every team wears one of them and has 5 riders and a leader
		int k = data.JerseysStaticDataDictionary.Count - 1;
		Assert.All(Enumerable.Range(1, k), id => Assert.True(data.JerseysStaticDataDictionary.ContainsKey(id)));
		Assert.True(data.JerseysStaticDataDictionary.ContainsKey(1000));
		Assert.True(data.TeamsStaticDataDictionary.Count >= 21);
		foreach (TeamStaticData team in data.TeamsStaticDataDictionary.Values)
		{
			// Same, not Equal: the team's jersey must be the catalogue's own object, so a change
			// to one shows in the other.
			Assert.Same(data.JerseysStaticDataDictionary[team.JerseyStaticData.JerseyDataId], team.JerseyStaticData);
			Assert.Equal(5, team.CyclistsStaticDataList.Count);
			Assert.Contains(team.LeaderCyclistStaticData, team.CyclistsStaticDataList);
		}

		// every rider's team exists; the starting roster is free
		Assert.All(data.CyclistsStaticDataList, c => Assert.Same(data.TeamsStaticDataDictionary[c.TeamStaticData.TeamId], c.TeamStaticData));
		// At least five free riders, one for each of the five places a team has.
		Assert.True(data.CyclistsStaticDataList.Count(c => c.Cost <= 0) >= 5);

		// 4 tutorial stages, then the tour with a time trial and a team time trial; every map has its start and finish
		Assert.All(data.EtapeStaticDataList.Take(4), e => Assert.Equal(EtapeType.ETAPE_TUTORIAL, e.Type));
		Assert.True(data.EtapeStaticDataList.Count >= 12);
		Assert.Contains(data.EtapeStaticDataList, e => e.Type == EtapeType.ETAPE_TIME_TRIAL);
		Assert.Contains(data.EtapeStaticDataList, e => e.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL);
		foreach (EtapeStaticData etape in data.EtapeStaticDataList)
		{
			// Key 0 of a stage's gates is its start; the last gate is its finish.
			Assert.Equal(EtapeGateType.GATE_TYPE_START_LINE, etape.EtapeGateStaticeDataDictionary[0].Type);
			Assert.True(etape.LastGateStaticData.IsFinishLine);
			Assert.True(etape.RawData.Length >= 10);
		}

		// every bike part type, objectives of all three kinds, the riders' action logic
		for (int part = 0; part < (int)BikePartType.NUMBER_OF_TYPES; part++)
			Assert.True(data.BikeStaticData.GetMaximumLevel((BikePartType)part) >= 10);
		Assert.True(data.AllTourObjectivesStaticDataList.Count(o => o.Category == PlayerObjectiveCategory.BONUS) >= 3);
		Assert.NotEmpty(data.AllChallengesStaticDataList);
		Assert.NotNull(data.ActionStaticDataArray[(int)CyclistActionType.TEAM_ATTACK]);
	}

	[Fact]
	public void CsvGridKeepsQuotedFieldsGivesNullForMissingCellsAndNoRowForATrailingNewline()
	{
		string resources = Path.Combine(DataPath, "Resources");
		Directory.CreateDirectory(Path.Combine(resources, "Data", "Jerseys"));
		Directory.CreateDirectory(Path.Combine(resources, "Data", "Cyclists"));
		// The jersey "Red, ""the"" first" is quoted because of its comma, and its doubled quotes
		// read as one. The trailing newline must not add a third row.
		File.WriteAllText(Path.Combine(resources, "Data", "Jerseys", "jerseys.csv"),
			"Id,C1,C2,C3,Pattern,Cost,Name,League\n" +
			"1,FF0000,00FF00,0000FF,1,0,\"Red, \"\"the\"\" first\",1\n" +
			"2,000000,FFFFFF,000000,2,150,Plain,3\n");
		// the second rider's line stops before its overall value and league: missing cells read as 0, as null does
		File.WriteAllText(Path.Combine(resources, "Data", "Cyclists", "cyclists.csv"),
			"Name,Age,Nationality,Stamina,Speed,Cardio,Strength,Value,Reactiveness,Cost,Type,TeamId,Leader,OverallValue,League\n" +
			"Ann,24,1,5.5,6.4,5.3,5.4,56,5,1200,1,1,1,56,2\n" +
			"Bob,31,1,5.1,4.5,4.0,4.6,46,4,350,3,1,0");
		// Restored in finally, so that a failed assert does not leave the later tests reading this
		// test's folder.
		string before = PlayerLoop.ResourcesPath;
		PlayerLoop.ResourcesPath = resources;
		try
		{
			var jerseys = SaveHelper.LoadStaticJerseysData();
			Assert.Equal(2, jerseys.Count);
			Assert.Equal("Red, \"the\" first", jerseys[1].Name);
			// League 1 in the file reads as PRO.
			Assert.Equal(LeagueCategory.PRO, jerseys[1].League);
			Assert.Equal(150, jerseys[2].Cost);

			var team = new TeamStaticData { TeamId = 1 };
			var riders = SaveHelper.LoadStaticCyclistsData(new System.Collections.Generic.Dictionary<int, TeamStaticData> { { 1, team } });
			Assert.Equal(2, riders.Count);
			Assert.Equal(2, riders[1].CyclistId);
			Assert.Equal(0, riders[1].CyclistOverallValue);
			// Leader 1 in Ann's line makes her the leader of team 1.
			Assert.Same(riders[0], team.LeaderCyclistStaticData);
		}
		finally
		{
			PlayerLoop.ResourcesPath = before;
		}
	}
}
