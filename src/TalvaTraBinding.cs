/*
 * Connects the game to the Android host activity reached through UnityPlayer.currentActivity.
 * Purchase, login, logout, exit and ad requests go out as Java method calls, and the native side
 * answers with string codes through DataResultCallback and PaymentResultCallback.
 * PaymentResultCallback routes each code to PaymentManager, SocialLoginManager, window changes or
 * application quit. The class holds no fields; the state it reads and writes lives in
 * PaymentManager, SocialLoginManager and GameEnviroment. Off Android most calls do nothing or show
 * UIQuitConfirm.
 */
using UnityEngine;
using System;


public class TalvaTraBinding :  
	MBSingleton<TalvaTraBinding>, 
	PayImplement {

	public TalvaTraBinding()
	{
		
	}

	public void AddProduct(string productID)
	{
		
	}
	
	public void RestorePurchases()
	{
    	
	}
	
	public PayImplementState GetInitState()
	{
		// Always InitSuccess; init code 10000 in PaymentResultCallback sets
		// PaymentManager.InitPaymentSDKResult rather than this value.
		return PayImplementState.InitSuccess;
	}

	public string GetProductPrice(string productID)
	{
		return string.Empty;
	}

    public void InitPayment ()
    {
		
	}
	
    public string GetSmsType()
    {
    	// Returns the host's getMobileID text on Android and an empty string elsewhere, so the
    	// cmcc and ctcc checks in PaymentResultCallback never match off Android.
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		// The using blocks dispose the JNI class and activity handles after each call, and
      		// every native call below follows this pattern.
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				return jo.Call<string>("getMobileID");
      		}
    	}
    	return string.Empty;
	}

	#region Callback

    /// <summary>
    /// Fields are separated by [@], and empty ones are dropped. For example "10008[@]a|$|b|$|c"
    /// gives args[0] "10008" and args[1] "a|$|b|$|c", which is split on |$| into the commands a, b
    /// and c. Input with no non-empty field cancels authorisation.
    /// </summary>
    private void DataResultCallback(string data) 
    {
    	Debug.Log("[TalvaTra] DataResultCallback " + data);
    	string[] args = data.Split(new string[] {"[@]"}, StringSplitOptions.RemoveEmptyEntries);
		if (args.Length > 0)
		{
			// Under ysdk only 10008 is acted on; 88888 is checked only for other SDKs.
			if (GameEnviroment.Instance.CheckIsSDK("ysdk")) 
            {
				if (args[0] == "10008") 
				{
					SocialLoginManager.Init();
                    string[] commands = args[1].Split(new string[] {"|$|"}, StringSplitOptions.RemoveEmptyEntries);

					// Without a valid authorisation the commands go to the adapter. With one, only
					// a visible login screen is notified, and otherwise the message is ignored.
					if (!TalvaTraAdpater.GetInstance().IsAuthorizedValid()) 
					{
						TalvaTraAdpater.GetInstance().OnLoginSuccess(commands);
					}
                    else if (UIWindowManager.Singleton.IsVisible<UILogin>())
					{
                        SocialLoginManager.Instance.OnLoginSuccess();
					}
				}
			} 
			else if (args[0] == "88888") 
			{
				UploadHead();
			}
		}
		else
		{
			TalvaTraAdpater.GetInstance().CancelAuthorize();
		}
    }

	/// <summary>
	/// Unknown codes fall through the switch with no effect. smsType is fetched once here and used
	/// by the 10007 and 10009 exit branches.
	/// </summary>
	public void PaymentResultCallback(string result) {
		Debug.Log("[TalvaTra] PaymentResultCallback " + result);
		string smsType = GetSmsType();
        switch (result)
        {
        	case "20001":
	        	{
					// The code carries no product id, so success is credited to PaymentManager's
					// current sub-item.
					PaymentManager.GetInstance().OnPurchased (PaymentManager.GetInstance().GetCurrentPaymentSubItem().ProductId, string.Empty);
	            	break;
	        	}
        	case "20003":
	        	{
					PaymentManager.GetInstance().OnPurchaseFailed (string.Empty);
	            	break;
	        	}
        	case "20004":
	        	{
					PaymentManager.GetInstance().OnPurchaseFailed (string.Empty);
	            	break;
	        	}
        	case "20002":
	        	{
					// In SMS mode a failed SMS payment is retried on the third-party channel.
					// PayingMethod is switched first so that the sub-item lookup and the repeat
					// purchase both use GarvaVioSDK_Third. Other methods, or non-SMS mode, report
					// failure.
					if (GameEnviroment.Instance.IsSmsMode())
					{
						if (PaymentManager.GetInstance().PayingMethod == PurchaseMethod.GarvaVioSDK_Sms)
						{
			                PaymentManager.GetInstance().PayingMethod = PurchaseMethod.GarvaVioSDK_Third;
			                var tSubPayment = PaymentManager.GetInstance().GetCurrentPaymentSubItem();
			                tSubPayment = PaymentManager.GetInstance().GetPaymentSubItem(tSubPayment.PayItem.PayIndex, PaymentManager.GetInstance().PayingMethod);
			                // GiveCoins above zero marks a coin pack, which is bought again by
			                // PayIndex. Otherwise the store's current gift is bought again, and if
			                // no gift is in progress nothing happens.
			                if (tSubPayment.GiveCoins > 0)
			                {
			                    PaymentManager.GetInstance ().BuyCoins (tSubPayment.PayItem.PayIndex, PaymentManager.GetInstance().PayingMethod);
			                }
			                else
			                {
			                    var gift = UIWindowManager.Singleton.GetUIWindow<UIStore>().GetCurrentBuyingGift();
			                    if (gift != null)
			                    {
					                UIWindowManager.Singleton.GetUIWindow<UIStore>().BuyGiftBag(gift.Id, ()=>{
			                            Timer.AddDelayFunc(0.01f, delegate()
			                            {
			                                LoginState.Instance.ClosePopUpWindow(true);
			                            });
					                });
			                    }
			                }
						}
						else
						{
							PaymentManager.GetInstance().OnPurchaseFailed (string.Empty);
						}
					}
					else
					{
						PaymentManager.GetInstance().OnPurchaseFailed (string.Empty);
					}
	            	break;
	        	}
        	case "10000":
        		{
        			PaymentManager.GetInstance().InitPaymentSDKResult = true;
        			break;
        		}
        	case "10001":
        		{
        			if (PaymentManager.GetInstance().InitPaymentSDKResult)
        			{
        				// The key is the SDK name plus "LoginState", so "sms" gives
        				// "smsLoginState". It is written only after code 10000 has set the init
        				// flag.
        				DB.SetInt(GameEnviroment.Instance.GetSDKName() + "LoginState", 1);
        			}
        			break;
        		}
        	case "10002":
        	case "10003":
        	case "10004":
	        	{
					// From the settings screen, a login failure returns the game to login: popups
					// are closed, the HUD is hidden and loading is shown. After 0.5 seconds the
					// app flow is reset, both BackToLoginUI steps run in order and UILogin opens.
					SocialLoginManager.Instance.AdapterLoginResult = false;
					if (UIWindowManager.Singleton.IsVisible<UISetting>())
					{
						    LoginState.Instance.ClosePopUpWindow(true);
		            		HudManager.Instance.HideAllItem(false);
							UILoading.ShowLoading(null, 0);
							Timer.AddDelayFunc(0.5F, delegate() 
		                    {
		                        UILoading.HideLoading();
		                        GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
		                        GlobalVars.BackToLoginUIStep1();
		                        GlobalVars.BackToLoginUIStep2();
		                        UIWindowManager.Singleton.GetUIWindow<UILogin>().ShowWindow();
		                    });
					}
					if (UIWindowManager.Singleton.IsVisible<UISocialLoginConnect>())
					{
						SocialLoginManager.Instance.ChangeSDKState(SocialLoginState.Failed);
 					}
	            	break;
	        	}
        	case "10006":
	        	{
	        		BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>());
	            	break;
	        	}
        	case "10007":
				{
					// Quits directly, except in SMS mode with carrier cmcc, where the host's
					// ExitSms handles the exit.
					if (!GameEnviroment.Instance.IsSmsMode())
					{ 
                        Application.Quit();
					}
					else if (smsType == "cmcc")
					{
						ExitSms();
					}
					else
					{
						Application.Quit();
					}
		            break;
				}
			case "10009":
				{
					// For SDK "sms", carrier ctcc quits and other carriers get the quit dialog.
					// SDK "cucc" gets the dialog, while ctcc, cmcc and every other SDK quit at
					// once.
					var sdk = GameEnviroment.Instance.GetSDKName();
					if (sdk.Equals("sms"))
					{
						if (!smsType.Equals("ctcc"))
						{
	        				BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>());
						}
						else
						{
                        Application.Quit();
						}
					}
					else if (sdk == "ctcc" || sdk == "cucc" || sdk == "cmcc")
					{
						if (sdk == "cucc")
						{
	        				BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>());
						}
						else
						{
			                Application.Quit();
						}
					}
					else
					{
                        Application.Quit();
					}
					break;
				}
        }
    }
	#endregion

	#region Sdk interface

    /// <summary>
    /// On Android the wechat SDK uses the in-game quit dialog and other SDKs defer to the host's
    /// Exit; off Android the dialog is shown.
    /// </summary>
    public void Exit()
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
			if (GameEnviroment.Instance.CheckIsSDK("wechat"))
			{
				BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>());
			}
			else
			{
      			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      			{
					jo.Call("Exit");
      			}
			}
    	}
    	else
    	{
			BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>());
    	}
    }

    public void ExitSms()
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				jo.Call("ExitSms");
      		}
    	}
    	else
    	{
			BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>());
    	}
    }

    public void ShowBanner()
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				jo.Call("showBanner", 80);
				Debug.Log("call showbanner");
      		}
    	}
    }
	
	public void HideBanner()
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				jo.Call("destroyBanner", 80);
				Debug.Log("call hidebanner");
      		}
    	}
    }

	public void HideCenter()
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				jo.Call("destroyCenterAd");
      		}
    	}
    }
    public void ShowCenterAd()
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				jo.Call("showCenterAd");
      		}
    	}
    }
	
    /// <summary>
    /// Reached from DataResultCallback on code 88888. Image bytes from a static Java method are
    /// handed to the change-head window.
    /// </summary>
    public void UploadHead()
    {
		AndroidJavaClass jc = new AndroidJavaClass ("net.landetro.fruitmix.LocalHead");
		byte[] bytes = jc.CallStatic<byte[]> ("GetHeadImageData");
		UIWindowManager.Singleton.GetUIWindow<UIChangeHead> ().UploadLocalImage (bytes);
    }
	
	/// <summary>
	/// Off Android, login reports 10002 through PaymentResultCallback. That clears
	/// AdapterLoginResult and, if the settings window is open, leaves it for the login screen.
	/// </summary>
	public void Login(int logintype)
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				jo.Call("Login", logintype);
      		}
    	}
    	else
    	{
			PaymentResultCallback("10002");
    	}
    }
	
	public void LogOut()
    {
    	if (Application.platform == RuntimePlatform.Android)
    	{
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				jo.Call("LogOut");
				// AdapterLoginResult is cleared only on Android, after the native call returns.
				SocialLoginManager.Instance.AdapterLoginResult = false;
      		}
    	}
    }

    public bool IsShowWaitUI ()
    {
		return false;
    }

    /// <summary>
    /// productID and payType are not read; the current sub-item and PayingMethod decide the call.
    /// GarvaVioSDK_Third calls Pay with every "3rd_" removed from the item name. Any other method
    /// calls PaySms with "sms_" removed, so "sms_coins100" becomes "coins100".
    /// </summary>
    public void Purchase (string productID, PurchaseMethod payType = PurchaseMethod.None, string sdkPayType = "")
    {
        if (Application.platform == RuntimePlatform.Android)
        {
      		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
      		using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
      		{
				Debug.Log(PaymentManager.GetInstance().PayingMethod);
				var payItem = PaymentManager.GetInstance().GetCurrentPaymentSubItem();
				if (PaymentManager.GetInstance().PayingMethod == PurchaseMethod.GarvaVioSDK_Third)
				{
					jo.Call("Pay", 
						payItem.PayItem.ItemName.Replace("3rd_", string.Empty), 
						payItem.Price.ToString(), 
						payItem.ProductId);
				}
				else
				{
					jo.Call("PaySms", 
						payItem.PayItem.ItemName.Replace("sms_", string.Empty), 
						payItem.Price.ToString(), 
						payItem.ProductId);
				}
      		}
        }
    }

    public void RenewSubscriptions()
    {
    }
	#endregion
}
