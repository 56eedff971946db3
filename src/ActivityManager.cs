/// <summary>
/// The daily activity: playing three levels in a day earns its reward. DB keeps the day
/// (YYMMDD) and that day's count.
/// </summary>
public class ActivityManager
{
    const int DailyTarget = 3;

    public static ActivityManager Singleton = new ActivityManager();

    public bool IsDailyActivityRewardAvailable()
    {
        return DB.GetInt("DailyActivityDay", 0) == LocalUser.GetToday() && DB.GetInt("DailyActivityProgress", 0) >= DailyTarget;
    }

    public void SaveDailyActivityProgress()
    {
        int today = LocalUser.GetToday();
        int progress = DB.GetInt("DailyActivityDay", 0) == today ? DB.GetInt("DailyActivityProgress", 0) : 0;
        DB.SetInt("DailyActivityDay", today);
        DB.SetInt("DailyActivityProgress", progress + 1);
    }
}
