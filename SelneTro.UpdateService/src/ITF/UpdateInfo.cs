using System.Collections.Generic;

namespace SelneTro.UpdateService.ITF
{
    /// <summary>
    /// Answer of the update server's version check (JSON).
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>Newest version, e.g. "1.2.0".</summary>
        public string LatestVersion { get; set; }

        public string Description { get; set; }

        /// <summary>One line per change.</summary>
        public List<string> UpgradeInfos { get; set; }

        /// <summary>Installer url, absolute or relative to the update server url.</summary>
        public string DownloadUrl { get; set; }

        /// <summary>Installer file name.</summary>
        public string FileName { get; set; }

        /// <summary>Installer size in bytes.</summary>
        public long Size { get; set; }
    }
}
