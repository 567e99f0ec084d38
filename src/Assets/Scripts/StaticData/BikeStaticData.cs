/*
 * Holds the catalogue of bike parts per part type; a part's position in its type's list is its
 * upgrade step. Bike stats, prices and upgrade checks are derived from this catalogue together
 * with a BikeData's current level per part. AddPart fills the lists and keeps running stat totals,
 * the MAX_ fields, which CyclistStaticActionData uses as divisors; parts must be added before any
 * getter indexes into them. Levels are read and written through BikeData, purchase checks compare
 * prices against the player's money, and upgrades to the player's own bike trigger the
 * bike-related challenge check.
 */
using System;
using System.Collections.Generic;


/// <summary>
/// One part; its Type picks the list it joins in BikeStaticData, and its four stat values are
/// summed across parts to give bike stats.
/// </summary>
public class BikePart
{
    public BikePartType Type;
    public string Description;
    public int Price;
    public int Stamina;
    public int Speed;
    public int Cardio;
    public int Strenght;
}

public class BikeStaticData
{
    /// <summary>
    /// One list per BikePartType value, indexed by the enum cast to int; index 0 holds the basic
    /// part and later entries are successive upgrades.
    /// </summary>
    private List<BikePart>[] _parts;
    /// <summary>
    /// Running totals over every added part, not the stats of one bike: frame parts with speed 2
    /// and 5 add 7 to MAX_SPEED.
    /// </summary>
    public int MAX_STAMINA;
    public int MAX_SPEED;
    public int MAX_CARDIO;
    public int MAX_STRENGHT;

    public BikeStaticData()
    {
        // Every real part type needs a value below NUMBER_OF_TYPES to index into this array.
        _parts = new List<BikePart>[(int) BikePartType.NUMBER_OF_TYPES];

        for (int i = 0; i < (int) BikePartType.NUMBER_OF_TYPES; i++)
        {
            _parts[i] = new List<BikePart>();
        }
    }


    /// <summary>
    /// This cache and the three below are computed on first read from the first part of each of the
    /// five named types, with -1 meaning not yet computed. Being static, each value is shared by
    /// every BikeStaticData instance and is not recomputed after later AddPart calls.
    /// </summary>
    private static int _basicBikeStamina = -1;
    public int BasicBikeStamina
    {
        get
        {
            if (_basicBikeStamina < 0)
            {
                // Needs at least one part of each of the five types; otherwise the [0] index
                // throws.
                _basicBikeStamina = (_parts[(int) BikePartType.FRAME][0].Stamina
                                    + _parts[(int) BikePartType.HANDLEBAR][0].Stamina
                                    + _parts[(int) BikePartType.PEDAL][0].Stamina
                                    + _parts[(int) BikePartType.SHIFTER][0].Stamina
                                    + _parts[(int) BikePartType.WHEEL][0].Stamina);
            }
            return _basicBikeStamina;
        }
    }

    private static int _basicBikeSpeed = -1;
    public int BasicBikeSpeed
    {
        get
        {
            if (_basicBikeSpeed < 0)
            {
                _basicBikeSpeed = (_parts[(int) BikePartType.FRAME][0].Speed
                                    + _parts[(int) BikePartType.HANDLEBAR][0].Speed
                                    + _parts[(int) BikePartType.PEDAL][0].Speed
                                    + _parts[(int) BikePartType.SHIFTER][0].Speed
                                    + _parts[(int) BikePartType.WHEEL][0].Speed);
            }
            return _basicBikeSpeed;
        }
    }

    private static int _basicBikeCardio = -1;
    public int BasicBikeCardio
    {
        get
        {
            if (_basicBikeCardio < 0)
            {
                _basicBikeCardio = (_parts[(int) BikePartType.FRAME][0].Cardio
                                    + _parts[(int) BikePartType.HANDLEBAR][0].Cardio
                                    + _parts[(int) BikePartType.PEDAL][0].Cardio
                                    + _parts[(int) BikePartType.SHIFTER][0].Cardio
                                    + _parts[(int) BikePartType.WHEEL][0].Cardio);
            }
            return _basicBikeCardio;
        }
    }

    private static int _basicBikeStrenght = -1;
    public int BasicBikeStrenght
    {
        get
        {
            if (_basicBikeStrenght < 0)
            {
                _basicBikeStrenght = (_parts[(int)BikePartType.FRAME][0].Strenght
                                    + _parts[(int)BikePartType.HANDLEBAR][0].Strenght
                                    + _parts[(int)BikePartType.PEDAL][0].Strenght
                                    + _parts[(int)BikePartType.SHIFTER][0].Strenght
                                    + _parts[(int)BikePartType.WHEEL][0].Strenght);
            }
            return _basicBikeStrenght;
        }
    }

