using UnityEngine;

/// <summary>
/// Mission board; RefreshReward draws a reward into any reward slot.
/// </summary>
public class UIMission : UIWindow
{
    /// <summary>
    /// Sets the slot's "RewardIcon" sprite (coin, pet point, or the item id) and its "Num" label.
    /// </summary>
    public static void RefreshReward(Transform slot, GameRewards.RewardValue reward)
    {
        var icon = UIToolkits.FindComponent<UISprite>(slot, "RewardIcon");
        if (reward.Type == GameRewardType.Gold)
            icon.spriteName = "ItemCoin";
        else if (reward.Type == GameRewardType.PetPoint)
            icon.spriteName = "BigPetPoint";
        else
            icon.spriteName = reward.ItemId.ToString();
        UIToolkits.FindComponent<UILabel>(slot, "Num").text = "x" + reward.Value;
    }
}
