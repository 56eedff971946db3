/// <summary>
/// Challenge ranking: the last submitted challenge result is cached in DB "ChallengeRank" until
/// another account signs in.
/// </summary>
public class RankManager
{
    public static RankManager Singleton = new RankManager();

    public void ClearCache()
    {
        DB.DeleteKey("ChallengeRank");
    }

    public void QuitChallenge(bool submitData)
    {
        if (submitData)
        {
            DB.SetInt("ChallengeRank", ChallengeManager.CurrChallengeProgress);
            CloudLoginManager.Instance.UploadUserData();
        }
    }
}
