/// <summary>
/// What a reward code redeemed on the cloud gives.
/// </summary>
public class CloudReward
{
}
