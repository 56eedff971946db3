using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// HUD window over the map and the levels: coins, hearts, head, daily reward, the main button
/// with its sliding menu and the side boards. The game's subclass fills in hearts, boards and the
/// fly-to-bag animation.
/// </summary>
public class HudManager : UIWindow
{
    public static HudManager Instance;
    /// <summary>
    /// The main button is shown (in a level the back key then asks to quit).
    /// </summary>
    public bool m_bShowMainMenu;
    protected bool m_bShowFakeHeart;
    protected UIButton m_mainBtn;
    protected UIButton m_addCoinBtn;
    protected UIButton m_socialBtn;
    protected UIButton m_achivementBtn;
    protected UIButton m_bagBtn;
    protected UIButton m_outBtn;
    protected UIButton m_settingBtn;
    protected UIButton m_soundBtn;
    protected UIButton m_musicBtn;
    protected UIButton m_out1Btn;
    protected UIButton m_helpBtn;
    protected TweenPosition m_mainMenu;
    protected Transform m_maxHeart;
    protected Transform m_flyBag;
    protected Transform m_webBoard;
    protected Transform m_challengeBoard;
    protected Transform m_giftBoard;
    private Transform m_dailyRewardBtn;
    private UILabel m_coinNum;
    private Transform[] m_items;

    /// <summary>
    /// The menu of the main button is slid out.
    /// </summary>
    public bool IsMainMuneShowingExtend { get; private set; }

    public override void OnCreate()
    {
        base.OnCreate();
        Instance = this;
        InitMenu();
    }

