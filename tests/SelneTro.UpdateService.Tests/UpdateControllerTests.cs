/*
 * Runs UpdateController against a local OutsideServer on the port taken from the updateServerUrl
 * setting. The test checks an old version, registers callbacks, starts the download and waits for
 * the installer path. The finally block disposes the controller, closes the server and deletes any
 * installer, even when an assert fails.
 */
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.Update;
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace SelneTro.UpdateService.Tests
{
    /// <summary>
    /// The update check and installer download against the update stand-in (stubs/OutsideServer)
    /// at the App.config's updateServerUrl.
    /// </summary>
    public class UpdateControllerTests
    {
        /// <summary>
        /// Caps the wait for the download, so a missing callback fails the test instead of hanging
        /// it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        [Fact]
        public async Task Older_version_finds_update_and_downloads_installer()
        {
            var port = new Uri(ConfigurationManager.AppSettings["updateServerUrl"]).Port;
            var server = OutsideServer.Program.Start(port);
            var controller = new UpdateController(null);
            var done = new TaskCompletionSource<string>();
            string installer = null;
            try
            {
                // 1.0.0 is below the server's 99.0.0, so an update is reported.
                var response = controller.CheckUpdate(new Version(1, 0, 0));

                Assert.True(response.CheckUpdate);
                Assert.Equal("99.0.0", response.UpdateInfo.LatestVersion);

                controller.Register(new UpdateRequestEntity
                {
                    DownloadCompleteAction = (sender, e) => done.TrySetResult(sender as string),
                    DownloadErrorAction = ex => done.TrySetException(ex),
                    UpdateProgressAction = percentage => { }
                });
                controller.StartDownload();

                Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(Timeout)));
                installer = await done.Task;
                Assert.True(File.Exists(installer));
            }
            finally
            {
                controller.Dispose();
                server.Close();
                if (installer != null)
                {
                    File.Delete(installer);
                }
            }
        }
    }
}
