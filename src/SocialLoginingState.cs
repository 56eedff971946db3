/// <summary>
/// Progress of a social sign-in, from the platform call to its end or a sign-out.
/// </summary>
public enum SocialLoginingState
{
    UnLogin,
    LoginingToSocial,
    LoginingToSocialSuc,
    LoginingToSocialFailed,
    GettingSocialData,
    EndLogin,
    LogOut
}
