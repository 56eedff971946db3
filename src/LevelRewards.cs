/// <summary>
/// Reward marker of a map stage or blocker, one line of LevelRewards.txt.
/// </summary>
public class LevelRewards
{
    public string spriteName;
    public string describe;
    public GameRewards rewards;
}
