/// <summary>
/// Maps challenge types, stage numbers and jersey types to fixed achievement and leaderboard
/// identifier strings. Both methods are stateless switch lookups that start from null and return
/// null when no case matches, so callers must check for a null id. In GetLeaderboardId the stage
/// number takes priority over the jersey type, and the jersey is consulted only when no positive
/// stage is given.
/// </summary>
public static class SocialLeaderboardsAndAchievementsIDs
{
	/// <summary>
	/// Each listed challenge type maps to its own distinct id; the switch has no default branch, so
	/// any other ChallengeType value falls through and the method returns null.
	/// </summary>
	public static string GetAchievementId(ChallengeType challengeType)
    {
        // Starting from null makes null the result for every challenge type without a case below.
        string achievementId = null;
        switch (challengeType)
        {
            case ChallengeType.ALL_TEAM_OBJECTIVES_IN_A_TOUR:
                achievementId = "ACHIEVEMENT_ID_01";
                break;
            // The ids follow the order of the cases rather than any numeric value of the enum, so
            // reordering enum members does not change them, but renaming or removing a case does.
            case ChallengeType.ALL_MAIN_AND_SECONDARY_TEAM_OBJECTIVES_IN_A_TOUR:
                achievementId = "ACHIEVEMENT_ID_02";
                break;
            case ChallengeType.ALL_MAIN_AND_BONUS_TEAM_OBJECTIVES_IN_A_TOUR:
                achievementId = "ACHIEVEMENT_ID_03";
                break;
            case ChallengeType.ALL_SECONDARY_AND_BONUS_TEAM_OBJECTIVES_IN_A_TOUR:
                achievementId = "ACHIEVEMENT_ID_04";
                break;
            case ChallengeType.ALL_MAIN_TEAM_OBJECTIVES_IN_A_TOUR:
                achievementId = "ACHIEVEMENT_ID_05";
                break;
            case ChallengeType.ALL_SECONDARY_TEAM_OBJECTIVES_IN_A_TOUR:
                achievementId = "ACHIEVEMENT_ID_06";
                break;
            case ChallengeType.COMPLETE_ALL_BRONZE_CHALLENGES:
                achievementId = "ACHIEVEMENT_ID_07";
                break;
            case ChallengeType.COMPLETE_ALL_SILVER_CHALLENGES:
                achievementId = "ACHIEVEMENT_ID_08";
                break;
            case ChallengeType.COMPLETE_ALL_GOLD_CHALLENGES:
                achievementId = "ACHIEVEMENT_ID_09";
                break;
            case ChallengeType.COMPLETE_ALL_CHALLENGES:
                achievementId = "ACHIEVEMENT_ID_10";
                break;
            case ChallengeType.WIN_YELLOW_WITH_NOT_LEADER:
                achievementId = "ACHIEVEMENT_ID_11";
                break;
            case ChallengeType.BE_VIRTUAL_YELLOW_JERSEY:
                achievementId = "ACHIEVEMENT_ID_12";
                break;
            case ChallengeType.WIN_TOUR_WITH_SILVER_TEAM:
                achievementId = "ACHIEVEMENT_ID_13";
                break;
            case ChallengeType.GET_ANY_PODIUM_WITH_BRONZE_TEAM:
                achievementId = "ACHIEVEMENT_ID_14";
                break;
            case ChallengeType.FULLY_UPGREDED_BIKE:
                achievementId = "ACHIEVEMENT_ID_15";
                break;
            case ChallengeType.ALL_BIKE_PARTS_UPGRADED_AT_LEAST_ONCE:
                achievementId = "ACHIEVEMENT_ID_16";
                break;
            // The per-level cases run consecutively: level n maps to id number n + 15, so level 2
            // gives ACHIEVEMENT_ID_17 and level 4 gives ACHIEVEMENT_ID_19, up to level 7 with
            // ACHIEVEMENT_ID_22.
            case ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_2:
                achievementId = "ACHIEVEMENT_ID_17";
                break;
            case ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_3:
                achievementId = "ACHIEVEMENT_ID_18";
                break;
            case ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_4:
                achievementId = "ACHIEVEMENT_ID_19";
                break;
            case ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_5:
                achievementId = "ACHIEVEMENT_ID_20";
                break;
            case ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_6:
                achievementId = "ACHIEVEMENT_ID_21";
                break;
            case ChallengeType.UPGRADE_AT_LEAST_ONE_BIKE_PART_TO_LEVEL_7:
                achievementId = "ACHIEVEMENT_ID_22";
                break;
        }

        // Returns the mapped id, or null for an unmapped challenge type.
        return achievementId;
    }

