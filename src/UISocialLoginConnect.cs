/*
 * Runs a popup that shows how a social login is going. Each refresh reads the login type and state
 * from SocialLoginManager, then sets the title, loading icon, spinner, buttons and message text to
 * match. OnCreate stores the instance in a static field, which lets the static
 * RefreshLoginingState reach it. That method pops the window up if it is hidden, which runs OnShow
 * and so RefreshState, or refreshes it in place if it is already visible. While the state is
 * Success, OnUpdate keeps retrying the user's head image. The OK button closes the popup and, if
 * the adapter reported a login result, completes the login.
 */
using UnityEngine;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;



public class UISocialLoginConnect : UIWindow
{
    /// <summary>
    /// Set in OnCreate, so RefreshLoginingState does nothing until this window has been created.
    /// </summary>
    private static UISocialLoginConnect m_this;
    private UISprite m_Fbstate;
    UIButton m_okbtn;
    UIButton m_cancelBtn;
    UILabel m_loadingTxt;
    private SocialHeadTexture m_socialHead;
    private UITweener m_tweenLoadingIcon;
    FramedSprite m_loadingImg;
    /// <summary>
    /// Startup time of the last head image retry; because it starts at 0, the first Success update
    /// retries at once if more than half a second has passed since startup.
    /// </summary>
    float m_updatetime = 0;

    public override void OnCreate()
    {
        m_this = this;
        base.OnCreate();

        m_loadingImg = GetChildComponent<FramedSprite>("LoadingImg");
        m_okbtn = GetChildComponent<UIButton>("OKBtn");
        m_loadingTxt = GetChildComponent<UILabel>("IntroduceLabel");
        m_cancelBtn = GetChildComponent<UIButton>("CancelBtn");
        m_socialHead = GetChildComponent<SocialHeadTexture>("SocialHead");

        m_socialHead.gameObject.SetActive(false);

        AddChildComponentMouseClick("OKBtn", () =>
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);

            // The popup is closed first; OnLoginSuccess then runs only when the adapter's login
            // result is true, otherwise OK just dismisses.
            if (SocialLoginManager.Instance.AdapterLoginResult)
            {
                SocialLoginManager.Instance.OnLoginSuccess();
            }
        });
    }

    public static void RefreshLoginingState()
    {
        if (m_this == null) { return; }

        // Popping the window up runs OnShow, which calls RefreshState itself, so only an already
        // visible window needs a direct refresh.
        if (!m_this.Visible)
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(m_this);
        }
        else
        {
            m_this.RefreshState();
        }
    }

    private void RefreshState()
    {
        int iLoginType = SocialLoginManager.Instance.AdapterLoginingType;
        // Both icons are hidden first so that only the one for the current type ends up shown.
        GetChildComponent<UITweener>("SocialLoadingQQ").gameObject.SetActive(false);
        GetChildComponent<UITweener>("SocialLoadingWechat").gameObject.SetActive(false);
        if (iLoginType == (int)SocialOperator.QQ)
        {
            m_tweenLoadingIcon = GetChildComponent<UITweener>("SocialLoadingQQ");
            m_tweenLoadingIcon.gameObject.SetActive(true);
            GetChildComponent<UILabel>("Title").text = "登录QQ";
        }
        else if (iLoginType == (int)SocialOperator.WeChat)
        {
            m_tweenLoadingIcon = GetChildComponent<UITweener>("SocialLoadingWechat");
            m_tweenLoadingIcon.gameObject.SetActive(true);
            GetChildComponent<UILabel>("Title").text = "登录微信";
        }
        else
        {
            // Any other type reuses the QQ tween without activating it, so the PlayForward and
            // ResetToBeginning calls below always have a target.
            m_tweenLoadingIcon = GetChildComponent<UITweener>("SocialLoadingQQ");
        }

        Debug.Log("[social] loginType = " + iLoginType);
        if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.Success)
        {
            m_loadingImg.gameObject.SetActive(false);
            m_cancelBtn.gameObject.SetActive(false);
            m_okbtn.gameObject.SetActive(true);
            m_socialHead.gameObject.SetActive(true); 
            m_socialHead.TryDisplayHead(CloudLoginManager.Instance.GetUserHeadStr(null));
            Debug.Log("url = " + CloudLoginManager.Instance.GetUserHeadStr(null));
            m_tweenLoadingIcon.PlayForward();

            // The login type's integer is appended to the localization key, giving each type its
            // own text, and the user's display name fills the format slot.
            m_loadingTxt.text = string.Format(Localization.Get("LoginSuccess" + iLoginType), LocalUser.Current.GetDisplayName());
        }
        else
        {
            m_tweenLoadingIcon.ResetToBeginning();
            m_socialHead.gameObject.SetActive(false);
        }

        if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.Failed)
        {
            m_loadingImg.gameObject.SetActive(false);
            m_okbtn.gameObject.SetActive(true);
            m_cancelBtn.gameObject.SetActive(false);
            m_loadingTxt.text = Localization.Get("WaitConnectSocialFaile" + iLoginType);
            // Setting the state back to UnLogin after showing the message means a later refresh no
            // longer sees Failed.
            SocialLoginManager.Instance.ChangeSDKState(SocialLoginState.UnLogin);
        }
        else if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.LoginingToKii)
        {
            m_okbtn.gameObject.SetActive(false);
            m_loadingImg.gameObject.SetActive(true);
            m_loadingTxt.text = Localization.Get("WaitDownloadSocialData" + iLoginType);


        }
        else if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.LoginingToSDK)
        {
            m_okbtn.gameObject.SetActive(false);
            m_cancelBtn.gameObject.SetActive(false);
            m_loadingImg.gameObject.SetActive(true);
            m_loadingTxt.text = Localization.Get("WaitConnectSocial" + iLoginType);

        }
    }

    public override void OnShow()
    {
        base.OnShow();
        m_cancelBtn.gameObject.SetActive(false);
        GlobalVars.ShutDownSocialConnecting = false;

        RefreshState();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (SocialLoginManager.Instance.CurrentLoginState == SocialLoginState.Success)
        {
            // Limits head display retries to one per half second while the state stays Success.
            if (Timer.GetSysTimeSinceStartUp() - m_updatetime > 0.5f)
            {
                m_socialHead.gameObject.SetActive(true);
                m_socialHead.TryDisplayHead(CloudLoginManager.Instance.GetUserHeadStr(null));
                m_updatetime = Timer.GetSysTimeSinceStartUp();
            }
        }
    }
}
