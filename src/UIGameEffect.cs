/// <summary>
/// Layer for a level's screen effects.
/// </summary>
public class UIGameEffect : UIWindow
{
}
