using System.Security.Cryptography;
using System.Text;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// MD5 keys for file paths (material ids, cache folder names).
    /// </summary>
    public static class MD5Utl
    {
        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text.
        /// </summary>
        public static string GetMD5String(this string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
