/// <summary>
/// Why a level was lost: the move limit or quitting, with None otherwise.
/// </summary>
public enum TGameFailReason
{
    None,
    StepLimit,
    QuitBySelf
}
