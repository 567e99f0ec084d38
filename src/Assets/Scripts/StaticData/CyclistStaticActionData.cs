/*
 * Holds the tuning for one cyclist action: base duration, cooldown and heartbeat cap,
 * per-road-type default tables, per-rider-type terrain bonuses and group bonuses. Duration and
 * cooldown are scaled for a given rider using their in-game cardio, strength or stamina, their
 * virtual energy from the running GameplayController, and their bike stat caches measured against
 * BikeStaticData's MAX_ totals. The three pace actions skip that scaling.
 */
using System;


public class CyclistStaticActionData
{
    public CyclistActionType Type;
    private float ActionTime;
    private float ActionCooldownTime;
    private int MaximumHeartbeat;
    /// <summary>
    /// Arrays are sized by the number of enum values and indexed by the enum cast to int, so the
    /// enum values must run from 0 without gaps.
    /// </summary>
    public float[] EnergyDefaultConsumption = new float[Enum.GetValues(typeof(MapRoadType)).Length];
    public float[] HeartbeatDefaultChange = new float[Enum.GetValues(typeof(MapRoadType)).Length];
    public float[] AccelerationDefault = new float[Enum.GetValues(typeof(MapRoadType)).Length];

    public float[] BonusesOrPenaltiesOnAverageFlatRoad = new float[Enum.GetValues(typeof(CyclistType)).Length];
    public float[] BonusesOrPenaltiesOnAverageDescendingRoad = new float[Enum.GetValues(typeof(CyclistType)).Length];
    public float[] BonusesOrPenaltiesOnAverageAscendingRoad = new float[Enum.GetValues(typeof(CyclistType)).Length];
    public float GroupBonusForBeingInPeleton;
    public float GroupBonusForBeingInEchapeOrFollowersOf3To5Riders;
    public float GroupBonusForBeingInEchapeOrFollowersOf1To2Riders;

    public CyclistStaticActionData()
    {
    }

    public void SetDefaultActionTime(float value)
    {
        ActionTime = value;
    }

    public void SetDefaultActionCooldownTime(float value)
    {
        ActionCooldownTime = value;
    }

    public void SetDefaultMaximumHeartbeat(int value)
    {
        MaximumHeartbeat = value;
    }

    public float GetActionTime(MapRoadType averageRoadType, Cyclist cyclist)
    {
        // Slow pace, ride along and fast pace return the base time unchanged.
        if (Type == CyclistActionType.SLOW_PACE || Type == CyclistActionType.RIDE_ALONG || Type == CyclistActionType.FAST_PACE)
        {
            return ActionTime;
        }
        // The rider's stats add ActionTime times ((cardio + strength + energy/1000)/100 - 0.15),
        // then ActionTime times 0.1 times the average of the two bike ratios. Example: ActionTime
        // 10, cardio 40, strength 30, energy 0 and both ratios 0.5 give 10 + 5.5 + 0.5 = 16.
        float result = ActionTime;

        //STRENGTH & CARDIO

        result += ActionTime * (((CyclistData.GetCardioParamIngame(cyclist) + CyclistData.GetStrengthParamIngame(cyclist)
            + GameplayController.Instance.GetCyclistById(cyclist.AssignedId).VirtualEnergy * 10f / 10000f) / 100) - 0.15f);

        result += ActionTime * 0.1f * (cyclist.BikeCardioCache / Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO
            + cyclist.BikeStrenghtCache / Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STRENGHT) / 2;

        return result;
    }

    public float GetActionCooldownTime(MapRoadType averageRoadType, Cyclist cyclist)
    {
        if (Type == CyclistActionType.SLOW_PACE || Type == CyclistActionType.RIDE_ALONG || Type == CyclistActionType.FAST_PACE)
        {
            return ActionCooldownTime;
        }

        // Uses the same formula as GetActionTime but subtracts it and uses stamina instead of
        // strength; the same example gives 10 - 5.5 - 0.5 = 4. Nothing here clamps the result at
        // zero.
        float result = ActionCooldownTime;

        //STAMINA & CARDIO

        result -= ActionCooldownTime * (((CyclistData.GetCardioParamIngame(cyclist) + CyclistData.GetStaminaParamIngame(cyclist)
            + GameplayController.Instance.GetCyclistById(cyclist.AssignedId).VirtualEnergy * 10f / 10000f) / 100) - 0.15f);

        result -= ActionCooldownTime * 0.1f * (cyclist.BikeCardioCache / Singleton<GameDataManager>.Instance.BikeStaticData.MAX_CARDIO
            + cyclist.BikeStaminaCache / Singleton<GameDataManager>.Instance.BikeStaticData.MAX_STAMINA) / 2;

        return result;
    }

    public int GetMaximumHeartbeat()
    {
        return MaximumHeartbeat;
    }

    /// <summary>
    /// Light and hard ascents share one table, as do light and hard descents; any other road type
    /// gives 0.
    /// </summary>
    public float GetTerrainAndCyclistSpecialityBonus(MapRoadType averageRoadType, CyclistType cyclistType)
    {
        float penalty = 0;
        if (averageRoadType == MapRoadType.FLAT)
        {
            penalty = BonusesOrPenaltiesOnAverageFlatRoad[(int) cyclistType];
        }
        else if (averageRoadType == MapRoadType.LIGHT_ASC || averageRoadType == MapRoadType.HARD_ASC)
        {
            penalty = BonusesOrPenaltiesOnAverageAscendingRoad[(int) cyclistType];
        }
        else if (averageRoadType == MapRoadType.LIGHT_DESC || averageRoadType == MapRoadType.HARD_DESC)
        {
            penalty = BonusesOrPenaltiesOnAverageDescendingRoad[(int) cyclistType];
        }
        return penalty;
    }

    /// <summary>
    /// A peloton gets its bonus at any size; FOLLOWERS or ECHAPE groups get one bonus at 3 to 5
    /// riders and another at 2 or fewer. Larger such groups, other group types and null all give 0.
    /// </summary>
    public float GetGroupBonus(Group group)
    {
        if (group != null)
        {
            if (group.Type == GroupType.PELOTON)
            {
                return GroupBonusForBeingInPeleton;
            }
            if ((group.Type == GroupType.FOLLOWERS || group.Type == GroupType.ECHAPE)
                && group.CyclistsCount <= 5 && group.CyclistsCount >= 3)
            {
                return GroupBonusForBeingInEchapeOrFollowersOf3To5Riders;
            }
            if ((group.Type == GroupType.FOLLOWERS || group.Type == GroupType.ECHAPE)
                && group.CyclistsCount <= 2)
            {
                return GroupBonusForBeingInEchapeOrFollowersOf1To2Riders;
            }
        }
        return 0;
    }
}