    protected virtual void InitMenu()
    {
        m_mainBtn = GetChildComponent<UIButton>("MainBtn");
        m_addCoinBtn = GetChildComponent<UIButton>("AddCoinBtn");
        m_socialBtn = GetChildComponent<UIButton>("SocialBtn");
        m_achivementBtn = GetChildComponent<UIButton>("AchivementBtn");
        m_bagBtn = GetChildComponent<UIButton>("BagBtn");
        m_outBtn = GetChildComponent<UIButton>("OutBtn");
        m_settingBtn = GetChildComponent<UIButton>("SettingBtn");
        m_soundBtn = GetChildComponent<UIButton>("SoundBtn");
        m_musicBtn = GetChildComponent<UIButton>("MusicBtn");
        m_out1Btn = GetChildComponent<UIButton>("Out1Btn");
        m_helpBtn = GetChildComponent<UIButton>("HelpBtn");
        m_mainMenu = GetChildComponent<TweenPosition>("MainMenu");
        m_maxHeart = GetChildComponent<Transform>("MaxHeart");
        m_flyBag = GetChildComponent<Transform>("FlyBag");
        m_webBoard = GetChildComponent<Transform>("WebBoard");
        m_challengeBoard = GetChildComponent<Transform>("ChallengeBoard");
        m_giftBoard = GetChildComponent<Transform>("GiftBoard");
        m_dailyRewardBtn = GetChildComponent<Transform>("DailyRewardBtn");
        m_coinNum = GetChildComponent<UILabel>("CoinNum");
        m_items = new Transform[] { GetChildComponent<Transform>("CoinBoard"), GetChildComponent<Transform>("HeartBoard"),
            m_socialBtn.transform, m_mainBtn.transform, m_dailyRewardBtn, GetChildComponent<Transform>("LeftMenu"), GetChildComponent<Transform>("RightMenu") };
        AddChildComponentMouseClick("MainBtn", () => OnShowMenu(!IsMainMuneShowingExtend));
        AddChildComponentMouseClick("BlockerBtn", () => OnShowMenu(false));
        AddChildComponentMouseClick("SettingBtn", () => LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UISetting>()));
        AddChildComponentMouseClick("AchivementBtn", () => LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIArchivement>()));
        AddChildComponentMouseClick("DailyRewardBtn", () => LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIDailyRewards>()));
        AddChildComponentMouseClick("ChallengeBtn", () => LoginState.Instance.PopChallengeListUI());
        AddChildComponentMouseClick("SocialBtn", () => UIWindowManager.Singleton.GetUIWindow<UIUserInfo>().ShowDetailsByUserId());
        AddChildComponentMouseClick("AddCoinBtn", OnAddCoinClicked);
        AddChildComponentMouseClick("OutBtn", OnQuitClicked);
        AddChildComponentMouseClick("Out1Btn", OnQuitClicked);
        AddChildComponentMouseClick("MusicBtn", OnMusicClicked);
        AddChildComponentMouseClick("SoundBtn", () =>
        {
            GlobalVars.UseSFX = !GlobalVars.UseSFX;
            RefreshIcons();
        });
    }

    /// <summary>
    /// Flips the saved music switch: off stops the music, on plays it again.
    /// </summary>
    void OnMusicClicked()
    {
        GlobalVars.UseMusic = !GlobalVars.UseMusic;
        if (GlobalVars.UseMusic)
            AudioController.PlayMusic("MapMusic");
        else
            AudioController.StopMusic();
        RefreshIcons();
    }

    void OnAddCoinClicked()
    {
        if (GlobalVars.CurAppFlow == TAppFlow.Map)
            LoginState.Instance.PopUpStoreUI(UIStore.StoreTab.COIN);
        else
            GameState.Instance.PopUpStoreUI();
    }

    /// <summary>
    /// On the map the out button leaves the game; in a level the menu closes and the quit prompt
    /// opens.
    /// </summary>
    public void OnQuitClicked()
    {
        if (GlobalVars.CurAppFlow == TAppFlow.Map)
        {
            TalvaTraBinding.Instance.Exit();
            return;
        }
        if (IsMainMuneShowingExtend)
            OnShowMenu(false);
        GameState.Instance.PopUpQuitGameUI();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        m_coinNum.text = LocalUser.Current.Coins.ToString();
        RefreshHeart();
    }

    protected virtual void RefreshHeart()
    {
    }

    protected virtual void RefreshIcons()
    {
    }

    protected virtual void RefreshLeftOrRightMenu()
    {
    }

    protected virtual void OnShowMainView()
    {
    }

    protected virtual void RefreshDailyRewardBtn()
    {
        int day;
        SetHudButtonState(m_dailyRewardBtn, LocalUser.Current.CanGetDailyReward(out day) ? 1 : 0, true);
    }

    /// <summary>
    /// forward slides the menu out, false slides it back.
    /// </summary>
    protected virtual void OnShowMenu(bool forward)
    {
        if (!forward)
        {
            CloseMenu(true);
            return;
        }
        IsMainMuneShowingExtend = true;
        m_mainMenu.gameObject.SetActive(true);
        PlayForward(m_mainMenu);
    }

    /// <summary>
    /// The menu slides back (at once without bAnim), then it and its items hide.
    /// </summary>
    void CloseMenu(bool bAnim)
    {
        IsMainMuneShowingExtend = false;
        m_mainMenu.PlayReverse();
        Timer.AddDelayFunc(bAnim ? m_mainMenu.delay + m_mainMenu.duration : 0f, () =>
        {
            if (IsMainMuneShowingExtend)
                return;
            m_mainMenu.gameObject.SetActive(false);
            foreach (UIButton item in new[] { m_achivementBtn, m_bagBtn, m_outBtn, m_settingBtn, m_soundBtn, m_musicBtn, m_out1Btn, m_helpBtn })
                item.gameObject.SetActive(false);
        });
    }

    protected void PlayForward(TweenPosition tween)
    {
        tween.PlayForward();
    }

    protected void ShowMainMenuItem(TweenPosition item)
    {
        item.gameObject.SetActive(true);
        item.PlayForward();
    }

    /// <summary>
    /// Slides the item back and hides it, unless it was shown again meanwhile.
    /// </summary>
    protected void HideMainMenuItem(TweenPosition item)
    {
        item.PlayReverse();
        Timer.AddDelayFunc(item.delay + item.duration, () =>
        {
            if (item.direction == AnimationOrTween.Direction.Reverse)
                item.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// state 1 shows the board's "RewardTip" marker, 0 hides it; show false hides it either way.
    /// </summary>
    protected void SetHudButtonState(Transform board, int state, bool show)
    {
        UIToolkits.FindComponent<Transform>(board, "RewardTip").gameObject.SetActive(show && state > 0);
    }

    public Transform GetHudTransform(string name)
    {
        return GetChildComponent<Transform>(name);
    }

    /// <summary>
    /// Shows the HUD window with the chosen parts: coins, hearts, head, main button, daily reward,
    /// left boards, right boards.
    /// </summary>
    public void SetShowItem(bool coin, bool heart, bool head, bool mainMenu, bool dailyReward, bool leftMenu, bool rightMenu)
    {
        if (!Visible)
            ShowWindow();
        bool[] shows = { coin, heart, head, mainMenu, dailyReward, leftMenu, rightMenu };
        for (int i = 0; i < m_items.Length; i++)
            m_items[i].gameObject.SetActive(shows[i]);
        m_bShowMainMenu = mainMenu;
    }

    /// <summary>
    /// Hides every part and closes the menu, sliding it back with bAnim.
    /// </summary>
    public void HideAllItem(bool bAnim = true)
    {
        SetShowItem(false, false, false, false, false, false, false);
        CloseMenu(bAnim);
    }

    public void JustShowMainMenu()
    {
        SetShowItem(false, false, false, true, false, false, false);
        RefreshIcons();
        OnShowMainView();
    }

    public void ShowMapItems()
    {
        SetShowItem(true, true, true, true, true, true, true);
        RefreshIcons();
        RefreshLeftOrRightMenu();
        RefreshDailyRewardBtn();
        OnShowMainView();
    }

    public void HideCollider()
    {
        EnableColliders(false);
    }

    public void OpenCollider()
    {
        EnableColliders(true);
    }

    /// <summary>
    /// Flies num coins (or pet points) from "from" to the coin board (or the head); endCb runs
    /// when the last one lands.
    /// </summary>
    public void PlayFlyEffect(HudFlyEffect effect, Transform from, int num, Action endCb)
    {
        var to = GetChildComponent<Transform>(effect == HudFlyEffect.Gold ? "CoinImg" : "PetPointImg");
        FlyEffectManager.Singleton.PlayFlyEffectWithCount(CurCamera, from, to, num, (count, index) =>
        {
            if (index == count && endCb != null)
                endCb();
        }, FlyMoveCase.Attractor);
    }

    /// <summary>
    /// Grants every reward and flies it to the HUD; coins and pet points are credited, and endCb
    /// runs, after delay seconds.
    /// </summary>
    public void PlayFlyRewards(GameRewards rewards, Transform from, Action endCb, float delay)
    {
        foreach (var reward in rewards.Items)
        {
            var value = reward.Value;
            if (reward.Type == GameRewardType.Gold)
            {
                PlayFlyEffect(HudFlyEffect.Gold, from, value, null);
                Timer.AddDelayFunc(delay, () => PaymentManager.GetInstance().AddCoins(value, true));
            }
            else if (reward.Type == GameRewardType.PetPoint)
            {
                PlayFlyEffect(HudFlyEffect.PetPoint, from, value, null);
                Timer.AddDelayFunc(delay, () => PetManager.Singleton.AddPetPoint(value));
            }
            else
            {
                GameUserItemManager.Instance.AddItem(reward.ItemId, value, reward.TimeLimit);
                PlayFlyItem(reward.ItemId, from, value, null);
            }
        }
        if (endCb != null)
            Timer.AddDelayFunc(delay, endCb);
    }

    /// <summary>
    /// A thumb flies from the praise button down to the main button; endCb runs when it lands.
    /// </summary>
    public void PraiseUser(string userId, UIButton from, Action endCb)
    {
        var attr = new FlyAttractor();
        attr.attractor = UIToolkits.GetUIObjectScreenPos(m_mainBtn.transform, CurCamera);
        attr.attractorAcc = 500f;
        attr.gravity = 100;
        attr.startTime = Time.realtimeSinceStartup;
        attr.startAttractWaitTime = 0.3f;
        attr.startSpeed = new Vector2(0, 200);
        FlyEffectManager.Singleton.AddFlyEffectWithAttractorOnUIReverse(attr, "Praise", UIToolkits.GetUIObjectScreenPos(from.transform, CurCamera), endCb);
    }

    public virtual void PlayFlyItem(PurchasedItem item, Transform from, int num, Action endCb)
    {
    }

    public virtual void PlayFlyItems(List<PurchasedItem> items, List<Transform> froms, List<int> nums, Action endCb)
    {
    }

    public virtual void FlyItem(PurchasedItem item, Transform from, int num, Action endCb)
    {
    }
}
