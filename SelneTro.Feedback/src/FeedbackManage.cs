using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace SelneTro.Feedback
{
    /// <summary>
    /// Sends the user's data (settings, logs, backups) to the report FTP server and opens the
    /// feedback page with the id of the upload.
    /// </summary>
    public class FeedbackManage
    {
        private readonly string _feedbackUrl;

        public FeedbackManage(string feedbackUrl)
        {
            _feedbackUrl = feedbackUrl;
        }

        #region properties
        /// <summary>Product sign put in front of the upload's name.</summary>
        public string SoftwareSign { get; set; }

        public string FtpUrl { get; set; }

        public string FtpUser { get; set; }

        public string FtpPwd { get; set; }
        #endregion

        /// <summary>
        /// Zips the files directly in cachePath and the whole otherPaths folders, uploads the zip
        /// and opens the feedback page. Without an FTP server the page opens with attachid=false.
        /// </summary>
        public void Feedback(string cachePath, string[] otherPaths)
        {
            string attachId = "false";
            if (!string.IsNullOrEmpty(FtpUrl))
            {
                string id = $"{SoftwareSign}_{DateTime.Now:yyyyMMddHHmmss}_{Guid.NewGuid():N}";
                string zipPath = Path.Combine(Path.GetTempPath(), id + ".zip");
                try
                {
                    Pack(zipPath, cachePath, otherPaths);
                    Upload(zipPath, id + ".zip");
                    attachId = id;
                }
                finally
                {
                    File.Delete(zipPath);
                }
            }
            string splitter = _feedbackUrl.Contains("?") ? "&" : "?";
            Process.Start(_feedbackUrl + splitter + "attachid=" + attachId);
        }

        #region private
        private static void Pack(string zipPath, string cachePath, string[] otherPaths)
        {
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                if (Directory.Exists(cachePath))
                {
                    foreach (var file in Directory.GetFiles(cachePath))
                    {
                        Add(zip, file, Path.GetFileName(file));
                    }
                }
                foreach (var folder in otherPaths ?? new string[0])
                {
                    if (!Directory.Exists(folder))
                    {
                        continue;
                    }
                    string root = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar));
                    foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        Add(zip, file, Path.Combine(root, file.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar)));
                    }
                }
            }
        }

        /// <summary>Reads shared, since the logger may still hold the current log file.</summary>
        private static void Add(ZipArchive zip, string file, string entryName)
        {
            using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var target = zip.CreateEntry(entryName).Open())
            {
                source.CopyTo(target);
            }
        }

        private void Upload(string zipPath, string name)
        {
            var request = (FtpWebRequest)WebRequest.Create(FtpUrl.TrimEnd('/') + "/" + name);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(FtpUser, FtpPwd);
            using (var source = File.OpenRead(zipPath))
            using (var target = request.GetRequestStream())
            {
                source.CopyTo(target);
            }
            using (request.GetResponse())
            {
            }
        }
        #endregion
    }
}
