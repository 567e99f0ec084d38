/*
 * Plain data for one stage: calendar slot, route cities and distance, type, map file, finish and
 * terrain kinds, and country. Gates and messages sit in int-keyed dictionaries, and
 * LastGateStaticData holds a separate reference to one gate.
 */
using System;
using System.Collections.Generic;

public class EtapeStaticData
{
    public int EtapeId;
    public int EtapeTourId;
    public string Name;
    public int DayOfTheWeek;
    public int DayOfTheMonth;
    public int Month;
    public string StartCity;
    public string EndCity;
    public float DistanceKM;
    public EtapeType Type;
    public string MapFileName;
    public int EnvironmentType;
    public EtapeFinishType FinishType;
    public float TimeFakingMultiplicator;
    public EtapeTerrainType TerrainType;
    public bool IsMythical;
    public Nationality Country;

    public Dictionary<int, EtapeGateStaticData> EtapeGateStaticeDataDictionary;
    public EtapeGateStaticData LastGateStaticData;
    public Dictionary<int, EtapeMessageStaticData> EtapeMessageStaticDataDictionary;

    public int[] RawData;
}
