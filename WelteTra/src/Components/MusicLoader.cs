using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;

namespace WelteTra.Components
{
    /// <summary>
    /// Loads the music shipped in a folder: every audio file, in name order.
    /// </summary>
    public class MusicLoader
    {
        #region Fields
        private readonly ILog _logger;
        private readonly IFileOpration _fileOpration;
        #endregion

        #region Constructor
        public MusicLoader(ILog logger, IFileOpration fileOpration)
        {
            _logger = logger;
            _fileOpration = fileOpration;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The audio files of <paramref name="directory"/> as materials, SortIndex in name order; unreadable files are left out.
        /// </summary>
        public List<MaterialModel> LoadMultipleMaterial(string directory)
        {
            var materials = new List<MaterialModel>();
            if (!Directory.Exists(directory))
            {
                return materials;
            }
            var thumbManager = new ThumbManager(_logger, PathUtils.ThumbCachePath);
            var files = Directory.GetFiles(directory).Where(f => _fileOpration.AudioTypeList.Contains(Path.GetExtension(f).ToLower())).OrderBy(f => f).ToList();
            for (int i = 0; i < files.Count; i++)
            {
                var material = _fileOpration.GetModelByFileImport(files[i], thumbManager, i);
                if (material != null)
                {
                    materials.Add(material);
                }
            }
            return materials;
        }
        #endregion
    }
}
