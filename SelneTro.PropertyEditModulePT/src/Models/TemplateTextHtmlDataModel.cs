/*
 * Model for template text objects that reuses the image-object fields, adds a main ID, and sets
 * its type to TemplateText on construction.
 */
using System;

namespace SelneTro.PropertyEditModulePT.Models
{
    /// <summary>
    /// 模板文本模型数据
    /// </summary>
    public class TemplateTextHtmlDataModel : ImageObjectDataModel
    {
        /// <summary>
        /// 主体ID
        /// </summary>
        public string mainId { get; set; }

        public TemplateTextHtmlDataModel()
        {
            Type = ObjectType.TemplateText;
        }
    }
}
