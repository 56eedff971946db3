/*
 * Specializes the HUD by wiring the side-menu buttons to their popup windows, showing the heart
 * count and refill countdown, and using server flags to decide which feature boards are visible
 * before stacking the visible ones into the left and right columns. Menu show and hide depends on
 * the app flow: in a level the option buttons tween in and the game pauses, while on the map the
 * map menu items tween in and the achievement badge moves to a new parent. The fly-item methods
 * disable the menu buttons, open the main menu, animate items into the bag icon, then close the
 * menu, run the caller's callback and re-enable the buttons.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class FruitHudManager : HudManager
{
    /// <summary>
    /// Set from outside this class; OnUpdate copies it onto the "WebState" marker of the web board,
    /// and opening KTPlay clears it.
    /// </summary>
    public static bool openWebState = false;
    private UILabel m_heartTime;//体力恢复时间
    /// <summary>
    /// Badge for the number of achievements whose reward can be claimed; it is moved between the
    /// achievement button and "MainImg" depending on whether the map menu is open.
    /// </summary>
    private NumberDrawer m_achivementCount;
    private NumberDrawer m_msgCount;
    private Transform m_ActivityBoard;
    private Transform m_vipBoard;
    private Transform m_shopBoard;
    private float m_lastUpdateTime;
    /// <summary>
    /// Looks up the child widgets by name and binds the click handlers, so these child names must
    /// exist in the HUD prefab before base setup finishes.
    /// </summary>
    protected override void InitMenu()
    {
        base.InitMenu();
        m_heartTime = GetChildComponent<UILabel>("HeartTime");
        m_achivementCount = GetChildComponent<NumberDrawer>("ArchivementCount");
        m_ActivityBoard = GetChildComponent<Transform>("ActivityBoard");
        m_vipBoard = GetChildComponent<Transform>("VipBoard");
        m_shopBoard = GetChildComponent<Transform>("ShopBoard");
        AddChildComponentMouseClick("WebBtn", OnKtPlayClick);
        AddChildComponentMouseClick("ShopBtn", OnShopClick);
        AddChildComponentMouseClick("ActivityBtn", OnActivityClick);
        AddChildComponentMouseClick("GiftBagBtn", OnGiftBagClick);
        AddChildComponentMouseClick("VipBtn", OnGetVipReward);
    }
    /// <summary>
    /// A VIP day count of zero or more opens the VIP rewards window; a negative count offers the
    /// VIP gift bag instead.
    /// </summary>
    void OnGetVipReward()
    {
        if (LocalUser.Current.GetVipDays() >= 0)
        {
            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIVipRewards>());
        }
        else
        {
            UIGift.PopVipGiftBag();
        }
    }
    void OnGiftBagClick()
    {
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIGiftBag>());
    }
    void OnShopClick()
    {
        LoginState.Instance.PopUpStoreUI(UIStore.StoreTab.GIFT);
    }


    void OnActivityClick()
    {
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIActivity>());
    }
    /// <summary>
    /// When the cloud login is not in LoginSuccess, shows the connecting window with a callback
    /// that calls this handler again and retries the automatic login, so the click is replayed once
    /// login finishes. When logged in, it returns early if KTPlay is disabled or already showing.
    /// Otherwise it clears openWebState and refreshes the menu before showing KTPlay.
    /// </summary>
    void OnKtPlayClick()
    {

        if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess)
        {
            UIWindowManager.Singleton.GetUIWindow<UIConnectWaitting>().ShowConnecting(()=>{OnKtPlayClick();});
            CloudLoginManager.Instance.RetryAutoLogin();
        }
        else
        {
            if (!KTPlay.IsEnabled()) return;
            if (KTPlay.IsShowing()) return;
            openWebState = false;
            RefreshMenuBtn();
            KTPlay.Show();
        }
    }
    /// <summary>
    /// The label reads current/max, counting one extra heart while m_bShowFakeHeart is set. At or
    /// above max, the countdown is replaced by the max-heart marker.
    /// </summary>
    protected override void RefreshHeart()
    {
        base.RefreshHeart();
        int curHeartNum = HeartManager.HeartCount;
        if (m_bShowFakeHeart)
        {
            curHeartNum++;
        }
        var heartnum = GetChildComponent<UILabel>("HeartNum");
        heartnum.text = curHeartNum + "/" + HeartManager.MaxHeartCount;

        if (curHeartNum >= HeartManager.MaxHeartCount)
        {
            m_heartTime.gameObject.SetActive(false);
            m_maxHeart.gameObject.SetActive(true);
        }
        else
        {
            // Each level of the rabbit pet takes 60 seconds off the refill interval. Example:
            // interval 1800 and rabbit level 2 give 1680; with 100.4 s elapsed since the last
            // heart time, (int) gives 100, so 1580 s remain and the label reads 26:20.
            var interval = CapsConfig.Instance.GetHeartInterval;

            var petObj = PetManager.Singleton.GetPetObj(PetEnum.Pet_Rabbit);
            if (petObj != null)
                interval -= petObj.level * 60;
            m_heartTime.gameObject.SetActive(true);
            m_maxHeart.gameObject.SetActive(false);
            var elapsed = GlobalVars.TimeUtcNow - HeartManager.GetHeartTime;
            var seconds = interval - (int)elapsed.TotalSeconds;
            var minutes = seconds / 60;
            var second = seconds % 60;
            m_heartTime.text = string.Format("{0:D2}", minutes) + ":" + string.Format("{0:D2}", second);
        }
    }

    /// <summary>
    /// Forward opens the menu and backward closes it. Both directions work only in the three game
    /// modes or on the map, and any other flow changes nothing here beyond base and pixel snapping.
    /// </summary>
    protected override void OnShowMenu(bool forward)
    {
        base.OnShowMenu(forward);
        m_mainBtn.pixelSnap = true;
        if (forward)
        {
            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                m_achivementCount.gameObject.SetActive(false);
                ShowMainMenuItem(m_soundBtn.GetComponent<TweenPosition>());
                ShowMainMenuItem(m_musicBtn.GetComponent<TweenPosition>());
                ShowMainMenuItem(m_out1Btn.GetComponent<TweenPosition>());
                ShowMainMenuItem(m_helpBtn.GetComponent<TweenPosition>());
                GameLogic.Singleton.PauseGame();
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.Map)
            {
                ShowMainMenuInMap();
            }
        }
        else
        {
            if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge
                || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
            {
                m_achivementCount.gameObject.SetActive(false);
                HideMainMenuItem(m_soundBtn.GetComponent<TweenPosition>());
                HideMainMenuItem(m_musicBtn.GetComponent<TweenPosition>());
                HideMainMenuItem(m_out1Btn.GetComponent<TweenPosition>());
                HideMainMenuItem(m_helpBtn.GetComponent<TweenPosition>());
                // Resuming checks that GameLogic exists, because closing the menu can happen when
                // no game is running.
                if (GameLogic.Singleton != null)
                {
                    GameLogic.Singleton.ResumeGame(false);
                }
            }
            else if (GlobalVars.CurAppFlow == TAppFlow.Map)
            {
                HideMainMenuInMap();
            }
        }
    }
    /// <summary>
    /// The achievement badge appears only on the map and only when at least one reward can be
    /// claimed; in every other case it is hidden.
    /// </summary>
    protected override void OnShowMainView()
    {
        base.OnShowMainView();
        if (GlobalVars.CurAppFlow == TAppFlow.Map)
        {
            if (ArchivementManager.Instance.CanGetRewardAchivementCount > 0)
            {
                m_achivementCount.gameObject.SetActive(true);
                m_achivementCount.SetNumberRapid(ArchivementManager.Instance.CanGetRewardAchivementCount);
            }
            else
                m_achivementCount.gameObject.SetActive(false);
        }
        else
            m_achivementCount.gameObject.SetActive(false);
    }
    /// <summary>
    /// Picks sprite names from the current flow and the music and sound settings; a disabled
    /// setting uses the "_Close" variant of its sprite.
    /// </summary>
    protected override void RefreshIcons()
    {
        base.RefreshIcons();
        if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal
            || GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge
            || GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle)
        {
            m_mainBtn.normalSprite = "MainBtn_Game";
        }
        else
            m_mainBtn.normalSprite = "MainBtn_Map";
        m_mainBtn.pixelSnap = true;
        if (GlobalVars.UseMusic)
        {
            m_musicBtn.normalSprite = "OptionMusic";
        }
        else
        {
            m_musicBtn.normalSprite = "OptionMusic_Close";
        }

        if (GlobalVars.UseSFX)
        {
            m_soundBtn.normalSprite = "OptionSound";
        }
        else
        {
            m_soundBtn.normalSprite = "OptionSound_Close";
        }
    }

    /// <summary>
    /// Refreshes which boards are active, then stacks only the active children of each column 120
    /// units apart, starting at y = -150, so hidden boards leave no gap. Example: the first active
    /// child sits at -150, the next at -270 and the third at -390; the left column uses x = 53 and
    /// the right uses x = -53.
    /// </summary>
    protected override void RefreshLeftOrRightMenu()
    {
        base.RefreshLeftOrRightMenu();
        RefreshMenuBtn();
        var index = 0;
        foreach (Transform tran in GetHudTransform("LeftMenu"))
        {
            if (tran.gameObject.activeSelf)
            {
                tran.transform.localPosition = new Vector3(53, -150 - 120 * index);
                index++;
            }
        }
        index = 0;
        foreach (Transform tran in GetHudTransform("RightMenu"))
        {
            if (tran.gameObject.activeSelf)
            {
                tran.transform.localPosition = new Vector3(-53, -150 - 120 * index);
                index++;
            }
        }
    }
    /// <summary>
    /// Each feature first looks for a flag whose key is the feature name followed by the SDK name.
    /// If that key is missing, it falls back to the plain feature key, and a flag value of 1 means
    /// visible.
    /// </summary>
    public void RefreshMenuBtn()
    {
        string sdk = GameEnviroment.Instance.GetSDKName();
        
        string openWebStr = "OpenWeb" + sdk;
        if (ServerFlag.Instance.ContainsKey(openWebStr))
        {
            m_webBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag(openWebStr) == 1);
        }
        else
            m_webBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag("OpenWeb") == 1); 
        
        
        
        
        string openActivityStr = "OpenActivity" + sdk;
        if (ServerFlag.Instance.ContainsKey(openActivityStr))
        {
            m_ActivityBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag(openActivityStr) == 1);
        }
        else
        {
            m_ActivityBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag("OpenActivity") == 1);
            // State index 0 on the activity board is set only when the SDK-specific activity flag
            // is missing.
            SetHudButtonState(m_ActivityBoard, 0, true); 
        }

            string openChallengeStr = "OpenChallenge" + sdk;
        if (ServerFlag.Instance.ContainsKey(openChallengeStr))
        {
            // The challenge board also needs ChallengeManager.HasOpenChallenge to equal 1,
            // whatever the flag says.
            m_challengeBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag(openChallengeStr) == 1 && ChallengeManager.HasOpenChallenge == 1);
        }
        else
            m_challengeBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag("OpenChallenge") == 1 && ChallengeManager.HasOpenChallenge == 1);
            string openGiftStr = "OpenGiftBag" + sdk;
        if (ServerFlag.Instance.ContainsKey(openGiftStr))
        {
            // The gift board also needs entry 3 of HasBuyGiftBags to be 0. In both branches, state
            // index 1 of the activity board is set when a daily activity reward is available.
            m_giftBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag(openGiftStr) == 1 && LocalUser.Current.HasBuyGiftBags[3] == 0);
            if (ActivityManager.Singleton.IsDailyActivityRewardAvailable())
                SetHudButtonState(m_ActivityBoard, 1, true);
        }

        else
        {
            m_giftBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag("OpenGiftBag") == 1 && LocalUser.Current.HasBuyGiftBags[3] == 0);

            if (ActivityManager.Singleton.IsDailyActivityRewardAvailable())
                SetHudButtonState(m_ActivityBoard, 1, true);
        }
            string openVipStr = "OpenVip" + sdk;
        if (ServerFlag.Instance.ContainsKey(openVipStr))
        {
            m_vipBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag(openVipStr) == 1);
        }
        else
            m_vipBoard.gameObject.SetActive(ServerFlag.Instance.GetIntFlag("OpenVip") == 1);
        // The shop board is forced hidden for the "wechat" SDK; for other SDKs this method leaves
        // its state unchanged.
        if (GameEnviroment.Instance.GetSDKName() == "wechat")
        {
            m_shopBoard.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Each frame after the base update, once the startup time is more than one second past
    /// m_lastUpdateTime, the web board's "WebState" child is made to match openWebState.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (Timer.GetSysTimeSinceStartUp() - m_lastUpdateTime > 1)
            UIToolkits.FindComponent<Transform>(m_webBoard, "WebState").gameObject.SetActive(openWebState);
    }
    #region in map controls
    /// <summary>
    /// Busy flags for the map menu show and hide animations. Each blocks repeat calls to its own
    /// method for 0.3 s, but the two flags are independent of each other.
    /// </summary>
    bool m_isPlayMenuePlay;
    bool m_isPlayMenueHide;
    public void ShowMainMenuInMap()
    {
        if (m_isPlayMenuePlay) return;
        m_isPlayMenuePlay = true;
        ShowMainMenuItem(m_achivementBtn.GetComponent<TweenPosition>());
        ShowMainMenuItem(m_bagBtn.GetComponent<TweenPosition>());
        ShowMainMenuItem(m_outBtn.GetComponent<TweenPosition>());
        ShowMainMenuItem(m_settingBtn.GetComponent<TweenPosition>());
        // After the 0.3 s tween, the badge is moved onto the achievement button at (105, 105), and
        // only then is the guard cleared.
        Timer.AddDelayFunc(0.3f, () =>
        {
            m_achivementCount.transform.parent = m_achivementBtn.transform;
            m_achivementCount.transform.localPosition = new Vector3(105, 105, 0);
            m_isPlayMenuePlay = false;
        });
    }
    public void HideMainMenuInMap()
    {
        if (m_isPlayMenueHide) return;
        m_isPlayMenueHide = true;
        HideMainMenuItem(m_bagBtn.GetComponent<TweenPosition>());
        HideMainMenuItem(m_outBtn.GetComponent<TweenPosition>());
        HideMainMenuItem(m_settingBtn.GetComponent<TweenPosition>());
        HideMainMenuItem(m_achivementBtn.GetComponent<TweenPosition>());
        // After the hide tween, the badge goes back under "MainImg" at (80, 100).
        Timer.AddDelayFunc(0.3f, () =>
        {
            m_achivementCount.transform.parent = GetChildComponent<Transform>("MainImg");
            m_achivementCount.transform.localPosition = new Vector3(80, 100, 0);
            m_isPlayMenueHide = false;
        });
    }
    protected override void RefreshDailyRewardBtn()
    {
        base.RefreshDailyRewardBtn();
    }
    /// <summary>
    /// For each of num items, spawns a particle effect and an item sprite at the source's screen
    /// position, and both are pulled toward the bag icon. A source in the right half of the screen
    /// launches leftward at a vertical speed of 300, otherwise rightward at 200. Horizontal speed
    /// grows by 50 per item, so with three items on the right the speeds are -200, -250 and -300.
    /// </summary>
    public override void FlyItem(PurchasedItem item, Transform from, int num, Action endCb)
    {
        base.FlyItem(item, from, num, endCb);
        var cam = UIWindowManager.Singleton.GetUIWindow<UIArchivement>().CurCamera;
        var fromScreenPos = UIToolkits.GetUIObjectScreenPos(from, cam);
        int halfWidth = BaseApplication.BaseSingleton.Width / 2;
        float facter = 1;
        float speedY = 200;
        if (fromScreenPos.x > halfWidth)
        {
            speedY = 300;
            facter = -1;
        }
        var effectTarget = m_flyBag.GetComponent<UISprite>();
        var attractorScreenPos = UIToolkits.GetUIObjectScreenPos(m_flyBag.transform, cam);
        for (int i = 0; i < num; i++)
        {
            var attr = new FlyAttractor();
            attr.attractor = attractorScreenPos;
            attr.attractorAcc = 500f;
            attr.gravity = 100;
            attr.startTime = Time.realtimeSinceStartup;
            attr.startAttractWaitTime = UnityEngine.Random.Range(0.2f, 0.4f);
            attr.startSpeed = new Vector2((200 + 50 * i) * facter, speedY);
            // The loop variable is copied so that each landing callback sees its own item index
            // and not the final value of i.
            var index = i;
            FlyEffectManager.Singleton.AddFlyPartileWithAttractorReverse(attr, "StarDropEffect", fromScreenPos);
            FlyEffectManager.Singleton.AddFlyEffectWithAttractorOnUISingleReverse(attr, item.ToString(), fromScreenPos, () =>
            {
                var anim = effectTarget.GetComponent<Animation>();
                anim.Rewind();
                anim.Play();
                var ps = effectTarget.transform.FindChild<ParticleSystem>("ObtainItem");
                ps.gameObject.SetActive(true);
                ps.Play();
                // Only the landing of the effect whose index is num - 1 starts the teardown. After
                // 0.8 s the particles are hidden and the map menu closes; after one more bag-tween
                // duration plus delay, the bag and menu are hidden, endCb runs and the buttons
                // disabled by PlayFlyItem are enabled again.
                if (index == num - 1)
                {
                    Timer.AddDelayFunc(0.8f, () =>
                    {
                        var tp = m_bagBtn.GetComponent<TweenPosition>();
                        Timer.AddDelayFunc(tp.duration + tp.delay, () =>
                        {
                            m_flyBag.gameObject.SetActive(false);
                            m_mainMenu.gameObject.SetActive(false);
                            if (endCb != null) endCb();
                            m_achivementBtn.isEnabled = true;
                            m_bagBtn.isEnabled = true;
                            m_settingBtn.isEnabled = true;
                            m_mainBtn.isEnabled = true;
                            m_outBtn.isEnabled = true;
                            GetChildComponent<UIButton>("BlockerBtn").isEnabled = true;
                        });
                        ps.gameObject.SetActive(false);
                        HideMainMenuInMap();
                    });
                }
            });
        }
    }
    /// <summary>
    /// Locks the menu buttons and the blocker, then opens the main menu. After the main-menu tween
    /// has finished, it shows the map menu items and waits one bag-button tween before flying the
    /// item, so the bag icon is in place first.
    /// </summary>
    public override void PlayFlyItem(PurchasedItem item, Transform from, int num, Action endCb)
    {
        base.PlayFlyItem(item, from, num, endCb);
        PlayForward(m_mainMenu);
        m_mainMenu.gameObject.SetActive(true);
        m_flyBag.gameObject.SetActive(true);
        m_achivementBtn.isEnabled = false;
        m_bagBtn.isEnabled = false;
        m_settingBtn.isEnabled = false;
        m_mainBtn.isEnabled = false;
        m_outBtn.isEnabled = false;
        GetChildComponent<UIButton>("BlockerBtn").isEnabled = false;
        Timer.AddDelayFunc(m_mainMenu.duration + m_mainMenu.delay, () =>
        {
            var tp = m_bagBtn.GetComponent<TweenPosition>();
            Timer.AddDelayFunc(tp.delay + tp.duration, () =>
            {
                FlyItem(item, from, num, endCb);
            });
            ShowMainMenuInMap();
        });
    }
    /// <summary>
    /// Same sequence as PlayFlyItem but for several items at once. items, froms and nums are read
    /// in parallel by index, and only the last item gets endCb, so the callback runs once and the
    /// teardown only reports completion for the final item.
    /// </summary>
    public override void PlayFlyItems(List<PurchasedItem> items, List<Transform> froms, List<int> nums, Action endCb)
    {
        base.PlayFlyItems(items, froms, nums, endCb);
        PlayForward(m_mainMenu);
        m_mainMenu.gameObject.SetActive(true);
        m_flyBag.gameObject.SetActive(true);
        m_achivementBtn.isEnabled = false;
        m_bagBtn.isEnabled = false;
        m_settingBtn.isEnabled = false;
        m_mainBtn.isEnabled = false;
        m_outBtn.isEnabled = false;
        GetChildComponent<UIButton>("BlockerBtn").isEnabled = false;
        Timer.AddDelayFunc(m_mainMenu.duration + m_mainMenu.delay, () =>
        {
            ShowMainMenuInMap();
            var tp = m_bagBtn.GetComponent<TweenPosition>();
            Timer.AddDelayFunc(tp.duration + tp.delay, () =>
            {

                for (int i = 0; i < items.Count; i++)
                {
                    if (i == items.Count - 1)
                        FlyItem(items[i], froms[i], nums[i], endCb);
                    else
                        FlyItem(items[i], froms[i], nums[i], null);
                }
            });
        });
    }
    #endregion

    /// <summary>
    /// Turns the five map menu buttons on or off together.
    /// </summary>
    void EnableMainmenuBtns(bool b)
    {
        m_mainBtn.isEnabled = b;
        m_outBtn.isEnabled = b;
        m_settingBtn.isEnabled = b;
        m_achivementBtn.isEnabled = b;
        m_bagBtn.isEnabled = b;
    }
    /// <summary>
    /// Turns the main, add-coin and social HUD buttons on or off together.
    /// </summary>
    void EnableHudBtns(bool b)
    {
        m_mainBtn.isEnabled = b;
        m_addCoinBtn.isEnabled = b;
        m_socialBtn.isEnabled = b;
    }
}
