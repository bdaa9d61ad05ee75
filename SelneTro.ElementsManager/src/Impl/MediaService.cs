/*
 * Keeps the user's imported media list as one JSON file in the cache folder. Loading, saving and
 * clearing each take the same lock, so these calls on one instance never overlap on the file. The
 * library's categories are a fixed list built fresh on each call.
 */
using Newtonsoft.Json;
using SelneTro.Common.Utls;
using SelneTro.ElementsManager.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace SelneTro.ElementsManager.Impl
{
    /// <summary>
    /// Keeps the imported media list in MediaData.json in the cache folder.
    /// </summary>
    public class MediaService : IMediaService
    {
        private readonly ILog _logger;
        /// <summary>
        /// A per-instance lock, so it only orders calls made through this instance.
        /// </summary>
        private readonly object _lock = new object();

        public MediaService(ILog logger)
        {
            _logger = logger;
        }

        private static string DataFile => Path.Combine(PathUtils.CachePath, "MediaData.json");

        public List<MaterialModel> LoadData()
        {
            lock (_lock)
            {
                try
                {
                    // A missing file, JSON that parses to null, or a read error all give an empty
                    // list, so callers never get null.
                    if (File.Exists(DataFile))
                    {
                        return JsonConvert.DeserializeObject<List<MaterialModel>>(File.ReadAllText(DataFile)) ?? new List<MaterialModel>();
                    }
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Error, "load media data fail.", ex);
                }
                return new List<MaterialModel>();
            }
        }

        public void SaveData(List<MaterialModel> materials)
        {
            lock (_lock)
            {
                // A null list is saved as an empty JSON array. Write errors are not caught here
                // and reach the caller.
                File.WriteAllText(DataFile, JsonConvert.SerializeObject(materials ?? new List<MaterialModel>()));
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                // Deleting a file that does not exist does nothing, so Clear works on a fresh
                // cache.
                File.Delete(DataFile);
            }
        }

        public List<ICategory> GetMaterialCategorys()
        {
            // A new list each call. My Album comes first and starts as the default, selected
            // category.
            return new List<ICategory>
            {
                new MaterialCategory { CategoryName = MediaType.My_Album, Default = true, IsSelected = true },
                new MaterialCategory { CategoryName = MediaType.Videos },
                new MaterialCategory { CategoryName = MediaType.Pictures },
                new MaterialCategory { CategoryName = MediaType.Music }
            };
        }
    }
}
