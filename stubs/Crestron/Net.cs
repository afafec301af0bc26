// Stand-in for the control processor's SIMPL# SDK (namespace Crestron.SimplSharp.Net), handing on to
// the framework's URL encoding.
namespace Crestron.SimplSharp.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string s)
        {
            return System.Web.HttpUtility.UrlEncode(s);
        }

        public static string UrlDecode(string s)
        {
            return System.Web.HttpUtility.UrlDecode(s);
        }
    }
}
