// Stand-in for TalkingData's player account (GlobalVars.TDAccount): recorded only.
using StandIn;

public class TDGAAccount
{
    private readonly string m_accountId;

    private TDGAAccount(string accountId)
    {
        m_accountId = accountId;
    }

    public static TDGAAccount SetAccount(string accountId)
    {
        Device.Record("TD.SetAccount", accountId);
        return new TDGAAccount(accountId);
    }

    public void SetLevel(int level)
    {
        Device.Record("TD.SetLevel", m_accountId, level);
    }

    public void SetAccountName(string accountName)
    {
        Device.Record("TD.SetAccountName", m_accountId, accountName);
    }

    public void SetAccountType(AccountType type)
    {
        Device.Record("TD.SetAccountType", m_accountId, type);
    }
}
