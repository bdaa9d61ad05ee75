using SelneTro.Bridge;
using SelneTro.ExportService;
using SelneTro.Models.Model.RatioModel;
using System;
using System.Collections.Generic;
using EPort = SelneTro.Communication.EPort;

namespace SelneTro.ExportModule
{
    /// <summary>
    /// The export window's calls to the back end. A path is named after its back-end method;
    /// a call of several arguments sends them in a dictionary keyed by the method's parameter names.
    /// </summary>
    internal static class ApiClient
    {
        #region AspectRatio
        /// <summary>
        /// The current project's aspect ratio.
        /// </summary>
        public static AspectRatioModel GetAspectRatioModel()
        {
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "PTProject.GetAspectRatio" });
            return response.IsSuccess() ? response.Data as AspectRatioModel : null;
        }
        #endregion

        #region LimitRule
        /// <summary>
        /// Counts a finished export against the free edition's free exports.
        /// </summary>
        public static void CheckingExportComplete()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "LimitRule.CheckingExportComplete" });
        }
        #endregion

        #region Export
        /// <summary>
        /// The formats, sizes and encoders, with the sizes fitted to <paramref name="aspectRatio"/>.
        /// </summary>
        public static ExportConfig LoadExportConfig(AspectRatioModel aspectRatio)
        {
            var response = Entry.Instance.CallApi(new RequestEntity { Path = "Export.LoadExportConfig", Data = aspectRatio });
            return response.IsSuccess() ? response.Data as ExportConfig : null;
        }

        /// <summary>
        /// Estimated size in MB of an export of <paramref name="duration"/> at <paramref name="platFormTypeItem"/>.
        /// </summary>
        public static double CalcExportSize(TypeItem platFormTypeItem, string duration)
        {
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Export.CalcExportSize",
                Data = new Dictionary<string, object> { ["platFormTypeItem"] = platFormTypeItem, ["duration"] = duration }
            });
            return response.IsSuccess() && response.Data is double size ? size : 0;
        }

        /// <summary>
        /// The callbacks of the next export: end (true = file written), error, percentage, time taken.
        /// </summary>
        public static void SetExportEvent(Action<bool> exportComplete, Action<string> exportErrorAction, Action<double> exportPercentageAction, Action<string> exportTakeTimeAction)
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Export.SetExportEvent",
                Data = new Dictionary<string, object>
                {
                    ["exportComplete"] = exportComplete,
                    ["exportErrorAction"] = exportErrorAction,
                    ["exportPercentageAction"] = exportPercentageAction,
                    ["exportTakeTimeAction"] = exportTakeTimeAction
                }
            });
        }

        /// <summary>
        /// Starts the export; false when the back end refused it (its end then comes by no callback).
        /// </summary>
        public static bool ExportAsync(string savePath, ExportConfigPlatformType platformType, TypeItem platFormTypeItem, ExportConfigAudioDecoder audioDecoder, ExportConfigDecoderItem videoDecoderItem, double exportSize, string exportDuration, EPort ePort, AspectRatioModel aspectRatio, bool isTemplateExport, bool isTrimAudio)
        {
            var response = Entry.Instance.CallApi(new RequestEntity
            {
                Path = "Export.ExportAsync",
                Data = new Dictionary<string, object>
                {
                    ["savePath"] = savePath,
                    ["platformType"] = platformType,
                    ["platFormTypeItem"] = platFormTypeItem,
                    ["audioDecoder"] = audioDecoder,
                    ["videoDecoderItem"] = videoDecoderItem,
                    ["exportSize"] = exportSize,
                    ["exportDuration"] = exportDuration,
                    ["isTemplateExport"] = isTemplateExport,
                    ["isVideo"] = true,
                    ["ePort"] = ePort,
                    ["aspectRatio"] = aspectRatio,
                    ["isTrimAudio"] = isTrimAudio
                }
            });
            return response.IsSuccess();
        }

        /// <summary>
        /// Stops the running export; its end callback then reports false.
        /// </summary>
        public static void CancelExport()
        {
            Entry.Instance.CallApi(new RequestEntity { Path = "Export.CancelExport" });
        }
        #endregion
    }
}
