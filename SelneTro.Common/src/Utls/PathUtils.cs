using System;
using System.Configuration;
using System.IO;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Folders of the install folder (read-only resources, "*AppPath") and of the user's data folder
    /// (%LocalAppData%\SolreVio SelneTro, caches and settings); user folders are created when missing.
    /// </summary>
    public static class PathUtils
    {
        #region Install folder
        /// <summary>
        /// The install folder.
        /// </summary>
        public static string AppPath => AppDomain.CurrentDomain.BaseDirectory;

        public static string ConfigAppPath => Path.Combine(AppPath, "Configs");

        public static string ImagesAppPath => Path.Combine(AppPath, "Images");

        public static string HelpVideoAppPath => Path.Combine(AppPath, "HelpVideo");

        public static string TempFilesAppPath => Path.Combine(AppPath, "TempFiles");

        public static string ResCacheAppPath => Path.Combine(AppPath, "ResCache");

        public static string PhotoalbumAppPath => Path.Combine(AppPath, "Photoalbum");

        public static string TplMaterialAppPath => Path.Combine(AppPath, "TplMaterial");

        /// <summary>
        /// Files the licence check reads; copied to <see cref="PasCheckCachePath"/> at start.
        /// </summary>
        public static string PasCheckAppPath => Path.Combine(AppPath, "PasCheck");
        #endregion

        #region User data folder
        /// <summary>
        /// The user's data folder.
        /// </summary>
        public static string CachePath => Ensure(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolreVio SelneTro"));

        public static string LocalConfigsPath => Ensure(Path.Combine(CachePath, "Configs"));

        public static string LogPath => Ensure(Path.Combine(CachePath, "Log"));

        /// <summary>
        /// Where the engine writes its crash reports: the log folder, whose dumps are sent with the logs.
        /// </summary>
        public static string RptFullPath => LogPath;

        public static string BackupPath => Ensure(Path.Combine(CachePath, "Backup"));

        public static string DownLoadPath => Ensure(Path.Combine(CachePath, "DownLoad"));

        public static string SkinCachPath => Ensure(Path.Combine(CachePath, "Skin"));

        public static string TempFilesCachPath => Ensure(Path.Combine(CachePath, "TempFiles"));

        public static string ResCachePath => Ensure(Path.Combine(CachePath, "ResCache"));

        public static string PhotoalbumCachePath => Ensure(Path.Combine(CachePath, "Photoalbum"));

        public static string TplMaterialCachPath => Ensure(Path.Combine(CachePath, "TplMaterial"));

        public static string PasCheckCachePath => Ensure(Path.Combine(CachePath, "PasCheck"));

        public static string ThumbCachePath => Ensure(Path.Combine(CachePath, "Thumb"));

        public static string TimeLineCachePath => Ensure(Path.Combine(CachePath, "TimeLine"));

        public static string AudioCachePath => Ensure(Path.Combine(CachePath, "Audio"));

        public static string AudioImageCachePath => Ensure(Path.Combine(CachePath, "AudioImage"));

        public static string MaterialCachePath => Ensure(Path.Combine(CachePath, "Material"));

        public static string MusicConvertCachePath => Ensure(Path.Combine(CachePath, "MusicConvert"));

        public static string VideoConvertCachePath => Ensure(Path.Combine(CachePath, "VideoConvert"));

        /// <summary>
        /// One sub folder per project, holding its auto-saved file and recent-list entry.
        /// </summary>
        public static string RecentProjectsCachePath => Ensure(Path.Combine(CachePath, "RecentProjects"));

        /// <summary>
        /// Scratch folders used while a project file is packed or unpacked.
        /// </summary>
        public static string ProjectTempCachPath => Ensure(Path.Combine(CachePath, "ProjectTemp"));
        #endregion

        #region Settings
        /// <summary>
        /// Whether user operations are collected (appSettings "IsWriteUserData" = "1").
        /// </summary>
        public static bool IsCollectCmds => ConfigurationManager.AppSettings.Get("IsWriteUserData") == "1";
        #endregion

        #region Methods
        /// <summary>
        /// Deletes the engine's temporary .xml files left in the temp folder.
        /// </summary>
        public static void DeleteTempXmlFile()
        {
            foreach (var file in Directory.GetFiles(TempFilesCachPath, "*.xml", SearchOption.TopDirectoryOnly))
            {
                TryDelete(() => File.Delete(file));
            }
        }

        /// <summary>
        /// Empties the timeline thumbnail cache.
        /// </summary>
        public static void DeleteTimelineCache()
        {
            foreach (var dir in Directory.GetDirectories(TimeLineCachePath))
            {
                TryDelete(() => Directory.Delete(dir, true));
            }
            foreach (var file in Directory.GetFiles(TimeLineCachePath))
            {
                TryDelete(() => File.Delete(file));
            }
        }

        private static string Ensure(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        private static void TryDelete(Action delete)
        {
            try
            {
                delete();
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
        #endregion
    }
}
