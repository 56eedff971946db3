// Stand-in for the MSDK wake-up notice (the game opened from the QQ/WeChat app).
namespace Msdk
{
    public class WakeupRet
    {
        public int flag;
        public int platform;
        public string messageExt;
        public string desc = string.Empty;
    }
}
