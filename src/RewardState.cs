/// <summary>
/// Outcome of redeeming a reward code on the cloud.
/// </summary>
public enum RewardState
{
}
