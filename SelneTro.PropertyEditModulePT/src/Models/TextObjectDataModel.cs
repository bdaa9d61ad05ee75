using System.Collections.Generic;

namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 文本对象数据模型（完整文本配置）
    /// </summary>
    public class TextObjectDataModel
    {
        /// <summary>
        /// 文本对象ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 主体ID
        /// </summary>
        public string MainId { get; set; }

        /// <summary>
        /// 分段索引（从1开始）
        /// </summary>
        public int? SegmentIndex { get; set; }

        /// <summary>
        /// DOM原始宽度
        /// </summary>
        public double BaseWidth { get; set; }

        /// <summary>
        /// DOM原始高度
        /// </summary>
        public double BaseHeight { get; set; }

        /// <summary>
        /// 左边距百分比（相对于父容器）
        /// </summary>
        public double LeftPercent { get; set; }

        /// <summary>
        /// 上边距百分比（相对于父容器）
        /// </summary>
        public double TopPercent { get; set; }

        /// <summary>
        /// 透明度
        /// </summary>
        public string Opacity { get; set; } = "1";

        /// <summary>
        /// 文本图层列表
        /// </summary>
        public List<TextLayerDataModel> TextLayers { get; set; }

        /// <summary>
        /// 旋转角度（度）
        /// </summary>
        public double Rotation { get; set; }

        /// <summary>
        /// z-index
        /// </summary>
        public int zIndex { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public string BackgroundColor { get; set; } = "transparent";

        /// <summary>
        /// 是否是一段同样格式的文本
        /// </summary>
        public bool SameText { get; set; }

        /// <summary>
        /// 是否为主文本
        /// </summary>
        public bool MainText { get; set; }

        /// <summary>
        /// 是否为虚拟节点
        /// </summary>
        public bool IsVirtual { get; set; }
    }
}
