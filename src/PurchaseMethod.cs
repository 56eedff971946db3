/// <summary>
/// Payment channel passed to PayImplement.Purchase as payType, with None as the default.
/// </summary>
public enum PurchaseMethod
{
    None,
    GarvaVioSDK_Sms,
    GarvaVioSDK_Third,
    WP_MG
}
