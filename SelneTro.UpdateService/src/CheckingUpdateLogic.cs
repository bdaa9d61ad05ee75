using Newtonsoft.Json;
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.UpdateService.ITF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;

namespace SelneTro.UpdateService
{
    /// <summary>
    /// Asks the update server (appSettings key "updateServerUrl") for the newest version and
    /// downloads its installer into the download folder.
    /// </summary>
    public class CheckingUpdateLogic
    {
        #region fields
        private const string ServerUrlKey = "updateServerUrl";
        private readonly ILog _logger;
        private readonly object _lock = new object();
        private WebClient _client;
        #endregion

        #region events
        /// <summary>Download progress in percent.</summary>
        public event Action<int> ReportProcess;

        public event Action<Exception> DownLoadError;

        /// <summary>Raised with the installer path as sender.</summary>
        public event EventHandler FullyDownloaded;
        #endregion

        public CheckingUpdateLogic(ILog logger)
        {
            _logger = logger;
        }

        #region properties
        public Version CurrentVersion { get; private set; }

        public UpdateInfo UpdateInfo { get; private set; }

        public string UpdateVersionDisPlayStr => UpdateInfo == null ? string.Empty : $"V{UpdateInfo.LatestVersion}";

        public string UpdateDescription => UpdateInfo?.Description ?? string.Empty;

        public List<string> UpgradeInfos => UpdateInfo?.UpgradeInfos ?? new List<string>();

        /// <summary>Installer path when it is already downloaded completely, else null.</summary>
        public string FullyDownLoadPath
        {
            get
            {
                var path = InstallerPath;
                return path != null && File.Exists(path) && new FileInfo(path).Length == UpdateInfo.Size ? path : null;
            }
        }

        public bool IsDownLoading
        {
            get { lock (_lock) { return _client != null; } }
        }

        private string ServerUrl => ConfigurationManager.AppSettings.Get(ServerUrlKey)?.TrimEnd('/');

        private string InstallerPath => string.IsNullOrEmpty(UpdateInfo?.FileName) ? null
            : Path.Combine(PathUtils.DownLoadPath, Path.GetFileName(UpdateInfo.FileName));
        #endregion

        #region public
        /// <summary>
        /// True when the server offers a newer version than currentVersion; false when it offers
        /// none or can't be reached.
        /// </summary>
        public bool IsCheckUpdate(Version currentVersion)
        {
            CurrentVersion = currentVersion;
            UpdateInfo = null;
            if (string.IsNullOrEmpty(ServerUrl))
            {
                _logger?.Log(LogType.Warn, "update server url is not set.");
                return false;
            }
            try
            {
                using (var client = new WebClient())
                {
                    var json = client.DownloadString($"{ServerUrl}/version?current={currentVersion}");
                    UpdateInfo = JsonConvert.DeserializeObject<UpdateInfo>(json);
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Warn, "check update fail.", ex);
                return false;
            }
            return UpdateInfo != null && Version.TryParse(UpdateInfo.LatestVersion, out var latest) && latest > currentVersion;
        }

        /// <summary>Starts downloading the installer; progress and the end come through the events.</summary>
        public void HttpDownLoadFile()
        {
            if (UpdateInfo == null || string.IsNullOrEmpty(UpdateInfo.DownloadUrl))
            {
                throw new InvalidOperationException("no update to download.");
            }
            var client = new WebClient();
            lock (_lock)
            {
                if (_client != null)
                {
                    client.Dispose();
                    return;
                }
                _client = client;
            }
            Directory.CreateDirectory(PathUtils.DownLoadPath);
            var target = InstallerPath;
            var tempFile = target + ".part";
            client.DownloadProgressChanged += (s, e) => ReportProcess?.Invoke(e.ProgressPercentage);
            client.DownloadFileCompleted += (s, e) => OnCompleted(e, tempFile, target);
            client.DownloadFileAsync(new Uri(new Uri(ServerUrl + "/"), UpdateInfo.DownloadUrl), tempFile);
        }

        public void CancelDownLoad()
        {
            lock (_lock)
            {
                _client?.CancelAsync();
            }
        }

        /// <summary>Deletes everything in the download folder.</summary>
        public void CleanUp()
        {
            try
            {
                if (Directory.Exists(PathUtils.DownLoadPath))
                {
                    foreach (var file in Directory.GetFiles(PathUtils.DownLoadPath))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Warn, "clean update folder fail.", ex);
            }
        }
        #endregion

        private void OnCompleted(AsyncCompletedEventArgs e, string tempFile, string target)
        {
            lock (_lock)
            {
                _client?.Dispose();
                _client = null;
            }
            if (e.Cancelled)
            {
                File.Delete(tempFile);
                return;
            }
            try
            {
                if (e.Error != null)
                {
                    throw e.Error;
                }
                File.Delete(target);
                File.Move(tempFile, target);
                FullyDownloaded?.Invoke(target, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, "download update fail.", ex);
                DownLoadError?.Invoke(ex);
            }
        }
    }
}
