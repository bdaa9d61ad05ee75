using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure;
using SelneTro.Models;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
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
    /// 特效结构体
    /// </summary>
    internal struct EffectStruct
    {
        /// <summary>
        /// 亮度
        /// </summary>
        public float Brightness;
        /// <summary>
        /// 饱和度
        /// </summary>
        public float Saturation;
        /// <summary>
        /// 对比度
        /// </summary>
        public float Contrast;
        /// <summary>
        /// 滤镜
        /// </summary>
        public MaterialModel EffectMaterial;
        /// <summary>
        /// 动效
        /// </summary>
        public MaterialModel MotionMaterial;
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
    /// <summary>
    /// 旋转，翻转结构体
    /// </summary>
    internal struct RotationStruct
    {
        /// <summary>
        /// 水平翻转
        /// </summary>
        public bool FlipH;
        /// <summary>
        /// 垂直翻转
        /// </summary>
        public bool FlipV;
        /// <summary>
        /// 旋转
        /// </summary>
        public int Rotation;
    }
}
