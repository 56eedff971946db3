/// <summary>
/// A payment back-end: PaymentManager hands purchases to it and it reports results back.
/// </summary>
public interface PayImplement
{
    void AddProduct(string productID);

    PayImplementState GetInitState();

    string GetProductPrice(string productID);

    void InitPayment();

    bool IsShowWaitUI();

    void Purchase(string productID, PurchaseMethod payType, string sdkPayType = "");

    void RestorePurchases();

    void RenewSubscriptions();
}
