/// <summary>
/// Challenge mode state, kept in DB: whether it is open (the goat pet opens it), the progress
/// reached and the chances left today.
/// </summary>
public static class ChallengeManager
{
    const int DailyChance = 3;

    public static int HasOpenChallenge
    {
        get { return DB.GetInt("HasOpenChallenge", 0); }
        set { DB.SetInt("HasOpenChallenge", value); }
    }

    public static int CurrChallengeProgress
    {
        get { return DB.GetInt("ChallengeProgress", 0); }
    }

    public static void RefreshChallengeChance()
    {
        DB.SetInt("ChallengeChance", DailyChance);
    }
}
