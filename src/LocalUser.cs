using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

/// <summary>
/// The player on this device: progress, coins, sign-in and VIP claims, kept in DB. Load reads it
/// all back (with the hearts and pets) after CapsConfig.Load.
/// </summary>
public class LocalUser
{
    public static LocalUser Current = new LocalUser();

    public int StageAvailableCount;
    public int FinishedStageCount;
    /// <summary>
    /// Stars and best score per stage, index = stage number - 1.
    /// </summary>
    public int[] StageStars;
    public int[] StageScores;
    public int NeedMoveHeadToNextStage;
    public int LocalHead;
    public string DisplayName;
    public ObscuredInt Coins;
    public int VipRewardedDay;
    public int VipGetRewardDay;
    /// <summary>
    /// Per gift-bag id: 1 once bought.
    /// </summary>
    public int[] HasBuyGiftBags;
    public GameStatistics GameStatistics;

    int m_dailyRewardedDay;
    int m_dailyGetRewardDay;
    long m_vipExpireTime;

    public void Load()
    {
        StageAvailableCount = DB.GetInt("StageAvailableCount", 1);
        FinishedStageCount = DB.GetInt("FinishedStageCount", 0);
        StageStars = DB.GetIntArray("StageStars", 0, CapsConfig.TotalStageCount);
        StageScores = DB.GetIntArray("StageScores", 0, CapsConfig.TotalStageCount);
        NeedMoveHeadToNextStage = DB.GetInt("NeedMoveHeadToNextStage", 0);
        LocalHead = DB.GetInt("LocalHead", 1);
        Coins = DB.GetInt("Coins");
        m_dailyRewardedDay = DB.GetInt("DailyRewardedDay", -1);
        m_dailyGetRewardDay = DB.GetInt("DailyGetRewardDay", 0);
        VipRewardedDay = DB.GetInt("VipRewardedDay", 0);
        VipGetRewardDay = DB.GetInt("VipGetRewardDay", 0);
        m_vipExpireTime = DB.GetLong("VipExpireTime", 0);
        HasBuyGiftBags = DB.GetIntArray("HasBuyGiftBags", 0, CapsConfig.GiftBags.Count);
        InitStatisticsData(DB.GetString("GameStatistics", string.Empty));
        GameStatistics.Init();
        HeartManager.Load();
        PetManager.Singleton.Load();
    }

    /// <summary>
    /// The sign-in slot last claimed, counting from 0; -1 before the first claim.
    /// </summary>
    public int DailyRewardedDay
    {
        get { return m_dailyRewardedDay; }
        set
        {
            m_dailyRewardedDay = value;
            DB.SetInt("DailyRewardedDay", value);
        }
    }

    /// <summary>
    /// The day (YYMMDD) of the last sign-in claim.
    /// </summary>
    public int DailyGetRewardDay
    {
        get { return m_dailyGetRewardDay; }
        set
        {
            m_dailyGetRewardDay = value;
            DB.SetInt("DailyGetRewardDay", value);
        }
    }

    /// <summary>
    /// Server date packed as YYMMDD, the form every daily claim is stamped with.
    /// </summary>
    public static int GetToday()
    {
        return GlobalVars.ServerTime.Year % 100 * 10000 + GlobalVars.ServerTime.Month * 100 + GlobalVars.ServerTime.Day;
    }

    /// <summary>
    /// day is the sign-in slot to show: the next one while today is unclaimed (true), else the
    /// one claimed today.
    /// </summary>
    public bool CanGetDailyReward(out int day)
    {
        if (m_dailyGetRewardDay == GetToday())
        {
            day = m_dailyRewardedDay;
            return false;
        }
        day = m_dailyRewardedDay + 1;
        return true;
    }

    /// <summary>
    /// Whole VIP days left; -1 when the player is not (or no longer) a VIP.
    /// </summary>
    public int GetVipDays()
    {
        if (m_vipExpireTime == 0)
        {
            return -1;
        }
        return (int)Math.Floor((new DateTime(m_vipExpireTime) - GlobalVars.ServerTime).TotalDays);
    }

    public string GetDisplayName()
    {
        return string.IsNullOrEmpty(DisplayName) ? Localization.Get("DefaultUserName") : DisplayName;
    }

    /// <summary>
    /// Each other player may be praised once a day; the record holds today and the ids praised.
    /// </summary>
    public bool CanSentiment(string userId)
    {
        List<string> record = new List<string>(DB.GetStringArray("SentimentRecord"));
        return record.Count == 0 || record[0] != GetToday().ToString() || !record.Contains(userId);
    }

    public void SaveSentimentRecord(string userId)
    {
        List<string> record = new List<string>(DB.GetStringArray("SentimentRecord"));
        if (record.Count == 0 || record[0] != GetToday().ToString())
        {
            record = new List<string> { GetToday().ToString() };
        }
        record.Add(userId);
        DB.SetStringArray("SentimentRecord", record.ToArray());
    }

    public void ChangePayScore(PayScores score, int value)
    {
        DB.SetInt("PayScore", DB.GetInt("PayScore", 0) + (int)score + value);
    }

    public void InitStatisticsData(string data)
    {
        GameStatistics = string.IsNullOrEmpty(data) ? new GameStatistics() : JsonConvert.DeserializeObject<GameStatistics>(data);
    }
}
