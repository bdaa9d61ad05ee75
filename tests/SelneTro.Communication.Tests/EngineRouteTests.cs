/*
 * Stands in for the preview engine with a TcpListener on the port numbered by EPort.V. A
 * CPPContainer then sends a Restore command, built by BuildCommand, on
 * EPort.Import_ProjectRestore. The test reads the first line the connection carries and checks
 * that its JSON "port" field names EPort.TemplateService. So one test pins down both which server
 * port the command reaches and which player name it carries.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using Xunit;

namespace SelneTro.Communication.Tests
{
    /// <summary>
    /// The engine server and player a command sent on a port reaches.
    /// </summary>
    public class EngineRouteTests
    {
        [Fact]
        public async Task TheTemplatesRestoreReachesTheTemplatesPlayerOnThePreviewEngine()
        {
            // Starting the listener before the send means the connection has somewhere to land,
            // and Start throws at once if the port is already taken.
            var previewEngine = new TcpListener(IPAddress.Loopback, (int)EPort.V);
            previewEngine.Start();
            try
            {
                var accepted = previewEngine.AcceptTcpClientAsync();
                var container = new CPPContainer(new NoLog(), null, null, null, null);

                // Send runs on another task and is never awaited or checked, so the test thread
                // stays free to accept the connection; the listener never writes an answer back.
                _ = Task.Run(() => container.Send(EPort.Import_ProjectRestore, container.BuildCommand("Restore"), 2000));

                // WhenAny with a five-second delay makes the test fail instead of hang when no
                // connection arrives, which is what happens if the command goes to some other
                // port.
                Assert.Same(accepted, await Task.WhenAny(accepted, Task.Delay(5000)));
                using (var client = await accepted)
                using (var reader = new StreamReader(client.GetStream()))
                {
                    Assert.Equal(EPort.TemplateService.ToString(), JObject.Parse(reader.ReadLine()).Value<string>("port"));
                }
            }
            finally
            {
                // Stop runs even when an assertion fails, so the port is freed for the other
                // tests.
                previewEngine.Stop();
            }
        }

        private class NoLog : ILog
        {
            public void Log(LogType type, string message, Exception ex = null)
            {
            }
        }
    }
}
