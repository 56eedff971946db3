/// <summary>
/// Steps of a social sign-in, first through the SDK, then to the cloud.
/// </summary>
public enum SocialLoginState
{
    UnLogin,
    LoginingToSDK,
    LoginingToKii,
    Success,
    Failed
}
