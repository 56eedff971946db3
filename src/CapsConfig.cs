using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Game configuration from Resources/CapsConfig.txt (one "Key value..." row per line) and the
/// payment catalogue from Resources/Payments.txt. Load runs once at start.
/// </summary>
public class CapsConfig
{
    public static CapsConfig Instance;

    public static int TotalStageCount;
    public static int[] MapAreaEndStageArray;
    public static float[] MapAreaEndPoszArray;
    public static float MapStartPosZ;
    public static int[] BlockLevelArray;
    public static int[] BlockStarsArray;
    public static float[] Map2FogColor;
    /// <summary>
    /// The game's own version, packed as major * 10000 + minor * 100 + patch.
    /// </summary>
    public static int Version;
    public static List<HardStage> HardStages = new List<HardStage>();
    public static List<GiftBag> GiftBags = new List<GiftBag>();

    public int GameSpeed = 1;
    /// <summary>
    /// Seconds for one heart to refill.
    /// </summary>
    public int GetHeartInterval;
    public int OpenMapStory;
    public GameRewards[] VipRewardsMap;

    public static void Load()
    {
        Instance = new CapsConfig();
        foreach (var row in LoadTable("CapsConfig"))
        {
            switch (row[0])
            {
                case "TotalStageCount": TotalStageCount = int.Parse(row[1]); break;
                case "MapAreaEndStage": MapAreaEndStageArray = row.Skip(1).Select(int.Parse).ToArray(); break;
                case "MapAreaEndPosz": MapAreaEndPoszArray = row.Skip(1).Select(ToFloat).ToArray(); break;
                case "MapStartPosZ": MapStartPosZ = ToFloat(row[1]); break;
                case "BlockLevel": BlockLevelArray = row.Skip(1).Select(int.Parse).ToArray(); break;
                case "BlockStars": BlockStarsArray = row.Skip(1).Select(int.Parse).ToArray(); break;
                case "Map2FogColor": Map2FogColor = row.Skip(1).Select(ToFloat).ToArray(); break;
                case "Version": Version = int.Parse(row[1]); break;
                case "HeartInterval": Instance.GetHeartInterval = int.Parse(row[1]); break;
                case "OpenMapStory": Instance.OpenMapStory = int.Parse(row[1]); break;
                case "VipRewards": Instance.VipRewardsMap = row.Skip(1).Select(TranslateStrToRewards).ToArray(); break;
                case "HardStage":
                    HardStages.Add(new HardStage { StageNum = int.Parse(row[1]), Rewards = TranslateStrToRewards(row[2]) });
                    break;
                case "GiftBag":
                    GiftBags.Add(new GiftBag { Id = int.Parse(row[1]), PayIndex = int.Parse(row[2]), type = int.Parse(row[3]), PayPrice = ToFloat(row[4]), Rewards = TranslateStrToRewards(row[5]) });
                    break;
            }
        }
        LoadPayments();
    }

    /// <summary>
    /// Rows: payIndex itemName productId price coins payMethod addMaxHeartCount. SMS builds pay by
    /// SMS first; the SDK falls back to third-party pay when SMS fails. The amount paid so far
    /// comes back too, with the ad removal it has bought.
    /// </summary>
    static void LoadPayments()
    {
        PaymentManager.PurchaseInTotal = DB.GetFloat("PurchaseInTotal", 0f);
        GlobalVars.Ads.HasBuyRemoveAds = PaymentManager.PurchaseCloseAd();
        PaymentManager pm = PaymentManager.GetInstance();
        pm.PayingMethod = GameEnviroment.Instance.IsSmsMode() ? PurchaseMethod.GarvaVioSDK_Sms : PurchaseMethod.GarvaVioSDK_Third;
        foreach (var row in LoadTable("Payments"))
        {
            PurchaseMethod method = (PurchaseMethod)Enum.Parse(typeof(PurchaseMethod), row[5]);
            PaymentManager.PaymentItem item = pm.AddPaymentItem(int.Parse(row[0]), row[1], row[2], row[3], ToFloat(row[3]), int.Parse(row[4]), method);
            item.SubItems[method].AddMaxHeartCount = int.Parse(row[6]);
        }
    }

    /// <summary>
    /// Reads a text resource as rows of fields split on spaces or tabs; blank lines and lines
    /// starting with "//" are skipped.
    /// </summary>
    public static List<string[]> LoadTable(string fileName)
    {
        return new ConfigOperator().ReadTextTable(ResourceManager.Singleton.LoadTextFile(fileName), new string[] { "\t", " " });
    }

    /// <summary>
    /// Reward text: entries "Type:Value[:ItemId[:TimeLimit]]" joined by commas, for example
    /// "Gold:200,Item:1:Hammer:24".
    /// </summary>
    public static GameRewards TranslateStrToRewards(string str)
    {
        GameRewards rewards = new GameRewards();
        foreach (string entry in str.Split(','))
        {
            string[] fields = entry.Split(':');
            GameRewards.RewardValue reward = new GameRewards.RewardValue();
            reward.Type = (GameRewardType)Enum.Parse(typeof(GameRewardType), fields[0]);
            reward.Value = int.Parse(fields[1]);
            if (fields.Length > 2)
            {
                reward.ItemId = (PurchasedItem)Enum.Parse(typeof(PurchasedItem), fields[2]);
            }
            if (fields.Length > 3)
            {
                reward.TimeLimit = int.Parse(fields[3]);
            }
            rewards.Items.Add(reward);
        }
        return rewards;
    }

    public static HardStage GetHardStage(int stageNum)
    {
        return HardStages.FirstOrDefault(p => p.StageNum == stageNum);
    }

    public static string GetVersionString(int version)
    {
        return string.Format("{0}.{1}.{2}", version / 10000, version / 100 % 100, version % 100);
    }

    static float ToFloat(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
