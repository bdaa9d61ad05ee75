using Newtonsoft.Json;
using SelneTro.GAService.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace SelneTro.GAService.Impl
{
    /// <summary>
    /// Posts records to the analytics service at the appSettings key "gaServerUrl"
    /// (records to "event", files to "upload"). Without the key, records are dropped.
    /// </summary>
    public class RecordGAImpl : IRecordGA
    {
        private const string ServerUrlKey = "gaServerUrl";
        private readonly ILog _logger;
        private readonly string _serverUrl;
        /// <summary>
        /// There is one id per instance, so each new RecordGAImpl, such as the one UploadCrashFile
        /// creates, reports under a different client id.
        /// </summary>
        private readonly string _clientId = Guid.NewGuid().ToString("N");

        public RecordGAImpl(ILog logger)
        {
            _logger = logger;
            // Trailing slashes are dropped so that "/event" and "/upload" join with exactly one
            // slash, even when the setting ends in "/".
            _serverUrl = ConfigurationManager.AppSettings.Get(ServerUrlKey)?.TrimEnd('/');
        }

        #region IRecordGA
        public void Record(string kind, string data)
        {
            if (string.IsNullOrEmpty(_serverUrl))
            {
                return;
            }
            var body = JsonConvert.SerializeObject(new { clientId = _clientId, kind, data, time = DateTime.UtcNow });
            // This runs on a pool thread so the caller does not wait for the network. The time is
            // stamped when Record is called, not when the data is sent.
            Task.Run(() => Send(_serverUrl + "/event", "application/json", System.Text.Encoding.UTF8.GetBytes(body)));
        }

        public void UploadFile(string filePath)
        {
            if (string.IsNullOrEmpty(_serverUrl) || !File.Exists(filePath))
            {
                return;
            }
            // This blocks the caller, unlike Record, and reads the whole file into memory. Only
            // the escaped file name goes into the query.
            Send(_serverUrl + "/upload?name=" + Uri.EscapeDataString(Path.GetFileName(filePath)), "application/octet-stream", File.ReadAllBytes(filePath));
        }
        #endregion

        private void Send(string url, string contentType, byte[] body)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = contentType;
                    // Any send failure, including an HTTP error status, is only logged. Nothing is
                    // retried.
                    client.UploadData(url, "POST", body);
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Debug, $"analytics send fail:{url}", ex);
            }
        }
    }
}
