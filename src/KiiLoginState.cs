/// <summary>
/// Progress of the cloud sign-in, with UnLogin as the default value.
/// </summary>
public enum KiiLoginState
{
    UnLogin,
    Logining,
    LoginSuccess,
    LoginFailed
}
