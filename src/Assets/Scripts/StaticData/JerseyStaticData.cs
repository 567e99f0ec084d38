/*
 * Plain data for one jersey: pattern, colours, cost and league. Its name is localized only when it
 * contains JERSEY_NOTEAM.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JerseyStaticData
{
    public int JerseyDataId;
    public int JerseyPatternId;
    public List<Color> JerseyColors = new List<Color>();
    public int Cost;
    public LeagueCategory League;

    private string _name;
    public string Name
    {
        get
        {
            // Contains is called on the stored value, so Name must be set before it is read.
            return _name.Contains("JERSEY_NOTEAM") ? Localization.Localize(_name) : _name;
        }

        set
        {
            _name = value;
        }
    }
}
