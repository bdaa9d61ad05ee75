using System.Collections.Generic;

namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 文本图层数据模型（单条文本图层）
    /// </summary>
    public class TextLayerDataModel
    {
        /// <summary>
        /// 字体族
        /// </summary>
        public string FontFamily { get; set; } = string.Empty;

        /// <summary>
        /// 字体大小
        /// </summary>
        public string FontSize { get; set; } = string.Empty;

        /// <summary>
        /// 行高
        /// </summary>
        public string LineHeight { get; set; } = string.Empty;

        /// <summary>
        /// 字体粗细
        /// </summary>
        public string FontWeight { get; set; } = "normal";

        /// <summary>
        /// 字体样式
        /// </summary>
        public string FontStyle { get; set; } = "normal";

        /// <summary>
        /// 颜色
        /// </summary>
        public string Color { get; set; } = string.Empty;

        /// <summary>
        /// 对齐方式
        /// </summary>
        public string TextAlign { get; set; } = string.Empty;

        /// <summary>
        /// X轴缩放
        /// </summary>
        public double ScaleX { get; set; } = 1;

        /// <summary>
        /// Y轴缩放
        /// </summary>
        public double ScaleY { get; set; } = 1;

        /// <summary>
        /// 图层序号
        /// </summary>
        public int LayerIndex { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public string backgroundColor { get; set; } = null;

        /// <summary>
        /// 文本阴影
        /// </summary>
        public string TextShadow { get; set; }

        /// <summary>
        /// 文本行列表
        /// </summary>
        public List<string> TextLines { get; set; } = null;

        /// <summary>
        /// 外边距 left
        /// </summary>
        public double MarginLeft { get; set; } = 0;

        /// <summary>
        /// 外边距 top
        /// </summary>
        public double MarginTop { get; set; } = 0;

        /// <summary>
        /// 是否有阴影
        /// </summary>
        public bool HasShadow { get; set; } = false;

        /// <summary>
        /// 阴影颜色
        /// </summary>
        public string ShadowColor { get; set; } = null;

        /// <summary>
        /// 阴影模糊
        /// </summary>
        public string ShadowBlur { get; set; } = null;

        /// <summary>
        /// 阴影距离
        /// </summary>
        public double ShadowDist { get; set; } = 0;

        /// <summary>
        /// 阴影角度
        /// </summary>
        public double ShadowAngle { get; set; } = 0;

        /// <summary>
        /// 是否有发光
        /// </summary>
        public bool HasGlow { get; set; } = false;

        /// <summary>
        /// 发光颜色
        /// </summary>
        public string GlowColor { get; set; } = null;

        /// <summary>
        /// 发光模糊
        /// </summary>
        public string GlowBlur { get; set; } = null;

        /// <summary>
        /// 发光距离
        /// </summary>
        public double GlowDist { get; set; } = 0;

        /// <summary>
        /// 发光角度
        /// </summary>
        public double GlowAngle { get; set; } = 0;

        /// <summary>
        /// 是否有描边
        /// </summary>
        public bool HasStroke { get; set; } = false;

        /// <summary>
        /// 描边宽度
        /// </summary>
        public string StrokeWidth { get; set; } = null;

        /// <summary>
        /// 描边颜色
        /// </summary>
        public string StrokeColor { get; set; } = null;
    }
}
