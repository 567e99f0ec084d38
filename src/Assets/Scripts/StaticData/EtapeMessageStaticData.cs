/// <summary>
/// Plain data linking a named localization tag to a tile position.
/// </summary>
public class EtapeMessageStaticData
{
    public string Name;
    public string LocalizationTag;
    public int TilePosition;
}
