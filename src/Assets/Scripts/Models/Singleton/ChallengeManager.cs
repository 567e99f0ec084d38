/*
 * Tracks the player's challenge (achievement) progress and unlocks challenges when gameplay events
 * meet their conditions. ChallengesList holds one Challenge per entry of the static challenge
 * data. The integer counters keep cumulative placings and finished-stage totals between sessions.
 * Gameplay code calls the CheckChallengesRelatedTo* methods at gate crossings, stage finishes,
 * tour ends, bike upgrades, rider purchases, team changes and multiplayer finishes. Each checker
 * reads GameplayController and GameDataManager state and routes every unlock through
 * AchieveChallenge. LoadDynamicData must run before any checker, because it is what fills
 * ChallengesList; SaveDynamicData writes the list and counters back as a single MiniJSON blob.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

/// <summary>
/// Has no constructor, so ChallengesList starts empty and the counters start at zero until
/// LoadDynamicData runs. Nothing here reads or writes static state apart from the singletons and
/// GameplayController.Instance it queries.
/// </summary>
public class ChallengeManager 
{
    /// <summary>
    /// Filled by LoadDynamicData in the order of GameDataManager.AllChallengesStaticDataList. That
    /// order matters: save keys are built from each challenge's list index, not from its type. If
    /// several entries share a ChallengeType, AchieveChallenge marks all of them together.
    /// </summary>
    public List<Challenge> ChallengesList = new List<Challenge>();

    /// <summary>
    /// Used twice: as the SaveHelper key under which the whole encoded blob is stored, and as the
    /// prefix of each per-challenge entry inside that blob. For example, a list of three challenges
    /// yields entries ChallengesInfo0, ChallengesInfo1 and ChallengesInfo2 next to the counter
    /// keys.
    /// </summary>
    private const string CHALLENGES_SAVE_TAG = "ChallengesInfo";

	// Variaveis internas pra controlar o acompanhamento de desafios
	public int FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = 0;
	/// <summary>
	/// The INTERMEDIARY counters are incremented by CheckChallengesRelatedToGate each time a player
	/// cyclist ranks within the top 1, 3, 10 or 15 at an intermediate sprint gate, on a stage whose
	/// finish type is flat, high mountain (MOUNTAIN) or medium mountain (BUMPY). They are
	/// cumulative, not streaks. Values of 3, 5 and 10 unlock the matching _3_TIMES, _5_TIMES and
	/// _10_TIMES challenge types.
	/// </summary>
	public int FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = 0;
	public int FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = 0;
	public int FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = 0;

	public int FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = 0;
	public int FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = 0;
	public int FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = 0;
	public int FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = 0;

	public int FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = 0;
	public int FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = 0;
	public int FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = 0;
	public int FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = 0;

	/// <summary>
	/// The FINAL_SPRINT counters work the same way as the intermediate ones. They are incremented
	/// by CheckChallengesRelatedToFinishingStage from a cyclist's arrival rank at a non-time-trial
	/// stage finish. As with the intermediate counters, the stage's finish type picks which group
	/// of four counters moves.
	/// </summary>
	public int FINISH_1_FINAL_SPRINT_FLAT_STAGE = 0;
	public int FINISH_3_FINAL_SPRINT_FLAT_STAGE = 0;
	public int FINISH_10_FINAL_SPRINT_FLAT_STAGE = 0;
	public int FINISH_15_FINAL_SPRINT_FLAT_STAGE = 0;

	public int FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE = 0;
	public int FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE = 0;
	public int FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE = 0;
	public int FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE = 0;

	public int FINISH_1_FINAL_SPRINT_BUMPY_STAGE = 0;
	public int FINISH_3_FINAL_SPRINT_BUMPY_STAGE = 0;
	public int FINISH_10_FINAL_SPRINT_BUMPY_STAGE = 0;
	public int FINISH_15_FINAL_SPRINT_BUMPY_STAGE = 0;

	/// <summary>
	/// Incremented once per call of CheckChallengesRelatedToFinishingStageForWholeTeam.
	/// FINISHED_STAGES_COUNT grows on every call. Each FULL_* counter grows only when all five
	/// GameplayController.PlayerCyclists have that league level.
	/// </summary>
	public int FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM = 0;
	public int FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM = 0;
	public int FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM = 0;
	public int FINISHED_STAGES_COUNT = 0;

	/// <summary>
	/// These flags are not written by SaveDynamicData or read by LoadDynamicData, so every new
	/// instance starts with them false. Once a flag is set, CheckChallengesRelatedToChallenges
	/// stops re-scanning the list for that goal. AchieveChallenge's own IsAchieved check still
	/// stops a second unlock after a reload.
	/// </summary>
	private bool COMPLETE_ALL_BRONZE_CHALLENGES_ACHIEVED = false;
	private bool COMPLETE_ALL_SILVER_CHALLENGES_ACHIEVED = false;
	private bool COMPLETE_ALL_GOLD_CHALLENGES_ACHIEVED = false;
	private bool COMPLETE_ALL_CHALLENGES_ACHIEVED = false;


    /// <summary>
    /// Metodo que marca um desafio de determinado tipo como atingido
    /// Obviamente, se este desafio ja estiver marcado como atingido,
    /// nao tera efeito.
    /// </summary>
    /// <param name="type">tipo do desafio a ser marcado como atingido</param>
    public void AchieveChallenge(ChallengeType type)
    {
        // FindAll returns every challenge whose static type equals type. If the static data has no
        // challenge of that type, the list is empty and the call has no effect.
        List<Challenge> challengesOfThisType = ChallengesList.FindAll(c => c.ChallengeStaticData.ChallengeType == type);

        foreach(var challenge in challengesOfThisType)
        {
            // This guard makes repeated calls harmless. The checkers call AchieveChallenge every
            // time a condition holds, for example after every stage a cyclist keeps the yellow
            // jersey. Only the first call for a challenge changes its state, sets the save flag,
            // queues a notification and reports to SocialManager.
            if( !challenge.IsAchieved() )
            {
                challenge.Achieve();
                // Only raises SaveStateNextUpdate on the player state; nothing is written here.
                // Counter changes made by the checkers reach storage only when SaveDynamicData
                // runs.
                Singleton<GameDataManager>.Instance.PlayerStateData.SaveStateNextUpdate = true;

                // Runs after Achieve(), so the challenge handed to the notification queue is
                // already marked achieved. The social report uses the type, so one report is made
                // for each newly achieved challenge of that type.
                Singleton<NotificationManager>.Instance.QueueChallengeNotification(challenge);
                Singleton<SocialManager>.Instance.ReportAchievement(challenge.ChallengeStaticData.ChallengeType);
            }
        }
    }

	/// <summary>
	/// Serializes everything into one Hashtable of string values and stores it through SaveHelper.
	/// Each challenge contributes the JSON string returned by its SaveToJson, nested as a string
	/// value inside the outer JSON, and each counter is stored as its decimal text. The earlier
	/// save under the same key is overwritten.
	/// </summary>
	public void SaveDynamicData()
	{
		Hashtable contentHolder = new Hashtable();

		for(int i = 0; i < ChallengesList.Count; i++)
		{
			// The key depends only on the index i. If the order or length of
			// AllChallengesStaticDataList changes between a save and a load, saved entries are
			// applied to whichever challenges now sit at those indices.
			contentHolder[CHALLENGES_SAVE_TAG + i.ToString()] = ChallengesList[i].SaveToJson();
		}

		// The counter names are repeated verbatim as keys, and LoadDynamicData reads the same
		// literals. Renaming a key on one side only makes that counter load as 0.
		contentHolder["FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"] = FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE.ToString();
		contentHolder["FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"] = FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE.ToString();
		contentHolder["FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"] = FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE.ToString();
		contentHolder["FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"] = FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE.ToString();

		contentHolder["FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"] = FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE.ToString();
		contentHolder["FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"] = FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE.ToString();
		contentHolder["FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"] = FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE.ToString();
		contentHolder["FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"] = FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE.ToString();
		
		contentHolder["FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"] = FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE.ToString();
		contentHolder["FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"] = FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE.ToString();
		contentHolder["FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"] = FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE.ToString();
		contentHolder["FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"] = FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE.ToString();

		contentHolder["FINISH_1_FINAL_SPRINT_FLAT_STAGE"] = FINISH_1_FINAL_SPRINT_FLAT_STAGE.ToString();
		contentHolder["FINISH_3_FINAL_SPRINT_FLAT_STAGE"] = FINISH_3_FINAL_SPRINT_FLAT_STAGE.ToString();
		contentHolder["FINISH_10_FINAL_SPRINT_FLAT_STAGE"] = FINISH_10_FINAL_SPRINT_FLAT_STAGE.ToString();
		contentHolder["FINISH_15_FINAL_SPRINT_FLAT_STAGE"] = FINISH_15_FINAL_SPRINT_FLAT_STAGE.ToString();

		contentHolder["FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE"] = FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE.ToString();
		contentHolder["FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE"] = FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE.ToString();
		contentHolder["FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE"] = FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE.ToString();
		contentHolder["FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE"] = FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE.ToString();
		
		contentHolder["FINISH_1_FINAL_SPRINT_BUMPY_STAGE"] = FINISH_1_FINAL_SPRINT_BUMPY_STAGE.ToString();
		contentHolder["FINISH_3_FINAL_SPRINT_BUMPY_STAGE"] = FINISH_3_FINAL_SPRINT_BUMPY_STAGE.ToString();
		contentHolder["FINISH_10_FINAL_SPRINT_BUMPY_STAGE"] = FINISH_10_FINAL_SPRINT_BUMPY_STAGE.ToString();
		contentHolder["FINISH_15_FINAL_SPRINT_BUMPY_STAGE"] = FINISH_15_FINAL_SPRINT_BUMPY_STAGE.ToString();

		// Stage-count totals are saved so that the 50/100/150-stage and 1/5/20 full-team
		// thresholds accumulate across sessions.
		contentHolder["FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM"] = FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM.ToString();
		contentHolder["FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM"] = FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM.ToString();
		contentHolder["FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM"] = FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM.ToString();
		contentHolder["FINISHED_STAGES_COUNT"] = FINISHED_STAGES_COUNT.ToString();
		
        // The whole table is encoded in one MiniJSON call. This makes a single write that replaces
        // the previous blob, rather than one write per challenge.
        string jsonEncoded = MiniJSON.JsonEncode(contentHolder);
        SaveHelper.SaveData( CHALLENGES_SAVE_TAG, jsonEncoded );
	}

	/// <summary>
	/// Builds the challenge objects if they do not exist yet, then overlays the saved progress and
	/// counters on them. It must run before any checker or before SaveDynamicData, or those methods
	/// work on an empty list.
	/// </summary>
	public void LoadDynamicData()
	{
		// The list is built only when it is empty, so calling LoadDynamicData again does not
		// create duplicates. A second call just re-applies the saved data to the existing
		// Challenge objects.
		if(ChallengesList.Count <= 0)
		{
	        // One Challenge per static entry, in static-data order. This order is what links list
	        // indices to the ChallengesInfo<i> save keys.
	        foreach( ChallengeStaticData staticData in Singleton<GameDataManager>.Instance.AllChallengesStaticDataList )
	        {
	            ChallengesList.Add( new Challenge(staticData) );
	        }
		}

        // A null result means nothing has been saved yet. In that case the challenges keep their
        // fresh state and the counters keep their current values, normally the zero initializers.
        string savedContent = SaveHelper.LoadData( CHALLENGES_SAVE_TAG );
		
        if( savedContent != null )
        {
            // The cast expects the decoded top level to be a JSON object, which is what
            // SaveDynamicData writes.
            var savedObject = (Hashtable) MiniJSON.JsonDecode( savedContent );

			// The loop runs over the current list length, not over what the save holds. Challenges
			// added since the save look up keys that are not in the table.
			for(int i = 0; i < ChallengesList.Count; i++)
			{
				// For an index the save does not contain, the Hashtable indexer returns null. That
				// null, cast to string, is what LoadFromJson receives.
				ChallengesList[i].LoadFromJson((string)savedObject[CHALLENGES_SAVE_TAG + i.ToString()]);
			}

			// Convert.ToInt32 parses the saved decimal text, so "7" becomes 7. A key missing from
			// an older save yields null, which Convert.ToInt32 turns into 0, so that counter
			// restarts from zero.
			FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"]);
			FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"]);
			FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"]);
			FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE"]);

			FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"]);
			FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"]);
			FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"]);
			FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE"]);

			FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"]);
			FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"]);
			FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"]);
			FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE"]);

			FINISH_1_FINAL_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_1_FINAL_SPRINT_FLAT_STAGE"]);
			FINISH_3_FINAL_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_3_FINAL_SPRINT_FLAT_STAGE"]);
			FINISH_10_FINAL_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_10_FINAL_SPRINT_FLAT_STAGE"]);
			FINISH_15_FINAL_SPRINT_FLAT_STAGE = Convert.ToInt32(savedObject["FINISH_15_FINAL_SPRINT_FLAT_STAGE"]);

			FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE"]);
			FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE"]);
			FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE"]);
			FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE = Convert.ToInt32(savedObject["FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE"]);

			FINISH_1_FINAL_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_1_FINAL_SPRINT_BUMPY_STAGE"]);
			FINISH_3_FINAL_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_3_FINAL_SPRINT_BUMPY_STAGE"]);
			FINISH_10_FINAL_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_10_FINAL_SPRINT_BUMPY_STAGE"]);
			FINISH_15_FINAL_SPRINT_BUMPY_STAGE = Convert.ToInt32(savedObject["FINISH_15_FINAL_SPRINT_BUMPY_STAGE"]);

			// These values feed the thresholds in
			// CheckChallengesRelatedToFinishingStageForWholeTeam. A stage finished after a load
			// continues from the saved totals.
			FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM = Convert.ToInt32(savedObject["FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM"]);
			FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM = Convert.ToInt32(savedObject["FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM"]);
			FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM = Convert.ToInt32(savedObject["FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM"]);
			FINISHED_STAGES_COUNT = Convert.ToInt32(savedObject["FINISHED_STAGES_COUNT"]);
        }
	}

	public void Reset()
	{
	}


	#region << CHECKERS >>

	/// <summary>
	/// Checks a single rider during a race for the virtual yellow jersey. It runs only when a
	/// GameplayController exists, the race is not a tutorial, multiplayer or time-trial mode, the
	/// stage's EtapeTourId is above 1, and the stage type is neither individual nor team time
	/// trial. For example, the first stage of a tour (EtapeTourId 1) never counts here.
	/// </summary>
	public void CheckChallengesRelatedToCyclist(Cyclist cyclist)
	{
		// Se é circuito e nao é tutorial
		if(	GameplayController.Instance != null && 
			!GameplayController.Instance.IsTutorial && 
			!GameplayController.Instance.IsMultiplayer && 
			!GameplayController.Instance.IsTimeTrial && 
			GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId > 1 &&
			GameplayController.Instance.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TIME_TRIAL &&
			GameplayController.Instance.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TEAM_TIME_TRIAL)
		{
			// StatisticsHelper decides whether the cyclist currently leads the general
			// classification. Only the league branch matching the rider's single LeagueLevel can
			// fire.
			if(StatisticsHelper.Instance.IsVirtualYellowJersey(cyclist))
			{
				if(cyclist.data.StaticData.LeagueLevel == LeagueCategory.BRONZE)
				{
			        AchieveChallenge(ChallengeType.BE_VIRTUAL_YELLOW_JERSEY_WITH_BRONZE_RIDER);
				}
				if(cyclist.data.StaticData.LeagueLevel == LeagueCategory.SILVER)
				{
			        AchieveChallenge(ChallengeType.BE_VIRTUAL_YELLOW_JERSEY_WITH_SILVER_RIDER);
				}
				if(cyclist.data.StaticData.LeagueLevel == LeagueCategory.GOLD)
				{
			        AchieveChallenge(ChallengeType.BE_VIRTUAL_YELLOW_JERSEY);
				}
			}
		}
	}

	/// <summary>
	/// Runs the per-rider checks at a stage finish. The four classification indices and stageIndex
	/// are 0-based positions, so 0 is first and 2 is third. The whole-team method passes
	/// int.MaxValue for positions it could not find, which fails every "&lt;= N" and "== 0" test
	/// below. It also updates the shared final-sprint counters and the per-cyclist jersey streaks,
	/// so it must run exactly once per cyclist per stage.
	/// </summary>
	public void CheckChallengesRelatedToFinishingStage(CyclistData cyclistData, int yellowIndex, int polkaIndex, int greenIndex, int whiteIndex, int stageIndex)
	{
		// A yellowIndex of 0 means the rider has the lowest TotalTime among TourCyclists after
		// this stage.
		if(yellowIndex == 0)
		{
			// Unlike CheckChallengesRelatedToCyclist, this check does not test EtapeTourId or the
			// tutorial/multiplayer modes. It excludes only time-trial stage types.
			if(	GameplayController.Instance.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TIME_TRIAL &&
				GameplayController.Instance.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TEAM_TIME_TRIAL)
			{
				if(cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE)
				{
			        AchieveChallenge(ChallengeType.BE_VIRTUAL_YELLOW_JERSEY_WITH_BRONZE_RIDER);
				}
				if(cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER)
				{
			        AchieveChallenge(ChallengeType.BE_VIRTUAL_YELLOW_JERSEY_WITH_SILVER_RIDER);
				}
				if(cyclistData.StaticData.LeagueLevel == LeagueCategory.GOLD)
				{
			        AchieveChallenge(ChallengeType.BE_VIRTUAL_YELLOW_JERSEY);
				}
			}

			// Taking the yellow jersey counts on any stage type, time trials included.
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_YELLOW_JERSEY_WITH_BRONZE_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_YELLOW_JERSEY_WITH_SILVER_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.GOLD)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_YELLOW_JERSEY);
			}
			
			// After sorting by ascending TotalTime, element [1] is second overall, which is the
			// runner-up when this rider leads. This needs at least two TourCyclists. If the rider
			// is tied on time with the runner-up, the margin is 0 and none of the lead thresholds
			// pass.
			CyclistData secondPlace = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(cd => cd.TotalTime).ToList()[1];
			// The thresholds nest. For example, a leader on 10000 against a runner-up on 10070
			// passes the 30 test (10000 <= 10040) and the 60 test (10000 <= 10010), but fails the
			// 180 test (10000 <= 9890).
			if(cyclistData.TotalTime <= secondPlace.TotalTime - 30) AchieveChallenge(ChallengeType.LEAD_YELLOW_RANKING_WITH_MORE_THAN_30_SEC_ADVANCE);
			if(cyclistData.TotalTime <= secondPlace.TotalTime - 60) AchieveChallenge(ChallengeType.LEAD_YELLOW_RANKING_WITH_MORE_THAN_1_MIN_ADVANCE);
			if(cyclistData.TotalTime <= secondPlace.TotalTime - 180) AchieveChallenge(ChallengeType.LEAD_YELLOW_RANKING_WITH_MORE_THAN_3_MIN_ADVANCE);
			if(cyclistData.TotalTime <= secondPlace.TotalTime - 300) AchieveChallenge(ChallengeType.LEAD_YELLOW_RANKING_WITH_MORE_THAN_5_MIN_ADVANCE);

			// EtapeTourId equal to the number of normal etapes marks the tour's last stage. Here
			// the same margin unlocks the FINISH_TOUR variants as well as the LEAD ones.
			if(GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes())
			{
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 30) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_MORE_THAN_30_SEC_ADVANCE);
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 60) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_MORE_THAN_1_MIN_ADVANCE);
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 180) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_MORE_THAN_3_MIN_ADVANCE);
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 300) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_MORE_THAN_5_MIN_ADVANCE);
			}
		}
		// Requiring PolkaPoints > 0 stops a rider from holding this jersey while nobody has
		// scored, when sorting could still put them first.
		if(polkaIndex == 0 && cyclistData.PolkaPoints > 0)
		{
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_POLKA_JERSEY_WITH_BRONZE_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_POLKA_JERSEY_WITH_SILVER_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.GOLD)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_POLKA_JERSEY);
			}

			// The full-team test reads PlayerTeam.Cyclists[0] to [4], so the team must hold at
			// least five entries, and only the first five are considered.
			if(	Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel == LeagueCategory.BRONZE)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_POLKA_JERSEY_WITH_FULL_BRONZE_TEAM);
			}
			
			// Sorted by descending PolkaPoints, [1] is the second-best climber. For example, a
			// leader on 40 against a second on 28 has a margin of 12, which passes the +5 and +10
			// tests and fails +25.
			CyclistData secondPlace = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(cd => cd.PolkaPoints).ToList()[1];
			if(cyclistData.PolkaPoints >= secondPlace.PolkaPoints + 5) AchieveChallenge(ChallengeType.LEAD_POLKA_RANKING_WITH_MORE_THAN_5_POINTS_ADVANCE);
			if(cyclistData.PolkaPoints >= secondPlace.PolkaPoints + 10) AchieveChallenge(ChallengeType.LEAD_POLKA_RANKING_WITH_MORE_THAN_10_POINTS_ADVANCE);
			if(cyclistData.PolkaPoints >= secondPlace.PolkaPoints + 25) AchieveChallenge(ChallengeType.LEAD_POLKA_RANKING_WITH_MORE_THAN_25_POINTS_ADVANCE);
			if(cyclistData.PolkaPoints >= secondPlace.PolkaPoints + 55) AchieveChallenge(ChallengeType.LEAD_POLKA_RANKING_WITH_MORE_THAN_50_POINTS_ADVANCE);
			if(cyclistData.PolkaPoints >= secondPlace.PolkaPoints + 75) AchieveChallenge(ChallengeType.LEAD_POLKA_RANKING_WITH_MORE_THAN_75_POINTS_ADVANCE);
		}
		// The green block mirrors the polka block and also needs points above zero before the
		// rider can hold the jersey.
		if(greenIndex == 0 && cyclistData.GreenPoints > 0)
		{
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_GREEN_JERSEY_WITH_BRONZE_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_GREEN_JERSEY_WITH_SILVER_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.GOLD)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_GREEN_JERSEY);
			}
			
			// Example: a leader on 180 green points against a second on 120 has a margin of 60, so
			// only the +50 threshold passes.
			CyclistData secondPlace = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(cd => cd.GreenPoints).ToList()[1];
			if(cyclistData.GreenPoints >= secondPlace.GreenPoints + 50) AchieveChallenge(ChallengeType.LEAD_GREEN_RANKING_WITH_MORE_THAN_50_POINTS_ADVANCE);
			if(cyclistData.GreenPoints >= secondPlace.GreenPoints + 65) AchieveChallenge(ChallengeType.LEAD_GREEN_RANKING_WITH_MORE_THAN_65_POINTS_ADVANCE);
			if(cyclistData.GreenPoints >= secondPlace.GreenPoints + 90) AchieveChallenge(ChallengeType.LEAD_GREEN_RANKING_WITH_MORE_THAN_90_POINTS_ADVANCE);
			if(cyclistData.GreenPoints >= secondPlace.GreenPoints + 100) AchieveChallenge(ChallengeType.LEAD_GREEN_RANKING_WITH_MORE_THAN_100_POINTS_ADVANCE);
			if(cyclistData.GreenPoints >= secondPlace.GreenPoints + 125) AchieveChallenge(ChallengeType.LEAD_GREEN_RANKING_WITH_MORE_THAN_125_POINTS_ADVANCE);
		}
		// No age check happens here. The caller's whiteIndex comes from a list filtered to riders
		// aged 25 or under, so older riders arrive with int.MaxValue and skip this block.
		if(whiteIndex == 0)
		{
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_WHITE_JERSEY_WITH_BRONZE_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_WHITE_JERSEY_WITH_SILVER_RIDER);
			}
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.GOLD)
			{
		        AchieveChallenge(ChallengeType.OBTAIN_WHITE_JERSEY);
			}

			// This rebuilds the young-rider ranking used to find the runner-up. The Count > 1
			// guard skips the margin tests when at most one eligible rider exists, instead of
			// indexing past the end.
			List<CyclistData> whiteCyclists = Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Where(cd => cd.StaticData.Age <= 25).OrderBy(cd => cd.TotalTime).ToList();
			if(whiteCyclists.Count > 1)
			{
				var secondPlace = whiteCyclists[1];
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 30) AchieveChallenge(ChallengeType.LEAD_WHITE_RANKING_WITH_MORE_THAN_30_SEC_ADVANCE);
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 60) AchieveChallenge(ChallengeType.LEAD_WHITE_RANKING_WITH_MORE_THAN_1_MIN_ADVANCE);
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 180) AchieveChallenge(ChallengeType.LEAD_WHITE_RANKING_WITH_MORE_THAN_3_MIN_ADVANCE);
				if(cyclistData.TotalTime <= secondPlace.TotalTime - 300) AchieveChallenge(ChallengeType.LEAD_WHITE_RANKING_WITH_MORE_THAN_5_MIN_ADVANCE);
			}
		}
		// These streak counters live on CyclistData. Each one grows by 1 while the rider still
		// holds the jersey after the stage and drops to 0 as soon as they do not. The polka and
		// green lines use the same points > 0 rule as the blocks above, so the streaks match what
		// was awarded.
		cyclistData.StagesCountThatHadYellowJersey = yellowIndex == 0 ? cyclistData.StagesCountThatHadYellowJersey + 1 : 0;
		cyclistData.StagesCountThatHadPolkaJersey = (polkaIndex == 0 && cyclistData.PolkaPoints > 0) ? cyclistData.StagesCountThatHadPolkaJersey + 1 : 0;
		cyclistData.StagesCountThatHadGreenJersey = (greenIndex == 0 && cyclistData.GreenPoints > 0) ? cyclistData.StagesCountThatHadGreenJersey + 1 : 0;
		cyclistData.StagesCountThatHadWhiteJersey = whiteIndex == 0 ? cyclistData.StagesCountThatHadWhiteJersey + 1 : 0;

		// The streak includes the stage where the jersey was taken, so defending it for N stages
		// needs a count of N+1. For example, taking yellow on stage 3 (count 1) and keeping it on
		// stage 4 (count 2) unlocks DEFEND_YELLOW_JERSEY_1_STAGE. Keeping it through stage 8
		// (count 6) unlocks the 5-stage variant.
		if(cyclistData.StagesCountThatHadYellowJersey >= 2) AchieveChallenge(ChallengeType.DEFEND_YELLOW_JERSEY_1_STAGE);
		if(cyclistData.StagesCountThatHadYellowJersey >= 3) AchieveChallenge(ChallengeType.DEFEND_YELLOW_JERSEY_2_STAGE);
		if(cyclistData.StagesCountThatHadYellowJersey >= 4) AchieveChallenge(ChallengeType.DEFEND_YELLOW_JERSEY_3_STAGE);
		if(cyclistData.StagesCountThatHadYellowJersey >= 6) AchieveChallenge(ChallengeType.DEFEND_YELLOW_JERSEY_5_STAGE);
		if(cyclistData.StagesCountThatHadYellowJersey >= 11) AchieveChallenge(ChallengeType.DEFEND_YELLOW_JERSEY_10_STAGE);
		
		if(cyclistData.StagesCountThatHadPolkaJersey >= 2) AchieveChallenge(ChallengeType.DEFEND_POLKA_JERSEY_1_STAGE);
		if(cyclistData.StagesCountThatHadPolkaJersey >= 3) AchieveChallenge(ChallengeType.DEFEND_POLKA_JERSEY_2_STAGE);
		if(cyclistData.StagesCountThatHadPolkaJersey >= 4) AchieveChallenge(ChallengeType.DEFEND_POLKA_JERSEY_3_STAGE);
		if(cyclistData.StagesCountThatHadPolkaJersey >= 6) AchieveChallenge(ChallengeType.DEFEND_POLKA_JERSEY_5_STAGE);
		if(cyclistData.StagesCountThatHadPolkaJersey >= 11) AchieveChallenge(ChallengeType.DEFEND_POLKA_JERSEY_10_STAGE);
		
		if(cyclistData.StagesCountThatHadGreenJersey >= 2) AchieveChallenge(ChallengeType.DEFEND_GREEN_JERSEY_1_STAGE);
		if(cyclistData.StagesCountThatHadGreenJersey >= 3) AchieveChallenge(ChallengeType.DEFEND_GREEN_JERSEY_2_STAGE);
		if(cyclistData.StagesCountThatHadGreenJersey >= 4) AchieveChallenge(ChallengeType.DEFEND_GREEN_JERSEY_3_STAGE);
		if(cyclistData.StagesCountThatHadGreenJersey >= 6) AchieveChallenge(ChallengeType.DEFEND_GREEN_JERSEY_5_STAGE);
		if(cyclistData.StagesCountThatHadGreenJersey >= 11) AchieveChallenge(ChallengeType.DEFEND_GREEN_JERSEY_10_STAGE);

		// White-jersey defence counts only for riders aged 25 or under, even though the streak
		// counter above is updated for everyone.
		if(cyclistData.StaticData.Age <= 25)
		{
			if(cyclistData.StagesCountThatHadWhiteJersey >= 2) AchieveChallenge(ChallengeType.DEFEND_WHITE_JERSEY_1_STAGE);
			if(cyclistData.StagesCountThatHadWhiteJersey >= 3) AchieveChallenge(ChallengeType.DEFEND_WHITE_JERSEY_2_STAGE);
			if(cyclistData.StagesCountThatHadWhiteJersey >= 4) AchieveChallenge(ChallengeType.DEFEND_WHITE_JERSEY_3_STAGE);
			if(cyclistData.StagesCountThatHadWhiteJersey >= 6) AchieveChallenge(ChallengeType.DEFEND_WHITE_JERSEY_5_STAGE);
			if(cyclistData.StagesCountThatHadWhiteJersey >= 11) AchieveChallenge(ChallengeType.DEFEND_WHITE_JERSEY_10_STAGE);
		}

		// Final-sprint tracking applies only to non-time-trial stages. The stage's FinishType then
		// picks which group of four counters moves.
		if(	GameplayController.Instance.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TIME_TRIAL &&
			GameplayController.Instance.Map.EtapeData.StaticData.Type != EtapeType.ETAPE_TEAM_TIME_TRIAL)
		{
			// The four rank tests nest rather than exclude each other. A stage win (stageIndex 0)
			// increments all four FLAT counters. A third place (2) increments the 3, 10 and 15
			// counters. An eleventh place (10) increments only the 15 counter. int.MaxValue
			// increments none.
			if(GameplayController.Instance.Map.EtapeData.StaticData.FinishType == EtapeFinishType.ETAPE_FINISH_FLAT)
			{
				// FINAL SPRINT FLAT STAGE
		        if(stageIndex <= 0)
				{
					AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_FLAT_STAGE);
	
					// The counter is cumulative over all saved play and never resets on a missed
					// stage. The third first place ever on a flat finish unlocks
					// FINISH_1_FINAL_SPRINT_FLAT_STAGE_3_TIMES.
					FINISH_1_FINAL_SPRINT_FLAT_STAGE++;
					if(FINISH_1_FINAL_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_1_FINAL_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_1_FINAL_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_FLAT_STAGE_10_TIMES);
				}
				if(stageIndex <= 2) 
				{
					AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_FLAT_STAGE);
					
					FINISH_3_FINAL_SPRINT_FLAT_STAGE++;
					if(FINISH_3_FINAL_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_3_FINAL_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_3_FINAL_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_FLAT_STAGE_10_TIMES);
				}
				if(stageIndex <= 9) 
				{
					AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_FLAT_STAGE);
					
					FINISH_10_FINAL_SPRINT_FLAT_STAGE++;
					if(FINISH_10_FINAL_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_10_FINAL_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_10_FINAL_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_FLAT_STAGE_10_TIMES);
				}
				if(stageIndex <= 14) 
				{
					AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_FLAT_STAGE);
					
					FINISH_15_FINAL_SPRINT_FLAT_STAGE++;
					if(FINISH_15_FINAL_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_15_FINAL_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_15_FINAL_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_FLAT_STAGE_10_TIMES);
				}
			}

			// A high-mountain finish feeds the MOUNTAIN counters and challenge types, with the
			// same nested-rank scheme as the flat block.
			if(GameplayController.Instance.Map.EtapeData.StaticData.FinishType == EtapeFinishType.ETAPE_FINISH_HIGH_MOUNTAIN)
			{
				// FINAL SPRINT MOUNTAIN STAGE
		        if(stageIndex <= 0)
				{
					AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE);
	
					FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
				if(stageIndex <= 2) 
				{
					AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE);
					
					FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
				if(stageIndex <= 9) 
				{
					AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE);
					
					FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
				if(stageIndex <= 14) 
				{
					AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE);
					
					FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
			}

			// A medium-mountain finish feeds the BUMPY counters and challenge types.
			if(GameplayController.Instance.Map.EtapeData.StaticData.FinishType == EtapeFinishType.ETAPE_FINISH_MEDIUM_MOUNTAIN)
			{
				// FINAL SPRINT BUMPY STAGE
		        if(stageIndex <= 0)
				{
					AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_BUMPY_STAGE);
	
					FINISH_1_FINAL_SPRINT_BUMPY_STAGE++;
					if(FINISH_1_FINAL_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_1_FINAL_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_1_FINAL_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_1_FINAL_SPRINT_BUMPY_STAGE_10_TIMES);
				}
				if(stageIndex <= 2) 
				{
					AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_BUMPY_STAGE);
					
					FINISH_3_FINAL_SPRINT_BUMPY_STAGE++;
					if(FINISH_3_FINAL_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_3_FINAL_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_3_FINAL_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_3_FINAL_SPRINT_BUMPY_STAGE_10_TIMES);
				}
				if(stageIndex <= 9) 
				{
					AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_BUMPY_STAGE);
					
					FINISH_10_FINAL_SPRINT_BUMPY_STAGE++;
					if(FINISH_10_FINAL_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_10_FINAL_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_10_FINAL_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_10_FINAL_SPRINT_BUMPY_STAGE_10_TIMES);
				}
				if(stageIndex <= 14) 
				{
					AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_BUMPY_STAGE);
					
					FINISH_15_FINAL_SPRINT_BUMPY_STAGE++;
					if(FINISH_15_FINAL_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_15_FINAL_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_15_FINAL_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_15_FINAL_SPRINT_BUMPY_STAGE_10_TIMES);
				}
			}
		
		}
		// The time-trial checks are independent tests against 0-based arrival rank: <= 9 is top
		// 10, <= 4 is top 5, <= 2 is top 3 and <= 0 is a win. The league-specific ones also test
		// this rider's own LeagueLevel.
		if(GameplayController.Instance.Map.EtapeData.StaticData.Type == EtapeType.ETAPE_TIME_TRIAL)
		{
	        if(stageIndex <= 14) AchieveChallenge(ChallengeType.FINISH_15_ON_FIRST_STAGE);
	        if(stageIndex <= 9) AchieveChallenge(ChallengeType.ARRIVE_TOP10_ON_TIME_TRIAL_STAGE);
	        if(stageIndex <= 9 && cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE) AchieveChallenge(ChallengeType.ARRIVE_TOP10_ON_TIME_TRIAL_STAGE_WITH_BRONZE_RIDER);
	        if(stageIndex <= 4) AchieveChallenge(ChallengeType.ARRIVE_TOP5_ON_TIME_TRIAL_STAGE);
	        if(stageIndex <= 2) AchieveChallenge(ChallengeType.ARRIVE_TOP3_ON_TIME_TRIAL_STAGE);
	        if(stageIndex <= 2 && cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER) AchieveChallenge(ChallengeType.ARRIVE_TOP3_ON_TIME_TRIAL_STAGE_WITH_SILVER_RIDER);
	        if(stageIndex <= 0) AchieveChallenge(ChallengeType.ARRIVE_1ST_ON_TIME_TRIAL_STAGE);
	        if(stageIndex <= 0 && cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER) AchieveChallenge(ChallengeType.ARRIVE_1ST_ON_TIME_TRIAL_STAGE_WITH_SILVER_RIDER);
		}
		// Team time trial results use the same rank thresholds. The full-team variants
		// additionally require all five of the first PlayerTeam.Cyclists entries to share the
		// named league.
		if(GameplayController.Instance.Map.EtapeData.StaticData.Type == EtapeType.ETAPE_TEAM_TIME_TRIAL)
		{
	        if(stageIndex <= 9) AchieveChallenge(ChallengeType.ARRIVE_TOP10_ON_TEAM_TIME_TRIAL_STAGE);
			if(	Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel == LeagueCategory.BRONZE && stageIndex <= 9)
				AchieveChallenge(ChallengeType.ARRIVE_TOP10_ON_TEAM_TIME_TRIAL_STAGE_WITH_FULL_BRONZE_TEAM);
	        if(stageIndex <= 4) AchieveChallenge(ChallengeType.ARRIVE_TOP5_ON_TEAM_TIME_TRIAL_STAGE);
	        if(stageIndex <= 2) AchieveChallenge(ChallengeType.ARRIVE_TOP3_ON_TEAM_TIME_TRIAL_STAGE);
			if(	Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel == LeagueCategory.SILVER && 
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel == LeagueCategory.SILVER && stageIndex <= 2)
				AchieveChallenge(ChallengeType.ARRIVE_TOP3_ON_TEAM_TIME_TRIAL_STAGE_WITH_FULL_SILVER_TEAM);
	        if(stageIndex <= 0) AchieveChallenge(ChallengeType.ARRIVE_1ST_ON_TEAM_TIME_TRIAL_STAGE);
			if(	Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel == LeagueCategory.SILVER && 
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel == LeagueCategory.SILVER && stageIndex <= 0)
				AchieveChallenge(ChallengeType.ARRIVE_1ST_ON_TEAM_TIME_TRIAL_STAGE_WITH_FULL_SILVER_TEAM);
		}
		// The Dutch-rider challenge needs both the rider's nationality and the stage's Country to
		// be NETHERLANDS, plus a top-3 arrival.
		if(	stageIndex <= 2 && cyclistData.StaticData.Nationality == Nationality.NETHERLANDS && GameplayController.Instance.Map.EtapeData.StaticData.Country == Nationality.NETHERLANDS) 
			AchieveChallenge(ChallengeType.BE_TOP3_ON_STAGE_IN_HOLLAND_WITH_DUTCH_RIDER);
		// The five-rider variant checks the team's first five riders rather than the finishing
		// cyclist's nationality. Because the whole-team method calls this once per cyclist, any of
		// them placing top 3 can trigger it.
		if(	stageIndex <= 2 && GameplayController.Instance.Map.EtapeData.StaticData.Country == Nationality.NETHERLANDS &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.Nationality == Nationality.NETHERLANDS &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.Nationality == Nationality.NETHERLANDS &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.Nationality == Nationality.NETHERLANDS &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.Nationality == Nationality.NETHERLANDS &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.Nationality == Nationality.NETHERLANDS) 
			AchieveChallenge(ChallengeType.BE_TOP3_ON_STAGE_IN_HOLLAND_WITH_5_DUCH_RIDERS_IN_YOUR_TEAM);

		// The Belgian-rider challenge needs an exact win (stageIndex == 0), while its five-rider
		// sibling below accepts any top-3 finish.
		if(	stageIndex == 0 && cyclistData.StaticData.Nationality == Nationality.BELGIUM && GameplayController.Instance.Map.EtapeData.StaticData.Country == Nationality.BELGIUM) 
			AchieveChallenge(ChallengeType.WIN_ETAPE_IN_BELGIUM_WITH_BELGIUM_RIDER);
		if(	stageIndex <= 2 && GameplayController.Instance.Map.EtapeData.StaticData.Country == Nationality.BELGIUM &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.Nationality == Nationality.BELGIUM &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.Nationality == Nationality.BELGIUM &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.Nationality == Nationality.BELGIUM &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.Nationality == Nationality.BELGIUM &&
			Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.Nationality == Nationality.BELGIUM) 
			AchieveChallenge(ChallengeType.BE_TOP3_ON_STAGE_IN_BELGIUM_WITH_5_BELGIAN_RIDERS_IN_YOUR_TEAM);

		if(GameplayController.Instance.Map.EtapeData.StaticData.EnvironmentType == 6)
		{
		    if(stageIndex <= 14) AchieveChallenge(ChallengeType.FINISH_15_BRICK_ROAD_STAGE);
	        if(stageIndex <= 9) AchieveChallenge(ChallengeType.FINISH_10_BRICK_ROAD_STAGE);
	        if(stageIndex <= 2) AchieveChallenge(ChallengeType.FINISH_3_BRICK_ROAD_STAGE);
	        if(stageIndex <= 0) AchieveChallenge(ChallengeType.WIN_BRICK_ROAD_STAGE);
		}


		// Completando um Tour
		if(GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes())
		{
	        // These checks run on the tour's last stage. Each arrival threshold is tested
	        // independently, so winning that stage unlocks all four FINISH_*_ON_LAST_STAGE types
	        // at once.
	        if(stageIndex <= 14) AchieveChallenge(ChallengeType.FINISH_15_ON_LAST_STAGE);
	        if(stageIndex <= 9) AchieveChallenge(ChallengeType.FINISH_10_ON_LAST_STAGE);
	        if(stageIndex <= 2) AchieveChallenge(ChallengeType.FINISH_3_ON_LAST_STAGE);
	        if(stageIndex <= 0) AchieveChallenge(ChallengeType.FIRST_ON_LAST_STATE);
	        if(stageIndex <= 9 && cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE) AchieveChallenge(ChallengeType.ARRIVE_TOP10_ON_LAST_STAGE_WITH_BRONZE_RIDER);
	        if(stageIndex <= 0 && cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER) AchieveChallenge(ChallengeType.ARRIVE_1ST_ON_LAST_STAGE_WITH_SILVER_RIDER);

			// IsLeader, defined on CyclistData, selects the rider whose final classification
			// places count for the FINISH_TOUR_WITH_LEADER types. The thresholds nest, so a leader
			// in yellow also gets the top-3, top-5 and top-10 types.
			if(cyclistData.IsLeader())
			{
		        if(yellowIndex <= 9) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP10_YELLOW);
		        if(yellowIndex <= 4) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP5_YELLOW);
		        if(yellowIndex <= 2) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP3_YELLOW);
		        if(yellowIndex <= 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_HAVING_YELLOW);
		        // The polka and green places need points above zero, matching the jersey rule used
		        // earlier in this method.
		        if(polkaIndex <= 9 && cyclistData.PolkaPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP10_POLKA);
		        if(polkaIndex <= 4 && cyclistData.PolkaPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP5_POLKA);
		        if(polkaIndex <= 2 && cyclistData.PolkaPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP3_POLKA);
		        if(polkaIndex <= 0 && cyclistData.PolkaPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_HAVING_POLKA);
		        if(greenIndex <= 9 && cyclistData.GreenPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP10_GREEN);
		        if(greenIndex <= 4 && cyclistData.GreenPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP5_GREEN);
		        if(greenIndex <= 2 && cyclistData.GreenPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_BEING_TOP3_GREEN);
		        if(greenIndex <= 0 && cyclistData.GreenPoints > 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_LEADER_HAVING_GREEN);
			}
			// The young-rider results are gated on age, not on the leader role. The last test
			// requires an age of exactly 25 together with the white jersey.
			if(cyclistData.StaticData.Age <= 25)
			{
		        if(whiteIndex <= 9) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_TEAMMATE_BEING_TOP10_WHITE);
		        if(whiteIndex <= 4) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_TEAMMATE_BEING_TOP5_WHITE);
		        if(whiteIndex <= 2) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_TEAMMATE_BEING_TOP3_WHITE);
		        if(whiteIndex <= 0) AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_TEAMMATE_HAVING_WHITE);
		        if(whiteIndex <= 0 && cyclistData.StaticData.Age == 25) AchieveChallenge(ChallengeType.WIN_WHITE_JERSEY_WITH_RIDER_EXACTLY_25_YEARS_OLD);
			}
			// Winning yellow with a rider for whom IsLeader is false.
			if(!cyclistData.IsLeader() && yellowIndex == 0)
			{
				AchieveChallenge(ChallengeType.WIN_YELLOW_WITH_NOT_LEADER);
			}
			// A final yellow jersey held by a rider whose nationality is FRANCE.
			if(yellowIndex == 0 && cyclistData.StaticData.Nationality == Nationality.FRANCE)
			{
				AchieveChallenge(ChallengeType.WIN_TOUR_WITH_FRENCH_RIDER);
			}
			// A podium here means index 0 to 2 in any of the four classifications, for a rider
			// whose own league is bronze.
			if(cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE)
			{
				if(yellowIndex <= 2 || greenIndex <= 2 || polkaIndex <= 2 || whiteIndex <= 2)
				{
					AchieveChallenge(ChallengeType.GET_ANY_PODIUM_WITH_BRONZE_CYCLIST);
				}
			}
			// The same any-classification podium as above, but counted when all of the team's
			// first five riders are bronze rather than the rider alone.
			if(yellowIndex <= 2 || greenIndex <= 2 || polkaIndex <= 2 || whiteIndex <= 2)
			{
				if(	Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel == LeagueCategory.BRONZE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel == LeagueCategory.BRONZE)
				{
					AchieveChallenge(ChallengeType.GET_ANY_PODIUM_WITH_BRONZE_TEAM);
				}
			}
			if(yellowIndex == 0 && Singleton<GameDataManager>.Instance.SingleplayerStateData.ReplacementsCounter == 3)
			{
				AchieveChallenge(ChallengeType.WIN_TOUR_MAKING_0_REPLACEMENTS);
			}
			if(yellowIndex == 0) 
			{
				AchieveChallenge(ChallengeType.WIN_TOUR_WITH_SILVER_TEAM);
			}
			// A tour win by this rider while all of the team's first five riders are silver.
			if(	yellowIndex == 0 &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel == LeagueCategory.SILVER)
			{ 
				AchieveChallenge(ChallengeType.WIN_TOUR_WITH_FULL_SILVER_TEAM);
			}
			// A tour win while none of the team's first five riders is gold, so any mix of silver
			// and bronze passes.
			if(yellowIndex == 0 && 
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel != LeagueCategory.GOLD &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel != LeagueCategory.GOLD &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel != LeagueCategory.GOLD &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel != LeagueCategory.GOLD &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel != LeagueCategory.GOLD) 
			{
				AchieveChallenge(ChallengeType.WIN_TOUR_WITHOUT_ANY_GOLD_RIDERS);
			}
			// A final polka jersey counts for gold and for silver riders as separate challenge
			// types, keyed on the finishing rider's own league.
			if(polkaIndex == 0 && cyclistData.StaticData.LeagueLevel == LeagueCategory.GOLD)
			{
				AchieveChallenge(ChallengeType.WIN_POLKA_JERSEY_WITH_GOLD_RIDER);
			}
			if(polkaIndex == 0 && cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER)
			{
				AchieveChallenge(ChallengeType.WIN_POLKA_JERSEY_WITH_SILVER_RIDER);
			}
			// A final polka jersey for this rider while all of the team's first five riders are
			// silver.
			if(polkaIndex == 0 && 
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.LeagueLevel == LeagueCategory.SILVER &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.LeagueLevel == LeagueCategory.SILVER)
			{
				AchieveChallenge(ChallengeType.WIN_POLKA_JERSEY_WITH_FULL_SILVER_TEAM);
			}
			// Comparing each neighbour pair (0=1, 1=2, 2=3, 3=4) proves all five nationalities are
			// equal by transitivity, whatever that nationality is.
			if(	Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.Nationality ==
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.Nationality &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.Nationality ==
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.Nationality &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.Nationality ==
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.Nationality &&
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.Nationality ==
				Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.Nationality)
			{
				AchieveChallenge(ChallengeType.FINISH_TOUR_WITH_5_RIDERS_FROM_THE_SAME_COUNTRY);
			}
		}



	}

	/// <summary>
	/// Runs the stage-finish checks for the whole player team. It updates the stage-count totals
	/// once, then for each player cyclist works out the arrival rank and the four classification
	/// ranks and passes them to CheckChallengesRelatedToFinishingStage. Team-level counts gathered
	/// in the loop are tested afterwards. It must run exactly once per stage, or
	/// FINISHED_STAGES_COUNT and the per-rider streaks advance twice.
	/// </summary>
	public void CheckChallengesRelatedToFinishingStageForWholeTeam(GameplayControllerHandlerGeneric handler)
	{
		// This flag starts true and is ANDed with every cyclist's condition, so one failing rider
		// makes it false.
		bool allCloseTo80PercentEnergy = true;
		int countTop3Team = 0;
		int countTop5Team = 0;
		int countAnyJerseyTopThree = 0;
		int countSilverAnyJerseyTopThree = 0;
		int countBronzeAnyJerseyTopFive = 0;
		
		// Collects each cyclist's 0-based arrival rank, later sorted to detect consecutive
		// finishes.
		List<int> playerCyclistsOrder = new List<int>();
		// The int.MaxValue starting values make the first cyclist's index become the minimum.
		// After the loop each variable holds the best rank any teammate has in one classification.
		int playerAllJerseysTopThree = int.MaxValue;
		int playerAllResultsTopThree = int.MaxValue;
		int playerAllPolkaTopThree = int.MaxValue;
		
		// The count is incremented before the thresholds below, so the call for the 50th stage
		// itself unlocks FINISH_50_STAGES.
		FINISHED_STAGES_COUNT++;
		// PlayerCyclists is indexed 0 to 4 here and again below, so this method expects exactly
		// five or more player cyclists. At most one of the three full-league tests can pass per
		// call.
		if(	GameplayController.Instance.PlayerCyclists[0].data.StaticData.LeagueLevel == LeagueCategory.GOLD &&
			GameplayController.Instance.PlayerCyclists[1].data.StaticData.LeagueLevel == LeagueCategory.GOLD &&
			GameplayController.Instance.PlayerCyclists[2].data.StaticData.LeagueLevel == LeagueCategory.GOLD &&
			GameplayController.Instance.PlayerCyclists[3].data.StaticData.LeagueLevel == LeagueCategory.GOLD &&
			GameplayController.Instance.PlayerCyclists[4].data.StaticData.LeagueLevel == LeagueCategory.GOLD) 
			FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM++;
		if(	GameplayController.Instance.PlayerCyclists[0].data.StaticData.LeagueLevel == LeagueCategory.SILVER &&
			GameplayController.Instance.PlayerCyclists[1].data.StaticData.LeagueLevel == LeagueCategory.SILVER &&
			GameplayController.Instance.PlayerCyclists[2].data.StaticData.LeagueLevel == LeagueCategory.SILVER &&
			GameplayController.Instance.PlayerCyclists[3].data.StaticData.LeagueLevel == LeagueCategory.SILVER &&
			GameplayController.Instance.PlayerCyclists[4].data.StaticData.LeagueLevel == LeagueCategory.SILVER) 
			FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM++;
		if(	GameplayController.Instance.PlayerCyclists[0].data.StaticData.LeagueLevel == LeagueCategory.BRONZE &&
			GameplayController.Instance.PlayerCyclists[1].data.StaticData.LeagueLevel == LeagueCategory.BRONZE &&
			GameplayController.Instance.PlayerCyclists[2].data.StaticData.LeagueLevel == LeagueCategory.BRONZE &&
			GameplayController.Instance.PlayerCyclists[3].data.StaticData.LeagueLevel == LeagueCategory.BRONZE &&
			GameplayController.Instance.PlayerCyclists[4].data.StaticData.LeagueLevel == LeagueCategory.BRONZE) 
			FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM++;
		
		// The thresholds nest, and AchieveChallenge ignores types already achieved. Reaching 150
		// therefore also satisfies the 50 and 100 tests without side effects.
		if(FINISHED_STAGES_COUNT >= 50) AchieveChallenge(ChallengeType.FINISH_50_STAGES);
		if(FINISHED_STAGES_COUNT >= 100) AchieveChallenge(ChallengeType.FINISH_100_STAGES);
		if(FINISHED_STAGES_COUNT >= 150) AchieveChallenge(ChallengeType.FINISH_150_STAGES);

		// Example: a bronze-only team finishing its fifth stage brings the counter to 5, unlocking
		// FINISH_A_STAGE and FINISH_5_STAGES; FINISH_20 waits for the twentieth.
		if(FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM >= 1) AchieveChallenge(ChallengeType.FINISH_A_STAGE_WITH_FULL_BRONZE_TEAM);
		if(FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM >= 5) AchieveChallenge(ChallengeType.FINISH_5_STAGES_WITH_FULL_BRONZE_TEAM);
		if(FINISHED_STAGES_COUNT_WITH_FULL_BRONZE_TEAM >= 20) AchieveChallenge(ChallengeType.FINISH_20_STAGES_WITH_FULL_BRONZE_TEAM);

		if(FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM >= 1) AchieveChallenge(ChallengeType.FINISH_A_STAGE_WITH_FULL_SILVER_TEAM);
		if(FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM >= 5) AchieveChallenge(ChallengeType.FINISH_5_STAGES_WITH_FULL_SILVER_TEAM);
		if(FINISHED_STAGES_COUNT_WITH_FULL_SILVER_TEAM >= 20) AchieveChallenge(ChallengeType.FINISH_20_STAGES_WITH_FULL_SILVER_TEAM);

		if(FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM >= 1) AchieveChallenge(ChallengeType.FINISH_A_STAGE_WITH_FULL_GOLD_TEAM);
		if(FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM >= 5) AchieveChallenge(ChallengeType.FINISH_5_STAGES_WITH_FULL_GOLD_TEAM);
		if(FINISHED_STAGES_COUNT_WITH_FULL_GOLD_TEAM >= 20) AchieveChallenge(ChallengeType.FINISH_20_STAGES_WITH_FULL_GOLD_TEAM);


		// Each pass computes four sorted copies of TourCyclists for one rider. That is four sorts
		// per player cyclist per stage, and each sort reflects totals already updated for this
		// stage.
		foreach(var cyclist in GameplayController.Instance.PlayerCyclists)
		{
			var cyclistData = cyclist.data;
						
			// This is the position in the last gate's Ranking, found by AssignedId. A cyclist
			// missing from that list gets -1, which the next line maps to int.MaxValue so every
			// "<= N" and "< N" test fails for that rider.
			int arrivalIndex = GameplayController.Instance.Map.LastGateData.Ranking.IndexOf(cyclist.AssignedId);
			arrivalIndex = arrivalIndex < 0 ? int.MaxValue : arrivalIndex;
			
			// The index is the rider's position after sorting by ascending TotalTime, so 0 means
			// yellow. IndexOf looks for this CyclistData object in the sorted copy, and -1 (not
			// found) becomes int.MaxValue.
			int yellowIndex = ( Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderBy(c => c.TotalTime).ToList().IndexOf(cyclistData) );
			yellowIndex = yellowIndex < 0 ? int.MaxValue : yellowIndex;
	
			// The polka and green ranks sort descending because more points rank higher.
			int polkaIndex = ( Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.PolkaPoints).ToList().IndexOf(cyclistData) );
			polkaIndex = polkaIndex < 0 ? int.MaxValue : polkaIndex;
	
			int greenIndex = ( Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.OrderByDescending(c => c.GreenPoints).ToList().IndexOf(cyclistData) );
			greenIndex = greenIndex < 0 ? int.MaxValue : greenIndex;
	
			// The young-rider rank only exists for riders aged 25 or under. Older riders are not
			// in the filtered list, so they receive int.MaxValue.
			int whiteIndex = ( Singleton<GameDataManager>.Instance.SingleplayerStateData.TourCyclists.Where(c => c.StaticData.Age <= 25).OrderBy(c => c.TotalTime).ToList().IndexOf(cyclistData) );
			whiteIndex = whiteIndex < 0 ? int.MaxValue : whiteIndex;
			
			allCloseTo80PercentEnergy = allCloseTo80PercentEnergy && cyclistData.Energy >= 8000;
			countTop3Team += arrivalIndex < 3 ? 1 : 0;
			countTop5Team += arrivalIndex < 5 ? 1 : 0;
			// The conditional operator binds loosest, so the whole OR expression chooses between 1
			// and 0. A rider adds 1 when in the top 3 of yellow, of polka with points, of green
			// with points, or of white.
			countAnyJerseyTopThree += yellowIndex < 3 || ((polkaIndex < 3 && cyclistData.PolkaPoints > 0) || (greenIndex < 3 && cyclistData.GreenPoints > 0) || whiteIndex < 3) ? 1 : 0;
			// This adds a rider only if they are silver and meet the same top-3 rule. The bronze
			// line below widens the window to the top 5.
			countSilverAnyJerseyTopThree += cyclistData.StaticData.LeagueLevel == LeagueCategory.SILVER && (yellowIndex < 3 || ((polkaIndex < 3 && cyclistData.PolkaPoints > 0) || (greenIndex < 3 && cyclistData.GreenPoints > 0) || whiteIndex < 3)) ? 1 : 0;
			countBronzeAnyJerseyTopFive += cyclistData.StaticData.LeagueLevel == LeagueCategory.BRONZE && (yellowIndex < 5 || ((polkaIndex < 5 && cyclistData.PolkaPoints > 0) || (greenIndex < 5 && cyclistData.GreenPoints > 0) || whiteIndex < 5)) ? 1 : 0;
	
			// Junta a ordenacao geral de todos os corredores do nosso time
			playerCyclistsOrder.Add(arrivalIndex);
	
			// Junta o indice de desempenho em todas as categorias dos corredores do nosso time
			playerAllJerseysTopThree = playerAllJerseysTopThree > yellowIndex ? yellowIndex : playerAllJerseysTopThree;
			playerAllResultsTopThree = playerAllResultsTopThree > greenIndex ? greenIndex : playerAllResultsTopThree;
			playerAllPolkaTopThree = playerAllPolkaTopThree > polkaIndex ? polkaIndex : playerAllPolkaTopThree;
	
			// The arrival rank is passed as stageIndex. Each teammate is checked separately, so
			// two riders in the top 3 of one flat stage both increment
			// FINISH_3_FINAL_SPRINT_FLAT_STAGE: the counters tally placings, not stages.
			CheckChallengesRelatedToFinishingStage(cyclistData, yellowIndex, polkaIndex, greenIndex, whiteIndex, arrivalIndex);
		
			// The team-ranking test sits inside the loop, so it is evaluated once per cyclist on
			// the last stage. AchieveChallenge makes the repeats harmless.
			if(GameplayController.Instance.Map.EtapeData.StaticData.EtapeTourId == Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes())
			{
				// The leading team is found by sorting TourTeams on ascending TotalTime() and
				// taking [0]. This requires at least one team and a five-rider PlayerTeam.
				if(	Singleton<GameDataManager>.Instance.SingleplayerStateData.TourTeams.OrderBy(team => team.TotalTime()).ToList()[0].IsPlayerTeam && 
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[0].StaticData.Nationality == Nationality.FRANCE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[1].StaticData.Nationality == Nationality.FRANCE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[2].StaticData.Nationality == Nationality.FRANCE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[3].StaticData.Nationality == Nationality.FRANCE &&
					Singleton<GameDataManager>.Instance.SingleplayerStateData.PlayerTeam.Cyclists[4].StaticData.Nationality == Nationality.FRANCE)
				{
					AchieveChallenge(ChallengeType.WIN_TOUR_TEAM_RANKING_WITH_FRENCH_TEAM);
				}
			}
		}
		
		if(allCloseTo80PercentEnergy) AchieveChallenge(ChallengeType.FINISH_STAGE_WITH_ALL_TEAM_80_PERCENT_ENERGY);
		// The team aggregates are tested only after the loop, once every cyclist has contributed.
		// For example, one rider third in yellow and another second in white give a count of 2.
		if(countAnyJerseyTopThree >= 2) AchieveChallenge(ChallengeType.AFTER_A_STAGE_TWO_TEAMMATES_TOP3_OF_ANY_JERSEY);
		if(countSilverAnyJerseyTopThree >= 3) AchieveChallenge(ChallengeType.AFTER_STAGE_POSITION_3_SILVER_RIDERS_IN_TOP3_ANY_JERSEY);
		if(countBronzeAnyJerseyTopFive >= 2) AchieveChallenge(ChallengeType.AFTER_STAGE_POSITION_2_BRONZE_RIDERS_IN_TOP5_ANY_JERSEY);

		// The arrival-position checks are skipped in time-trial mode.
		if(!GameplayController.Instance.IsTimeTrial)
		{
			// Uses the arrival counts from the loop, where an arrivalIndex below 3 means places 1
			// to 3.
			if(countTop3Team >= 2) AchieveChallenge(ChallengeType.FINISH_STAGE_TWO_TEAMMATES_TOP3_ON_ARRIVAL);
			if(countTop5Team >= 3) AchieveChallenge(ChallengeType.FINISH_STAGE_THREE_TEAMMATES_TOP5_ON_ARRIVAL);
			// Sorting the arrival ranks ascending puts riders who finished next to each other at
			// adjacent positions in the list. For example, ranks [7, 3, 4, MaxValue, 12] become
			// [3, 4, 7, 12, MaxValue], and 4 - 3 == 1 unlocks the two-consecutive challenge.
			playerCyclistsOrder.Sort();
			// All values are non-negative, so the subtractions cannot overflow, even next to
			// int.MaxValue. Two riders both missing from the ranking differ by 0 and do not count
			// as consecutive.
			if(	Mathf.Abs(playerCyclistsOrder[0] - playerCyclistsOrder[1]) == 1 || 
				Mathf.Abs(playerCyclistsOrder[1] - playerCyclistsOrder[2]) == 1 || 
				Mathf.Abs(playerCyclistsOrder[2] - playerCyclistsOrder[3]) == 1 ||
				Mathf.Abs(playerCyclistsOrder[3] - playerCyclistsOrder[4]) == 1)
			{
				AchieveChallenge(ChallengeType.MAKE_YOUR_TEAMMATES_FINISH_STAGE_IN_2_CONSECUTIVE_POSITIONS);
			}
			// All four gaps must equal 1, meaning the five riders took five straight places, such
			// as 4, 5, 6, 7 and 8.
			if(	Mathf.Abs(playerCyclistsOrder[0] - playerCyclistsOrder[1]) == 1 && 
				Mathf.Abs(playerCyclistsOrder[1] - playerCyclistsOrder[2]) == 1 && 
				Mathf.Abs(playerCyclistsOrder[2] - playerCyclistsOrder[3]) == 1 &&
				Mathf.Abs(playerCyclistsOrder[3] - playerCyclistsOrder[4]) == 1)
			{
				AchieveChallenge(ChallengeType.MAKE_YOUR_TEAMMATES_FINISH_STAGE_IN_5_CONSECUTIVE_POSITIONS);
			}
		}
		
		// Each of the three minima can come from a different teammate. One rider third in yellow,
		// another first in green and a third second in polka together satisfy this test.
		if(playerAllJerseysTopThree < 3 && playerAllResultsTopThree < 3 && playerAllPolkaTopThree < 3) AchieveChallenge(ChallengeType.AFTER_A_STAGE_TEAMMATE_TOP3_OF_YELLOW_GREEN_AND_POLKA);
	}

	/// <summary>
	/// Called for one player cyclist crossing a gate. rank is that cyclist's 0-based position at
	/// the gate, and aquiredPolkaPoints is what they just scored there.
	/// </summary>
	public void CheckChallengesRelatedToGate(CyclistPlayer cyclist, EtapeGateData gateData, int rank, int aquiredPolkaPoints)
	{
		// This count stays 0 unless the gate is a category-2 polka gate at which this cyclist
		// scored points.
		int countTopScoreTeam = 0;
		if(gateData.StaticData.Type == EtapeGateType.GATE_TYPE_POLKA_2 && aquiredPolkaPoints > 0)
		{
			foreach(Cyclist playerCyclist in GameplayController.Instance.PlayerCyclists)
			{
				// Counts teammates other than this cyclist who already appear in this gate's
				// Ranking and pass the PolkaPointForGate test at their ranking position. Two of
				// them plus the current cyclist make the three of the challenge type.
				countTopScoreTeam += (playerCyclist != cyclist && gateData.Ranking.Contains(playerCyclist.AssignedId) && 
					StatisticsHelper.Instance.PolkaPointForGate(gateData.StaticData.EtapeStaticData, gateData.StaticData, gateData.Ranking.IndexOf(playerCyclist.AssignedId)) >= 0) ? 1 : 0;
			}
		}
		if(countTopScoreTeam >= 2) AchieveChallenge(ChallengeType.CROSS_GATE_CAT2_THREE_TEAMMATES_TAKES_POINTS);
		
		// This finish-line check uses rank 0 and accepts a gate either flagged IsFinishLine or
		// typed as a finish line.
		if(rank == 0)
		{
			if(gateData.StaticData.IsFinishLine || gateData.StaticData.Type == EtapeGateType.GATE_TYPE_FINISH_LINE)
			{
			    // Index 1 is used for both the cyclist's PossibleActions and the static action
			    // array, so the two values refer to the same action slot. The test passes when the
			    // cyclist's ActionTime is above the flat-road static time minus 5. For example,
			    // with a static time of 20, an ActionTime of 16 passes (21 > 20) and 14 does not.
			    if(cyclist.PossibleActions[1].ActionTime + 5f > Singleton<GameDataManager>.Instance.ActionStaticDataArray[1].GetActionTime(MapRoadType.FLAT, cyclist))
			    {
			        AchieveChallenge(ChallengeType.FINISH_STAGE_WITH_JUST_SLOWED_PACED_CYCLIST);
			    }
			}
		}
		
		// The intermediate sprint counters follow the same nested rank scheme as the final-sprint
		// counters in CheckChallengesRelatedToFinishingStage, chosen by the stage's finish type.
		if(gateData.StaticData.Type == EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT)
		{
			if(GameplayController.Instance.Map.EtapeData.StaticData.FinishType == EtapeFinishType.ETAPE_FINISH_FLAT)
			{
				// INTERMEDIATE SPRINT FLAT STAGE
		        if(rank <= 0) 
				{
					AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE);
	
					// The counter is cumulative across stages and sessions once saved. The third
					// first place at a flat-stage intermediate sprint unlocks the _3_TIMES type.
					FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE++;
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_10_TIMES);
				}
				if(rank <= 2) 
				{
					AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE);
					
					FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE++;
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_10_TIMES);
				}
				if(rank <= 9) 
				{
					AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE);
					
					FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE++;
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_10_TIMES);
				}
				if(rank <= 14) 
				{
					AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE);
					
					FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE++;
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_3_TIMES);
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_5_TIMES);
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_FLAT_STAGE_10_TIMES);
				}
			}
			// A high-mountain stage feeds the MOUNTAIN intermediate counters.
			if(GameplayController.Instance.Map.EtapeData.StaticData.FinishType == EtapeFinishType.ETAPE_FINISH_HIGH_MOUNTAIN)
			{
				// INTERMEDIATE SPRINT MOUNTAIN STAGE
		        if(rank <= 0) 
				{
					AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE);
	
					FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
				if(rank <= 2) 
				{
					AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE);
					
					FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
				if(rank <= 9) 
				{
					AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE);
					
					FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
				if(rank <= 14) 
				{
					AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE);
					
					FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE++;
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_3_TIMES);
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_5_TIMES);
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_MOUNTAIN_STAGE_10_TIMES);
				}
			}
			// A medium-mountain stage feeds the BUMPY intermediate counters.
			if(GameplayController.Instance.Map.EtapeData.StaticData.FinishType == EtapeFinishType.ETAPE_FINISH_MEDIUM_MOUNTAIN)
			{
				// INTERMEDIATE SPRINT BUMPY STAGE
		        if(rank <= 0) 
				{
					AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE);
	
					FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE++;
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_1_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_10_TIMES);
				}
				if(rank <= 2) 
				{
					AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE);
					
					FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE++;
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_3_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_10_TIMES);
				}
				if(rank <= 9) 
				{
					AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE);
					
					FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE++;
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_10_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_10_TIMES);
				}
				if(rank <= 14) 
				{
					AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE);
					
					FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE++;
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 3) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_3_TIMES);
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 5) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_5_TIMES);
					if(FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE >= 10) 
		            	AchieveChallenge(ChallengeType.FINISH_15_ON_INTERMEDIARY_SPRINT_BUMPY_STAGE_10_TIMES);
				}
			}
		}
	}

	/// <summary>
	/// Unlocks the meta-challenges that depend on how many other challenges are still open. Each
	/// group is re-scanned on every call until its flag is set.
	/// </summary>
	public void CheckChallengesRelatedToChallenges()
	{
		// The flag is set only together with the unlock. Until then, the FindAll scan below runs
		// on every call.
		if(!COMPLETE_ALL_BRONZE_CHALLENGES_ACHIEVED)
		{
			// A count of 0 means no unachieved challenge has this Icon value. If no challenge has
			// that Icon value at all, the count is also 0 and the test passes.
			if(ChallengesList.FindAll(c => c.ChallengeStaticData.Icon == 3 && !c.IsAchieved()).Count == 0)
			{
				AchieveChallenge(ChallengeType.COMPLETE_ALL_BRONZE_CHALLENGES);
				COMPLETE_ALL_BRONZE_CHALLENGES_ACHIEVED = true;
			}
		}
		if(!COMPLETE_ALL_SILVER_CHALLENGES_ACHIEVED)
		{
			if(ChallengesList.FindAll(c => c.ChallengeStaticData.Icon == 2 && !c.IsAchieved()).Count == 0)
			{
				AchieveChallenge(ChallengeType.COMPLETE_ALL_SILVER_CHALLENGES);
				COMPLETE_ALL_SILVER_CHALLENGES_ACHIEVED = true;
			}
		}
		if(!COMPLETE_ALL_GOLD_CHALLENGES_ACHIEVED)
		{
			if(ChallengesList.FindAll(c => c.ChallengeStaticData.Icon == 1 && !c.IsAchieved()).Count == 1)
			{
				AchieveChallenge(ChallengeType.COMPLETE_ALL_GOLD_CHALLENGES);
				COMPLETE_ALL_GOLD_CHALLENGES_ACHIEVED = true;
			}
		}
		if(!COMPLETE_ALL_CHALLENGES_ACHIEVED)
		{
			if(ChallengesList.FindAll(c => !c.IsAchieved()).Count() == 1)
			{
				AchieveChallenge(ChallengeType.COMPLETE_ALL_CHALLENGES);
				COMPLETE_ALL_CHALLENGES_ACHIEVED = true;
			}
		}		
	}
	
	/// <summary>
	/// Reads indices 0 to 4, so the list must hold at least five objectives. Judging by the
	/// challenge types they unlock, index 0 pairs with main, 1 with secondary, and 2 to 4 with
	/// bonus objectives. The tests are independent: all five achieved unlocks all seven types in
	/// one call.
	/// </summary>
	public void CheckChallengesRelatedToTourObjectives(System.Collections.Generic.List<TourObjective> tourObjectives)
	{
		// All five objectives achieved.
		if(	tourObjectives[0].Achieved == true &&
			tourObjectives[1].Achieved == true &&
			tourObjectives[2].Achieved == true &&
			tourObjectives[3].Achieved == true &&
			tourObjectives[4].Achieved == true)
		{
			AchieveChallenge(ChallengeType.ALL_TEAM_OBJECTIVES_IN_A_TOUR);
		}
		// Only indices 0 and 1 are tested; the bonus objectives are ignored for this type.
		if(	tourObjectives[0].Achieved == true &&
			tourObjectives[1].Achieved == true)
		{
			AchieveChallenge(ChallengeType.ALL_MAIN_AND_SECONDARY_TEAM_OBJECTIVES_IN_A_TOUR);
		}
		if(	tourObjectives[0].Achieved == true &&
			tourObjectives[2].Achieved == true &&
			tourObjectives[3].Achieved == true &&
			tourObjectives[4].Achieved == true)
		{
			AchieveChallenge(ChallengeType.ALL_MAIN_AND_BONUS_TEAM_OBJECTIVES_IN_A_TOUR);
		}
		if(	tourObjectives[1].Achieved == true &&
			tourObjectives[2].Achieved == true &&
			tourObjectives[3].Achieved == true &&
			tourObjectives[4].Achieved == true)
		{
			AchieveChallenge(ChallengeType.ALL_SECONDARY_AND_BONUS_TEAM_OBJECTIVES_IN_A_TOUR);
		}
		// The single-index tests unlock as soon as that one objective is achieved, whatever the
		// others are.
		if(	tourObjectives[0].Achieved == true)
		{
			AchieveChallenge(ChallengeType.ALL_MAIN_TEAM_OBJECTIVES_IN_A_TOUR);
		}
		if(	tourObjectives[1].Achieved == true)
		{
			AchieveChallenge(ChallengeType.ALL_SECONDARY_TEAM_OBJECTIVES_IN_A_TOUR);
		}
		// All three bonus indices must be achieved.
		if(	tourObjectives[2].Achieved == true &&
			tourObjectives[3].Achieved == true &&
			tourObjectives[4].Achieved == true)
		{
			AchieveChallenge(ChallengeType.FILL_ALL_BONUS_OBJECTIVE_IN_A_TOUR);
		}
	}
	
	/// <summary>
	/// The caller works out every flag from the current bike. This method only maps each true flag
	/// to its challenge type, one independent test per flag.
	/// </summary>
	public void CheckChallengesRelatedToBike(
		bool isFullyUpgraded, 
		bool allPartsUpgradedAtLeastOnce,
		bool allPartsUpgradedAtLeastToLevel2,
		bool allPartsUpgradedAtLeastToLevel3,
		bool allPartsUpgradedAtLeastToLevel4,
		bool allPartsUpgradedAtLeastToLevel5,
		bool allPartsUpgradedAtLeastToLevel6,
		bool allPartsUpgradedAtLeastToLevel7,
		bool allPartsUpgradedAtLeastToLevel8,
		bool allPartsUpgradedAtLeastToLevel9,
		bool allPartsUpgradedAtLeastToLevel10,
		bool atLeastOneBikePartAtLevel2,
		bool atLeastOneBikePartAtLevel3,
		bool atLeastOneBikePartAtLevel4,
		bool atLeastOneBikePartAtLevel5,
		bool atLeastOneBikePartAtLevel6,
		bool atLeastOneBikePartAtLevel7,
		bool atLeastOneBikePartAtLevel8,
		bool atLeastOneBikePartAtLevel9,
		bool atLeastOneBikePartAtLevel10)
	{
		// These tests do not depend on each other, so a fully upgraded bike whose flags are all
		// true unlocks every matching type in one call.
		if(isFullyUpgraded) AchieveChallenge(ChallengeType.FULLY_UPGREDED_BIKE);
		if(allPartsUpgradedAtLeastOnce) AchieveChallenge(ChallengeType.ALL_BIKE_PARTS_UPGRADED_AT_LEAST_ONCE);
		if(allPartsUpgradedAtLeastToLevel3) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_3);
		if(allPartsUpgradedAtLeastToLevel4) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_4);
		if(allPartsUpgradedAtLeastToLevel5) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_5);
		if(allPartsUpgradedAtLeastToLevel6) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_6);
		if(allPartsUpgradedAtLeastToLevel7) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_7);
		if(allPartsUpgradedAtLeastToLevel8) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_8);
		if(allPartsUpgradedAtLeastToLevel9) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_9);
		if(allPartsUpgradedAtLeastToLevel10) AchieveChallenge(ChallengeType.ALL_BIKE_ELEMENTS_UPGRADED_AT_LEAST_TO_LEVEL_10);
		if(atLeastOneBikePartAtLevel2) AchieveChallenge(ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_2);
		if(atLeastOneBikePartAtLevel3) AchieveChallenge(ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_3);
		if(atLeastOneBikePartAtLevel4) AchieveChallenge(ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_4);
		if(atLeastOneBikePartAtLevel5) AchieveChallenge(ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_5);
		if(atLeastOneBikePartAtLevel6) AchieveChallenge(ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_6);
		if(atLeastOneBikePartAtLevel7) AchieveChallenge(ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_7);
		if(atLeastOneBikePartAtLevel8) AchieveChallenge(ChallengeType.UPGRADE_ONE_OF_YOUT_BIKE_ELEMENTS_TO_LEVEL_8);
		if(atLeastOneBikePartAtLevel9) AchieveChallenge(ChallengeType.UPGRADE_ONE_OF_YOUT_BIKE_ELEMENTS_TO_LEVEL_9);
		if(atLeastOneBikePartAtLevel10) AchieveChallenge(ChallengeType.UPGRADE_ONE_OF_YOUT_BIKE_ELEMENTS_TO_LEVEL_10);
	}
	
	/// <summary>
	/// Only purchases of gold riders count.
	/// </summary>
	public void CheckChallengesRelatedToBuyingCyclists(CyclistStaticData boughtCyclist)
	{
		if(boughtCyclist.LeagueLevel == LeagueCategory.GOLD) AchieveChallenge(ChallengeType.ACQUIRE_FIRST_GOLD_RIDER);
	}
	
	/// <summary>
	/// Unlocks a challenge when the team's first five riders are all silver or gold.
	/// </summary>
	public void CheckChallengesRelatedToTeamManagement(TeamData teamData)
	{
		// The && operator short-circuits, so Count >= 5 is checked first and the indexing that
		// follows cannot run on a smaller team. Riders beyond the fifth are not examined.
		if(teamData.Cyclists.Count >= 5 && 
			teamData.Cyclists[0].StaticData.LeagueLevel != LeagueCategory.BRONZE &&
			teamData.Cyclists[1].StaticData.LeagueLevel != LeagueCategory.BRONZE &&
			teamData.Cyclists[2].StaticData.LeagueLevel != LeagueCategory.BRONZE &&
			teamData.Cyclists[3].StaticData.LeagueLevel != LeagueCategory.BRONZE &&
			teamData.Cyclists[4].StaticData.LeagueLevel != LeagueCategory.BRONZE
		)
		{
			AchieveChallenge(ChallengeType.RIDE_WITH_A_TEAM_MADE_OF_SILVER_OR_GOLD_RIDERS);	
		}
	}

	/// <summary>
	/// Has no conditions of its own. Callers invoke it only when a multiplayer stage has been
	/// finished.
	/// </summary>
	public void CheckChallengesRelatedToMultiplayer()
	{
		AchieveChallenge(ChallengeType.FINISH_MULTIPLAYER_STAGE);
	}	
	#endregion
}
