/*
 * Holds the thumbnail folder path and creates that folder on every read of ThumbPath.
 */
using SelneTro.LogFactory.ITF;
using System.IO;

namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// Thumbnail folder handed to the file import (<see cref="IFileOpration"/>).
    /// </summary>
    public class ThumbManager : IThumb
    {
        #region Fields
        private readonly string _thumbPath;
        #endregion

        #region Constructor
        /// <summary>
        /// The logger is not kept.
        /// </summary>
        public ThumbManager(ILog logger, string thumbPath)
        {
            _thumbPath = thumbPath;
        }
        #endregion

        #region IThumb
        public string ThumbPath
        {
            get
            {
                // Does nothing when the folder exists, so callers can always write straight into
                // the returned path.
                Directory.CreateDirectory(_thumbPath);
                return _thumbPath;
            }
        }
        #endregion
    }
}
