// Stand-in for the MSDK login result: the signed-in account and its tokens.
using System.Collections.Generic;

namespace Msdk
{
    public class LoginRet
    {
        public int flag;
        public string open_id;
        public string nick_name;
        public string pic_url;
        public List<TokenRet> token = new List<TokenRet>();

        public TokenRet GetTokenByType(eTokenType type)
        {
            return token.Find(t => t.type == type);
        }
    }
}
