using System;
using System.IO;
using System.IO.Compression;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Zip packing of project and template files.
    /// </summary>
    public static class CompressUtl
    {
        #region Methods
        /// <summary>
        /// Packs <paramref name="files"/> (flat, by file name) into the zip <paramref name="zipFile"/>.
        /// </summary>
        public static bool CompressMulti(string[] files, string zipFile)
        {
            var tempFile = zipFile + ".tmp";
            using (var archive = ZipFile.Open(tempFile, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }
            if (File.Exists(zipFile))
            {
                File.Delete(zipFile);
            }
            File.Move(tempFile, zipFile);
            return true;
        }

        /// <summary>
        /// Unpacks <paramref name="zipFile"/> into <paramref name="desDirectory"/>; false with the error when
        /// the file is not a readable zip.
        /// </summary>
        public static bool DeCompressMulti(string zipFile, string desDirectory, out Exception exception)
        {
            exception = null;
            try
            {
                DeCompressDirectory(zipFile, desDirectory);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        /// <summary>
        /// Packs a folder with its sub folders into <paramref name="zipFile"/>.
        /// </summary>
        public static void CompressDirectory(string directory, string zipFile)
        {
            if (File.Exists(zipFile))
            {
                File.Delete(zipFile);
            }
            ZipFile.CreateFromDirectory(directory, zipFile);
        }

        /// <summary>
        /// Unpacks <paramref name="zipFile"/> into <paramref name="directory"/>, replacing files.
        /// </summary>
        public static void DeCompressDirectory(string zipFile, string directory)
        {
            Directory.CreateDirectory(directory);
            var root = Path.GetFullPath(directory);
            using (var archive = ZipFile.OpenRead(zipFile))
            {
                foreach (var entry in archive.Entries)
                {
                    var target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
        #endregion
    }
}
