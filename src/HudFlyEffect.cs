/// <summary>
/// What HudManager.PlayFlyEffect flies to the HUD: coins to the coin board, pet points to the head.
/// </summary>
public enum HudFlyEffect
{
    Gold,
    PetPoint
}
