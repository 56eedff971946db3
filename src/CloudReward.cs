/// <summary>
/// What a reward code redeemed on the cloud gives (no code path redeems one yet).
/// </summary>
public class CloudReward
{
}
