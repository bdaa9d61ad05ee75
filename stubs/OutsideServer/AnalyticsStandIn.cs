// Stand-in for the analytics service: appends each record (ga/event) to records.log and stores
// uploaded files (ga/upload?name=...) in the uploads folder, both in the working directory.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace OutsideServer
{
    internal static class AnalyticsStandIn
    {
        public static void Handle(HttpListenerContext context, string action)
        {
            var body = Program.ReadBody(context.Request);
            if (action == "upload")
            {
                Directory.CreateDirectory("uploads");
                var name = Path.GetFileName(context.Request.QueryString["name"] ?? "upload.bin");
                File.WriteAllBytes(Path.Combine("uploads", name), body);
            }
            else
            {
                File.AppendAllText("records.log", Encoding.UTF8.GetString(body) + Environment.NewLine);
            }
            context.Response.StatusCode = 204;
        }
    }
}
