/*
 * Shows and grants the rewards of a hard stage in up to two slots. OnShow loads the HardStage for
 * GlobalVars.CurStageNum, fills or hides the Reward0 and Reward1 slots, and shifts the row for one
 * or two items. The NextLevelBtn click calls GetRewards, which credits items at once and credits
 * gold and pet points after a one-second delay while summing those two amounts into fields. The
 * click then plays per-slot effects from those sums and opens the retry window 1.5 seconds later.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;
using UnityEngine;

public class UIDevilRewards : UIWindow
{
    private List<Transform> m_rewards = new List<Transform>();

    private Transform m_rewardTrans;

    /// <summary>
    /// Gold and pet-point totals from the last GetRewards. OnShow resets them to zero so each
    /// showing starts from nothing.
    /// </summary>
    private int m_goldWhenGetReward;

    private int m_petPointWhenGetReward;

    private HardStage m_hardStage;

    public UIDevilRewards()
    {
    }

    public override void OnCloseWindow()
    {
        base.OnCloseWindow();
    }

    public override void OnCreate()
    {
        base.OnCreate();
        this.m_rewardTrans = this.GetChildComponent<Transform>("Reward");
        for (int i = 0; i < 2; i++)
        {
            this.m_rewards.Add(this.GetChildComponent<Transform>("Reward" + i));
        }
        this.AddChildComponentMouseClick("NextLevelBtn", () => {
            // Disabled until the next OnShow, so the rewards are granted once per showing.
            this.GetChildComponent<UIButton>("NextLevelBtn").enabled = false;
            // Must run before the loop below, which reads the totals that GetRewards sums. Each
            // gold slot shows the total gold, not its own item: two gold items of 50 and 30 each
            // fly 80.
            this.GetRewards(this.m_hardStage.Rewards);
            // Only items that have a slot get an effect. Extra items are still granted by
            // GetRewards.
            for (int i = 0; i < this.m_rewards.Count && i < this.m_hardStage.Rewards.Items.Count; i++)
            {
                if (this.m_hardStage.Rewards.Items[i].Type == GameRewardType.Item)
                {
                    FlyEffectManager.Singleton.AddFloatEffect(this.m_hardStage.Rewards.Items[i].ItemId.ToString(), UIToolkits.GetUIObjectScreenPos(this.m_rewards[i], this.CurCamera));
                }
                else if (this.m_hardStage.Rewards.Items[i].Type == GameRewardType.PetPoint)
                {
                    HudManager.Instance.PlayFlyEffect(HudFlyEffect.PetPoint, this.m_rewards[i], this.m_petPointWhenGetReward, null);
                }
                else if (this.m_hardStage.Rewards.Items[i].Type == GameRewardType.Gold)
                {
                    HudManager.Instance.PlayFlyEffect(HudFlyEffect.Gold, this.m_rewards[i], this.m_goldWhenGetReward, null);
                }
            }
            Timer.AddDelayFunc(1.5f, () => GameState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIRetry>()), false);
        });
    }

    private void GetRewards(GameRewards reward)
    {
        foreach (GameRewards.RewardValue rewardValue in reward.Items)
        {
            if (rewardValue.Type != GameRewardType.Gold)
            {
                if (rewardValue.Type != GameRewardType.PetPoint)
                {
                    if (rewardValue.Type == GameRewardType.Item)
                    {
                        GameUserItemManager.Instance.AddItem(rewardValue.ItemId, rewardValue.Value, rewardValue.TimeLimit);
                    }
                }
                else
                {
                    this.m_petPointWhenGetReward += rewardValue.Value;
                    // The delayed credit lines up with the fly effects that the click handler
                    // starts right after.
                    Timer.AddDelayFunc(1f, () => PetManager.Singleton.AddPetPoint(rewardValue.Value), false);
                }
            }
            else
            {
                this.m_goldWhenGetReward += rewardValue.Value;
                Timer.AddDelayFunc(1f, () => {
                    PaymentManager.GetInstance().AddCoins(rewardValue.Value, true);
                    if (GameEnviroment.Instance.EnableGA)
                    {
                        // The coin analytics event uses the current mission ID as its item id.
                        GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", rewardValue.Value, "DevilStage", MissionManager.Instance.GetCurMissionID().ToString());
                    }
                    if (GameEnviroment.Instance.EnableTD)
                    {
                        TDGAVirtualCurrency.OnReward(rewardValue.Value, "DevilStage", null);
                    }
                    if (GameEnviroment.Instance.EnableUMeng)
                    {
                        Umeng.GA.Bonus(rewardValue.Value, Umeng.GA.BonusSource.困难关奖励);
                    }
                }, false);
            }
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        this.GetChildComponent<UIButton>("NextLevelBtn").enabled = true;
        this.m_goldWhenGetReward = 0;
        this.m_petPointWhenGetReward = 0;
        this.m_hardStage = CapsConfig.GetHardStage(GlobalVars.CurStageNum);
        // count covers the longer list. Only indexes present in both lists are shown, and slots
        // without an item are hidden.
        int count = Math.Max(this.m_hardStage.Rewards.Items.Count, this.m_rewards.Count);
        for (int i = 0; i < count; i++)
        {
            if (i < this.m_rewards.Count && i < this.m_hardStage.Rewards.Items.Count)
            {
                this.m_rewards[i].gameObject.SetActive(true);
                UIMission.RefreshReward(this.m_rewards[i], this.m_hardStage.Rewards.Items[i]);
            }
            else if (this.m_rewards.Count > i)
            {
                this.m_rewards[i].gameObject.SetActive(false);
            }
        }
        // Row offset for 1 or 2 items. Other counts leave the position unchanged.
        if (this.m_hardStage.Rewards.Items.Count == 1)
        {
            this.GetChildComponent<Transform>("RewardTrans").LocalPositionX(123f);
        }
        else if (this.m_hardStage.Rewards.Items.Count == 2)
        {
            this.GetChildComponent<Transform>("RewardTrans").LocalPositionX(0f);
        }
    }
}
