/// <summary>
/// A hard stage and the rewards for passing it.
/// </summary>
public class HardStage
{
    public int StageNum;
    public GameRewards Rewards;
}
