using System;

/// <summary>
/// Hearts (lives). Below the maximum one heart refills every CapsConfig heart interval, one
/// minute less per rabbit pet level; GetHeartTime is when the running refill started (UTC).
/// </summary>
public static class HeartManager
{
    public static int MaxHeartCount;
    public static DateTime GetHeartTime;

    static int m_heartCount;

    public static void Load()
    {
        MaxHeartCount = DB.GetInt("MaxHeartCount", 5);
        m_heartCount = DB.GetInt("HeartCount", MaxHeartCount);
        GetHeartTime = new DateTime(DB.GetLong("GetHeartTime", GlobalVars.TimeUtcNow.Ticks));
    }

    public static int HeartCount
    {
        get
        {
            if (m_heartCount < MaxHeartCount)
            {
                int interval = CapsConfig.Instance.GetHeartInterval;
                PetObj rabbit = PetManager.Singleton.GetPetObj(PetEnum.Pet_Rabbit);
                if (rabbit != null)
                {
                    interval -= rabbit.level * 60;
                }
                int refilled = (int)((GlobalVars.TimeUtcNow - GetHeartTime).TotalSeconds / interval);
                if (refilled > 0)
                {
                    m_heartCount = Math.Min(MaxHeartCount, m_heartCount + refilled);
                    GetHeartTime = GetHeartTime.AddSeconds(refilled * interval);
                    Save();
                }
            }
            return m_heartCount;
        }
    }

    public static bool CanUseHeart()
    {
        return HeartCount > 0;
    }

    public static void AddHeart(int count)
    {
        m_heartCount += count;
        Save();
    }

    /// <summary>
    /// A lost level costs one heart; from a full stock the refill countdown starts now.
    /// </summary>
    public static void UseHeart()
    {
        if (HeartCount >= MaxHeartCount)
        {
            GetHeartTime = GlobalVars.TimeUtcNow;
        }
        m_heartCount = Math.Max(0, m_heartCount - 1);
        Save();
    }

    static void Save()
    {
        DB.SetInt("HeartCount", m_heartCount);
        DB.SetLong("GetHeartTime", GetHeartTime.Ticks);
    }
}
