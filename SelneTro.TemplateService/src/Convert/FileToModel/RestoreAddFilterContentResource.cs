/*
 * Rewrites the paths in one filter's material and in its Property map using the base-class rules.
 * Replace always returns true.
 */
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.TemplateService.Convert.FileToModel
{
    class RestoreAddFilterContentResource : LocalOnlinePathBase
    {
        private AddFilterContent _filterContent;
        public RestoreAddFilterContentResource(AddFilterContent filterContent)
        {
            _filterContent = filterContent;
        }

        public bool Replace()
        {
            var material = _filterContent.RawModel;
            ReplaceMaterialModel(material);
            ReplaceEffectJson(_filterContent.Property);
            return true;
        }
    }
}
