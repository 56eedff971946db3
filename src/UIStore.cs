/*
 * Builds every row once, in OnCreate: coin packages from PaymentManager and type-0 gift bags from
 * CapsConfig. A coin row buys by its pay index. A gift row goes through BuyGiftBag, which records
 * the bag being bought, pays, then grants the rewards and saves the bought flags. SetTab only
 * switches between the two panels.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Store: coin packages and gift bags, one tab each. Rows are copies of the hidden "CoinItem" and
/// "GiftItem" rows, named CoinItem1, CoinItem2, ... in catalogue order.
/// </summary>
public class UIStore : UIWindow
{
    public enum StoreTab { COIN, GIFT }

    GiftBag m_buyingGift;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CoinTabBtn", () => SetTab(StoreTab.COIN));
        AddChildComponentMouseClick("GiftTabBtn", () => SetTab(StoreTab.GIFT));
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());

        // Rows are built only here, once per created window, so later catalogue changes show only
        // in a window created anew.
        var coins = PaymentManager.GetInstance().GetShopStoreCoinsPackage();
        for (int i = 0; i < coins.Count; i++)
        {
            var coin = coins[i];
            var row = AddRow("CoinItem", i, coin.Price + "元");
            UIToolkits.FindComponent<UILabel>(row, "Num").text = "x" + coin.GiveCoins;
            // coin is declared inside the loop body, so each click keeps its own package rather
            // than the last one.
            UIToolkits.AddChildComponentMouseClick(row.gameObject, () => PaymentManager.GetInstance().BuyCoins(coin.PayItem.PayIndex));
        }
        // Type 0 marks the gift bags sold in the store.
        var bags = CapsConfig.GiftBags.Where(b => b.type == 0).ToList();
        for (int i = 0; i < bags.Count; i++)
        {
            var bag = bags[i];
            var row = AddRow("GiftItem", i, bag.PayPrice + "元");
            // Only the bag's first reward is drawn in the row, as an icon and a count.
            UIMission.RefreshReward(row, bag.Rewards.Items[0]);
            // No callback is passed, so a purchase from the store only grants and records the bag.
            UIToolkits.AddChildComponentMouseClick(row.gameObject, () => BuyGiftBag(bag.Id, null));
        }
    }

    Transform AddRow(string template, int index, string price)
    {
        var templateRow = GetChildComponent<Transform>(template);
        var row = UIToolkits.Instantiate(templateRow.gameObject).transform;
        row.name = template + (index + 1);
        // Each copy sits 120 units below the previous one: index 0 is at the template's position,
        // index 2 is 240 below it.
        row.localPosition = templateRow.localPosition - new Vector3(0, 120 * index, 0);
        row.gameObject.SetActive(true);
        UIToolkits.FindComponent<UILabel>(row, "Price").text = price;
        return row;
    }

    /// <summary>
    /// OnCreate sets no tab, so the panels keep the view's own visibility until SetTab is called.
    /// </summary>
    public void SetTab(StoreTab tab)
    {
        GetChildComponent<Transform>("CoinPanel").gameObject.SetActive(tab == StoreTab.COIN);
        GetChildComponent<Transform>("GiftPanel").gameObject.SetActive(tab == StoreTab.GIFT);
    }

    /// <summary>
    /// Pays for the gift bag; once paid its rewards are granted, the bag is marked bought, then callback runs.
    /// </summary>
    public void BuyGiftBag(int id, Action callback)
    {
        // First throws when no bag has this id. m_buyingGift is set before paying, so it names the
        // requested bag even if payment never completes.
        var bag = CapsConfig.GiftBags.First(b => b.Id == id);
        m_buyingGift = bag;
        PaymentManager.GetInstance().BuyGiftBag(bag.PayIndex, () =>
        {
            foreach (var reward in bag.Rewards.Items)
            {
                // Gold becomes coins and pet points go to PetManager. Any other type is added as
                // an item with its id, count and time limit.
                if (reward.Type == GameRewardType.Gold)
                    PaymentManager.GetInstance().AddCoins(reward.Value);
                else if (reward.Type == GameRewardType.PetPoint)
                    PetManager.Singleton.AddPetPoint(reward.Value);
                else
                    GameUserItemManager.Instance.AddItem(reward.ItemId, reward.Value, reward.TimeLimit);
            }
            // Indexed by bag id, so HasBuyGiftBags must be long enough for every id. The whole
            // array is then saved.
            LocalUser.Current.HasBuyGiftBags[bag.Id] = 1;
            DB.SetIntArray("HasBuyGiftBags", LocalUser.Current.HasBuyGiftBags);
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// The last bag passed to BuyGiftBag, still kept after that purchase ends; null before any
    /// purchase.
    /// </summary>
    public GiftBag GetCurrentBuyingGift()
    {
        return m_buyingGift;
    }
}
