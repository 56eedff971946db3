/// <summary>
/// Special end of a level; OK goes back to the map, as in UIGameEnd.
/// </summary>
public class UIGameEndSpecial : UIGameEnd
{
}
