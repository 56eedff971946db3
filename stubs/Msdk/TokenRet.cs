// Stand-in for an MSDK login token.
namespace Msdk
{
    public class TokenRet
    {
        public eTokenType type;
        public string value;
    }
}
