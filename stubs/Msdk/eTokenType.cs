// Stand-in for the MSDK token kinds.
namespace Msdk
{
    public enum eTokenType
    {
        kQQ_Openid_Token,
        kQQ_Access_Token,
        kWX_Openid,
        kWX_Access_Token
    }
}
