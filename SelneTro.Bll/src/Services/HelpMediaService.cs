using SelneTro.Common.Utls;
using System;
using System.IO;

namespace SelneTro.Bll.Services
{
    /// <summary>
    /// Keeps track of the software's first run.
    /// </summary>
    public static class HelpMediaService
    {
        #region Fields
        private const string FirstRunFlagFile = "firstrun.flag";
        #endregion

        #region Methods
        /// <summary>
        /// True only on the first run: the flag file is written the first time it is checked.
        /// </summary>
        public static bool IsFirstRun()
        {
            var flagPath = Path.Combine(PathUtils.CachePath, FirstRunFlagFile);
            if (File.Exists(flagPath))
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(PathUtils.CachePath);
                File.WriteAllText(flagPath, DateTime.Now.ToString("o"));
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return true;
        }
        #endregion
    }
}
