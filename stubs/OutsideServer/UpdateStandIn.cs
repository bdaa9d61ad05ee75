// Stand-in for the update server: update/version answers the version check with the version in
// the environment variable STUB_LATEST_VERSION (default 99.0.0); update/download/setup.exe serves a
// small placeholder installer.
using System;
using System.Net;
using System.Text;

namespace OutsideServer
{
    internal static class UpdateStandIn
    {
        private static readonly byte[] Installer = Encoding.ASCII.GetBytes(new string('0', 64 * 1024));

        public static void Handle(HttpListenerContext context, string action)
        {
            if (action == "version")
            {
                var latest = Environment.GetEnvironmentVariable("STUB_LATEST_VERSION") ?? "99.0.0";
                Program.WriteJson(context.Response,
                    "{\"LatestVersion\":\"" + latest + "\",\"Description\":\"Stand-in update\"," +
                    "\"UpgradeInfos\":[\"Stand-in change\"],\"DownloadUrl\":\"download/setup.exe\"," +
                    "\"FileName\":\"setup.exe\",\"Size\":" + Installer.Length + "}");
            }
            else if (action == "download/setup.exe")
            {
                Program.Write(context.Response, "application/octet-stream", Installer);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }
    }
}
