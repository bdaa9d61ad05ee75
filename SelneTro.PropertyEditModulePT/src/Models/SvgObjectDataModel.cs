namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// Svg面板数据模型 (a svgPanel of a text html and its child element)
    /// </summary>
    public class SvgObjectDataModel
    {
        public string Id { get; set; }

        /// <summary>
        /// 主体ID (the clip)
        /// </summary>
        public string MainId { get; set; }

        public int zIndex { get; set; }

        public bool IsVirtual { get; set; }

        #region Panel
        public double LeftPercent { get; set; }
        public double TopPercent { get; set; }
        public double WidthPercent { get; set; }
        public double HeightPercent { get; set; }
        public double Rotation { get; set; }
        public string Background { get; set; }
        #endregion

        #region Svg
        public string SvgContent { get; set; }
        public string ViewBox { get; set; }
        public string PreserveAspectRatio { get; set; }
        public double SvgLeftPercent { get; set; }
        public double SvgTopPercent { get; set; }
        public double SvgWidthPercent { get; set; }
        public double SvgHeightPercent { get; set; }
        #endregion

        #region Child element
        public string ChildElementId { get; set; }
        public string ChildElementContent { get; set; }
        public string ChildElementStyle { get; set; }
        public string ChildElementTransform { get; set; }
        public string ChildElementBackgroundColor { get; set; }
        public string ChildElementOpacity { get; set; }
        public double ChildElementLeftPercent { get; set; }
        public double ChildElementTopPercent { get; set; }
        public double ChildElementWidthPercent { get; set; }
        public double ChildElementHeightPercent { get; set; }
        #endregion
    }
}