    /// <summary>
    /// Both parameters are optional; a call with no arguments uses JerseyType.UNKNOWN and stageId
    /// -1, which reaches the jersey switch, matches no case there, and returns null.
    /// </summary>
    public static string GetLeaderboardId(JerseyType type = JerseyType.UNKNOWN, /* for stages */ int stageId = -1)
    {
        string leaderboardId = null;

        // Any positive stageId selects the stage path even when a jersey type is also passed; for
        // example (YELLOW, 3) returns LEADERBOARD_ID_STAGE_03, not the yellow id. Zero and
        // negative values fall through to the jersey switch.
        if (stageId > 0)
        {
            // Only stages 1 through 21 are mapped; a stageId of 22 or more returns null without
            // falling back to the jersey type, because the else branch is skipped.
            switch (stageId)
            {
                case 1:
                    leaderboardId = "LEADERBOARD_ID_STAGE_01";
                    break;
                case 2:
                    leaderboardId = "LEADERBOARD_ID_STAGE_02";
                    break;
                case 3:
                    leaderboardId = "LEADERBOARD_ID_STAGE_03";
                    break;
                case 4:
                    leaderboardId = "LEADERBOARD_ID_STAGE_04";
                    break;
                case 5:
                    leaderboardId = "LEADERBOARD_ID_STAGE_05";
                    break;
                case 6:
                    leaderboardId = "LEADERBOARD_ID_STAGE_06";
                    break;
                case 7:
                    leaderboardId = "LEADERBOARD_ID_STAGE_07";
                    break;
                case 8:
                    leaderboardId = "LEADERBOARD_ID_STAGE_08";
                    break;
                case 9:
                    leaderboardId = "LEADERBOARD_ID_STAGE_09";
                    break;
                case 10:
                    leaderboardId = "LEADERBOARD_ID_STAGE_10";
                    break;
                case 11:
                    leaderboardId = "LEADERBOARD_ID_STAGE_11";
                    break;
                case 12:
                    leaderboardId = "LEADERBOARD_ID_STAGE_12";
                    break;
                case 13:
                    leaderboardId = "LEADERBOARD_ID_STAGE_13";
                    break;
                case 14:
                    leaderboardId = "LEADERBOARD_ID_STAGE_14";
                    break;
                case 15:
                    leaderboardId = "LEADERBOARD_ID_STAGE_15";
                    break;
                case 16:
                    leaderboardId = "LEADERBOARD_ID_STAGE_16";
                    break;
                case 17:
                    leaderboardId = "LEADERBOARD_ID_STAGE_17";
                    break;
                case 18:
                    leaderboardId = "LEADERBOARD_ID_STAGE_18";
                    break;
                case 19:
                    leaderboardId = "LEADERBOARD_ID_STAGE_19";
                    break;
                case 20:
                    leaderboardId = "LEADERBOARD_ID_STAGE_20";
                    break;
                case 21:
                    leaderboardId = "LEADERBOARD_ID_STAGE_21";
                    break;
            }
        }
        else
        {
            // Reached only when stageId is zero or negative; UNKNOWN and any other unlisted jersey
            // type leave the id null.
            switch (type)
            {
                case JerseyType.YELLOW:
                    leaderboardId = "LEADERBOARD_ID_YELLOW";
                    break;
                case JerseyType.GREEN:
                    leaderboardId = "LEADERBOARD_ID_GREEN";
                    break;
                case JerseyType.POLKA:
                    leaderboardId = "LEADERBOARD_ID_POLKA";
                    break;
                case JerseyType.WHITE:
                    // WHITE is listed but yields null, the same result as an unlisted type, so a
                    // caller cannot tell the two apart from the return value alone.
                    leaderboardId = null;
                    break;
                case JerseyType.TEAM:
                    leaderboardId = "LEADERBOARD_ID_TEAM";
                    break;
            }
        }

        // The single return point hands back whichever id the taken branch assigned, or null if
        // that branch matched nothing.
        return leaderboardId;
    }
}
