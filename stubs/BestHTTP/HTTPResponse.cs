// Stand-in for a BestHTTP response.
namespace BestHTTP
{
    public class HTTPResponse
    {
        public bool IsSuccess { get; internal set; }
        public string DataAsText { get; internal set; }
    }
}
