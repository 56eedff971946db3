/// <summary>
/// Kind of a reward: coins, pet points, or a bag item named by ItemId.
/// </summary>
public enum GameRewardType
{
    Gold,
    Item,
    PetPoint
}
