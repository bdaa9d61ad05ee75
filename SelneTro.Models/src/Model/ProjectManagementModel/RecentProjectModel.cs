using System;
using System.IO;

namespace SelneTro.Models.Model.ProjectManagementModel
{
    /// <summary>
    /// An entry of the recent project list.
    /// </summary>
    public class RecentProjectModel
    {
        #region Properties

        public string Name { get; set; }
        public string Type { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// The saved project file.
        /// </summary>
        public string SavePath { get; set; }
        /// <summary>
        /// The project's copy in the recent-projects cache, whose folder the chooser deletes with an
        /// unusable entry; the entries' configs do not name it, so it is null and the folder of the
        /// user's saved file is never deleted.
        /// </summary>
        public string CppSavePath { get; set; }
        /// <summary>
        /// Preview image of the project.
        /// </summary>
        public string DisplayImg { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime LastEditTime { get; set; }
        /// <summary>
        /// Size of the project file in bytes.
        /// </summary>
        public long Size { get; set; }
        public bool IsAutoSave { get; set; }
        /// <summary>
        /// Whether the project file still exists (set by VerifyCanUse).
        /// </summary>
        public bool CanUse { get; set; }

        #endregion

        /// <summary>
        /// Checks that the project file still exists.
        /// </summary>
        public void VerifyCanUse()
        {
            CanUse = !string.IsNullOrEmpty(SavePath) && File.Exists(SavePath);
        }

        /// <summary>
        /// Takes the size and last write time from the project file, when it exists.
        /// </summary>
        public void InitProjectTime()
        {
            if (!CanUse)
            {
                return;
            }
            var fileInfo = new FileInfo(SavePath);
            LastEditTime = fileInfo.LastWriteTime;
            Size = fileInfo.Length;
        }
    }
}
