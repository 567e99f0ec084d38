/*
 * Fills a three-place podium either with cyclists for a given jersey classification or with teams.
 * Both methods read indexes 0 to 2, so each list needs at least three entries. Cyclists on the
 * player's team show the name the player stored for their CyclistId instead of the static full
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingPodium : MonoBehaviour 
{
	public UILabel FirstNameLabel;
	public UILabel FirstTeamLabel;
	
	public UILabel SecondNameLabel;
	public UILabel SecondTeamLabel;
	
	public UILabel ThirdNameLabel;
	public UILabel ThirdTeamLabel;
	
	public UISprite FirstJersey;
	public UISprite SecondJersey;
	public UISprite ThirdJersey;
	
	public UIAtlas RankingPodiumAtlas;
	public UIAtlas JerseyAtlas;
	
	public void SetCyclistRanking(List<CyclistData> cyclists, JerseyType jerseyType)
	{
		CyclistData first = cyclists[0];
		CyclistData second = cyclists[1];
		CyclistData third = cyclists[2];
		
		FirstNameLabel.text = first.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[first.StaticData.CyclistId] : first.StaticData.FullName;
		FirstTeamLabel.text = first.TeamData.FullName;
		// First place uses the podium atlas, where the sprite is picked by jersey colour.
		// SetTeamRanking switches this sprite to JerseyAtlas, so the atlas has to be set again on
		// each call.
		FirstJersey.atlas = RankingPodiumAtlas;
		
		switch(jerseyType)
		{
			case JerseyType.YELLOW:
				FirstJersey.spriteName = "yellow";			
				break;
			case JerseyType.GREEN:
				FirstJersey.spriteName = "green";
				break;
			case JerseyType.WHITE:
				FirstJersey.spriteName = "white";
				break;
			case JerseyType.POLKA:
				FirstJersey.spriteName = "polka";
				break;
			// Any other jersey type keeps whatever sprite name was set before.
			default:
				break;
		}
		
		
		SecondNameLabel.text = second.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[second.StaticData.CyclistId] : second.StaticData.FullName;
		SecondTeamLabel.text = second.TeamData.FullName;
		// Second and third places keep their own atlas and show the team jersey, e.g. JerseyDataId
		// 5 gives "team_jersey_5".
		SecondJersey.spriteName = "team_jersey_" + second.TeamData.Jersey.JerseyDataId;
		
		ThirdNameLabel.text = third.TeamData.IsPlayerTeam ? Singleton<GameDataManager>.Instance.PlayerStateData.CyclistNames[third.StaticData.CyclistId] : third.StaticData.FullName;
		ThirdTeamLabel.text = third.TeamData.FullName;
		ThirdJersey.spriteName = "team_jersey_" + third.TeamData.Jersey.JerseyDataId;
	}
	
	public void SetTeamRanking(List<TeamData> teams)
	{
		// Team rankings have no rider, so the name labels are cleared.
		FirstNameLabel.text = string.Empty;
		FirstTeamLabel.text = teams[0].FullName;
		FirstJersey.atlas = JerseyAtlas;
		FirstJersey.spriteName = "team_jersey_" + teams[0].Jersey.JerseyDataId;
		
		SecondNameLabel.text = string.Empty;
		SecondTeamLabel.text = teams[1].FullName;
		SecondJersey.spriteName = "team_jersey_" + teams[1].Jersey.JerseyDataId;
		
		ThirdNameLabel.text = string.Empty;
		ThirdTeamLabel.text = teams[2].FullName;
		ThirdJersey.spriteName = "team_jersey_" + teams[2].Jersey.JerseyDataId;
	}
}
