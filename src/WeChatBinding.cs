/*
 * Links the game to the Msdk platform for QQ, WeChat and guest login, and to an Android activity
 * class for payment and ads. InitPayment runs InitSDK, which attaches MsdkEvent handlers for
 * login, wake-up and crash reports before initialising Msdk. A login result becomes a
 * three-element command array of open id, nickname and picture URL for TalvaTraAdpater. Those
 * values come from the Msdk result or, when DllHelper.IsIosHAMap is set, are fetched over HTTP
 * from QQ or WeChat. Payment outcomes come back as string codes to PaymentResultCallback and go on
 * to PaymentManager.
 */
using BestHTTP;
using Msdk;
using System.Text;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;

public class WeChatBinding : MBSingleton<WeChatBinding>, PayImplement
{
    /// <summary>
    /// Set by Login to the requested platform. The LoginEvent handler reads it to pick which tokens
    /// to read, so the handler depends on Login having run first.
    /// </summary>
    Msdk.ePlatform loginPlatform;
    bool loginStateMaybeChange = true;
    private bool isShowDiffAcount;
    /// <summary>
    /// Set to true by every wake-up notification and not cleared in this class.
    /// </summary>
    private bool isStartByWakeUp;


    /// <summary>
    /// Returned by GetInitState and not changed in this class; InitSDK reports readiness through
    /// PaymentManager.InitPaymentSDKResult instead.
    /// </summary>
    private PayImplementState m_paymentInitState = PayImplementState.NotInitCode;

    private string m_appid = string.Empty;

    private string m_apptype = string.Empty;

	private int m_logintype = 0;

	/// <summary>
	/// These session fields and m_logintype are sent with each PayGoods call in Purchase. This
	/// class itself leaves them at their empty initial values and 0.
	/// </summary>
	private string m_openid = string.Empty;
	private string m_openKey = string.Empty;
	private string m_sessionType = string.Empty;
	private string m_sessionId = string.Empty;
	private string m_pf = string.Empty;
	private string m_pfKey = string.Empty;

	private WechatAd m_adpars;
	
	private string m_currentPayingId;

    public WeChatBinding()
    {
        
    }

    /// <summary>
    /// Returns early when Msdk already has a login record with flag 0, the same test IsLogin uses.
    /// Type 1 selects QQ, 2 WeChat and any other value guest. The choice is stored in loginPlatform
    /// for the LoginEvent handler.
    /// </summary>
    public void Login(int type)
    {
        if (Msdk.WGPlatform.Instance.WGGetLoginRecord() != null && Msdk.WGPlatform.Instance.WGGetLoginRecord().flag == 0)
        {
            return;
        }

        if (type == 1)
        {
            Msdk.WGPlatform.Instance.WGLogin(Msdk.ePlatform.ePlatform_QQ);
            loginPlatform = Msdk.ePlatform.ePlatform_QQ;
        }
        else if (type == 2)
        {
            Msdk.WGPlatform.Instance.WGLogin(Msdk.ePlatform.ePlatform_Weixin);
            loginPlatform = Msdk.ePlatform.ePlatform_Weixin;
        }
        else
        {
            Msdk.WGPlatform.Instance.WGLogin(Msdk.ePlatform.ePlatform_Guest);
            loginPlatform = Msdk.ePlatform.ePlatform_Guest;
        }
    }

