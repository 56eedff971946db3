// Stand-in for the phone: the settings the SDK stand-ins answer from, and the calls they were asked to make.
using System.Collections.Generic;

namespace StandIn
{
    public static class Device
    {
        public static string SdkName = "";
        public static bool UseSms;
        public static string Channel = "";
        /// <summary>The account the QQ/WeChat sign-in answers with; empty leaves the sign-in page open.</summary>
        public static string Account = "player";
        public static string MobileId = "";
        public static string HeadUrl = "http://localhost/head.png";
        public static byte[] HeadImage = new byte[0];
        /// <summary>Billing answers unpaid; only a test sets this to make it answer paid.</summary>
        public static bool BillingPaid;
        public static readonly List<string> Calls = new List<string>();

        public static void Record(params object[] call)
        {
            Calls.Add(string.Join(" ", call));
        }

        internal static string AccountId(int loginType)
        {
            return (loginType == 1 ? "qq_" : loginType == 2 ? "wx_" : "guest_") + Account;
        }
    }
}
