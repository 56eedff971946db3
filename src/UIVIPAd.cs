/*
 * A VIP gift-bag offer popup. OnCreate wires the buttons and scales the window by screen height.
 * OnShow reads m_giftbag, which must be assigned beforehand, to show the price and up to three
 * rewards. The OK button hands the purchase and m_callback to UIStore.BuyGiftBag.
 */
using UnityEngine;
using System;

public class UIVIPAd : UIWindow
{
    public GiftBag m_giftbag;
    public Action m_callback;
    int m_payIndex;

    override public void OnCreate()
    {
        base.OnCreate();

        this.AddChildComponentMouseClick("OKBtn", OnOk);
        this.AddChildComponentMouseClick("CloseBtn", delegate()
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
        });

        float screenHeight = BaseApplication.BaseSingleton.Height;
        // Scale is relative to a 1136-pixel-high layout: a height of 2272 gives scale 2.
        float scale = (screenHeight/1136f);
        this.mUIObject.transform.localScale = new Vector3(scale, scale, scale);
        
    }

    public override void OnShow()
    {
        base.OnShow();
        m_payIndex = m_giftbag.PayIndex;

        this.GetChildComponent<UILabel>("OKText").text = m_giftbag.PayPrice + "元";

        // There are three fixed reward slots; slots past the bag's item count are hidden, and
        // items beyond three are not shown.
        for (int i = 0; i < 3; ++i)
        {
            var rewardItem = this.GetChildComponent<Transform>("RewardItem" + (i + 1));
            if (i < m_giftbag.Rewards.Items.Count)
            {
                rewardItem.gameObject.SetActive(true);
                var itemicon = rewardItem.FindChild<UISprite>("RewardIcon");
                // Item rewards use their ItemId as the sprite name. Types not listed keep whatever
                // sprite the slot already had.
                switch (m_giftbag.Rewards.Items[i].Type)
                {
                case GameRewardType.Gold:
                    itemicon.spriteName = "ItemCoin";
                    break;
                case GameRewardType.PetPoint:
                    itemicon.spriteName = "BigPetPoint";
                    break;
                case GameRewardType.Item:
                    itemicon.spriteName = m_giftbag.Rewards.Items[i].ItemId.ToString();
                    break;
                }   
                rewardItem.FindChild<UILabel>("Num").text = "x" + m_giftbag.Rewards.Items[i].Value;
            }
            else
            {
                rewardItem.gameObject.SetActive(false);
            }
        }
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    void OnOk()
    {
        UIWindowManager.Singleton.GetUIWindow<UIStore>().BuyGiftBag(m_giftbag.Id, m_callback);
    }
}
