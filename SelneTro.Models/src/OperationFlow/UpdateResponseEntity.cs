using SelneTro.UpdateService.ITF;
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
        public UpdateInfo UpdateInfo { get; set; }
        public Version CurrentVersion { get; set; }
        public bool IsDownLoading { get; set; }
    }
}
