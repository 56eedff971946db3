// Stand-in for the MSDK platform entry (QQ/WeChat sign-in): signs in the device's account setting.
using StandIn;

namespace Msdk
{
    public class WGPlatform
    {
        public static readonly string Version = "stand-in";
        public static readonly WGPlatform Instance = new WGPlatform();
        private LoginRet m_record;

        public static void SetPCDebug(bool debug)
        {
            Device.Record("WGPlatform.SetPCDebug", debug);
        }

        public void Init()
        {
            Device.Record("WGPlatform.Init");
        }

        /// <summary>The signed-in account (flag 0), or null; a login is recorded once LoginEvent was handled.</summary>
        public LoginRet WGGetLoginRecord()
        {
            return m_record;
        }

        public void WGLogin(ePlatform platform)
        {
            if (string.IsNullOrEmpty(Device.Account))
            {
                return;
            }
            bool qq = platform == ePlatform.ePlatform_QQ;
            string openId = OpenId(platform);
            LoginRet ret = new LoginRet { open_id = openId, nick_name = Device.Account, pic_url = Device.HeadUrl };
            ret.token.Add(new TokenRet { type = qq ? eTokenType.kQQ_Openid_Token : eTokenType.kWX_Openid, value = openId });
            ret.token.Add(new TokenRet { type = qq ? eTokenType.kQQ_Access_Token : eTokenType.kWX_Access_Token, value = "token_" + openId });
            MsdkEvent.Instance.Notify(ret, delegate { m_record = ret; });
        }

        public void WGLogout()
        {
            m_record = null;
        }

        /// <summary>
        /// The game is opened from the QQ/WeChat app signed in as account: flag 3003 when another
        /// account is signed in here, else 0.
        /// </summary>
        public void WakeUp(ePlatform platform, string account)
        {
            Device.Account = account;
            MsdkEvent.Instance.Notify(new WakeupRet
            {
                platform = (int)platform,
                flag = m_record == null || m_record.open_id == OpenId(platform) ? 0 : 3003,
                messageExt = platform == ePlatform.ePlatform_Weixin ? "WX_GameCenter" : string.Empty
            });
        }

        private static string OpenId(ePlatform platform)
        {
            return Device.AccountId(platform == ePlatform.ePlatform_QQ ? 1 : platform == ePlatform.ePlatform_Weixin ? 2 : 0);
        }
    }
}
