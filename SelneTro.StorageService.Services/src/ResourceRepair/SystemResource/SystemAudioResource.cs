/*
 * Rewrites the system-resource paths of one audio clip in place. It can be built from a plain
 * AddClipContent or from an AudioClipContent, whose inner ClipData is used. Repair first replaces
 * the clip's resource through ClipContentHelper, then checks four path fields of the raw model.
 * Each value is written back only when ReplaceSystemResourcePath sets its out flag.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.SystemResource
{
    /// <summary>
    /// 系统音频资源修正
    /// 文件是否存在以及userId在工程迁移中会发生变化
    /// </summary>
    class SystemAudioResource
    {
        private AddClipContent _clipContent;
        public SystemAudioResource(AddClipContent clipContent)
        {
            _clipContent = clipContent;
        }
        /// <summary>
        /// Unwraps the audio wrapper so that both constructors lead to the same repair of an
        /// AddClipContent.
        /// </summary>
        public SystemAudioResource(AudioClipContent clipContent)
        {
            _clipContent = clipContent.ClipData;
        }
        public void Repair()
        {
            RepairClipContent();
            RepairRawModel();
        }

        private void RepairClipContent()
        {
            var clipResource = ClipContentHelper.GetClipResource(_clipContent);
            // The resource read above is passed through the replacement, and it is stored back
            // only if something changed.
            clipResource = ClipContentHelper.ReplaceSystemResourcePath(clipResource, out var isRepair);
            if (isRepair)
            {
                ClipContentHelper.ReplaceClipResource(_clipContent, clipResource);
            }
        }
        private void RepairRawModel()
        {
            // When there is no raw model, only the clip resource is repaired.
            if (_clipContent.RawModel != null)
            {
                var rawModel = _clipContent.RawModel;
                // isRepair is reassigned by every call, so each field's write depends only on its
                // own result.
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
