// Stand-in for the BestHTTP plugin's request methods.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get
    }
}
