// Stand-in for TalkingData's account kinds.
public enum AccountType
{
    REGISTERED = 1
}
