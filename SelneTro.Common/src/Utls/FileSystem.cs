using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.IO;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Folder and file helpers.
    /// </summary>
    public static class FileSystem
    {
        #region Methods
        /// <summary>
        /// Copies <paramref name="srcPath"/> with its sub folders into <paramref name="desPath"/>, replacing
        /// files; a missing source is logged and skipped.
        /// </summary>
        public static void CopyFolder(string srcPath, string desPath, ILog logger)
        {
            try
            {
                if (!Directory.Exists(srcPath))
                {
                    logger?.Log(LogType.Warn, $"CopyFolder: source [{srcPath}] not found.");
                    return;
                }
                Directory.CreateDirectory(desPath);
                foreach (var file in Directory.GetFiles(srcPath))
                {
                    File.Copy(file, Path.Combine(desPath, Path.GetFileName(file)), true);
                }
                foreach (var dir in Directory.GetDirectories(srcPath))
                {
                    CopyFolder(dir, Path.Combine(desPath, Path.GetFileName(dir)), logger);
                }
            }
            catch (Exception ex)
            {
                logger?.Log(LogType.Error, $"CopyFolder [{srcPath}] to [{desPath}] fail.", ex);
            }
        }

        /// <summary>
        /// The file's info, or null when it does not exist.
        /// </summary>
        public static FileInfo GetFileInfo(string filePath)
        {
            var info = new FileInfo(filePath);
            return info.Exists ? info : null;
        }

        /// <summary>
        /// Deletes a folder with everything in it; read-only files are deleted too.
        /// </summary>
        public static void DelDirectorys(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }
            Directory.Delete(directory, true);
        }
        #endregion
    }
}