    public void InitSDK()
    {
        Msdk.WGPlatform.SetPCDebug(true);
        // QQ and WeChat results are handled alike, differing only in token types. A guest login
        // matches neither branch, so only SocialLoginManager.Init runs.
        MsdkEvent.Instance.LoginEvent += delegate(LoginRet ret)
        {
            SocialLoginManager.Init();
            if (Msdk.ePlatform.ePlatform_QQ == loginPlatform)
            {
                // Open id and access token come from separate GetTokenByType lookups. Only the
                // open id goes into commands; the access token is used by the HTTP path.
                TokenRet tokenRet = ret.GetTokenByType(eTokenType.kQQ_Openid_Token);
                string openid = tokenRet.value;
                tokenRet = ret.GetTokenByType(eTokenType.kQQ_Access_Token);
                string accessToken = tokenRet.value;
                string[] commands = new string[3];
                commands[0] = openid;
                commands[1] = ret.nick_name;
                commands[2] = ret.pic_url;
                // Normally the Msdk nickname and picture are used as given: an unauthorised
                // adapter receives them, and an authorised one only notifies a visible login
                // screen. With IsIosHAMap set, the profile is fetched over HTTP and the adapter is
                // called from its response.
                if (!DllHelper.IsIosHAMap)
                {
                    if (!TalvaTraAdpater.GetInstance().IsAuthorizedValid())
                    {
                        TalvaTraAdpater.GetInstance().OnLoginSuccess(commands);
                    }
                    else if (UIWindowManager.Singleton.IsVisible<UILogin>())
                    {
                        SocialLoginManager.Instance.OnLoginSuccess();
                    }
                }
                else
                {
                    GetUserDataFromQQ(accessToken, openid);
                }
            }
            else if (Msdk.ePlatform.ePlatform_Weixin == loginPlatform)
            {
                TokenRet tokenRet = ret.GetTokenByType(eTokenType.kWX_Openid);
                string openid = tokenRet.value;
                tokenRet = ret.GetTokenByType(eTokenType.kWX_Access_Token);
                string accessToken = tokenRet.value;
                string[] commands = new string[3];
                commands[0] = openid;
                commands[1] = ret.nick_name;
                commands[2] = ret.pic_url;

                if (!DllHelper.IsIosHAMap)
                {
                    if (!TalvaTraAdpater.GetInstance().IsAuthorizedValid())
                    {
                        TalvaTraAdpater.GetInstance().OnLoginSuccess(commands);
                    }
                    else if (UIWindowManager.Singleton.IsVisible<UILogin>())
                    {
                        SocialLoginManager.Instance.OnLoginSuccess();
                    }
                }
                else
                {
                    GetUserDataFromWechat(accessToken, openid);
                }
            }
        };
        // ret.platform 1 leads to login type 2 and platform 2 to type 1, matching Weixin and QQ in
        // Login. Flags 0 and 3004 start that login if not already logged in, and 3003 offers an
        // account switch. 3001 from WX_GameCenter calls Login(2) here, -2 and 3002 are ignored,
        // and any other flag is logged.
        MsdkEvent.Instance.WakeupEvent += delegate(WakeupRet ret)
        {
            
            Debug.Log("[wechat wakeup]"+ret.ToString());

            isStartByWakeUp = true;
            if (ret.flag == 0 || ret.flag == 3004)
            {
                if (ret.platform == 1)
                {
                    {
                        Debug.Log("微信唤醒成功");     
                        // When loading is finished, login starts only while UILogin is visible.
                        // While loading, a Timer waits for LoadingFinished and then logs in
                        // without checking IsLogin or UILogin again. The QQ branch repeats this.
                        if(Match3Application.Singleton.LoadingFinished)
                        {
                            Debug.Log("已经加载完毕");
                            
                            if(!IsLogin()&&UIWindowManager.Singleton.IsVisible<UILogin>())
                            { 
                                Debug.Log("开始登陆微信");
                                SocialLoginManager.Instance.Login(null,null,2);
                            }

                            
                        }else{
                            
                            Debug.Log("资源加载中");
                            if(!IsLogin())
                            {
                                Debug.Log("资源加载中,完毕后登录微信");
                                Timer.AddDelayFunc(
                                    ()=>Match3Application.Singleton.LoadingFinished, 
                                    ()=> {
                                        Debug.Log("开始登陆微信");
                                        SocialLoginManager.Instance.Login(null,null,2);
                                    }
                                 );
                            }else{
                                Debug.Log("已经登录了微信");
                            }
                        }
                        
                    }
                }
                else if (ret.platform == 2)
                {
                    {
                        Debug.Log("QQ唤醒成功");
                        
                        
                        if(Match3Application.Singleton.LoadingFinished)
                        {
                            Debug.Log("已经加载完毕");
                            
                            if(!IsLogin()&&UIWindowManager.Singleton.IsVisible<UILogin>())
                            { 
                                Debug.Log("开始登陆QQ");
                                SocialLoginManager.Instance.Login(null,null,1);
                            }

                            
                        }else{
                            
                            Debug.Log("资源加载中");
                            if(!IsLogin())
                            {
                                Debug.Log("资源加载中,完毕后登录QQ");
                                Timer.AddDelayFunc(
                                    ()=>Match3Application.Singleton.LoadingFinished, 
                                    ()=> {
                                        Debug.Log("开始登陆QQ");
                                        SocialLoginManager.Instance.Login(null,null,1);
                                    }
                                 );
                            }else{
                                Debug.Log("已经登录了QQ");
                            }
                        }
                    }
                }
            }
            else if (ret.flag == 3003)
            {
    			Debug.Log("diff account");
                // Both branches show the same confirmation; messageExt WX_GameCenter chooses
                // WeChat (type 2) for the new login and anything else chooses QQ (type 1).
                // Confirming logs out to the login UI and, in its callback, resets the account,
                // sets UnLogin and logs in, in that order. Cancelling only closes the popup.
                if (ret.messageExt == "WX_GameCenter")
                {
			        UIMessageBox.ShowConfirm("此账号与当前游戏登录账号不一致,是否切换账号?", true, delegate(){
						SocialLoginManager.Instance.LogOutToLoginUI(()=>{
							SocialLoginManager.Instance.ResetAccountToNewUser();
							SocialLoginManager.Instance.ChangeSDKState(SocialLoginState.UnLogin);
							SocialLoginManager.Instance.Login(null,null,2);
						});
					}, delegate() {
						BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);

					}, "确定", "取消", "登录提示");
                }
                else
                {
			        UIMessageBox.ShowConfirm("此账号与当前游戏登录账号不一致,是否切换账号?", true, delegate(){
						SocialLoginManager.Instance.LogOutToLoginUI(()=>{
							SocialLoginManager.Instance.ResetAccountToNewUser();
							SocialLoginManager.Instance.ChangeSDKState(SocialLoginState.UnLogin);
							SocialLoginManager.Instance.Login(null,null,1);
						});
					}, delegate() {
						BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);

					}, "确定", "取消", "登录提示");
                }


                
            }
            else if (ret.flag == 3001)
            {
                // Uses this class's Login rather than SocialLoginManager.Login, which the other
                // wake-up branches use.
                if(ret.messageExt == "WX_GameCenter")
                {
                    Login(2);
                }
            }
            else if (ret.flag == -2 || ret.flag == 3002)
            {
            }else{
                Debug.Log("OnWakeupNotify    flag : " + ret.messageExt + "\ndesc : " + ret.desc);
            }
        };

        Msdk.MsdkEvent.Instance.CrashReportMessageEvent += delegate()
        {
            return "Report extra message when crash happened. MSDK version : " + Msdk.WGPlatform.Version;
        };

        Msdk.MsdkEvent.Instance.CrashReportDataEvent += delegate()
        {
            string data = "Report extra data when crash happened. MSDK version : " + Msdk.WGPlatform.Version;
            // Encoding.Default depends on the platform, so the bytes for the same text can differ
            // between devices.
            byte[] bytes = Encoding.Default.GetBytes(data);
            return bytes;
        };


        // Handlers are attached before Init so that events raised from then on find them.
        // InitPaymentSDKResult is set as soon as Init returns.
        Msdk.WGPlatform.Instance.Init();
		PaymentManager.GetInstance().InitPaymentSDKResult = true;
    }

    /// <summary>
    /// Makes an asynchronous GET for the QQ profile, and the response callback builds the commands.
    /// Success needs a non-null, successful response whose JSON has a nickname; otherwise
    /// OnLoginFailed runs. The picture is the first non-empty value of figureurl_qq_2, figureurl_2
    /// and figureurl, and if all are empty commands[2] stays null.
    /// </summary>
    private static void GetUserDataFromQQ(string token, string openid)
    {
        Uri uri = new Uri("https://graph.qq.com/user/get_user_info?access_token=" + token + "&openid=" + openid + "&oauth_consumer_key=YOUR_QQ_APP_ID");
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Get, (req, resp) =>
        {
            if (resp != null && resp.IsSuccess && JObject.Parse(resp.DataAsText)["nickname"] != null)
            {

                var tData = JObject.Parse(resp.DataAsText);
			    string[] commands = new string[3];
			    commands[0] = openid;
			    commands[1] = tData["nickname"].ToString();
			    string  imgUrl = tData["figureurl_qq_2"].ToString();

				if(imgUrl.Length > 0)
			    {
				    commands[2] = imgUrl;
			    }
			    else
			    {
				    imgUrl = tData["figureurl_2"].ToString();
				    if(imgUrl.Length > 0)
				    {
					    commands[2] = imgUrl;
				    }
				    else
				    {
					    imgUrl = tData["figureurl"].ToString();
					    if(imgUrl.Length > 0)
					    {
						    commands[2] = imgUrl;
					    }
				    }
			    }
			    TalvaTraAdpater.GetInstance().OnLoginSuccess(commands);
            }
            else
            {
			    TalvaTraAdpater.GetInstance().OnLoginFailed();
            }
        });
        HTTPManager.SendRequest(request);

        // GetLeftPart(UriPartial.Path) keeps only scheme, host and path, so the logged line omits
        // the query that holds the token and open id.
        Debug.Log(uri.GetLeftPart(UriPartial.Path));
    }

    /// <summary>
    /// Same flow as GetUserDataFromQQ, but the picture is taken from headimgurl with no fallback.
    /// </summary>
    private static void GetUserDataFromWechat(string token, string openid)
    {
        Uri uri = new Uri("https://api.weixin.qq.com/sns/userinfo?access_token=" + token + "&openid=" + openid);
        HTTPRequest request = new HTTPRequest(uri, HTTPMethods.Get, (req, resp) =>
        {
            if (resp != null && resp.IsSuccess && JObject.Parse(resp.DataAsText)["nickname"] != null)
            {

                var tData = JObject.Parse(resp.DataAsText);
			    string[] commands = new string[3];
			    commands[0] = openid;
			    commands[1] = tData["nickname"].ToString();
			    commands[2] = tData["headimgurl"].ToString();
			    TalvaTraAdpater.GetInstance().OnLoginSuccess(commands);
            }
            else
            {
			    TalvaTraAdpater.GetInstance().OnLoginFailed();
            }
        });
        HTTPManager.SendRequest(request);

        Debug.Log(uri.GetLeftPart(UriPartial.Path));
    }

    public void LoginOut()
    {
		Debug.Log("MSDK logOut!");
		Msdk.WGPlatform.Instance.WGLogout();
    }

    /// <summary>
    /// Logged in means a login record exists with flag 0. A null platform instance, no record, or
    /// any other flag gives false.
    /// </summary>
    public bool IsLogin()
    {
        if (Msdk.WGPlatform.Instance == null)
        {
            return false;
        }
        if (Msdk.WGPlatform.Instance.WGGetLoginRecord() != null && Msdk.WGPlatform.Instance.WGGetLoginRecord().flag == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the record's open_id under the same flag-0 test as IsLogin, and an empty string
    /// otherwise.
    /// </summary>
    public string GetSocialId()
    {
        if (Msdk.WGPlatform.Instance.WGGetLoginRecord() != null && Msdk.WGPlatform.Instance.WGGetLoginRecord().flag == 0)
        {
            return Msdk.WGPlatform.Instance.WGGetLoginRecord().open_id;
        }
        return string.Empty;
    }

    /// <summary>
    /// 10001 completes the current sub-item, 10002 cancels, and 10003 fails with the current
    /// product id; any other code is only logged. These values are handled differently from the
    /// same codes in TalvaTraBinding.PaymentResultCallback.
    /// </summary>
    public void PaymentResultCallback(string result) {
        Debug.Log("[Wechat] PaymentResultCallback " + result);
        switch (result)
        {
            case "10002":
                { 
                    PaymentManager.GetInstance ().OnPurchaseCanceled ();
                    break;
                }
            case "10003":
                { 
                    PaymentManager.GetInstance ().OnPurchaseFailed (PaymentManager.GetInstance ().GetCurrentPaymentSubItem().ProductId);
                    break;
                }
            case "10001":
                { 
                    PaymentManager.GetInstance ().OnPurchased (PaymentManager.GetInstance ().GetCurrentPaymentSubItem ().ProductId, string.Empty);
                    break;
                }
        }
    }

    public void ShowAD()
    {}

	public bool IsShowWaitUI() {
		return false;
	}
	
    /// <summary>
    /// Payment initialisation is what runs InitSDK, so each call attaches the MsdkEvent handlers
    /// and initialises Msdk.
    /// </summary>
    public void InitPayment ()
    {		
		InitSDK();
	}

    public void ShowLoadingAd()
    {
        if (Application.platform == RuntimePlatform.Android)
          {
                // The activity handle is fetched, but the static showLoadingAd is called on the
                // class; the using blocks dispose both.
                using (AndroidJavaClass jc = new AndroidJavaClass("com.tencent.tmgp.fruitmixwechat.MGameActivity"))
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("activity"))
                {
                    jc.CallStatic("showLoadingAd");
                }
          }
    }

	/// <summary>
	/// Passes the values to the activity class's static setLoginData in the order apptype, appid,
	/// openid, logintype, and does nothing off Android.
	/// </summary>
	public void SetAdLogin (string apptype, string appid, string openid, int logintype)
	{
        if (Application.platform == RuntimePlatform.Android)
          {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.tencent.tmgp.fruitmixwechat.MGameActivity"))
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("activity"))
                {
                    jc.CallStatic("setLoginData", apptype,appid,openid,logintype);
                }
          }
	}

    public void ShowpauseAd()
    {
        // Each numbered log line follows a completed JNI step, so the last one printed shows how
        // far the call got.
        Debug.Log(Application.platform);
        if (Application.platform == RuntimePlatform.Android) {
			Debug.Log("show Pause ad1");
            using (AndroidJavaClass jc = new AndroidJavaClass ("com.tencent.tmgp.fruitmixwechat.MGameActivity"))
            {
			    Debug.Log ("show Pause ad2");
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("activity"))
                {
			        Debug.Log ("show Pause ad3");
                    jc.CallStatic ("showPauseAd");
                }
            }
        }
    }

    public void Purchase(string productID, PurchaseMethod payType = PurchaseMethod.None, string sdkPayType = "")
    {
        if (Application.platform == RuntimePlatform.Android)
        { 
            using (AndroidJavaClass jc = new AndroidJavaClass("com.tencent.tmgp.fruitmixwechat.MGameActivity"))
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("activity"))
            {
                // The price is multiplied by 10 and truncated to int, so 6 gives 60 and 1.25 gives
                // 12.
                int tPriceAmount = (int)(PaymentManager.GetInstance().GetCurrentPaymentSubItem().Price * 10);

                // The title comes from the sub-item found by productID, with every "3rd_" removed,
                // while the amount comes from the current sub-item.
                string tPayTitle = PaymentManager.GetInstance().GetPaymentItemProductID(productID).PayItem.ItemName.Replace("3rd_", string.Empty);
                Debug.Log("Productid:" + productID);
                jc.CallStatic("PayGoods", productID, tPriceAmount.ToString(), tPayTitle, m_openid, m_openKey, m_sessionId, m_sessionType, m_pf, m_pfKey, m_logintype);
            }
        }
    }

    public void AddProduct(string productID)
    {
    }

    public string GetProductPrice(string productID)
    {
		return string.Empty;
    }

    public PayImplementState GetInitState()
    {
		return m_paymentInitState;
    }

    public void RestorePurchases()
    {
    }

    public void RenewSubscriptions()
    {
    }

    /// <summary>
    /// Holds the same four values SetAdLogin takes; the m_adpars field is declared with this type.
    /// </summary>
    public class WechatAd
    {
        public WechatAd()
        {
        }

        public string AppType 
        {
        	get;
        	set;
        }

		public int LoginType 
        {
        	get;
        	set;
        }

		public string AppId 
        {
        	get;
        	set;
        }

		public string OpenId 
        {
        	get;
        	set;
        }
    }

}
