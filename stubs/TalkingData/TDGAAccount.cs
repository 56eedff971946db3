// Stand-in for TalkingData's player account (GlobalVars.TDAccount): recorded only.
using StandIn;

public class TDGAAccount
{
    public void SetLevel(int level)
    {
        Device.Record("TD.SetLevel", level);
    }

    public void SetAccountName(string accountName)
    {
        Device.Record("TD.SetAccountName", accountName);
    }

    public void SetAccountType(AccountType type)
    {
        Device.Record("TD.SetAccountType", type);
    }
}
