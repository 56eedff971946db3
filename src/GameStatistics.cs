using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The player's running statistics, saved as JSON under DB "GameStatistics" on every change.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class GameStatistics
{
    [JsonProperty] bool m_hasPayment;
    [JsonProperty] float m_maxPurchase;
    [JsonProperty] int m_totalCostGold;
    [JsonProperty] int m_totalSentiment;
    /// <summary>
    /// Coins bought per pay index.
    /// </summary>
    [JsonProperty] Dictionary<int, int> m_payGolds;

    public bool HasPayment
    {
        get { return m_hasPayment; }
        set { m_hasPayment = value; Save(); }
    }

    public float MaxPurchase
    {
        get { return m_maxPurchase; }
        set { m_maxPurchase = value; Save(); }
    }

    public int TotalCostGold
    {
        get { return m_totalCostGold; }
        set { m_totalCostGold = value; Save(); }
    }

    public int TotalSentiment
    {
        get { return m_totalSentiment; }
        set { m_totalSentiment = value; Save(); }
    }

    /// <summary>
    /// Fills what stored data written before a field existed left empty.
    /// </summary>
    public void Init()
    {
        if (m_payGolds == null)
        {
            m_payGolds = new Dictionary<int, int>();
        }
    }

    public void PayGetGolds(int payIndex, int golds)
    {
        int total;
        m_payGolds.TryGetValue(payIndex, out total);
        m_payGolds[payIndex] = total + golds;
        Save();
    }

    void Save()
    {
        DB.SetString("GameStatistics", JsonConvert.SerializeObject(this));
    }
}
