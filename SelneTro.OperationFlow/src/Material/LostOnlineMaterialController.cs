/*
 * Downloads online materials that are missing locally and reports their progress through two
 * callbacks supplied by the caller. Download first removes materials from the list by type,
 * depending on which config files exist in the local configs folder, and then passes the list to
 * DoDownload. DoDownload awaits the elements service for each material and forwards each progress
 * report to both callbacks with IsDownloading true. It then sends one final report with
 * IsDownloading false from a finally block. ConvertCategoryToResourceType supplies the resource
 * type attached to every report.
 */
using SelneTro.Common.Utls;
using SelneTro.Common.WebService;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.OperationFlow.Material
{
    /// <summary>
    /// 处理在线素材丢失，主要是下载。
    /// </summary>
    public class LostOnlineMaterialController : IDisposable
    {
        #region fields
        ILog _logger = null;
        IElementsService _elementsService = null;
        IWebService _webService = null;
        #endregion
        /// <summary>
        /// Resolves its services from Application.Current, so it needs a running WPF Application
        /// with ILog and IElementsService registered.
        /// </summary>
        public LostOnlineMaterialController()
        {
            _logger = Application.Current.GetService<ILog>();
            _elementsService = Application.Current.GetService<IElementsService>();
            // Each controller creates its own HTTP web service, and every download call reuses it.
            _webService = new HttpWebService(_logger);
        }

        /// <summary>
        /// 异步下载
        /// </summary>
        /// <param name="lostOnlineMaterials"></param>
        /// <param name="downloadEventHandle">下载进度回调</param>
        /// <returns></returns>
        public async Task Download(List<MaterialModel> lostOnlineMaterials, Action<string, bool, int, int> downloadEventHandle, Action<DownloadEventHandleModel> materialUiProgressUpdate, CancellationToken token=default) 
        {
            // Each flag checks one config file, once per call and before any pruning. Block
            // materials have no such check, so they always stay in the list.
            var isExistEffectJson = File.Exists(Path.Combine(PathUtils.LocalConfigsPath, "effect.json")); ;
            var isExistElementsJson = File.Exists(Path.Combine(PathUtils.LocalConfigsPath, "elements.json"));
            var isExistMusicJson = File.Exists(Path.Combine(PathUtils.LocalConfigsPath, "music.json"));
            var isExistTextJson = File.Exists(Path.Combine(PathUtils.LocalConfigsPath, "text.json"));
            var isExistTransitionJson = File.Exists(Path.Combine(PathUtils.LocalConfigsPath, "transition.json"));
            var isExistVisualEffectJson = File.Exists(Path.Combine(PathUtils.LocalConfigsPath, "visual_effect.json"));
            var isExistBubbleTextJson = File.Exists(Path.Combine(PathUtils.LocalConfigsPath, "BubbleText.json"));

            if (!isExistEffectJson)
            {
                // Types whose local config file is absent are dropped from the caller's list
                // before any download; the list is changed in place.
                lostOnlineMaterials.RemoveAll(t => t._Type == MaterialType.Effect);
            }
            if (!isExistElementsJson)
            {
                lostOnlineMaterials.RemoveAll(t => t._Type == MaterialType.Element);
            }
            if (!isExistMusicJson)
            {
                lostOnlineMaterials.RemoveAll(t => t._Type == MaterialType.BgMusic);
            }
            if (!isExistTextJson)
            {
                lostOnlineMaterials.RemoveAll(t => t._Type == MaterialType.Text);
            }
            if (!isExistTransitionJson)
            {
                lostOnlineMaterials.RemoveAll(t => t._Type == MaterialType.Transition);
            }
            if (!isExistVisualEffectJson)
            {
                lostOnlineMaterials.RemoveAll(t => t._Type == MaterialType.VisualEffect);
            }
            if (!isExistBubbleTextJson)
            {
                lostOnlineMaterials.RemoveAll(t => t._Type == MaterialType.TextBubble);
            }
            // The list passed on is the pruned one. If every item was removed, no download runs
            // and neither callback fires.
            await DoDownload(lostOnlineMaterials, downloadEventHandle, materialUiProgressUpdate, token);
        }

        /// <summary>
        /// Both callbacks may be null, since each one is invoked with a null-conditional call.
        /// </summary>
        private async Task DoDownload(List<MaterialModel> lostOnlineMaterials, Action<string, bool, int, int> downloadEventHandle, Action<DownloadEventHandleModel> materialUiProgressUpdate, CancellationToken token = default) 
        {
            // Materials download one at a time, in list order.
            foreach (var material in lostOnlineMaterials)
            {
                // These locals are reset for each material. The progress lambda writes to them,
                // and the finally block reports their last values, so a material that fails before
                // any progress arrives reports a total of 0 and a progress of 0.
                int progress = 0;
                int totalSize = 0;
                var isDownload = false;
                var downloadComplete = false;
                // Computed outside the try so the final report in the finally block can still use
                // it.
                ResourceTypes resourceType = ConvertCategoryToResourceType(material);
                try
                {   
                    // On cancellation the remaining materials are skipped. The finally block still
                    // reports the current one as not complete.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    // The token is also passed to the service, so a cancellation requested during
                    // a download can end it there.
                    downloadComplete = await _elementsService.DownLoadAsync(_webService, material, (total, percentage) =>
                    {
                        totalSize = total;
                        progress = percentage;
                        // Marked as downloaded only when the reported percentage reaches exactly
                        // 100.
                        isDownload = progress == 100;
                        // Progress reports send isDownload, which becomes true once the percentage
                        // reaches 100 even if the overall result later fails.
                        downloadEventHandle?.Invoke(material.ID, isDownload, totalSize, progress);
                        materialUiProgressUpdate?.Invoke(new DownloadEventHandleModel()
                        {
                            MaterialModel = material,
                            IsDownload = isDownload,
                            IsDownloading = true,
                            ProgressValue = progress,
                            ResourceType = resourceType,
                        });
                    }, token);
                    // Even after progress reached 100, a failed overall result resets isDownload.
                    if (!downloadComplete)
                    {
                        isDownload = false;
                    }
                    // The model's flag follows the overall result, not the progress. If an
                    // exception is thrown, this line is skipped and the model keeps its previous
                    // value.
                    material.IsDownload = downloadComplete;
                }
                catch (Exception ex)
                {
                    // The exception is logged by its message and swallowed, so the loop moves on
                    // to the next material and downloadComplete stays false.
                    _logger.Log(LogFactory.LogType.Error, ex.Message);
                }
                finally
                {
                    // Unlike the progress reports, the final report sends downloadComplete as its
                    // second argument. Example: progress reached 100 but the result was false, so
                    // the final report is false with a progress of 100.
                    downloadEventHandle?.Invoke(material.ID, downloadComplete, totalSize, progress);
                    materialUiProgressUpdate?.Invoke(new DownloadEventHandleModel()
                    {
                        MaterialModel = material,
                        IsDownload = isDownload,
                        IsDownloading = false,
                        ProgressValue = progress,
                        ResourceType = resourceType,
                        DownloadComplete = downloadComplete,
                    });
                }
            }
        }

        /// <summary>
        /// Example: MaterialType.BgMusic maps to ResourceTypes.Music.
        /// </summary>
        private ResourceTypes ConvertCategoryToResourceType(MaterialModel material)
        {
            // Material types with no mapping become ResourceTypes.Null.
            ResourceTypes resourceType = material._Type switch
            {
                MaterialType.Text => ResourceTypes.Text,
                MaterialType.Transition => ResourceTypes.Transition,
                MaterialType.Effect => ResourceTypes.Effect,
                MaterialType.Block => ResourceTypes.Block,
                MaterialType.BgMusic => ResourceTypes.Music,
                MaterialType.Element => ResourceTypes.Elements,
                MaterialType.VisualEffect => ResourceTypes.VisualEffect,
                MaterialType.TextBubble => ResourceTypes.TextBubble,
                _ => ResourceTypes.Null
            };
            return resourceType;
        }

        #region MyRegion

        /// <summary>
        /// The controller holds nothing to release, so Dispose does nothing.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}
