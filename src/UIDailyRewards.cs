/*
 * Shows a seven-day sign-in calendar and grants the reward for the current day. OnCreate looks up
 * the seven day boards and the buttons, wires the OK and Close clicks, and parses the DailyRewards
 * text resource into one entry per day. OnShow re-enables both buttons and calls Refresh, which
 * draws each board from the user's claim state. A claim on OK credits the day's first reward,
 * stores the claimed day and server date on LocalUser.Current, uploads user data and redraws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Wrapper;
using UnityEngine;

public class UIDailyRewards : UIWindow
{
    private UILabel m_okBtnLabel;

    private UIButton m_okBtn;

    /// <summary>
    /// Indexed by day minus one and filled from the config file in OnCreate. Refresh and the OK
    /// handler use only Items[0] of each entry.
    /// </summary>
    private UIDailyRewards.RewardData[] m_dailyRewards = new UIDailyRewards.RewardData[7];

    /// <summary>
    /// Day boards in calendar order, found by the names Day1Board to Day7Board.
    /// </summary>
    private Transform[] m_dailyRewardsTrans = new Transform[7];

    public UIDailyRewards()
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();
        for (int k = 0; k < 7; k++)
        {
            this.m_dailyRewardsTrans[k] = this.GetChildComponent<Transform>("Day" + (k + 1) + "Board");
        }
        this.m_okBtnLabel = this.GetChildComponent<UILabel>("OKBtnTxt");
        this.m_okBtn = this.GetChildComponent<UIButton>("OKBtn");
        // Claiming needs a network connection. Offline, the player gets a notice for 1.5 seconds
        // and nothing is granted.
        this.AddChildComponentMouseClick("OKBtn", () => {
            int day = 0;
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                bool canGet = LocalUser.Current.CanGetDailyReward(out day);
                // The sign-in count wraps into the 7-slot calendar, e.g. day = 9 gives slot 2 (day
                // 3). A negative day would give a negative index.
                int slot = day % 7;
                if (canGet)
                {
                    Transform item = this.m_dailyRewardsTrans[slot];
                    GameRewards.RewardValue rewardValue = this.m_dailyRewards[slot].Rewards.Items[0];
                    if (rewardValue.Type == GameRewardType.Item)
                    {
                        // Both buttons stay disabled until FlyItemEnd closes the window at the end
                        // of the fly animation, so an item cannot be claimed twice. OnShow turns
                        // them back on.
                        this.m_okBtn.isEnabled = false;
                        this.GetChildComponent<UIButton>("CloseBtn").isEnabled = false;
                        GameUserItemManager.Instance.AddItem(rewardValue.ItemId, rewardValue.Value, rewardValue.TimeLimit);
                        HudManager.Instance.PlayFlyItem(rewardValue.ItemId, item, rewardValue.Value, this.FlyItemEnd);
                    }
                    else if (rewardValue.Type == GameRewardType.Gold)
                    {
                        HudManager.Instance.PlayFlyEffect(HudFlyEffect.Gold, item, rewardValue.Value, null);
                        // Coins are credited after 0.6 seconds, once the gold fly effect started
                        // above has run. Analytics are reported only for gold, to each service
                        // enabled in GameEnviroment.
                        Timer.AddDelayFunc(0.6f, () => {
                            PaymentManager.GetInstance().AddCoins(rewardValue.Value, true);
                            if (GameEnviroment.Instance.EnableGA)
                            {
                                GA_Wrapper.AddResourceEvent(GAResourceFlowType.Source, "Coins", rewardValue.Value, "DailyRewards", rewardValue.Value.ToString());
                            }
                            if (GameEnviroment.Instance.EnableTD)
                            {
                                TDGAVirtualCurrency.OnReward(rewardValue.Value, "DailyRewards", null);
                            }
                            if (GameEnviroment.Instance.EnableUMeng)
                            {
                                Umeng.GA.Bonus(rewardValue.Value, Umeng.GA.BonusSource.签到奖励);
                            }
                        }, false);
                    }
                    else if (rewardValue.Type == GameRewardType.PetPoint)
                    {
                        HudManager.Instance.PlayFlyEffect(HudFlyEffect.PetPoint, item, rewardValue.Value, null);
                        // Pet points follow the same 0.6 second delay as gold, with no analytics.
                        Timer.AddDelayFunc(0.6f, () => PetManager.Singleton.AddPetPoint(rewardValue.Value), false);
                    }
                    LocalUser.Current.DailyRewardedDay = day;
                    // Server date packed as decimal digits YYMMDD: two-digit year times 10000,
                    // plus month times 100, plus day.
                    LocalUser.Current.DailyGetRewardDay = GlobalVars.ServerTime.Year % 100 * 10000 + (GlobalVars.ServerTime.Month * 100) + GlobalVars.ServerTime.Day;
                    CloudLoginManager.Instance.UploadUserData(null, null);
                    // Redraws after the stored claim values change, so the board state and OK
                    // label come from a fresh CanGetDailyReward call.
                    this.Refresh();
                    UIGift.analyticsPosition = "DailyReward";
                    UIGift.PopLimitGiftBag();
                }
                else
                {
                    BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
                }
            }
            else
            {
                InGameNoticeManager.Instance.AddNotice(Localization.Get("NoticeNeedInternet"), 1.5f);
            }
        });
        this.AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false));
        // Each data line holds a day number and a reward string separated by spaces or tabs. Lines
        // starting with // and blank lines are skipped.
        string content = ResourceManager.Singleton.LoadTextFile("DailyRewards");
        if (content != string.Empty)
        {
            StringReader stringReader = new StringReader(content);
            string line = stringReader.ReadLine();
            while (line != null)
            {
                if (line.StartsWith("//"))
                {
                    line = stringReader.ReadLine();
                }
                else if (string.IsNullOrEmpty(line))
                {
                    line = stringReader.ReadLine();
                }
                else
                {
                    string[] fields = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length > 0)
                    {
                        UIDailyRewards.RewardData rewardData = new UIDailyRewards.RewardData();
                        // The day must be 1 to 7, since it indexes m_dailyRewards as day minus
                        // one, and fields[1] must exist, or this throws. Refresh reads all seven
                        // entries, so each day is expected to appear in the file.
                        int day = Convert.ToInt32(fields[0]);
                        rewardData.day = day;
                        rewardData.Rewards = CapsConfig.TranslateStrToRewards(fields[1]);
                        this.m_dailyRewards[day - 1] = rewardData;
                    }
                    line = stringReader.ReadLine();
                }
            }
            stringReader.Close();
        }
    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public override void OnShow()
    {
        base.OnShow();
        this.m_okBtn.isEnabled = true;
        this.GetChildComponent<UIButton>("CloseBtn").isEnabled = true;
        this.Refresh();
    }

    private void Refresh()
    {
        // today is reduced to a slot index below. For example, 9 becomes 2, so slots 0 and 1 are
        // drawn as past, slot 2 as today and slots 3 to 6 as future.
        int today;
        bool canGet = LocalUser.Current.CanGetDailyReward(out today);
        today %= 7;
        for (int i = 0; i < 7; i++)
        {
            UIMission.RefreshReward(this.m_dailyRewardsTrans[i], this.m_dailyRewards[i].Rewards.Items[0]);
            UILabel dayLabel = UIToolkits.FindComponent<UILabel>(this.m_dailyRewardsTrans[i], "DayTxt");
            UILabel passedLabel = UIToolkits.FindComponent<UILabel>(this.m_dailyRewardsTrans[i], "DayTxtPassed");
            // Both labels carry the same text. Every branch below shows the passed label and hides
            // the other one.
            dayLabel.text = string.Format(Localization.Get("TextSignDay"), i + 1);
            passedLabel.text = dayLabel.text;
            UISprite selected = UIToolkits.FindComponent<UISprite>(this.m_dailyRewardsTrans[i], "Selected");
            Transform rewardBoard = UIToolkits.FindComponent<Transform>(this.m_dailyRewardsTrans[i], "RewardBoard");
            UISprite itemFrame = UIToolkits.FindComponent<UISprite>(this.m_dailyRewardsTrans[i], "ItemFrame");
            // Today's slot is only unchecked while the reward is still claimable (canGet true).
            if (i >= today)
            {
                // Future days are unchecked at full alpha.
                if (i != today)
                {
                    UISprite futureChecked = UIToolkits.FindComponent<UISprite>(this.m_dailyRewardsTrans[i], "Checked");
                    futureChecked.gameObject.SetActive(false);
                    this.SetRewardsAlpha(rewardBoard, 1f);
                    selected.gameObject.SetActive(false);
                    dayLabel.gameObject.SetActive(false);
                    passedLabel.gameObject.SetActive(true);
                }
                else if (canGet)
                {
                    UISprite todayChecked = UIToolkits.FindComponent<UISprite>(this.m_dailyRewardsTrans[i], "Checked");
                    todayChecked.gameObject.SetActive(false);
                    this.SetRewardsAlpha(rewardBoard, 1f);
                    selected.gameObject.SetActive(false);
                    dayLabel.gameObject.SetActive(false);
                    passedLabel.gameObject.SetActive(true);
                }
                else
                {
                    // Today, once claimed, is drawn like a past day: checked and faded to half
                    // alpha.
                    UISprite takenChecked = UIToolkits.FindComponent<UISprite>(this.m_dailyRewardsTrans[i], "Checked");
                    takenChecked.gameObject.SetActive(true);
                    this.SetRewardsAlpha(rewardBoard, 0.5f);
                    selected.gameObject.SetActive(false);
                    dayLabel.gameObject.SetActive(false);
                    passedLabel.gameObject.SetActive(true);
                }
            }
            else
            {
                UISprite pastChecked = UIToolkits.FindComponent<UISprite>(this.m_dailyRewardsTrans[i], "Checked");
                pastChecked.gameObject.SetActive(true);
                this.SetRewardsAlpha(rewardBoard, 0.5f);
                selected.gameObject.SetActive(false);
                dayLabel.gameObject.SetActive(false);
                passedLabel.gameObject.SetActive(true);
            }
            itemFrame.gameObject.SetActive(true);
        }
        this.m_okBtnLabel.gameObject.SetActive(true);
        // Only the label text tells the two states apart, since the sprite gets the same value in
        // both. The unclaimable text is a fixed string, not a Localization key.
        if (!canGet)
        {
            this.m_okBtn.normalSprite = "ButtonSmall";
            this.m_okBtnLabel.text = "明日继续";
        }
        else
        {
            this.m_okBtn.normalSprite = "ButtonSmall";
            this.m_okBtnLabel.text = Localization.Get("UIBtnSign");
        }
    }

    /// <summary>
    /// Sets the alpha of every UIWidget that UIToolkits.FindComponents collects under trans. Used
    /// to fade a whole reward board.
    /// </summary>
    private void SetRewardsAlpha(Transform trans, float alpha)
    {
        List<UIWidget> components = new List<UIWidget>();
        UIToolkits.FindComponents<UIWidget>(trans, components);
        foreach (UIWidget component in components)
        {
            component.alpha = alpha;
        }
    }

    /// <summary>
    /// Callback for the item fly animation. It closes the popup through LoginState, while the other
    /// close paths use the current game state.
    /// </summary>
    private void FlyItemEnd()
    {
        LoginState.Instance.ClosePopUpWindow(true, false);
    }

    /// <summary>
    /// One parsed config line: the day number and its reward list.
    /// </summary>
    private class RewardData
    {
        public int day;

        public GameRewards Rewards;

        public RewardData()
        {
        }
    }
}
