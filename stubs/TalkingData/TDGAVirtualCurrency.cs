// Stand-in for TalkingData's virtual-currency events: recorded only.
using StandIn;

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType,
        double virtualCurrencyAmount, string paymentType)
    {
        Device.Record("TD.OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
    }

    public static void OnChargeSuccess(string orderId)
    {
        Device.Record("TD.OnChargeSuccess", orderId);
    }

    public static void OnReward(double virtualCurrencyAmount, string reason, string extra = null)
    {
        Device.Record("TD.OnReward", virtualCurrencyAmount, reason);
    }
}
