/// <summary>
/// Tutorial scope: Map for the map's available stage, Game for the level being played.
/// </summary>
public enum FtueType
{
    Game,
    Map
}
