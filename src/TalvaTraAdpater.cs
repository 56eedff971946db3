/*
 * Adapts the TalvaTra or WeChat SDK to the SocialLoginAdapter interface. Each call picks the
 * WeChat binding when CheckIsSDK("wechat") is true, and the TalvaTra binding otherwise. The SDK
 * user id is kept in memory and saved in DB under "TalvaTraId" by SaveAuthorizeState, and
 * CancelAuthorize clears it. OnLoginSuccess stores the id, fills user data in SocialLoginManager,
 * and moves it to LoginingToKii unless it is already in Success.
 */
using UnityEngine;

//中乐社交账号适配器，将中乐SDK适配成标准化的接口
public class TalvaTraAdpater : SocialLoginAdapter
{
    private static TalvaTraAdpater _instance;
    private string m_sdkUserId;

    /// <summary>
    /// Only the first instance registers itself and loads the saved id. Later instances keep a null
    /// id.
    /// </summary>
    public TalvaTraAdpater()
    {
        if (_instance == null)
        {
            _instance = this;
            //初始化
            m_sdkUserId = DB.GetString("TalvaTraId");
            Debug.Log("[Talvatra] TalvaTraId = " + m_sdkUserId);
        }
    }

    /// <summary>
    /// The new modifier hides the base GetInstance. This version creates the adapter on first use.
    /// </summary>
    public static new TalvaTraAdpater GetInstance()
    {
        if (_instance == null)
        {
            _instance = new TalvaTraAdpater();
        }
        return _instance;
    }

    /// <summary>
    /// 授权
    /// </summary>
    public override void Authorize(int logintype = 0)
    {
        // WeChat builds authorize through the WeChat binding, all others through the TalvaTra
        // binding.
        if (!GameEnviroment.Instance.CheckIsSDK("wechat"))
        {
            MBSingleton<TalvaTraBinding>.Instance.Login(logintype);
        }
        else
        {
            MBSingleton<WeChatBinding>.Instance.Login(logintype);
        }
    }

    /// <summary>
    /// 取消授权/注销
    /// </summary>
    public override void CancelAuthorize()
    {
        m_sdkUserId = string.Empty;
        DB.SetString("TalvaTraId", m_sdkUserId);
        if (GameEnviroment.Instance.CheckIsSDK("wechat"))
        {
            MBSingleton<WeChatBinding>.Instance.LoginOut();
        }
        else
        {
            MBSingleton<TalvaTraBinding>.Instance.LogOut();
        }
    }

    //授权失败事件
    public void OnLoginFailed()
    {
    }

    //授权成功事件
    public void OnLoginSuccess(string[] data)
    {
        Debug.Log("[Talvatra]" + data);
        //注意，debug信息不能加入过多  ，否则乱码 
        //data[0] > uidName 用于显示的用户名
        //data[1] > password 为空的拼的key
        //data[2] > headurl 头像地址
        m_sdkUserId = data[0];

        // Expects at least three entries: data[1], the id from data[0] and the head url from
        // data[2].
        SocialLoginManager.Instance.FillUserData(data[1], m_sdkUserId, data[2], null);
        //不是登录成功的时候才触发
        if (SocialLoginManager.Instance.CurrentLoginState != SocialLoginState.Success)
        {
            SocialLoginManager.Instance.ChangeSDKState(SocialLoginState.LoginingToKii);
        }
        else
        {
            InGameNoticeManager.Instance.AddNotice("登录成功!", 2);
        }
        if (GameEnviroment.Instance.EnableGA) GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("SocialLogin:Authorized");
    }

    /// <summary>
    /// 用于Kii的登录ID
    /// </summary>
    public override string GetSocialLoginID()
    {
        // Under WeChat the stored id is ignored and the id comes from the binding, or is empty if
        // there is no binding.
        if (!GameEnviroment.Instance.CheckIsSDK("wechat"))
        {
            return m_sdkUserId;
        }
        else
        {
            if (MBSingleton<WeChatBinding>.Instance == null)
            {
                return string.Empty;
            }
            return MBSingleton<WeChatBinding>.Instance.GetSocialId();
        }
    }

    /// <summary>
    /// 判断授权是否有效
    /// </summary>
    public override bool IsAuthorizedValid()
    {
        // Under TalvaTra, the authorization counts as valid whenever an id is held. Under WeChat
        // it follows the binding's login state.
        if (!GameEnviroment.Instance.CheckIsSDK("wechat"))
        {
            return !string.IsNullOrEmpty(m_sdkUserId);
        }
        else
        {
            if (MBSingleton<WeChatBinding>.Instance == null)
            {
                return false;
            }
            return MBSingleton<WeChatBinding>.Instance.IsLogin();
        }
    }


    /// <summary>
    /// 刷新头像链接
    /// </summary>
    public override void RefreshHead()
    {
    }

    /// <summary>
    /// 保存授权状态
    /// </summary>
    public override void SaveAuthorizeState()
    {
        Debug.Log("[Talvatra] save TalvaTraId = " + m_sdkUserId);
        DB.SetString("TalvaTraId", m_sdkUserId);
    }
}
