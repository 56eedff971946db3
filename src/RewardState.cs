/// <summary>
/// Outcome of redeeming a reward code on the cloud (no code path redeems one yet).
/// </summary>
public enum RewardState
{
}
