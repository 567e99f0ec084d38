/*
 * Plain data for one gate on a stage, positioned by map tile.
 */
using System;

public class EtapeGateStaticData
{
    public EtapeGateType Type;
    public EtapeStaticData EtapeStaticData;
    public string Name;
    public float SummitLength;
    public float SummitPercentage;
    public int TilePosition;
    public bool IsFinishLine;
}