    public void AddPart(BikePart part)
    {
        // Parts join their type's list in call order, so the order of AddPart calls sets the
        // upgrade order.
        _parts[(int)part.Type].Add(part);

        MAX_STAMINA += part.Stamina;
        MAX_SPEED += part.Speed;
        MAX_CARDIO += part.Cardio;
        MAX_STRENGHT += part.Strenght;
    }

    /// <summary>
    /// Sums one stat over the five parts chosen by the given levels, using each level directly as a
    /// list index.
    /// </summary>
    public int GetBikeParam(BikeParamType paramType, int frameUpgradeLevel, int handlebarUpgradeLevel, int pedalUpgradeLevel, int shifterUpgradeLevel, int wheelUpgradeLevel)
    {
        // Meant for building per-cyclist caches before a stage; calling it while gameplay has
        // started raises an assertion error.
        Helpers.AssertError(GameplayController.Instance == null || !GameplayController.Instance.Started, "BikeDataHelper::GetBikeParam - this method should be called only to calculate the cache values for each cyclist bike, not throughout the stage.");

        // A level above the last index is clamped to that index; with 4 frame parts, a frame level
        // of 6 becomes 3. Lower values pass unchanged.
        frameUpgradeLevel = _parts[(int) BikePartType.FRAME].Count - 1 < frameUpgradeLevel
                                ? _parts[(int) BikePartType.FRAME].Count - 1
                                : frameUpgradeLevel;

        handlebarUpgradeLevel = _parts[(int) BikePartType.HANDLEBAR].Count- 1 < handlebarUpgradeLevel
                                    ? _parts[(int) BikePartType.HANDLEBAR].Count - 1
                                    : handlebarUpgradeLevel;

        pedalUpgradeLevel = _parts[(int) BikePartType.PEDAL].Count - 1 < pedalUpgradeLevel
                                ? _parts[(int) BikePartType.PEDAL].Count - 1
                                : pedalUpgradeLevel;

        shifterUpgradeLevel = _parts[(int) BikePartType.SHIFTER].Count - 1 < shifterUpgradeLevel
                                ? _parts[(int) BikePartType.SHIFTER].Count - 1
                                : shifterUpgradeLevel;

        wheelUpgradeLevel = _parts[(int) BikePartType.WHEEL].Count - 1 < wheelUpgradeLevel
                                ? _parts[(int) BikePartType.WHEEL].Count - 1
                                : wheelUpgradeLevel;

        switch (paramType)
        {
            case BikeParamType.STAMINA:
                return _parts[(int) BikePartType.FRAME][frameUpgradeLevel].Stamina
                       + _parts[(int) BikePartType.HANDLEBAR][handlebarUpgradeLevel].Stamina
                       + _parts[(int) BikePartType.PEDAL][pedalUpgradeLevel].Stamina
                       + _parts[(int) BikePartType.SHIFTER][shifterUpgradeLevel].Stamina
                       + _parts[(int) BikePartType.WHEEL][wheelUpgradeLevel].Stamina;

            case BikeParamType.CARDIO:
                return _parts[(int) BikePartType.FRAME][frameUpgradeLevel].Cardio
                       + _parts[(int) BikePartType.HANDLEBAR][handlebarUpgradeLevel].Cardio
                       + _parts[(int) BikePartType.PEDAL][pedalUpgradeLevel].Cardio
                       + _parts[(int) BikePartType.SHIFTER][shifterUpgradeLevel].Cardio
                       + _parts[(int) BikePartType.WHEEL][wheelUpgradeLevel].Cardio;

            case BikeParamType.SPEED:
                return _parts[(int) BikePartType.FRAME][frameUpgradeLevel].Speed
                       + _parts[(int) BikePartType.HANDLEBAR][handlebarUpgradeLevel].Speed
                       + _parts[(int) BikePartType.PEDAL][pedalUpgradeLevel].Speed
                       + _parts[(int) BikePartType.SHIFTER][shifterUpgradeLevel].Speed
                       + _parts[(int) BikePartType.WHEEL][wheelUpgradeLevel].Speed;

            case BikeParamType.STRENGHT:
                return _parts[(int)BikePartType.FRAME][frameUpgradeLevel].Strenght
                       + _parts[(int)BikePartType.HANDLEBAR][handlebarUpgradeLevel].Strenght
                       + _parts[(int)BikePartType.PEDAL][pedalUpgradeLevel].Strenght
                       + _parts[(int)BikePartType.SHIFTER][shifterUpgradeLevel].Strenght
                       + _parts[(int)BikePartType.WHEEL][wheelUpgradeLevel].Strenght;

            // Any other parameter type yields 1 instead of a sum.
            default:
                return 1;
        }
    }

