// Stand-in for the WeChat/QQ build's Java activity class: its static pay and ad calls.
using StandIn;

namespace AndroidJava
{
    /// <summary>
    /// PayGoods answers WeChatBinding with a code chosen by Device.BillingPaid; the other calls are
    /// only recorded.
    /// </summary>
    public static class MGameActivity
    {
        public static Activity activity
        {
            get { return UnityPlayer.currentActivity; }
        }

        public static void PayGoods(string productId, string amount, string title, string openId, string openKey,
            string sessionId, string sessionType, string pf, string pfKey, int loginType)
        {
            Device.Record("PayGoods", productId, amount, title);
            UnityPlayer.UnitySendMessage("WeChatBinding", "PaymentResultCallback", Device.BillingPaid ? "10001" : "10003");
        }

        public static void setLoginData(string appType, string appId, string openId, int loginType)
        {
            Device.Record("setLoginData", appType, appId, openId, loginType);
        }

        public static void showLoadingAd()
        {
            Device.Record("showLoadingAd");
        }

        public static void showPauseAd()
        {
            Device.Record("showPauseAd");
        }
    }
}
