// Stand-in for the licence server: every activation or check is refused (code 1, invalid licence key).
using System.Net;

namespace OutsideServer
{
    internal static class LicenseStandIn
    {
        public static void Handle(HttpListenerContext context)
        {
            Program.ReadBody(context.Request);
            Program.WriteJson(context.Response, "{\"Code\":1}");
        }
    }
}
