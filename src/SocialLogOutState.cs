/// <summary>
/// Reason recorded for a social sign-out, with None as the default value.
/// </summary>
public enum SocialLogOutState
{
    None,
    LogOutWithUpload,
    LogOutForAccountError,
    LogOutByUserCancel,
    LogOutForTokenTimeOut,
    LogOutForSocialManager
}
