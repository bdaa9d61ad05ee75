using System;
using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Result of the update check.
    /// </summary>
    public class UpdateResponseEntity
    {
        public string FullyDownLoadPath { get; set; }
        public bool CheckUpdate { get; set; }
        public string UpdateVersionDisPlayStr { get; set; }
        public string UpdateDescription { get; set; }
        public List<string> UpgradeInfos { get; set; }
        /// <summary>
        /// The update server's version answer (UpdateService.ITF.UpdateInfo; LatestVersion ...).
        /// </summary>
        public dynamic UpdateInfo { get; set; }
        public Version CurrentVersion { get; set; }
        public bool IsDownLoading { get; set; }
    }
}
