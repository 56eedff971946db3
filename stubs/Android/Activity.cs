// Stand-in for the game's Android activity, which also answers for its package manager, application info and meta-data.
using StandIn;
using UnityEngine;

namespace AndroidJava
{
    /// <summary>
    /// Sign-in and billing answer through UnitySendMessage to the TalvaTraBinding object, with
    /// result codes chosen by Device settings; sign-in sends nothing while Device.Account is empty.
    /// </summary>
    public class Activity
    {
        internal const string Binding = "TalvaTraBinding";

        public string getMobileID()
        {
            return Device.MobileId;
        }

        public void Login(int loginType)
        {
            Device.Record("Login", loginType);
            if (!string.IsNullOrEmpty(Device.Account))
            {
                UnityPlayer.UnitySendMessage(Binding, "DataResultCallback",
                    "10008[@]" + Device.AccountId(loginType) + "|$|" + Device.Account + "|$|" + Device.HeadUrl);
            }
        }

        public void LogOut()
        {
            Device.Record("LogOut");
        }

        public void Pay(string name, string price, string productId)
        {
            Bill("Pay", name, price, productId);
        }

        public void PaySms(string name, string price, string productId)
        {
            Bill("PaySms", name, price, productId);
        }

        private void Bill(string method, string name, string price, string productId)
        {
            Device.Record(method, name, price, productId);
            UnityPlayer.UnitySendMessage(Binding, "PaymentResultCallback", Device.BillingPaid ? "20001" : "20003");
        }

        public void Exit()
        {
            UnityPlayer.UnitySendMessage(Binding, "PaymentResultCallback", "10006");
        }

        public void ExitSms()
        {
            Application.Quit();
        }

        public void showBanner(int gravity)
        {
            Device.Record("showBanner", gravity);
        }

        public void destroyBanner(int gravity)
        {
            Device.Record("destroyBanner", gravity);
        }

        public void showCenterAd()
        {
            Device.Record("showCenterAd");
        }

        public void destroyCenterAd()
        {
            Device.Record("destroyCenterAd");
        }

        public void goToMarket()
        {
            Device.Record("goToMarket");
        }

        /// <summary>
        /// Returns this object, whose ToString gives a fixed name, unlike Android, where
        /// getPackageName returns the package name as a string.
        /// </summary>
        public Activity getPackageName()
        {
            return this;
        }

        public Activity getPackageManager()
        {
            return this;
        }

        public Activity getApplicationInfo(string packageName, int flags)
        {
            return this;
        }

        public Activity metaData
        {
            get { return this; }
        }

        public override string ToString()
        {
            return "com.example.game";
        }

        public string getString(string key)
        {
            if (key == "sdkName")
            {
                return Device.SdkName;
            }
            if (key == "useSms")
            {
                return Device.UseSms ? "open" : null;
            }
            return key.EndsWith("_Channel") ? Device.Channel : null;
        }
    }
}
