// Stand-in: one local HTTP server (127.0.0.1) answering for the outside services the program calls:
// /license/ (licence server, always refuses), /ga/ (analytics, stores records), /update/ (update
// server), /materials/ (online material configs). Usage: OutsideServer.exe [port] (default 18080).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace OutsideServer
{
    public static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            Start(port);
            Console.WriteLine($"outside services stand-in on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts answering on http://127.0.0.1:port/ on a background thread until the returned
        /// listener is closed.
        /// </summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            string rest = string.Join("/", segments, 1, segments.Length - 1);
            Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery}");
            switch (segments[0])
            {
                case "license": LicenseStandIn.Handle(context); break;
                case "ga": AnalyticsStandIn.Handle(context, rest); break;
                case "update": UpdateStandIn.Handle(context, rest); break;
                case "materials": MaterialsStandIn.Handle(context, rest); break;
                default: context.Response.StatusCode = 404; break;
            }
        }

        internal static void Write(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        internal static void WriteJson(HttpListenerResponse response, string json)
        {
            Write(response, "application/json", Encoding.UTF8.GetBytes(json));
        }

        internal static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
