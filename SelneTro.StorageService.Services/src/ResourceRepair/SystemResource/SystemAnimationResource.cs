/*
 * Rewrites the system-resource paths held by one animation clip, changing the AddClipContent given
 * to the constructor in place. Repair makes two passes in a fixed order. The first reads the
 * clip's resource through ClipContentHelper and writes it back. The second covers four path fields
 * of the clip's raw model. A value is overwritten only when ReplaceSystemResourcePath reports a
 * change through its out flag.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.SystemResource
{
    /// <summary>
    /// 系统动画资源修正
    /// 文件是否存在以及userId在工程迁移中会发生变化
    /// </summary>
    class SystemAnimationResource
    {
        /// <summary>
        /// The clip both passes read and modify.
        /// </summary>
        private AddClipContent _clipContent;
        public SystemAnimationResource(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }
        public void Repair()
        {
            RepairClipContent();
            RepairRawModel();
        }

        private void RepairClipContent()
        {
            // The resource is written back only when the helper flags a change, so an unaffected
            // clip is left as it was.
            var clipResource = ClipContentHelper.ReplaceSystemResourcePath(ClipContentHelper.GetClipResource(_clipContent), out var isRepair);
            if (isRepair)
            {
                ClipContentHelper.ReplaceClipResource(_clipContent, clipResource);
            }
        }
        private void RepairRawModel()
        {
            // A clip without a raw model skips this pass; its clip resource has already been
            // handled.
            if (_clipContent.RawModel != null)
            {
                var rawModel = _clipContent.RawModel;
                // The one isRepair variable is reused for each field, and each call sets it
                // afresh, so one field's result never decides another field's write.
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
