/*
 * A payment backend that leaves the actual purchase to host code through public delegates.
 * Purchase invokes OnWPPay with the product id. The host reports back through OnPaySuc,
 * OnPayFailed or OnPayCanceled, which feed PaymentManager or end the wait UI. A single shared
 * instance is kept statically.
 */
using UnityEngine;
using GameAnalyticsSDK;
using System;
using GameAnalyticsSDK.Wrapper;

/// <summary>
/// forward the messages between unity plugin and monogame.
/// </summary>


public class WP_MGBinding : PayImplement
{
    /// <summary>
    /// Overwritten by every constructor call, so the most recently constructed binding is the one
    /// GetInstance returns.
    /// </summary>
    private static WP_MGBinding _instance;
    public Action<string> ShowAds;
    public Action HideAds;
    public Action ShowScoreWall;
    public Action<string> OnWPPay;

    public WP_MGBinding()
    {
        _instance = this;
    }
    public static WP_MGBinding GetInstance()
    {
        if (_instance == null)
        {
            _instance = new WP_MGBinding();
        }
        return _instance;
    }

    void PayImplement.AddProduct(string productID)
    {
        
    }
    void PayImplement.InitPayment()
    {
        PaymentManager.GetInstance().PayingMethod = PurchaseMethod.WP_MG;
    }

    /// <summary>
    /// Only the product id is passed on; payType and sdkPayType are ignored. OnWPPay must be
    /// assigned before a purchase.
    /// </summary>
    void PayImplement.Purchase(string productID, PurchaseMethod payType, string sdkPayType)
    {
        OnWPPay.Invoke(productID);
    }

    string PayImplement.GetProductPrice(string productID)
    {
        return string.Empty;
    }

    bool PayImplement.IsShowWaitUI()
    {
        return true;
    }

    void PayImplement.RestorePurchases()
    {
        
    }

    public void OnPaySuc(string productID)
    {
        PaymentManager.GetInstance().OnPurchased(productID, string.Empty);
    }

    public void OnPayFailed()
    {
        PaymentManager.GetInstance().OnPurchaseFailed(string.Empty);
    }

    /// <summary>
    /// A cancel only closes the wait UI and does not notify PaymentManager.
    /// </summary>
    public void OnPayCanceled()
    {
        UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait();
    }

    public PayImplementState GetInitState()
    {
        return PayImplementState.InitSuccess;
    }

    void PayImplement.RenewSubscriptions()
    {
    }


    /// <summary>
    /// Only success is recorded; a false result leaves InitPaymentSDKResult unchanged.
    /// </summary>
    public void SDK_Inited(bool suc)
    {
        if (suc)
        {
            PaymentManager.GetInstance().InitPaymentSDKResult = true;
        }
    }
}
