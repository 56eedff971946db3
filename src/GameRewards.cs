using System.Collections.Generic;

/// <summary>
/// A set of rewards, made from a reward text by CapsConfig.TranslateStrToRewards.
/// </summary>
public class GameRewards
{
    public class RewardValue
    {
        public GameRewardType Type;
        public int Value;
        public PurchasedItem ItemId;
        /// <summary>
        /// Hours an item stays usable; 0 keeps it for good.
        /// </summary>
        public int TimeLimit;
    }

    public List<RewardValue> Items = new List<RewardValue>();
}
