/*
 * Runs the social login as a stage machine around one adapter. Login picks a platform and enters
 * LoginingToSDK, where the adapter authorizes; entering LoginingToKii later links the identity in
 * MyInfo to the cloud account and ends in Success or Failed. ChangeSDKState does the work for each
 * stage it enters. Update, which runs only when called because this class is not a MonoBehaviour,
 * waits out a pending cloud login and fails stages older than 40 seconds. The logout and reset
 * methods return the game to the login screen or to a fresh account.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Platform backend: Authorize gets the chosen platform number, CancelAuthorize runs on failure or
/// reset, SaveAuthorizeState on success, and IsAuthorizedValid lets login be skipped.
/// </summary>
public abstract class SocialLoginAdapter
{
    public abstract void Authorize(int loginType = 0);
    public abstract void CancelAuthorize();
    public abstract bool IsAuthorizedValid();
    public abstract void RefreshHead();
    public abstract string GetSocialLoginID();
    public abstract void SaveAuthorizeState();
}

public class SocialLoginManager
{
    /// <summary>
    /// The first construction becomes Instance and runs OnCreate, and any later one throws, so
    /// callers use Init, which constructs only while Instance is null.
    /// </summary>
    public SocialLoginManager()
    {
        if (Instance == null)
        {
            Instance = this;
            OnCreate();
        }
        else
        {
            throw new Exception();
        }
    }

    public static SocialLoginManager Instance
    {
        get;
        set;
    }

    public static void Init()
    {
        if (Instance == null)
        {
            new SocialLoginManager();
        }
    }

    /// <summary>
    /// FillUserData writes every field; Id is later compared with the cloud account to decide
    /// whether registration is needed.
    /// </summary>
    public class SDKUser
    {
        public SDKUser()
        {
        }
        public string NickName
        {
            get;
            set;
        }

        public string Id
        {
            get;set;
        }

        public string PlatformHeadUrl
        {
            get;
            set;
        }

        public Hashtable Data
        {
            get;
            set;
        }
    }

    private SocialLoginAdapter m_curLoginAdapter;
    private SocialLoginState m_state;
    /// <summary>
    /// Set when LoginingToKii starts while the cloud login is in an in-between state; Update then
    /// waits for cloud success and re-enters that stage.
    /// </summary>
    private bool m_needWaittingKii;
    private Action m_loginSucFunc;
    private Action m_loginFailedFunc;
    /// <summary>
    /// Stage start in realtimeSinceStartup seconds; 0 switches off the 40-second timeout, as during
    /// cloud registration.
    /// </summary>
    private float m_curLoginStateStartTime;
    private float m_pauseTime;
    /// <summary>
    /// Passed to Authorize and saved under the SDK-name LoginType key; -1 until Login or
    /// SetLoginPlatform sets it.
    /// </summary>
    private int m_loginPlatform = -1;

    public SDKUser MyInfo
    {
        get;
        private set;
    }
    private bool m_needSyncSocialFriends = true;

    public string GetSocialLoginID()
    {
        return m_curLoginAdapter.GetSocialLoginID();
    }

    /// <summary>
    /// The setter bypasses the stage work that ChangeSDKState runs.
    /// </summary>
    public SocialLoginState CurrentLoginState
    {
        get
        {
            return m_state;
        }
        set
        {
            m_state = value;
        }
    }

    /// <summary>
    /// Platform saved by the last LoginingToKii stage; -1 if none was saved or
    /// ResetAccountToNewUser deleted the key.
    /// </summary>
    public int AdapterLoginType
    {
        get
        {
            return DB.GetInt(GameEnviroment.Instance.GetSDKName() + "LoginType", -1);
        }
    }

    public int AdapterLoginingType
    {
        get
        {
            return m_loginPlatform;
        }
    }

    public bool AdapterLoginResult
    {
        get;set;
    }

    public bool HasLogined()
    {
        return m_curLoginAdapter.IsAuthorizedValid();
    }

    private void OnCreate()
    {
        MyInfo = new SDKUser();
        m_curLoginAdapter = new EmptyAdapter();
        // The second assignment replaces the empty adapter, so TalvaTraAdpater is the adapter
        // actually used.
        m_curLoginAdapter = new TalvaTraAdpater();

        // Valid authorization at creation sets Success through the setter, so no callbacks, saving
        // or UI refresh run.
        if (m_curLoginAdapter.IsAuthorizedValid())
        {
            Debug.Log("------------------------set1");
            CurrentLoginState = SocialLoginState.Success;
        }
    }

    /// <summary>
    /// LoginingToKii reads these fields, so they need filling before that stage is entered.
    /// </summary>
    public void FillUserData(string nickName, string ID, string headUrl, Hashtable data)
    {
        MyInfo.Id = ID;
        MyInfo.NickName = nickName;
        MyInfo.PlatformHeadUrl = headUrl;
        MyInfo.Data = data;
        LocalUser.Current.DisplayName = nickName;
    }

    public void RefreshMyInfo()
    {
        m_curLoginAdapter.RefreshHead();
    }

    /// <summary>
    /// Subscribed on entering LoginingToSDK; a cloud failure is the only change acted on.
    /// </summary>
    public void OnLoginStageChanged(KiiLoginState loginState)
    {
        if (loginState == KiiLoginState.LoginFailed)
        {
            ChangeSDKState(SocialLoginState.Failed);
        }
    }

    /// <summary>
    /// Can call itself, so a single call may pass through several stages before it returns.
    /// </summary>
    public void ChangeSDKState(SocialLoginState state)
    {
        Debug.Log("Change to "+state+" "+DateTime.Now);
        // This reads the state being left, so the result flag is cleared when moving out of
        // Failed.
        if (m_state == SocialLoginState.Failed)
        {
            AdapterLoginResult = false;
        }
        m_state = state;
        // Every entry restarts the timeout clock checked in Update.
        m_curLoginStateStartTime = Time.realtimeSinceStartup;
        if (state == SocialLoginState.LoginingToSDK)
        {
            Debug.Log("[socialLogin]Request Authroize");
            if (GameEnviroment.Instance.EnableGA)
            {
                GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("SocialLogin:Request Login");
            }
            
            // Removing before adding keeps a single subscription however often login is retried.
            CloudLoginManager.Instance.OnLoginStateChange -= OnLoginStageChanged;
            CloudLoginManager.Instance.OnLoginStateChange += OnLoginStageChanged;
            m_curLoginAdapter.Authorize(m_loginPlatform);
        }
        else if (state == SocialLoginState.LoginingToKii)
        {
            DB.SetInt(GameEnviroment.Instance.GetSDKName() + "LoginType", m_loginPlatform);
            DB.SetInt(GameEnviroment.Instance.GetSDKName() + "LoginState", 1);
            Debug.Log("[socialLogin]Logining to kii");
            // A cloud login that is neither finished nor unstarted is waited out instead of being
            // linked now.
            if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess &&
                CloudLoginManager.Instance.CurrLoginState != KiiLoginState.UnLogin)
            {
                Debug.Log("[social] CloudLoginState:" + CloudLoginManager.Instance.CurrLoginState + " CloudLoginFlow:" +
                          CloudLoginManager.Instance.CurrLoginFlow);
                m_needWaittingKii = true;
            }
            else if (CloudLoginManager.Instance.CurrentUser.Account != MyInfo.Id)
            {
                // A different cloud account means the social ID must be registered; a zero start
                // disables the timeout while the callback is awaited.
                m_curLoginStateStartTime = 0;
                CloudLoginManager.Instance.RegeisterToLoginWithSocial(MyInfo.Id, MyInfo.NickName,
                MyInfo.PlatformHeadUrl, delegate
                {
                    if (GameEnviroment.Instance.EnableGA)
                    {
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("SocialLogin:Logined");
                    }
                    if (!string.IsNullOrEmpty(MyInfo.PlatformHeadUrl))
                    {
                        // The head is stored and uploaded only when the cloud head URL lacks the
                        // checked substring; the download into MyHeadImg happens either way.
                        if (!CloudLoginManager.Instance.CurrentUser.HeadUrl.Contains("kii"))
                        {
                            DB.SetString("SocialHeadUrl", MyInfo.PlatformHeadUrl);
                            BaseApplication.BaseSingleton.StartCoroutine(CloudLoginManager.Instance.SaveHeadImg(
                                MyInfo.PlatformHeadUrl));
                        }
                        CloudLoginManager.Instance.DownLoadHead(MyInfo.PlatformHeadUrl, delegate(Texture2D img)
                        {
                            Debug.Log(MyInfo.PlatformHeadUrl);
                            CloudLoginManager.Instance.MyHeadImg = img;
                        });
                    }
                    CloudLoginManager.Instance.CurrentUser.DisplayName = MyInfo.NickName;
                    LocalUser.Current.DisplayName = MyInfo.NickName;
                    // Success runs its callbacks before AdapterLoginResult becomes true on the
                    // next line.
                    ChangeSDKState(SocialLoginState.Success);
                    AdapterLoginResult = true;
                    if (GameEnviroment.Instance.EnableTD)
                    {
                        if (GlobalVars.TDAccount != null)
                        {
                            // Errors in the account-naming calls are only logged and do not undo
                            // the login.
                            try
                            {
                                GlobalVars.TDAccount.SetAccountName(MyInfo.NickName);
                                GlobalVars.TDAccount.SetAccountType(AccountType.REGISTERED);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Login Suc Ex:" + e);
                            }
                        }
                    }
                }, delegate
                {
                    if (GameEnviroment.Instance.EnableGA)
                    {
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("SocialLogin:RegisterToKiiFailed");
                    }
                    ChangeSDKState(SocialLoginState.Failed);
                });
            }
            else
            {
                // The cloud account already matches the social ID, so names and head are updated
                // and Success is entered without registering.
                LocalUser.Current.DisplayName = MyInfo.NickName;
                CloudLoginManager.Instance.CurrentUser.DisplayName = MyInfo.NickName;
                if (!string.IsNullOrEmpty(MyInfo.PlatformHeadUrl))
                {
                    if (!CloudLoginManager.Instance.CurrentUser.HeadUrl.Contains("kii"))
                    {
                        DB.SetString("SocialHeadUrl", MyInfo.PlatformHeadUrl);
                        BaseApplication.BaseSingleton.StartCoroutine(CloudLoginManager.Instance.SaveHeadImg(
                            MyInfo.PlatformHeadUrl));
                    }
                    CloudLoginManager.Instance.DownLoadHead(MyInfo.PlatformHeadUrl, delegate(Texture2D img)
                    {
                        Debug.Log(MyInfo.PlatformHeadUrl);
                        CloudLoginManager.Instance.MyHeadImg = img;
                    });
                }
                ChangeSDKState(SocialLoginState.Success);
                AdapterLoginResult = true;
            }
        }
        else if (state == SocialLoginState.Failed)
        {
            Debug.Log("[socialLogin]failed!");
            m_curLoginAdapter.CancelAuthorize();
            // Login stores this callback only when it starts a new attempt, so timeouts and cloud
            // failures run the latest stored one.
            if (m_loginFailedFunc != null)
                m_loginFailedFunc();
        }
        else if (state == SocialLoginState.Success)
        {
            Debug.Log("[socialLogin]Login Suc");
            m_curLoginAdapter.SaveAuthorizeState();
            if (MapController.Instance != null)
            {
                MapController.Instance.RefreshMapStages();
                MapController.Instance.RefreshMyHead();
            }
            RankManager.Singleton.ClearCache();
            if (m_loginSucFunc != null)
                m_loginSucFunc();
            InGameNoticeManager.Instance.AddNotice("登录成功!", 2);
        }
        // The connect window is refreshed for every state except UnLogin; the login window is
        // refreshed only while visible, with the state this call received.
        if (m_state != SocialLoginState.UnLogin)
        {
            UISocialLoginConnect.RefreshLoginingState();
        }
        if (UIWindowManager.Singleton.GetUIWindow<UILogin>().Visible)
        {
            UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI(state);
        }
    }


    public void OnPause()
    {
        Debug.Log("Social Login Pause");
        m_pauseTime = Time.realtimeSinceStartup;
    }

    public void OnResume()
    {
        Debug.Log("[socialLogin]resume time delay " + (Time.realtimeSinceStartup - m_pauseTime));
        // Time spent paused is added to the stage start, so backgrounding the app does not trigger
        // the timeout. Example: stage starts at 10 s, paused 30 s, so the timeout fires at 80 s
        // instead of 50 s. A start of 0 (timeout switched off) stays 0.
        if (m_curLoginStateStartTime > 0)
            m_curLoginStateStartTime += Time.realtimeSinceStartup - m_pauseTime;
    }

    /// <summary>
    /// Login overwrites this on every call, so it affects only stages entered without Login.
    /// </summary>
    public void SetLoginPlatform(int platform)
    {
        m_loginPlatform = platform;
    }

    public void Login(Action sucFunc = null, Action failedFunc = null,int loginPlatform = -1)
    {
        // A non-negative argument wins; otherwise the saved platform is reused, -1 if none.
        if (loginPlatform > -1)
        {
            m_loginPlatform = loginPlatform;
        }
        else
        {
            m_loginPlatform = AdapterLoginType;
        }
        UIWindowManager.Singleton.CreateWindow<UISocialLoginConnect>();
        // Existing authorization jumps to Success without running or storing sucFunc.
        if (HasLogined())
        {
            m_state = SocialLoginState.Success;
            Debug.Log("[socialLogin] login success!");
            return;
        }
        Debug.Log("[socialLogin] login state = "+CurrentLoginState);
        // Any state but UnLogin or Failed, such as a running attempt, returns before the stored
        // callbacks are replaced.
        if (CurrentLoginState != SocialLoginState.UnLogin && CurrentLoginState != SocialLoginState.Failed)
            return;
        m_loginSucFunc = sucFunc;
        m_loginFailedFunc = failedFunc;
        ChangeSDKState(SocialLoginState.LoginingToSDK);
        
    }
    public void LogOutToLoginUI(Action callback = null)
    {
        UILoading.ShowLoading();
        // For this SDK every stored key is deleted, including the saved platform and login state.
        if (GameEnviroment.Instance.CheckIsSDK("wechat"))
        {
            DB.DeleteAll();
        }
        // Already on the login screen: the loading screen goes, the callback runs now and no scene
        // change is made.
        if (UIWindowManager.Singleton.IsVisible<UILogin>())
        {
            UILoading.HideLoading();
            if (callback != null)
                callback();
            return;
        }
        LoginState.Instance.ClosePopUpWindow(true);
        HudManager.Instance.HideAllItem(false);
        // Passed to Timer.AddDelayFunc with FtueManager.IsLoadingFinished; inside, the flow
        // becomes LoginScreen before both back-to-login steps run in order, and loading is hidden
        // and the callback run last.
        Timer.AddDelayFunc(FtueManager.IsLoadingFinished, delegate ()
        {
            if (FtueManager.Instance != null)
                FtueManager.Instance.LoadStageFtue(FtueType.Map);
            GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
            GlobalVars.BackToLoginUIStep1();
            GlobalVars.BackToLoginUIStep2();
            UIWindowManager.Singleton.GetUIWindow<UILogin>().ShowWindow();
            if (GlobalVars.UseMusic)
            {
                AudioController.PlayMusic("MapMusic");
            }
            UILoading.HideLoading();
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Deletes the saved platform keys, logs out of the cloud and clears local progress, then
    /// rebuilds local data, statistics and managers, resets the map to area 0 and starts a cloud
    /// auto-login.
    /// </summary>
    public void ResetAccountToNewUser()
    {
        DB.DeleteKey(GameEnviroment.Instance.GetSDKName() + "LoginType");
        DB.DeleteKey(GameEnviroment.Instance.GetSDKName() + "LoginState");
         m_curLoginAdapter.CancelAuthorize();
        CloudLoginManager.Instance.LogOut();
        CloudStore.Instance.ClearLocalProgress();
        // OnLoginSuccess treats a count of 1 as a new player and sends them to the comic.
        LocalUser.Current.StageAvailableCount = 1;
        Match3Application.Singleton.LoadLocalData();

        var statisticsDataStr = DB.GetString("GameStatistics");
        LocalUser.Current.InitStatisticsData(statisticsDataStr);
        LocalUser.Current.GameStatistics.Init();

        BaseManager.ReloadAll();
        if (MapController.Instance != null)
        {
            MapController.Instance.ChangeMapArea(0);
        }

        CloudLoginManager.Instance.AutoLogin();
        // UnLogin is set directly, so no UI refresh runs and Login may start a fresh attempt.
        m_state = SocialLoginState.UnLogin;
    }

    public void LogOut()
    {
        LogOutToLoginUI(null);
    }

    public void Update()
    {
        if (m_needWaittingKii)
        {
            // The stage check keeps a late cloud success from overriding a stage entered since the
            // wait began.
            if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess&&m_state == SocialLoginState.LoginingToKii)
            {
                m_needWaittingKii = false;
                ChangeSDKState(SocialLoginState.LoginingToKii);
            }
        }
        if ((m_state == SocialLoginState.LoginingToSDK || m_state == SocialLoginState.LoginingToKii)
            )
        {
            // Example: a stage entered at 100 s fails on the first Update after 140 s; a start of
            // 0 never times out.
            if (m_curLoginStateStartTime > 0 && Time.realtimeSinceStartup - m_curLoginStateStartTime > 40)
            {
                if (GameEnviroment.Instance.EnableGA)
                {
                    GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("SocialLogin:Time out");
                }
                Debug.Log("[socialLogin]time out!");
                ChangeSDKState(SocialLoginState.Failed);
            }
        }
    }

    /// <summary>
    /// Shows loading; after a delay of 1 through Timer.AddDelayFunc, it uploads user data and
    /// leaves the login window for either the comic or the map.
    /// </summary>
    public void OnLoginSuccess()
    {
        UILoading.ShowLoading();
        Timer.AddDelayFunc(1, delegate
        {
            GlobalVars.InvokeStarterStep(StarterStep.ClickPlayBtn);
            CloudLoginManager.Instance.UploadUserData();
            UILogin login = UIWindowManager.Singleton.GetUIWindow<UILogin>();
            if (LocalUser.Current.StageAvailableCount == 1)
            {
                UIWindowManager.Singleton.DestroyWindow(login);
                LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIComic>());
                AudioController.StopMusic();
                login.HideWindow(true);
            }
            else
            {
                // The loading step runs only when no map controller exists yet, before the map
                // entry steps that follow.
                if (MapController.Instance == null)
                    Match3Application.Singleton.EnterLoading();
                GlobalVars.CurAppFlow = TAppFlow.Map;
                Initor.CheckMapInit();
                GlobalVars.EnterToMapStep1();
                GlobalVars.EnterToMapStep2();
                login.HideWindow(true);
                UIWindowManager.Singleton.DestroyWindow(login);
                MapController.Instance.StartMapFtue();
            }
            UILoading.HideLoading();
        });
    }

    public void RefreshLoginBtn(GameObject obj)
    {
        UISprite LoginBg = UIToolkits.FindComponent<UISprite>(obj.transform, "Background");
        UILabel TextLabel = UIToolkits.FindComponent<UILabel>(obj.transform, "SocialText");
        UISprite Icon = UIToolkits.FindComponent<UISprite>(obj.transform, "Icon");
    }
}
