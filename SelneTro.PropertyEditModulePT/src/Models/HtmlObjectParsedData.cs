namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 基础HTML解析数据模型
    /// </summary>
    public class HtmlObjectParsedData
    {
        /// <summary>
        /// 对象ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 对象类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 模型数据
        /// </summary>
        public object data { get; set; }
    }
}
