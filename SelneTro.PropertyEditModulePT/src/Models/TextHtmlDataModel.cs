using System;

namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 文本片头图片模型数据
    /// </summary>
    public class VideoHeaderHtmlDataModel : ImageObjectDataModel
    {
        /// <summary>
        /// 主体ID
        /// </summary>
        public string mainId { get; set; }

        /// <summary>
        /// Fixes the object type at construction, so every instance starts tagged as a text video
        /// header.
        /// </summary>
        public VideoHeaderHtmlDataModel()
        {
            // Type is set after the base constructor runs, so this value replaces any type the
            // base class assigns. The class that follows, TextSegmentDataModel, has no Type of its
            // own: its lowercase type string is plain data, and its segmentIndex is nullable, so
            // code that reads it must handle null.
            Type = ObjectType.TextVideoHeader;
        }
    }

    /// <summary>
    /// 数据项（用于存储多段文本的数据）
    /// </summary>
    public class TextSegmentDataModel
    {
        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 主体ID
        /// </summary>
        public string mainId { get; set; }

        /// <summary>
        /// 分段索引（从1开始）
        /// </summary>
        public int? segmentIndex { get; set; }

        /// <summary>
        /// X坐标
        /// </summary>
        public double x { get; set; }

        /// <summary>
        /// Y坐标
        /// </summary>
        public double y { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public double width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public double height { get; set; }

        /// <summary>
        /// 旋转角度（度）
        /// </summary>
        public double rotation { get; set; }

        /// <summary>
        /// 缩放比例
        /// </summary>
        public double scale { get; set; }

        /// <summary>
        /// X坐标百分比（未缩放）
        /// </summary>
        public double offsetXPercent { get; set; }

        /// <summary>
        /// Y坐标百分比（未缩放）
        /// </summary>
        public double offsetYPercent { get; set; }

        /// <summary>
        /// 类型（图片/文本等）
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 文本内容
        /// </summary>
        public string text { get; set; }

        /// <summary>
        /// 是否正在编辑
        /// </summary>
        public bool isEditing { get; set; }

        /// <summary>
        /// 字体名称
        /// </summary>
        public string fontName { get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        public string fontSize { get; set; }

        /// <summary>
        /// 对齐方式
        /// </summary>
        public string textAlign { get; set; }

        /// <summary>
        /// 前景色
        /// </summary>
        public string color { get; set; }

        /// <summary>
        /// 背景色
        /// </summary>
        public string backgroundColor { get; set; }

        /// <summary>
        /// 不透明度
        /// </summary>
        public double opacity { get; set; }

        /// <summary>
        /// 是否粗体
        /// </summary>
        public bool isBold { get; set; }

        /// <summary>
        /// 是否斜体
        /// </summary>
        public bool isItalic { get; set; }

        /// <summary>
        /// 行高
        /// </summary>
        public string lineHeight { get; set; }
    }
}
