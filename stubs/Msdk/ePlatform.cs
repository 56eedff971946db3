// Stand-in for the MSDK sign-in platforms (numbers as WakeupRet.platform carries them).
namespace Msdk
{
    public enum ePlatform
    {
        ePlatform_Weixin = 1,
        ePlatform_QQ = 2,
        ePlatform_Guest = 3
    }
}
