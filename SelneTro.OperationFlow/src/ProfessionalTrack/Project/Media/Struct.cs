using SelneTro.DependencyInjection;
using SelneTro.Infrastructure;
using SelneTro.Models;
using Newtonsoft.Json;
using UtilsClass = SelneTro.Common.Utls;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// 裁剪结构体
    /// </summary>
    internal struct CropStruct
    {
        /// <summary>
        /// 裁剪模式
        /// </summary>
        public string RatioMode;
        /// <summary>
        /// 左侧裁剪比例
        /// </summary>
        public string Left;
        /// <summary>
        /// 顶部裁剪比例
        /// </summary>
        public string Top;
        /// <summary>
        /// 右边裁剪比例
        /// </summary>
        public string Right;
        /// <summary>
        /// 底部裁剪比例
        /// </summary>
        public string Bottom;
        /// <summary>
        /// Crop Max info
        /// </summary>
        public string CropMaxInfo;
    }
    /// <summary>
    /// 音频基础属性
    /// </summary>
    internal struct MedisAudioPropertiesStruct
    {
        /// <summary>
        /// Same fields as AudioPropertiesStruct, but kept as a separate type for media items.
        /// </summary>
        public double Gain;
        public int FadeIn;
        public int FadeOut;
    }
}
