/*
 * A daily VIP reward popup. Each show works out whether today's reward was already claimed,
 * rebinds the OK button to close or claim, and displays one reward. Rewards come from a 30-entry
 * cycle indexed by VipRewardedDay. Claiming increments that counter, stamps today's day, saves
 * both through DB and uploads user data.
 */
using UnityEngine;
using System;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;

public class UIVipRewards : UIWindow
{
    private UIButton m_okBtn;
    private UIButton m_closeBtn;
    private UISprite m_itemIcon;

    override public void OnCreate()
    {
        base.OnCreate();

        m_okBtn = this.GetChildComponent<UIButton>("OKBtn");
        m_closeBtn = this.GetChildComponent<UIButton>("CloseBtn");
        m_itemIcon = this.GetChildComponent<UISprite>("ItemImg");

        this.AddChildComponentMouseClick("CloseBtn", delegate()
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
        });
    }

    public override void OnShow()
    {
        base.OnShow();

        m_okBtn.isEnabled = true;
        m_closeBtn.isEnabled = true;

        var btnTxt = UIToolkits.FindComponent<UILabel>(m_okBtn.transform, "OKText");
        var days = LocalUser.Current.GetVipDays();
        // A negative day count means no VIP; this returns before the OK button is rebound and
        // before the reward is drawn.
        if (days < 0)
        {
            btnTxt.text = "您不是VIP";
            return;
        }

        // Packs the server day as YYMMDD (year % 100 × 10000 + month × 100 + day), so equality
        // with VipGetRewardDay means already claimed today.
        var today = (GlobalVars.ServerTime.Year % 100) * 10000 + GlobalVars.ServerTime.Month * 100 + GlobalVars.ServerTime.Day;
        Debug.Log("today = " + today);
        Debug.Log("VipGetRewardDay = " + LocalUser.Current.VipGetRewardDay);
        int curday;
        if (LocalUser.Current.VipGetRewardDay == today)
        {
            // After a claim the counter has already moved on, so subtracting one shows the reward
            // just taken.
            curday = LocalUser.Current.VipRewardedDay - 1;
            btnTxt.text = "明日继续";
            this.AddChildComponentMouseClick("OKBtn", delegate()
            {
                BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
            });
        }
        else
        {
            curday = LocalUser.Current.VipRewardedDay;
            m_okBtn.isEnabled = true;
            btnTxt.text = "领取";
            this.AddChildComponentMouseClick("OKBtn", delegate()
            {
                // Rechecked inside the handler so a second tap after a claim does nothing.
                if (LocalUser.Current.VipGetRewardDay == today)
                {
                    return;
                }

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    InGameNoticeManager.Instance.AddNotice(Localization.Get("NoticeNeedInternet"), 1.5f);
                    return;
                }
                m_okBtn.isEnabled = false;
                m_closeBtn.isEnabled = false;

                // Uses the counter before it is incremented below, modulo 30: counter 31 reads
                // entry 1. Only the first item drives analytics and the icon.
                var gameRewards = CapsConfig.Instance.VipRewardsMap[LocalUser.Current.VipRewardedDay % 30];
                var rewardValue = gameRewards.Items [0];
                HudManager.Instance.PlayFlyRewards(gameRewards, this.m_itemIcon.transform, () =>
                {
                    BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
                }, 0.6f);
                if (rewardValue.Type == GameRewardType.Gold)
                {
                    Timer.AddDelayFunc(0.6f, () =>
                    {
                        if (GameEnviroment.Instance.EnableGA)
                        {
                            GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", rewardValue.Value,
                                "DailyRewards", rewardValue.Value.ToString());
                        }

                        if (GameEnviroment.Instance.EnableTD)
                        {
                            TDGAVirtualCurrency.OnReward(rewardValue.Value.ToInt(), "DailyRewards");
                        }
                    });
                }

                LocalUser.Current.VipRewardedDay++;
                DB.SetInt("VipRewardedDay", LocalUser.Current.VipRewardedDay);
                LocalUser.Current.VipGetRewardDay =(GlobalVars.ServerTime.Year % 100) * 10000 + GlobalVars.ServerTime.Month * 100 + GlobalVars.ServerTime.Day;
                DB.SetInt("VipGetRewardDay", LocalUser.Current.VipGetRewardDay);
                CloudLoginManager.Instance.UploadUserData();
                m_okBtn.isEnabled = false;
                btnTxt.text = "明日继续";
            });
        }

        // Clamped because VipRewardedDay − 1 is −1 when the saved claim day matches today while
        // the counter is still 0.
        if (curday < 0)
            curday = 0;
        var reward = CapsConfig.Instance.VipRewardsMap[curday % 30].Items[0];

        if (reward.Type == GameRewardType.Gold)
        {
           
            m_itemIcon.spriteName = "ItemGold";
        }
        else if (reward.Type == GameRewardType.Item)
        {
            m_itemIcon.spriteName = reward.ItemId.ToString();
        }

        this.GetChildComponent<UILabel>("ItemNum").text = "x" + reward.Value;

        // A positive TimeLimit swaps the plain frame for the time-limited badge.
        if (reward.TimeLimit > 0)
        {
            this.GetChildComponent<UISprite>("TimeLimit").gameObject.SetActive(true);
            this.GetChildComponent<UISprite>("Frame").gameObject.SetActive(false);
        }
        else
        {
            this.GetChildComponent<UISprite>("TimeLimit").gameObject.SetActive(false);
            this.GetChildComponent<UISprite>("Frame").gameObject.SetActive(true);
        }
    }
}
