/// <summary>
/// A cloud user made for the device alone, or one signed in with a social account.
/// </summary>
public enum KiiUserType
{
    Anonymous,
    SocialUser
}
