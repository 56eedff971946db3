/// <summary>
/// Start-up state of a payment back-end, as PayImplement.GetInitState reports it.
/// </summary>
public enum PayImplementState
{
    NotInitCode,
    Initing,
    InitSuccess,
    InitFailue
}
