using SelneTro.Common.Utls;
using System.Collections.Generic;
using System.IO;

namespace SelneTro.Bll.Services
{
    /// <summary>
    /// The LUT (.cube) files the program ships: name (file name without extension) to file path.
    /// </summary>
    public static class CubeLUTFilesService
    {
        #region Fields
        private const string LutFolder = "LUT";
        private static Dictionary<string, string> _cache;
        private static readonly object _lock = new object();
        #endregion

        #region Properties
        /// <summary>
        /// Label and value of the "no LUT" entry.
        /// </summary>
        public static string NoneLut { get; } = "None";
        #endregion

        #region Methods
        /// <summary>
        /// Reads the LUT folder once and returns the name → path table.
        /// </summary>
        public static Dictionary<string, string> GetCache()
        {
            lock (_lock)
            {
                if (_cache == null)
                {
                    _cache = new Dictionary<string, string>();
                    var folder = Path.Combine(PathUtils.ResCachePath, LutFolder);
                    if (Directory.Exists(folder))
                    {
                        foreach (var file in Directory.GetFiles(folder, "*.cube", SearchOption.AllDirectories))
                        {
                            var name = Path.GetFileNameWithoutExtension(file);
                            if (!_cache.ContainsKey(name))
                            {
                                _cache.Add(name, file);
                            }
                        }
                    }
                }
                return _cache;
            }
        }
        #endregion
    }
}
