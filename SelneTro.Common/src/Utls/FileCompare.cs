using System.Collections.Generic;
using System.IO;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Two files are equal when they have the same name and the same content (size, then MD5).
    /// </summary>
    public class FileCompare : IEqualityComparer<FileInfo>
    {
        #region Methods
        public bool Equals(FileInfo x, FileInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return x.Name == y.Name && x.Length == y.Length && Hash(x) == Hash(y);
        }

        public int GetHashCode(FileInfo obj)
        {
            return $"{obj.Name}{obj.Length}".GetHashCode();
        }

        private static string Hash(FileInfo file)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var stream = file.OpenRead())
            {
                return System.BitConverter.ToString(md5.ComputeHash(stream));
            }
        }
        #endregion
    }
}
