/*
 * Gives the UI access to aspect-ratio data and size conversion. It resolves an IAspectRatioConfig
 * and an IResolutionConverter from the application's service container at construction and
 * forwards calls to them. The ratio list and the ratio lookup by size go to the config service,
 * while size and resolution conversion go to the converter. Construction needs
 * Application.Current, since all three services are fetched from it.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.RatioModel;
using SelneTro.RatioService;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.OperationFlow.Ratio
{
    public class AspectRatioController : IDisposable
    {
        #region 属性字段

        private ILog _Logger;
        private IResolutionConverter _ResolutionConverter;
        private IAspectRatioConfig _RatioConfig;

        /// <summary>
        /// A single shared instance made with the parameterless constructor. Because it is static
        /// readonly, every caller sees the same reference.
        /// </summary>
        public static readonly AspectRatioModel Empty = new AspectRatioModel();

        #endregion

        #region 构造方法

        public AspectRatioController()
        {
            _ResolutionConverter = Application.Current.GetService<IResolutionConverter>();
            _RatioConfig = Application.Current.GetService<IAspectRatioConfig>();

            _Logger = Application.Current.GetService<ILog>();
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 获取所有比例
        /// </summary>
        /// <returns></returns>
        public IList<AspectRatioModel> GetAspectRatioModelList()
        {
            // Returns the config service's list directly, with no copy or filtering here.
            return _RatioConfig.GetAspectRatio();
        }

        /// <summary>
        /// 获取比例模型
        /// </summary>
        /// <param name="ratioSize"></param>
        /// <returns></returns>
        public AspectRatioModel GetAspectRatioModel(Size ratioSize)
        {
            // The lookup is keyed by a WPF Size, and the config service decides how a size maps to
            // a ratio model.
            return _RatioConfig.GetAspectRatioModel(ratioSize);
        }

        /// <summary>
        /// 按比例转换大小
        /// </summary>
        /// <param name="srcRect"></param>
        /// <param name="ratioRect"></param>
        /// <returns></returns>
        public Size ConvertSize(Size srcRect, Size ratioRect)
        {
            // Forwards both sizes in the order given, source first and ratio second.
            // ConvertResolution below uses the same order but calls a separate converter method.
            return _ResolutionConverter.ConvertSize(srcRect, ratioRect);
        }

        /// <summary>
        /// 按比例转换分辨率
        /// </summary>
        /// <param name="srcRect"></param>
        /// <param name="ratioRect"></param>
        /// <returns></returns>
        public Size ConvertResolution(Size srcRect, Size ratioRect)
        {
            return _ResolutionConverter.ConvertResolution(srcRect, ratioRect);
        }

        public void Dispose()
        {

        }
        #endregion
    }
}
