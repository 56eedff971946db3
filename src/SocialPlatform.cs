/*
 * Runs an abstract social-network login as a state machine held in CurLoginState, which Update
 * polls every frame. LoginToSocial moves from UnLogin or LoginingToSocialFailed to
 * LoginingToSocial and calls the subclass Login. Its callback sets LoginingToSocialSuc, and Update
 * then calls GetSocialDataFromKii. For a manual login, that method waits for the cloud login,
 * registers there with Me and HeadUrl, imports data and ends at EndLogin. Logout records a reason
 * and eventually sets LogOut, which Update handles by clearing the stored token and head display
 * and returning to UnLogin. Two coroutines download text and head images, and the images are
 * cached per user id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public abstract class SocialPlatform
{
    /// <summary>
    /// Reason given to the last Logout call. LogOutWithUpload makes the LogOut setter show a wait
    /// dialog and makes Update quit the application after the cloud logout. After any other reason,
    /// Update resets this to None once it has logged out.
    /// </summary>
    private SocialLogOutState m_logoutState = SocialLogOutState.None;

    public string APIUrl = string.Empty;
    /// <summary>
    /// The download coroutines call this at most once and then clear it. AutoLoginToSocial sets it
    /// to mark the login failed, and a finished login sets it back to null.
    /// </summary>
    public Action OnError; //请求出现任何异常时候的回调（本SDK内部使用）
    /// <summary>
    /// Per user id, the head widgets that receive that user's downloaded texture in
    /// GetImageDataFromPlatform and are hidden by HideHead. NeedRequestHead checks only whether a
    /// key is present.
    /// </summary>
    private Dictionary<string, List<SocialHeadTexture>> m_headMap = new Dictionary<string, List<SocialHeadTexture>>();
    /// <summary>
    /// Texture cache keyed by user id. The first download for an id is kept, and later downloads
    /// never replace it.
    /// </summary>
    private Dictionary<string, Texture2D> m_headTextureMap = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Makes Init load the token and run DoInit only on the first call.
    /// </summary>
    private bool m_isinit = false;
    /// <summary>
    /// Sent with Me.Id and Me.Name when registering with the cloud in LoginToKiiWithSocialData.
    /// </summary>
    public string HeadUrl;


    // 好友信息,包含：姓名，ID，头像链接，是否玩过游戏
    public List<SocialUser> FriendsOutsideGameList = null;


    protected SocialPlatform()
    {
    }

    public bool IsLoginSuc()
    {
        // Only EndLogin counts as logged in, so LoginingToSocialSuc or GettingSocialData still
        // return false.
        return CurLoginState == SocialLoginingState.EndLogin;
    }

    public Texture2D MyHead { get; set; }
    public SocialMe Me { get; set; }
    /// <summary>
    /// Set when LoginingToSocial is entered. Update compares Timer.GetSysTimeSinceStartUp against
    /// it with ConnectTimeOut as the limit.
    /// </summary>
    public float m_curStateStartTime;
    public readonly float ConnectTimeOut = 60;
    private SocialLoginingState m_curSocialState;
    public SocialLoginingState CurLoginState
    {
        get { return m_curSocialState; }
        // Stores the state first, then reacts to LogOut only by showing a 30-second wait dialog.
        // That happens when the cloud is not logged in, no popup is open and the logout asked for
        // an upload. The actual token and UI cleanup for LogOut happens in the next Update.
        set
        {
            m_curSocialState = value;
            //强制退出facebook账号
            if (CurLoginState == SocialLoginingState.LogOut)
            {
                if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess &&
                    BaseApplication.BaseSingleton.mCurGameState.GetPopUpWindow() == null)
                {
                    if (m_logoutState == SocialLogOutState.LogOutWithUpload)
                    {
                        UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(
                            30f, Localization.Get("FacebookLogingout"), null, null);
                        UIWindowManager.Singleton.GetUIWindow<UIWait>().SetCancelDisplayTime(0);
                    }
                }
            }
        }
    }

    public LoginType CurLoginType { get; set; }

    public string Token { get; set; }

    //插件请求来的userId
    public virtual string GetSocialUserId()
    {
        return string.Empty;
    }

    /// <summary>
    /// Loads the saved token before DoInit so subclass setup can already see it.
    /// </summary>
    public void Init()
    {
        if (!m_isinit)
        {
            m_isinit = true;
            Token = DB.GetString("SocialToken");
            DoInit();
        }
    }

    protected virtual void DoInit()
    {
    }

    public bool NeedRequestHead(string userid)
    {
        return !m_headMap.ContainsKey(userid);
    }

    /// <summary>
    /// Returns null until an image for this id has been downloaded and cached.
    /// </summary>
    public Texture2D GetHead(string userid)
    {
        if (m_headTextureMap.ContainsKey(userid))
        {
            return m_headTextureMap[userid];
        }
        return null;
    }

    /// <summary>
    /// The base version only installs an OnError handler that turns any request failure into
    /// LoginingToSocialFailed.
    /// </summary>
    public virtual void AutoLoginToSocial()
    {
        OnError = () =>
        {
            CurLoginState = SocialLoginingState.LoginingToSocialFailed;
        };
    }
    //通过SDK获取Social游戏数据
    public virtual void GetFriendsOutsideGameData(Action<List<SocialUser>> getFriendsCallback)
    {
    }

    /// <summary>
    /// Acts only from UnLogin or LoginingToSocialFailed, so calls made while a login is running are
    /// ignored. If GlobalVars.ShutDownSocialConnecting is set when Login reports back, the state
    /// stays LoginingToSocial until Update's timeout marks it failed. Exceptions are logged and not
    /// rethrown.
    /// </summary>
    public virtual void LoginToSocial(Action callback = null)
    {
        try
        {
            if (CurLoginState == SocialLoginingState.UnLogin || CurLoginState == SocialLoginingState.LoginingToSocialFailed)
            {
                CurLoginType = LoginType.Manual;

                CurLoginState = SocialLoginingState.LoginingToSocial;
                m_curStateStartTime = Timer.GetSysTimeSinceStartUp();
                Login(() =>
                {
                    if (GlobalVars.ShutDownSocialConnecting) return;
                    CurLoginState = SocialLoginingState.LoginingToSocialSuc;
                    if (callback != null)
                        callback();
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// 在插件获得玩家基本的账户信息后，导入玩家在游戏里的的金币数、星星数、升级次数等，
    /// 并进入关卡场景
    /// </summary>
    public virtual void GetSocialDataFromKii()
    {
        try
        {
            // Leaving LoginingToSocialSuc here also stops Update from calling this method again on
            // the next frame.
            CurLoginState = SocialLoginingState.GettingSocialData;
            /*
             * ***************************
             * 前提：需要玩家手动操作首次登录
             * ***************************
             */

            if (CurLoginType == LoginType.Manual)
            {
                // A manual login needs the cloud login first. The flag makes Update call
                // LoginToKiiWithSocialData once the cloud reports LoginSuccess, while the state
                // stays GettingSocialData.
                if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess)
                {
                    m_isWaittingKiiLogin = true;
                    return;
                }
                LoginToKiiWithSocialData();
            }
            else
            {
                // An auto login only imports the social data and then finishes at EndLogin.
                CloudSocialLoginManager.ImportSocialDatas(() =>
                {
                    CurLoginState = SocialLoginingState.EndLogin;
                    OnError = null;//防止异常后多次调用崩溃
                    UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI(SocialLoginState.UnLogin);
                });
            }

        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }


    //获得Social Data 及社交关系链 之后，使用获得的ID 和他的名字与Token登录Kii，自动注册
    private void LoginToKiiWithSocialData()
    {
        // Needs Me to be filled before this runs. After cloud registration and the data import,
        // the cloud login state decides between EndLogin and LoginingToSocialFailed. Either way
        // the login UI is refreshed. Each callback stops early when ShutDownSocialConnecting is
        // set.
        CloudLoginManager.Instance.RegeisterToLoginWithSocial(Me.Id, Me.Name, HeadUrl, () =>
                               {
                                   if (GlobalVars.ShutDownSocialConnecting) return;
                                   CloudSocialLoginManager.ImportSocialDatas(() =>
                                   {
                                       if (GlobalVars.ShutDownSocialConnecting) return;

                                       if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
                                       {
                                           /* 绑定社交账号成功后，获得对应的奖励 */
                                           if (GlobalVars.GiveFacebookGold > 0)
                                           {
                                               // The amount is copied before the global is zeroed
                                               // so analytics report what was granted. For example,
                                               // 100 pending gold adds 100 coins, stores 0 and logs
                                               // 100. Saving the 0 prevents a second grant on a
                                               // later bind.
                                               int rewardGold = GlobalVars.GiveFacebookGold;
                                               PaymentManager.GetInstance().AddCoins(GlobalVars.GiveFacebookGold, true);
                                               GlobalVars.GiveFacebookGold = 0;
                                               DB.SetInt("GiveFacebookGold", GlobalVars.GiveFacebookGold);

                                               if (GameEnviroment.Instance.EnableGA)
                                               {
                                                   GameAnalyticsSDK.Wrapper.GA_Wrapper.AddResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", rewardGold, "Func", "BindToFacebook");
                                                   GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("GetFreeCoins:Connect To Facebook", rewardGold);
                                               }

                                               if (GameEnviroment.Instance.EnableTD)
                                               {
                                                   TDGAVirtualCurrency.OnReward(100, "Connect To Facebook Reward");
                                               }
                                           }
                                           CurLoginState = SocialLoginingState.EndLogin;
                                           OnError = null;//防止异常后多次调用崩溃
                                       }
                                       else
                                       {
                                           CurLoginState = SocialLoginingState.LoginingToSocialFailed;
                                       }

                                       UIWindowManager.Singleton.GetUIWindow<UILogin>().RefreshLoginUI(SocialLoginState.UnLogin);
                                   });
                               }, null);
    }



    /// <summary>
    /// Set by GetSocialDataFromKii while the cloud login is pending, and cleared by Update before
    /// it calls LoginToKiiWithSocialData, so that call happens once.
    /// </summary>
    private bool m_isWaittingKiiLogin = false;
    public bool HasSocialToken()
    {
        // An expiring token only starts a logout here: a message box whose close sets LogOut.
        // Token is cleared later in Update, so this call can still return true.
        if (IsTokenTimeOut()) Logout(SocialLogOutState.LogOutForTokenTimeOut);//如果检测到token过期登录
        return !string.IsNullOrEmpty(Token);
    }

    /* 社交账号执行判断的，非游戏账号 */
    public bool IsTokenTimeOut()
    {
        // A missing or empty expiry never counts as timed out. The stored value is DateTime ticks
        // written by SetToken.
        long timevalue = 0;
        if (DB.HasKey("SocialTokenTimeOutDate"))
        {
            string dt = DB.GetString("SocialTokenTimeOutDate");
            if (string.IsNullOrEmpty(dt))
                return false;
            timevalue = Convert.ToInt64(DB.GetString("SocialTokenTimeOutDate"));
        }
        else
            return false;

        DateTime timeoutDate = new DateTime(timevalue);
        TimeSpan ts = timeoutDate - DateTime.Now;
        // Less than one whole day left, including an already past expiry, counts as expired. For
        // example, 30 hours left gives Days 1 and false, and 20 hours left gives Days 0 and true.
        if (ts.Days < 1)
        {
            return true;
        }
        return false;
    }

    public void SetToken(string token)
    {
        DB.SetString("SocialToken", token);
        // The expiry is saved as ticks so IsTokenTimeOut can rebuild it with new DateTime(ticks).
        DB.SetString("SocialTokenTimeOutDate", DateTime.Now.AddDays(45).Ticks.ToString());//token 生存周期为45天
        Token = token;
    }

    public virtual void Login(Action callback)
    {
    }

    /// <summary>
    /// Checks in this order each frame: the connect timeout, the pending cloud login, the hand-off
    /// after social login success, and the logout cleanup. Exceptions are logged so one bad frame
    /// does not stop later frames.
    /// </summary>
    public virtual void Update()
    {
        try
        {
            /* 连接Social Plugin 超时 */
            if (CurLoginState == SocialLoginingState.LoginingToSocial)
            {
                // For example, a login started at 10 fails at 70.5, because 60.5 is greater than
                // 60.
                if (Timer.GetSysTimeSinceStartUp() - m_curStateStartTime > ConnectTimeOut)
                {
                    CurLoginState = SocialLoginingState.LoginingToSocialFailed;
                    if (GameEnviroment.Instance.EnableGA)
                        GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("Social:Login Faceboook TimeOut");
                }
            }

            /* 登录Kii */
            if (CurLoginState == SocialLoginingState.GettingSocialData && m_isWaittingKiiLogin == true)
            {
                if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
                {
                    m_isWaittingKiiLogin = false;
                    LoginToKiiWithSocialData();
                }
            }
            /* 查看Facebook Plugin 登录状态,异常检测 */
            if (CurLoginState == SocialLoginingState.LoginingToSocialSuc)
            {
                // An auto login stays in LoginingToSocialSuc until the cloud login succeeds. A
                // manual one moves on at once, and GetSocialDataFromKii waits for the cloud
                // itself.
                if (CurLoginType == LoginType.Auto)
                {
                    if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
                    {
                        GetSocialDataFromKii();
                    }
                }
                else
                {
                    GetSocialDataFromKii();
                }
            }

            // Clears the token in memory and in DB, hides heads and resets to Manual and UnLogin.
            // Setting UnLogin through the setter triggers none of its LogOut handling.
            if (CurLoginState == SocialLoginingState.LogOut)
            {
                BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
                Token = string.Empty;

                DB.SetString("SocialToken", string.Empty);
                DB.SetString("SocialTokenTimeOutDate", string.Empty);
                HideHead();
                CurLoginType = LoginType.Manual;
                CurLoginState = SocialLoginingState.UnLogin;
                MyHead = null;
                // After an upload logout with the cloud logged in, this logs out of the cloud,
                // clears local progress and quits the application. Any other logout reason resets
                // the reason and logs out of the cloud.
                if (m_logoutState == SocialLogOutState.LogOutWithUpload)
                {
                    if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
                    {
                        Debug.Log("[social] logout social success!");
                        /* 退出Facebook UI 强制推出游戏 */
                        CloudLoginManager.Instance.LogOut();
                        CloudStore.Instance.ClearLocalProgress();
                        Application.Quit();
                    }
                }
                else
                {
                    m_logoutState = SocialLogOutState.None;
                    CloudLoginManager.Instance.LogOut();
                    Debug.Log("[social] logout social success!");
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    /// <summary>
    /// The reason is recorded even when nothing else happens. Account error, user cancel and token
    /// timeout show a message and set LogOut when it closes. LogOutForSocialManager does nothing
    /// more. Other reasons need the cloud login: with pending user info, LogOut waits for the
    /// upload; otherwise it is set at once. Without the cloud login only a network message is shown
    /// and the state is unchanged.
    /// </summary>
    public virtual void Logout(SocialLogOutState logoutState)
    {
        m_logoutState = logoutState;
        if (logoutState == SocialLogOutState.LogOutForAccountError)
        {
            UIMessageBox.Show(Localization.Get("ErrorDataRepair"), false, () =>
            {
                CurLoginState = SocialLoginingState.LogOut;

            },
            "UIMessageTitle");
        }
        else if(logoutState == SocialLogOutState.LogOutByUserCancel)
        {
            UIMessageBox.Show(Localization.Get("FacebookLoginCancel"), false, () =>
            {
                CurLoginState = SocialLoginingState.LogOut;

            },
            "UIMessageTitle");
        }
        else if(logoutState == SocialLogOutState.LogOutForTokenTimeOut)
        {
            UIMessageBox.Show(Localization.Get("TokenHasTimeOut"), false, () =>
            {
                CurLoginState = SocialLoginingState.LogOut;

            },
            "UIMessageTitle");
        }
        else if (logoutState == SocialLogOutState.LogOutForSocialManager)
        {
            //nothing to do...
        }
        else
        {
            //在KiiCloud已经
            if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
            {
                if (GlobalVars.NeedSaveUserInfo > 0)
                {
                    UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(
                       30f, Localization.Get("WaitUploadProgress"), null, null);

                    // LogOut is set only in the upload success callback, which also closes the
                    // wait dialog.
                    CloudLoginManager.Instance.UploadUserData(() =>
                    {
                        CurLoginState = SocialLoginingState.LogOut;
                        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
                    }, null);
                    UIWindowManager.Singleton.GetUIWindow<UIWait>().SetCancelDisplayTime(0);
                }
                else
                {
                    CurLoginState = SocialLoginingState.LogOut;
                    LoginState.Instance.ClosePopUpWindow(true, false);
                }
            }
            else
            {
                UIMessageBox.Show(Localization.Get("FbLogOutBadNetWrok"), false, null, "UIMessageTitle");
            }
        }
    }

    /// <summary>
    /// 获得文本数据，如Json，Xml等
    /// </summary>
    public IEnumerator GetStringDataFromPlatform(string url, Action<string> callback)
    {
        // Unity coroutine that yields until the request finishes. The callback receives the text
        // only on success. A request error or an exception from the callback fires OnError once
        // and clears it.
        WWW www = null;
        try
        {
            www = new WWW(url);
        }
        catch
        {
            if (OnError != null)
            {
                OnError();
                OnError = null;
            }
        }
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("[social] " + www.error);
            if (OnError != null)
            {
                OnError();
                OnError = null;
            }
            yield break;
        }

        try
        {
            callback(www.text);
        }
        catch
        {
            if (OnError != null)
            {
                OnError();
                OnError = null;
            }
        }
    }

    /// <summary>
    /// 获取图片数据
    /// </summary>
    public IEnumerator GetImageDataFromPlatform(string id, string url, Action<string, Texture2D> callback)
    {
        // Unity coroutine. On success, it passes the texture to every head widget waiting on this
        // id and caches it. The callback always runs, getting the texture or null on error, and
        // exceptions it throws are logged.
        WWW www = null;
        try
        {
            www = new WWW(url);
        }
        catch
        {
        }
        yield return www;
        if (www.error != null)
        {
            Debug.LogError("[social] " + www.error);
        }
        else
        {
            // With an empty id the texture is neither cached nor passed to widgets, but the
            // callback still receives it.
            if (!string.IsNullOrEmpty(id))
            {
                if (m_headMap.ContainsKey(id))
                {
                    var headList = m_headMap[id];
                    foreach (var head in headList)
                    {
                        head.EndLoadingHead(www.texture);
                    }
                }
                if (!m_headTextureMap.ContainsKey(id))
                {
                    m_headTextureMap.Add(id, www.texture);
                }
            }
            else
            {
                Debug.LogError("[social] id is null");
            }
        }

        try
        {
            if (callback != null)
            {
                callback(id, www.error == null ? www.texture : null);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[social] " + e);
        }
    }


    /// <summary>
    /// Hides every registered head widget for every user. Update calls it during the logout
    /// cleanup.
    /// </summary>
    public void HideHead()
    {
        foreach (var headList in m_headMap.Values)
        {
            foreach (var head in headList)
            {
                head.HideImg();
            }
        }
    }
}

public class SocialUser
{
    public string Name { get; set; }

    public string Id { get; set; }

    public string ImgUrl { get; set; }
}

public class SocialMe
{

    public string Id { get; set; }

    public string Name { get; set; }

    public string Email { get; set; }

    public string Gender { get; set; }

    public string Locale { get; set; }

    public string HeadUrl { get; set; }
}
