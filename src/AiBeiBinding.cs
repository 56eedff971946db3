/*
 * A stub payment backend: every PayImplement member is empty or returns a constant, so it reports
 * immediate init success, an empty price and wait UI enabled, and never starts a purchase.
 */
using UnityEngine;

public class AiBeiBinding : MonoBehaviour, PayImplement
{
    
    public void AddProduct(string productID)
    {
        
    }

    public PayImplementState GetInitState()
    {
        return PayImplementState.InitSuccess;
    }

    public string GetProductPrice(string productID)
    {
        return string.Empty;
    }

    public void InitPayment()
    {
    }

    public bool IsShowWaitUI()
    {
        return true;
    }

    public void Purchase(string productID, PurchaseMethod payType, string sdkPayType)
    {

    }

    void PayImplement.RestorePurchases()
    {
    }
    void PayImplement.RenewSubscriptions()
    {

    }
}
