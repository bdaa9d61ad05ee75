/*
 * Rewrites the system-resource paths in a motion effect's raw model, working on the
 * AddFilterContent given at construction. Repair calls the filter-content step and then the
 * raw-model step. The raw-model step sends the material, preview, source and thumbnail paths
 * through ClipContentHelper.ReplaceSystemResourcePath. It assigns each result back only when the
 * helper's out flag says the path changed.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.SystemResource
{
    /// <summary>
    /// 系统动作特效资源修正
    /// 文件是否存在以及userId在工程迁移中会发生变化
    /// </summary>
    class SystemMotionResource
    {
        /// <summary>
        /// The motion effect whose raw model is changed in place.
        /// </summary>
        private AddFilterContent _filterContent;
        public SystemMotionResource(AddFilterContent filterContent)
        {
            _filterContent = filterContent;
        }
        public void Repair()
        {
            RepairFilterContent();
            RepairRawModel();
        }

        private void RepairFilterContent()
        {

        }

        private void RepairRawModel()
        {
            // Effects without a raw model have nothing to repair here.
            if (_filterContent.RawModel != null)
            {
                var rawModel = _filterContent.RawModel;
                // isRepair is set again by every call, so the four writes are independent of one
                // another.
                var materialPath = ClipContentHelper.ReplaceSystemResourcePath(rawModel.MaterialPath, out var isRepair);
                if (isRepair)
                {
                    rawModel.MaterialPath = materialPath;
                }
                var previewPath = ClipContentHelper.ReplaceSystemResourcePath(rawModel.PreviewPath, out isRepair);
                if (isRepair)
                {
                    rawModel.PreviewPath = previewPath;
                }
                var sourceFileAddress = ClipContentHelper.ReplaceSystemResourcePath(rawModel.SourceFileAddress, out isRepair);
                if (isRepair)
                {
                    rawModel.SourceFileAddress = sourceFileAddress;
                }
                var thumImagePath = ClipContentHelper.ReplaceSystemResourcePath(rawModel.ThumImagePath, out isRepair);
                if (isRepair)
                {
                    rawModel.ThumImagePath = thumImagePath;
                }
            }
        }
    }
}