    /// <summary>
    /// Here currentLevel counts owned parts, so the next part is at index currentLevel: with 4
    /// parts, level 1 returns index 1. At or beyond the maximum it returns the part at currentLevel
    /// - 1, so level 4 returns index 3.
    /// </summary>
    public BikePart GetNextPart(BikePartType part, int currentLevel)
    {
        if (currentLevel < GetMaximumLevel(part))
        {
            return _parts[(int) part][currentLevel];
        }
        else
        {
            return _parts[(int)part][currentLevel - 1];
        }
    }

    /// <summary>
    /// The maximum level equals the number of parts of that type.
    /// </summary>
    public int GetMaximumLevel(BikePartType part)
    {
        return _parts[(int)part].Count;
    }

    /// <summary>
    /// Sums the part counts over all types; five types with 4 parts each give 20.
    /// </summary>
    public int GetTotalMaximumLevel()
    {
        int sum = 0;
        for (int i = 0; i < _parts.Length; i++)
        {
            sum += _parts[i].Count;
        }
        return sum;
    }

    public List<BikePart> GetBikeParts(BikePartType part)
    {
        return _parts[(int) part];
    }

    /// <summary>
    /// For each type, counts the steps between the bike's current level and that type's maximum,
    /// and adds them up.
    /// </summary>
    public int GetNumberOfRemainingParts(BikeData bikeData)
    {
        int sum = 0;
        for (int i = 0; i < (int) BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType) i;

            sum += GetMaximumLevel(part) - bikeData.GetCurrentLevel(part);
        }
        return sum;
    }

    /// <summary>
    /// Prices the parts not yet owned. For level L out of M it adds the prices at indices L to M-1,
    /// then takes 75% of the total, truncated to int. Example: level 2 of 4, with prices 100 and
    /// 200 at indices 2 and 3, gives 300 and then 225.
    /// </summary>
    public int GetFullUpgradeValue(BikeData bikeData)
    {
        int sum = 0;
        for (int i = 0; i < (int) BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType) i;
            for (int j = bikeData.GetCurrentLevel(part) + 1; j <= GetMaximumLevel(part); j++)
            {
                sum += _parts[i][j-1].Price;
            }
        }
        sum = (int)(sum * 0.75f);
        return sum;
    }

    /// <summary>
    /// Raises the level through BikeData only while it is below the type's part count; at the
    /// maximum it logs no events and checks no challenges.
    /// </summary>
    public void IncreaseLevel(BikePartType part, BikeData bikeData)
    {
        if (bikeData.GetCurrentLevel(part) < _parts[(int)part].Count)
        {
            // The returned level becomes part of the first analytics event's key.
            int partLevel = bikeData.IncreaseLevel(part);
            Dictionary<string, string> flurryEventData = new Dictionary<string, string>();
            flurryEventData.Add("upgrade_lvl" + partLevel + "_stg_played", Singleton<FlurryDataHelper>.Instance.StagesPlayed.ToString());
            FlurryPluginManager.LogEvent("upgrade_bought_" + (part.ToString().ToLower()) + "s", flurryEventData);
            flurryEventData.Clear();
            // The spread is the highest part level minus the lowest; levels 5, 3, 3, 2 and 4 give
            // 3.
            flurryEventData.Add("upgrades_spread", (GetMaximumLevelOfAllParts(bikeData) - GetMinimumLevelOfAllParts(bikeData)).ToString());
            FlurryPluginManager.LogEvent("upgrade_bought", flurryEventData);
            flurryEventData.Clear();
            flurryEventData.Add("upgrade_ID", Singleton<FlurryDataHelper>.Instance.FirstUpgardeAfterIAP);
            FlurryPluginManager.LogEvent("upgrade_purchased", flurryEventData);
            Singleton<FlurryDataHelper>.Instance.SetFirstBoughtBikePartAfterIAP(part, partLevel);
            // Challenges are checked only when bikeData is the player's own BikeData.
            if (Singleton<GameDataManager>.Instance.PlayerStateData.BikeData == bikeData)
            {
                Singleton<GameDataManager>.Instance.BikeStaticData.CheckBikeRelatedChallenges(bikeData);
            }
        }
    }

    /// <summary>
    /// Passes each type's last list index to BikeData.IncreaseLevel; unlike IncreaseLevel, it logs
    /// no analytics events, but the player-bike challenge rule is the same.
    /// </summary>
    public void FullUpgrade(BikeData bikeData)
    {
        for (int i = 0; i < (int)BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType)i;
            bikeData.IncreaseLevel(part, _parts[i].Count - 1);
        }
        if (Singleton<GameDataManager>.Instance.PlayerStateData.BikeData == bikeData)
        {
            Singleton<GameDataManager>.Instance.BikeStaticData.CheckBikeRelatedChallenges(bikeData);
        }
    }

    /// <summary>
    /// True when the part is below its maximum level and the next part's price does not exceed the
    /// player's money; a price equal to the money still counts as purchasable.
    /// </summary>
    public bool IsPartPurchasable(BikePartType part, BikeData bikeData)
    {
        return bikeData.GetCurrentLevel(part) < GetMaximumLevel(part)
               && !(GetNextPart(part, bikeData.GetCurrentLevel(part)).Price
                    > Singleton<GameDataManager>.Instance.PlayerStateData.Money);

    }

    /// <summary>
    /// True if at least one of the five named part types can be bought now.
    /// </summary>
    public bool CanBeUpgraded(BikeData bikeData)
    {
        return IsPartPurchasable(BikePartType.FRAME, bikeData)
               || IsPartPurchasable(BikePartType.HANDLEBAR, bikeData)
               || IsPartPurchasable(BikePartType.PEDAL, bikeData)
               || IsPartPurchasable(BikePartType.SHIFTER, bikeData)
               || IsPartPurchasable(BikePartType.WHEEL, bikeData);
    }


    /// <summary>
    /// Counts the part types whose next part is purchasable, giving a value from 0 to
    /// NUMBER_OF_TYPES.
    /// </summary>
    public int PossibleBikeUpgrades(BikeData bikeData)
    {
        int upgrades = 0;
        for (int i = 0; i < (int) BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType) i;
            if (IsPartPurchasable(part, bikeData))
            {
                upgrades++;
            }
        }
        return upgrades;
    }


    /// <summary>
    /// The bike level is the sum of all part levels; for example, 2+3+1+1+4 gives 11.
    /// </summary>
    public int GetBikeLevel(BikeData bikeData)
    {
        int level = 0;
        for (int i = 0; i < (int) BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType) i;

            level += bikeData.GetCurrentLevel(part);
        }

        return level;
    }

    public int GetMinimumLevelOfAllParts(BikeData bikeData)
    {
        // Starting at int.MaxValue lets any real level replace it.
        int minLevel = int.MaxValue;
        for (int i = 0; i < (int) BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType) i;
            if (bikeData.GetCurrentLevel(part) < minLevel)
            {
                minLevel = bikeData.GetCurrentLevel(part);
            }
        }
        return minLevel;
    }

    public int GetMaximumLevelOfAllParts(BikeData bikeData)
    {
        // Starting at int.MinValue lets any real level replace it.
        int maxLevel = int.MinValue;
        for (int i = 0; i < (int)BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType)i;
            if (bikeData.GetCurrentLevel(part) > maxLevel)
            {
                maxLevel = bikeData.GetCurrentLevel(part);
            }
        }
        return maxLevel;
    }

    public int GetSumOfAllLevels(BikeData bikeData)
    {
        int sum = 0;
        for (int i = 0; i < (int)BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType)i;

            sum += bikeData.GetCurrentLevel(part);
        }
        return sum;
    }

    /// <summary>
    /// Builds two sets of flags from the part levels and passes them to the challenge manager in
    /// one call. The lNN flags start true and are cleared by any part below the threshold, so each
    /// means every part has reached it; l01 means every part is at its maximum. The lNNup flags
    /// start false and are set as soon as any one part reaches the threshold.
    /// </summary>
    public void CheckBikeRelatedChallenges(BikeData bikeData)
    {
        bool l01 = true, l02 = true, l03 = true, l04 = true, l05 = true, l06 = true, l07 = true, l08 = true, l09 = true, l10 = true, l11 = true;
        bool l02up = false, l03up = false, l04up = false, l05up = false, l06up = false, l07up = false, l08up = false, l09up = false, l10up = false;

        for (int i = 0; i < (int)BikePartType.NUMBER_OF_TYPES; i++)
        {
            BikePartType part = (BikePartType)i;

            int level = bikeData.GetCurrentLevel(part);
            if (level != GetMaximumLevel(part)) l01 = false;
            if (level <= 1) l02 = false;
            if (level < 2) l03 = false;
            if (level < 3) l04 = false;
            if (level < 4) l05 = false;
            if (level < 5) l06 = false;
            if (level < 6) l07 = false;
            if (level < 7) l08 = false;
            if (level < 8) l09 = false;
            if (level < 9) l10 = false;
            if (level < 10) l11 = false;
            if (level >= 2) l02up = true;
            if (level >= 3) l03up = true;
            if (level >= 4) l04up = true;
            if (level >= 5) l05up = true;
            if (level >= 6) l06up = true;
            if (level >= 7) l07up = true;
            if (level >= 8) l08up = true;
            if (level >= 9) l09up = true;
            if (level >= 10) l10up = true;
        }

        Singleton<GameDataManager>.Instance.PlayerStateData.ChallengeManager.CheckChallengesRelatedToBike(l01, l02, l03, l04, l05, l06, l07, l08, l09, l10, l11, l02up, l03up,
            l04up, l05up, l06up, l07up, l08up, l09up, l10up);
    }
}
