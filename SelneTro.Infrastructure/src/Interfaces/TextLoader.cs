/*
 * Reads text templates as MaterialModel objects from every *.json file under a folder, subfolders
 * included, using Json.NET. Each file is read on its own, so a file that fails to read or parse is
 * logged and skipped without stopping the others.
 */
using Newtonsoft.Json;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace SelneTro.Infrastructure.Interfaces
{
    /// <summary>
    /// Loads the text templates shipped in a folder: one material description (*.json) each.
    /// </summary>
    public class TextLoader
    {
        #region Fields
        /// <summary>
        /// May be null; logging goes through ?. so a null logger only silences errors.
        /// </summary>
        private readonly ILog _logger;
        #endregion

        #region Constructor
        /// <summary>
        /// fileOpration is accepted but not kept.
        /// </summary>
        public TextLoader(ILog logger, IFileOpration fileOpration)
        {
            _logger = logger;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Every readable template under <paramref name="directory"/>; unreadable files are logged and skipped.
        /// </summary>
        public List<MaterialModel> LoadMultipleMaterial(string directory)
        {
            var materials = new List<MaterialModel>();
            // A missing folder gives an empty list rather than an exception.
            if (!Directory.Exists(directory))
            {
                return materials;
            }
            foreach (var file in Directory.GetFiles(directory, "*.json", SearchOption.AllDirectories))
            {
                try
                {
                    var material = JsonConvert.DeserializeObject<MaterialModel>(File.ReadAllText(file));
                    // A file holding only JSON null deserializes to null and is skipped.
                    if (material != null)
                    {
                        materials.Add(material);
                    }
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Error, $"Load text template [{file}] fail.", ex);
                }
            }
            return materials;
        }
        #endregion
    }
}
