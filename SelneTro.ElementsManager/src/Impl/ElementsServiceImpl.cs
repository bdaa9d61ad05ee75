/*
 * Serves the material library from JSON configs and keeps those configs and the downloaded
 * materials on disk. LoadMaterials maps a resource type to its config file, preferring the fetched
 * online copy over the shipped one. It keeps only the materials of that type and checks each one's
 * local files through ResolveMaterialResource. DownLoadAsync saves a material into a temporary
 * file, unpacks or copies it into a cache folder named after the material's ID, then resolves it
 * again. InitiateOnlineVersion and InitOnlineTrendingConfig write into the local configs folder
 * that ReadConfig reads first.
 */
using Newtonsoft.Json;
using SelneTro.Common.Utls;
using SelneTro.Common.WebService;
using SelneTro.ElementsManager.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.ResourceUpdateModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SelneTro.ElementsManager.Impl
{
    /// <summary>
    /// Reads the material configs (JSON: [{"Name":category,"Materials":[MaterialModel...]}]) from the
    /// local configs folder (online copies) or else the shipped one, and downloads online materials
    /// into the material cache.
    /// </summary>
    public class ElementsServiceImpl : IElementsService
    {
        #region fields
        /// <summary>
        /// Stored in the local configs folder; records the Config and Version pairs of the last
        /// index fetch, so unchanged configs are not fetched again.
        /// </summary>
        private const string OnlineIndexFile = "online_version.json";
        private const string TrendingFile = "trending.json";
        private readonly string _localConfigsPath;
        private readonly string _configAppPath;
        private readonly ILog _logger;
        #endregion

        public ElementsServiceImpl(string localConfigsPath, string configAppPath, ILog logger, IFileOpration fileOpration)
        {
            _localConfigsPath = localConfigsPath;
            _configAppPath = configAppPath;
            _logger = logger;
        }

        #region IElementsService
        /// <summary>
        /// The result is two empty lists for a type without a config file or with an unreadable
        /// config. Otherwise it holds one category per config category that has at least one
        /// matching material.
        /// </summary>
        public Tuple<List<ICategory>, List<MaterialModel>> LoadMaterials(ResourceTypes resourceType)
        {
            var categories = new List<ICategory>();
            var materials = new List<MaterialModel>();
            string file = ConfigFile(resourceType);
            if (file != null)
            {
                foreach (var category in ReadConfig(file))
                {
                    // A category without a Materials array counts as empty. Categories left with
                    // no item of the requested type are skipped entirely.
                    var items = (category.Materials ?? new List<MaterialModel>()).Where(t => IsOfType(t, resourceType)).ToList();
                    if (items.Count == 0)
                    {
                        continue;
                    }
                    foreach (var material in items)
                    {
                        // Writes the category name into each material, so the returned models
                        // carry the category they were listed under.
                        material.Category = category.Name;
                        material.CategoryPathName = category.Name;
                        ResolveMaterialResource(material, resourceType);
                    }
                    // Count is the number of filtered items. IsDownload is true only when every
                    // one of them resolved to local files.
                    categories.Add(new MaterialCategory { CategoryName = category.Name, Count = items.Count, IsDownload = items.All(t => t.IsDownload) });
                    materials.AddRange(items);
                }
            }
            return Tuple.Create(categories, materials);
        }

        public bool ResolveMaterialResource(MaterialModel material, ResourceTypes resourceType)
        {
            if (material == null)
            {
                return false;
            }
            // System materials are looked for in the shipped Resources folder, and all others in
            // the cache folder of their ID. A null ID points at the cache root itself.
            string folder = material.IsSystem ? Path.Combine(_configAppPath, "Resources") : Path.Combine(PathUtils.MaterialCachePath, material.ID ?? string.Empty);
            string path = string.IsNullOrEmpty(material.FileName) ? folder : Path.Combine(folder, material.FileName);
            // With a FileName, that file must exist. Without one, the folder counts only if it
            // holds at least one entry, so an empty cache folder means not downloaded.
            material.IsDownload = File.Exists(path) || (path == folder && Directory.Exists(folder) && Directory.EnumerateFileSystemEntries(folder).Any());
            if (material.IsDownload)
            {
                // The paths are set only on success. On failure they keep whatever values they
                // had, but IsDownload is false.
                material.MaterialPath = folder;
                material.SourceFileAddress = path;
            }
            return material.IsDownload;
        }

        public async Task<bool> DownLoadAsync(IWebService webService, MaterialModel material, Action<int, int> progress, CancellationToken token = default)
        {
            // A material with no download URL returns false without touching the disk.
            if (string.IsNullOrEmpty(material?.MaterialDownLoadUrl))
            {
                return false;
            }
            string folder = Path.Combine(PathUtils.MaterialCachePath, material.ID);
            string tempFile = Path.Combine(PathUtils.MaterialCachePath, material.ID + ".download");
            try
            {
                // Cancelling the token calls CancelAsync, which makes the awaited download throw.
                // The catch then turns this into false.
                using (var client = new WebClient())
                using (token.Register(client.CancelAsync))
                {
                    client.DownloadProgressChanged += (s, e) => progress?.Invoke((int)e.TotalBytesToReceive, e.ProgressPercentage);
                    await client.DownloadFileTaskAsync(new Uri(material.MaterialDownLoadUrl), tempFile);
                }
                Directory.CreateDirectory(folder);
                // Chooses by the extension of the URL's path, ignoring any query. For example, a
                // path ending in "pack.ZIP" is unpacked, while one ending in "song.mp3" is copied.
                if (Path.GetExtension(new Uri(material.MaterialDownLoadUrl).AbsolutePath).Equals(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    ZipFile.ExtractToDirectory(tempFile, folder);
                }
                else
                {
                    // The copy is named after FileName or, when that is empty, after the URL's
                    // last path segment, and it overwrites an existing file.
                    File.Copy(tempFile, Path.Combine(folder, string.IsNullOrEmpty(material.FileName) ? Path.GetFileName(new Uri(material.MaterialDownLoadUrl).AbsolutePath) : material.FileName), true);
                }
                // The last progress report gives the downloaded file's size and 100 percent.
                progress?.Invoke((int)new FileInfo(tempFile).Length, 100);
                // Success means the same check LoadMaterials uses passes, so a download that did
                // not yield the expected file, or a non-empty folder, still returns false.
                return ResolveMaterialResource(material, ResourceTypes.Null);
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, $"download material {material.ID} fail.", ex);
                return false;
            }
            finally
            {
                // The temporary file is removed on both success and failure.
                File.Delete(tempFile);
            }
        }

        public async Task InitiateOnlineVersion(string url, string appVersion)
        {
            // LoadOnlineMaterialType returns an empty list when the index cannot be read, and the
            // loop then does nothing.
            var types = await new OnlineMaterialTypeService(_logger).LoadOnlineMaterialType(url, appVersion);
            var known = ReadJson<List<OnlineMaterialType>>(Path.Combine(_localConfigsPath, OnlineIndexFile)) ?? new List<OnlineMaterialType>();
            // Entries without a config name or a URL are skipped.
            foreach (var type in types.Where(t => !string.IsNullOrEmpty(t.Config) && !string.IsNullOrEmpty(t.Url)))
            {
                // Only the file-name part of Config is used, so the copy always lands directly in
                // the local configs folder.
                string target = Path.Combine(_localConfigsPath, Path.GetFileName(type.Config));
                // Skipped only when the local copy exists and the last saved index lists the same
                // Config with the same Version.
                if (File.Exists(target) && known.Any(k => k.Config == type.Config && k.Version == type.Version))
                {
                    continue;
                }
                // Fetch logs and swallows its own failures, so one failed config does not stop the
                // others.
                await Fetch(type.Url, target);
            }
            // The index is rewritten with exactly the types just fetched, whatever the outcome of
            // each Fetch.
            File.WriteAllText(Path.Combine(_localConfigsPath, OnlineIndexFile), JsonConvert.SerializeObject(types));
        }

        public Task InitOnlineTrendingConfig(string url, string appVersion)
        {
            if (string.IsNullOrEmpty(url))
            {
                return Task.CompletedTask;
            }
            // The version is appended as a query parameter: "&version=" when the URL already has a
            // '?', otherwise "?version=".
            return Fetch($"{url}{(url.Contains("?") ? "&" : "?")}version={Uri.EscapeDataString(appVersion)}", Path.Combine(_localConfigsPath, TrendingFile));
        }
        #endregion

        #region private
        /// <summary>Config file of a resource type; null for types without one.</summary>
        private static string ConfigFile(ResourceTypes resourceType)
        {
            // Several types share one file, for example Audio and Music both read music.json.
            // IsOfType then separates the types that share visual_effect.json.
            switch (resourceType)
            {
                case ResourceTypes.Effect: return "effect.json";
                case ResourceTypes.Transition: return "transition.json";
                case ResourceTypes.Audio:
                case ResourceTypes.Music: return "music.json";
                case ResourceTypes.Title:
                case ResourceTypes.Text: return "text.json";
                case ResourceTypes.Caption: return "BubbleText.json";
                case ResourceTypes.Animation:
                case ResourceTypes.Elements: return "elements.json";
                case ResourceTypes.Element:
                case ResourceTypes.VisualEffect:
                case ResourceTypes.Motion: return "visual_effect.json";
                default: return null;
            }
        }

        /// <summary>visual_effect.json holds the filters and the pan-and-zoom motions.</summary>
        private static bool IsOfType(MaterialModel material, ResourceTypes resourceType)
        {
            switch (resourceType)
            {
                // Motion keeps only motion materials, while Element and VisualEffect keep
                // everything else in the same file.
                case ResourceTypes.Motion: return material._Type == MaterialType.Motion;
                case ResourceTypes.Element:
                case ResourceTypes.VisualEffect: return material._Type != MaterialType.Motion;
                default: return true;
            }
        }

        /// <summary>The online copy wins over the shipped one.</summary>
        private List<ConfigCategory> ReadConfig(string file)
        {
            string local = Path.Combine(_localConfigsPath, file);
            // A missing or unparsable config yields an empty list, so callers never get null.
            return ReadJson<List<ConfigCategory>>(File.Exists(local) ? local : Path.Combine(_configAppPath, file)) ?? new List<ConfigCategory>();
        }

        private T ReadJson<T>(string path) where T : class
        {
            try
            {
                // A missing file gives null without logging. A read or parse error is logged and
                // also gives null.
                return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Error, $"read config {path} fail.", ex);
                return null;
            }
        }

        private async Task Fetch(string url, string target)
        {
            try
            {
                using (var client = new WebClient())
                {
                    var content = await client.DownloadStringTaskAsync(new Uri(url));
                    // The file is written only after the whole response has arrived, so a failed
                    // fetch leaves the previous copy in place.
                    File.WriteAllText(target, content);
                }
            }
            catch (Exception ex)
            {
                _logger?.Log(LogType.Warn, $"fetch online config {url} fail.", ex);
            }
        }

        /// <summary>
        /// Shape of one top-level entry of a material config.
        /// </summary>
        private class ConfigCategory
        {
            public string Name { get; set; }

            public List<MaterialModel> Materials { get; set; }
        }
        #endregion
    }
}
