using SelneTro.Common.Utls;
using SelneTro.Models;
using System.IO;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// Files of a text clip in the temp cache.
    /// </summary>
    internal static class FileHelper
    {
        #region Methods
        /// <summary>
        /// Restores the clip's HTML pages (<c>{id}.HTML</c> and <c>{id}_fullscreen.HTML</c>) from the
        /// material's original pages, overwriting the edited ones.
        /// </summary>
        public static void CopyHtml(MaterialModel rawModel, string id)
        {
            File.Copy(rawModel.PlayUrl, Path.Combine(PathUtils.TempFilesCachPath, id + ".HTML"), true);
            File.Copy(rawModel.FullScreenUrl, Path.Combine(PathUtils.TempFilesCachPath, id + "_fullscreen.HTML"), true);
        }
        #endregion
    }
}
