/// <summary>
/// Challenge opponent heads shown over a challenge level.
/// </summary>
public class UIGameChallengeHead : UIWindow
{
}
