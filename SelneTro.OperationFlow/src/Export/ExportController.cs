/*
 * Exposes export operations to the UI by forwarding its calls to one ExportManager that is created
 * with the controller. Configuration queries, size estimates, consumer start and stop, image
 * conversion and the export itself therefore all act on the same manager instance. Callbacks
 * registered through SetExportEvent are handed to that manager, which reports completion, error
 * text, progress and taken-time text through them. The controller keeps no other state, and
 * Dispose releases nothing.
 */
using SelneTro.Communication;
using SelneTro.ExportService;
using SelneTro.Models;
using SelneTro.Models.Model.RatioModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.OperationFlow.Export
{
    /// <summary>
    /// 导出控制器
    /// </summary>
    public class ExportController : IDisposable
    {
        #region 属性字段

        /// <summary>
        /// Only state of the controller. It is created in the constructor and never replaced, so
        /// every method works on the same manager.
        /// </summary>
        private ExportManager _exportManager;

        #endregion

        #region 构造方法
        public ExportController()
        {
            _exportManager = new ExportManager();
        }
        #endregion

        #region Method

        /// <summary>
        /// 设置导出事件
        /// </summary>
        /// <param name="exportComplete"></param>
        /// <param name="exportErrorAction"></param>
        /// <param name="exportPercentageAction"></param>
        /// <param name="exportTakeTimeAction"></param>
        public void SetExportEvent(Action<bool> exportComplete, Action<string> exportErrorAction, Action<double> exportPercentageAction, Action<string> exportTakeTimeAction)
        {
            // Passes the four callbacks through unchanged and in the same order: a bool for
            // completion, a string for errors, a double for progress and a string for taken time.
            _exportManager.SetExportEvent(exportComplete, exportErrorAction, exportPercentageAction, exportTakeTimeAction);
        }

        /// <summary>
        /// 获取导出参数配置
        /// </summary>
        /// <param name="aspectRatio"></param>
        /// <returns></returns>
        public ExportConfig LoadExportConfig(AspectRatioModel aspectRatio)
        {
            // The manager builds the configuration, and the result depends on the aspect ratio
            // passed in.
            return _exportManager.ExportConfig(aspectRatio);
        }

        /// <summary>
        /// 获取默认帧率
        /// </summary>
        /// <returns></returns>
        public double GetDefauleFrameRate()
        {
            return _exportManager.GetDefauleFrameRate();
        }

        /// <summary>
        /// 取平台解码器
        /// </summary>
        /// <param name="platformType"></param>
        /// <returns></returns>
        public List<ExportConfigVideoDecoder> GetPlatformVideoDecoder(ExportConfigPlatformType platformType)
        {
            return _exportManager.GetPlatformVideoDecoder(platformType);
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="savePath"></param>
        /// <param name="platformType"></param>
        /// <param name="platFormTypeItem"></param>
        /// <param name="audioDecoder"></param>
        /// <param name="videoDecoderItem"></param>
        /// <param name="exportSize"></param>
        /// <param name="exportDuration"></param>
        /// <param name="isTemplateExport"></param>
        /// <param name="isVideo"></param>
        /// <param name="ePort"></param>
        /// <param name="aspectRatio"></param>
        public async Task ExportAsync(string savePath, ExportConfigPlatformType platformType, TypeItem platFormTypeItem, ExportConfigAudioDecoder audioDecoder, ExportConfigDecoderItem videoDecoderItem, double exportSize, string exportDuration, bool isTemplateExport, bool isVideo, EPort ePort, AspectRatioModel aspectRatio, bool isTrimAudio)
        {
            // Awaits the manager's export, so any exception it throws propagates to the caller of
            // this method. All twelve arguments are forwarded in the same order, isTrimAudio
            // included.
            await _exportManager.ExportAsync(savePath, platformType, platFormTypeItem, audioDecoder, videoDecoderItem, exportSize, exportDuration, isTemplateExport, isVideo, ePort, aspectRatio, isTrimAudio);
        }

        /// <summary>
        /// 取消导出
        /// </summary>
        public void CancelExport()
        {
            _exportManager.CancelExport();
        }

        /// <summary>
        /// 计算加载导出的大约大小
        /// </summary>
        /// <param name="platFormTypeItem"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public double CalcExportSize(TypeItem platFormTypeItem, string duration)
        {
            // This is only an estimate. The duration is passed as a string and left for the
            // manager to interpret.
            return _exportManager.CalcExportSize(platFormTypeItem, duration);
        }

        /// <summary>
        /// 去开启消费
        /// </summary>
        /// <param name="ePort"></param>
        public bool StartConsumer(EPort ePort)
        {
            // Returns the manager's success flag for starting the consumer on the given port.
            return _exportManager.StartConsumer(ePort);
        }

        /// <summary>
        /// 去关闭消费
        /// </summary>
        /// <param name="ePort"></param>
        public bool StopConsumer(EPort ePort)
        {
            // Returns the manager's success flag for stopping the consumer on the given port.
            return _exportManager.StopConsumer(ePort);
        }

        /// <summary>
        /// 转换图片
        /// </summary>
        /// <param name="material"></param>
        /// <returns></returns>
        public string ConverImage(MaterialModel material)
        {
            return _exportManager.ConverImage(material);
        }

        /// <summary>
        /// maxTime is filled by the manager through the out parameter, so callers should read it
        /// together with the returned flag.
        /// </summary>
        public bool CanTrimAudio(EPort ePort, out int maxTime)
        {
            return _exportManager.CanTrimAudio(ePort, out maxTime);
        }

        #endregion

        public void Dispose()
        {

        }
    }
}
