/*
 * Describes one team in a race: its five riders, which side it is on (the player, multiplayer, or
 * a fixed team from static data), and how it saves to and loads from JSON. The name, nationality
 * and jersey properties each pick their source in the same order: the player's saved settings
 * first, then the multiplayer fields, then StaticData. The constructor and Reset both end in
 * InitIfNeeded, which rebuilds the Cyclists list, always with exactly five riders. GetValue caches
 * a strength score that is cleared whenever the rider list is rebuilt or reloaded, and
 * SetOverridenTeamValue can replace that score.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using System.Linq;

public class TeamData
{
    public bool IsPlayerTeam = false;

    public bool IsMultiplayer = false;

    public TeamStaticData StaticData;

    public List<CyclistData> Cyclists = new List<CyclistData>();

    /// <summary>
    /// Reset puts these four multiplayer fields back to these same defaults.
    /// </summary>
    public string MultiplayerFacebookName = "Not Logged In";
    public string MultiplayerBelviniaID = "123456789";
    public Nationality MultiplayerTeamNationality = Nationality.FRANCE;
    public JerseyStaticData MultiplayerTeamJersey = null;

    /// <summary>
    /// Stays null until SetOverridenBikeUpgradeLevels is called, and the array is kept by
    /// reference.
    /// </summary>
    int[] overridenBikeLevels;

    /// <summary>
    /// The flags and StaticData must be set before Reset runs, because InitIfNeeded decides where
    /// the riders come from by reading them.
    /// </summary>
    public TeamData(TeamStaticData data, bool isPlayerTeam, bool isMultiplayerTeam, int[] cyclistIds = null)
    {
        StaticData = data;
        IsPlayerTeam = isPlayerTeam;
        IsMultiplayer = isMultiplayerTeam;

        Reset(cyclistIds);
    }

    /// <summary>
    /// IsPlayerTeam is checked before IsMultiplayer, so a team with both flags set shows the
    /// player's own team name, not MultiplayerFacebookName.
    /// </summary>
    public string FullName
    {
        get
        {
            if (IsPlayerTeam)
            {
                return Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName;
            }
            else if (IsMultiplayer)
            {
                return MultiplayerFacebookName;
            }
            else
            {
                return StaticData.FullName;
            }
        }
    }

    /// <summary>
    /// Custom names are cut to 12 characters, so "Team Rockets Alpha" becomes "Team Rockets". Names
    /// from static data are returned as they are.
    /// </summary>
    public string ShortName
    {
        get
        {
            if (IsPlayerTeam)
            {
                return (Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName.Length > 12 ? Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName.Substring(0, 12) : Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName);
            }
            else if (IsMultiplayer)
            {
                return (MultiplayerFacebookName.Length > 12 ? MultiplayerFacebookName.Substring(0, 12) : MultiplayerFacebookName);
            }
            else
            {
                return StaticData.ShortName;
            }
        }
    }

    /// <summary>
    /// Custom names are cut to their first 3 characters, for example "Rockets" gives "Roc". Shorter
    /// names come back unchanged.
    /// </summary>
    public string CodeName
    {
        get
        {
            if (IsPlayerTeam)
            {
                return (Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName.Length > 3 ? Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName.Substring(0, 3) : Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamName);
            }
            else if (IsMultiplayer)
            {
                return (MultiplayerFacebookName.Length > 3 ? MultiplayerFacebookName.Substring(0, 3) : MultiplayerFacebookName);
            }
            else
            {
                return StaticData.CodeName;
            }
        }
    }

    public Nationality Nationality
    {
        get
        {
            if (IsPlayerTeam)
            {
                return Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamNationality;
            }
            else if (IsMultiplayer)
            {
                return MultiplayerTeamNationality;
            }
            else
            {
                return StaticData.Nationality;
            }
        }
    }

    public JerseyStaticData Jersey
    {
        get
        {
            if (IsPlayerTeam)
            {
                return Singleton<GameDataManager>.Instance.PlayerStateData.PlayerDefinedTeamJersey;
            }
            else if (IsMultiplayer)
            {
                return MultiplayerTeamJersey;
            }
            else
            {
                return StaticData.JerseyStaticData;
            }
        }
    }

    /// <summary>
    /// Every value is written as a string, and LoadFromJson parses it back from a string.
    /// </summary>
    public string SaveToJson()
    {
        Hashtable hash = new Hashtable();

        hash["IsPlayerTeam"] = "" + IsPlayerTeam;
        hash["IsMultiplayer"] = "" + IsMultiplayer;

        // 0 marks "no static data", and LoadFromJson only looks up ids above 0.
        hash["StaticData"] = "" + (StaticData != null ? StaticData.TeamId : 0);

        // Always writes five rider slots, Cyclists_0 to Cyclists_4, and a slot with no rider is
        // set to null.
        for (int i=0; i<5;i++)
        {
            string key = "Cyclists_" + i;
            if(i<Cyclists.Count)
            {
                hash[key] = Cyclists[i].SaveToJson();
            }
            else
            {
                hash[key] = null;
            }
        }

        hash["MultiplayerFacebookName"] = "" + MultiplayerFacebookName;
        hash["MultiplayerBelviniaID"] = "" + MultiplayerBelviniaID;
        hash["MultiplayerTeamNationality"] = "" + (int)MultiplayerTeamNationality;
        // As with StaticData, 0 stands for "no jersey".
        hash["MultiplayerTeamJersey"] = "" + (MultiplayerTeamJersey != null ? MultiplayerTeamJersey.JerseyDataId : 0);

        return MiniJSON.JsonEncode(hash);
    }
    /// <summary>
    /// If json is null, the only effect is that the riders are rebuilt from the current flags and
    /// StaticData.
    /// </summary>
    public void LoadFromJson(string json)
    {
        // Runs before the flags and StaticData are read from the JSON, so the five riders are
        // built from the state this object had before loading. Each rider then overwrites itself
        // from its own saved slot.
        InitIfNeeded();

        if (json != null)
        {
            Hashtable hash = (Hashtable)MiniJSON.JsonDecode(json);

            IsPlayerTeam = bool.Parse((string)hash["IsPlayerTeam"]);
            IsMultiplayer = bool.Parse((string)hash["IsMultiplayer"]);

            int staticDataId = int.Parse((string)hash["StaticData"]);
            // Throws if a positive id is missing from TeamsStaticDataDictionary.
            StaticData = (staticDataId > 0 ? Singleton<GameDataManager>.Instance.TeamsStaticDataDictionary[staticDataId] : null);

            for (int i = 0; i < Cyclists.Count;i++ )
            {
                Cyclists[i].LoadFromJson((string)hash["Cyclists_" + i]);
            }
            // Loading the riders can change their stats, so the cached team value is cleared to
            // force GetValue to compute it again.
            teamValueCache = -1;

            MultiplayerFacebookName = (string)hash["MultiplayerFacebookName"];
            MultiplayerBelviniaID = (string)hash["MultiplayerBelviniaID"];
            MultiplayerTeamNationality = (Nationality)(int.Parse((string)hash["MultiplayerTeamNationality"]));

            int jerseyId = int.Parse((string)hash["MultiplayerTeamJersey"]);
            // Throws if a positive jersey id is missing from JerseysStaticDataDictionary.
            MultiplayerTeamJersey = jerseyId > 0 ? Singleton<GameDataManager>.Instance.JerseysStaticDataDictionary[jerseyId] : null;
        }
    }

    /// <summary>
    /// Keeps IsPlayerTeam, IsMultiplayer and StaticData as they are. Only the multiplayer identity
    /// fields go back to their defaults, and the riders are rebuilt.
    /// </summary>
    public void Reset(int[] cyclistIds = null)
    {
        Cyclists.Clear();

        MultiplayerFacebookName = "Not Logged In";
        MultiplayerBelviniaID = "123456789";
        MultiplayerTeamNationality = Nationality.FRANCE;
        MultiplayerTeamJersey = null;

        InitIfNeeded(cyclistIds);
    }

    /// <summary>
    /// Picks a list of rider static data from the first case that matches: StaticData's own list,
    /// the given ids, the riders the player bought, or the player's multiplayer team. It then fills
    /// the list up to five entries and builds exactly five CyclistData objects, each owned by this
    /// team. Any entries past the fifth are ignored.
    /// </summary>
    void InitIfNeeded(int[] cyclistIds = null)
    {
        List<CyclistStaticData> cyclistsStaticData = new List<CyclistStaticData>();

        if (StaticData != null)
        {
            cyclistsStaticData = StaticData.CyclistsStaticDataList;
        }
        else if (IsPlayerTeam && IsMultiplayer && cyclistIds != null)
        {
            Helpers.AssertError(cyclistIds.Length == 5, "TeamData::InitIfNeeded error - wrong lenght of cyclistIds array!");
            for (int i = 0; i < cyclistIds.Length; i++)
            {
                // If an id is not found, Find returns null, and that null entry still takes up a
                // rider slot.
                cyclistsStaticData.Add(Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(c => { return c.CyclistId == cyclistIds[i]; }));
            }
        }
        else if (IsPlayerTeam && IsMultiplayer)
        {
            // With no ids given, every bought rider is collected, and the list may have more or
            // fewer than five entries.
            cyclistsStaticData = Singleton<GameDataManager>.Instance.CyclistsStaticDataList.FindAll(c => { return Singleton<GameDataManager>.Instance.PlayerStateData.BoughtCyclistsIds.Contains(c.CyclistId); });

        }
        else if (IsPlayerTeam && !IsMultiplayer)
        {
            // A single-player team takes its riders from the player's multiplayer team, so that
            // team must already exist.
            for (int i = 0; i < Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists.Count; i++)
            {
                cyclistsStaticData.Add(Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayerTeam.Cyclists[i].StaticData);
            }
        }
        else if (!IsPlayerTeam && IsMultiplayer && cyclistIds != null)
        {
            Helpers.AssertError(cyclistIds.Length == 5, "TeamData::InitIfNeeded error - wrong lenght of cyclistIds array!");
            for (int i = 0; i < cyclistIds.Length; i++)
            {
                cyclistsStaticData.Add(Singleton<GameDataManager>.Instance.CyclistsStaticDataList.Find(c => { return c.CyclistId == cyclistIds[i]; }));
            }
        }

        // Empty slots are filled from the global rider list at the same index. For example, a list
        // of two gets global entries 2, 3 and 4.
        for (int i = cyclistsStaticData.Count; i < 5; i++)
        {
            cyclistsStaticData.Add(Singleton<GameDataManager>.Instance.CyclistsStaticDataList[i]);
        }

        Cyclists.Clear();
        // The rider set is about to change, so the cached team value is cleared.
        teamValueCache = -1;
        for (int i = 0; i < 5; i++)
        {
            Cyclists.Add(new CyclistData(i < cyclistsStaticData.Count ? cyclistsStaticData[i] : null, this));
        }
    }

    /// <summary>
    /// Integer average of the riders' Reactiveness, rounded down. For example, 50+50+50+50+52 =
    /// 252, and 252/5 gives 50.
    /// </summary>
    public int GetValor()
    {
        int valor = 0;
        foreach (CyclistData c in Cyclists)
        {
            valor += c.StaticData.Reactiveness;
        }

        return valor / Cyclists.Count;
    }

    /// <summary>
    /// A negative value means no override is set. Any value of 0 or more is returned by GetValue as
    /// it is.
    /// </summary>
    float overridenTeamValue = -1.0f;
    public void SetOverridenTeamValue(float value)
    {
        overridenTeamValue = value;
    }

    /// <summary>
    /// -1 means "not computed yet". InitIfNeeded and LoadFromJson set it back to -1.
    /// </summary>
    float teamValueCache = -1;
    /// <summary>
    /// Adds up speed, cardio, stamina and strength over all riders, then halves the total. The
    /// result is cached until the riders change.
    /// </summary>
    public float GetValue()
    {
        if (overridenTeamValue >= 0)
        {
            return overridenTeamValue;
        }
        else
        {
            if (teamValueCache < 0)
            {
                teamValueCache = 0;
                for (int i = 0; i < Cyclists.Count; i++)
                {
                    teamValueCache += Cyclists[i].StaticData.SpeedParam;
                    teamValueCache += Cyclists[i].StaticData.CardioParam;
                    teamValueCache += Cyclists[i].StaticData.StaminaParam;
                    teamValueCache += Cyclists[i].StaticData.StrengthParam;
                }
                // Dividing by 20 and then multiplying by 10 halves the total. For example, five
                // riders whose four stats add up to 180 each give 900, then 45, then 450.
                teamValueCache = teamValueCache / 20;
                teamValueCache = teamValueCache * 10;
            }
            return teamValueCache;
        }
    }

    /// <summary>
    /// Adds the TotalTime of all riders. Team rankings sort teams by this value in ascending order.
    /// </summary>
    public float TotalTime()
    {
        float totalTime = 0.0f;

        foreach (CyclistData cyclist in Cyclists)
        {
            totalTime += cyclist.TotalTime;
        }

        return totalTime;
    }

    /// <summary>
    /// Stored by reference and returned as it is by GetMultiplayerBikeUpgradeLevels. Nothing in
    /// this class checks the array or its length.
    /// </summary>
    public void SetOverridenBikeUpgradeLevels(int[] bikeLevels)
    {
        overridenBikeLevels = bikeLevels; 
    }

    public int[] GetMultiplayerBikeUpgradeLevels()
    {
        return overridenBikeLevels;
    }
}
