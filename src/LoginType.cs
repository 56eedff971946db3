/// <summary>
/// How a login was started: automatically from stored data (the default) or by the player.
/// </summary>
public enum LoginType
{
    Auto,
    Manual
}
