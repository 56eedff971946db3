using UnityEngine;

/// <summary>
/// Login screen: signs in with QQ or WeChat through SocialLoginManager.
/// </summary>
public class UILogin : UIWindow
{
    UIButton m_qqBtn;
    UIButton m_wechatBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        m_qqBtn = GetChildComponent<UIButton>("QQBtn");
        m_wechatBtn = GetChildComponent<UIButton>("WechatBtn");
        AddChildComponentMouseClick("QQBtn", () => Login(SocialOperator.QQ));
        AddChildComponentMouseClick("WechatBtn", () => Login(SocialOperator.WeChat));
    }

    /// <summary>
    /// An already authorized player is only marked signed in by Login, so goes on as when the SDK
    /// answers for an authorized account on this screen.
    /// </summary>
    void Login(SocialOperator platform)
    {
        SocialLoginManager.Instance.Login(null, null, (int)platform);
        if (SocialLoginManager.Instance.HasLogined())
            SocialLoginManager.Instance.OnLoginSuccess();
    }

    public override void OnShow()
    {
        base.OnShow();
        RefreshLoginUI(SocialLoginManager.Instance.CurrentLoginState);
    }

    /// <summary>
    /// The sign-in buttons take no taps while a sign-in is running.
    /// </summary>
    public void RefreshLoginUI(SocialLoginState state)
    {
        bool idle = state != SocialLoginState.LoginingToSDK && state != SocialLoginState.LoginingToKii;
        m_qqBtn.isEnabled = idle;
        m_wechatBtn.isEnabled = idle;
    }
}
