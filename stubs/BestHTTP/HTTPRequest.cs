// Stand-in for a BestHTTP request: the address, the method and the callback for the answer.
using System;
using System.Threading.Tasks;

namespace BestHTTP
{
    public class HTTPRequest
    {
        public readonly Uri Uri;
        public readonly HTTPMethods MethodType;
        public readonly Action<HTTPRequest, HTTPResponse> Callback;
        internal Task<HTTPResponse> Answer;

        public HTTPRequest(Uri uri, HTTPMethods methodType, Action<HTTPRequest, HTTPResponse> callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }
    }
}
