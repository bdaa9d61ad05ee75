/*
 * Swaps system-resource paths in one clip, covering both the clip's own resource string and eight
 * path fields of its raw material. Each value goes through the helper's system-resource
 * replacement. Each assignment, including the clip resource, happens only when the helper sets its
 * replace flag. Fields that are not system resources therefore stay exactly as stored.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.SystemResource
{
    /// <summary>
    /// 修复片头/片尾上的系统资源替换
    /// </summary>
    internal class SystemTitleCerditsResource
    {
        private AddClipContent _clipContent;

        public SystemTitleCerditsResource(AddClipContent clipContent)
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
            string resource = ClipContentHelper.GetClipResource(_clipContent);
            resource = ClipContentHelper.ReplaceSystemResourcePath(resource, out bool isReplace);
            // Only a matched resource is written back through ReplaceClipResource. An unmatched
            // clip resource is never overwritten with whatever the call returned.
            if (isReplace)
            {
                ClipContentHelper.ReplaceClipResource(_clipContent, resource);
            }
        }

        private void RepairRawModel()
        {
            var RawModel = _clipContent.RawModel;
            // Without a raw model, only the clip resource above is repaired.
            if (RawModel != null)
            {
                string path;
                // This flag is shared by all fields. Each call overwrites it before the following
                // check reads it, so one field's match never carries over to the next.
                bool isReplace;

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.EditUrl, out isReplace);
                if (isReplace)
                {
                    RawModel.EditUrl = path;
                }

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.FullScreenUrl, out isReplace);
                if (isReplace)
                {
                    RawModel.FullScreenUrl = path;
                }

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.MaterialPath, out isReplace);
                if (isReplace)
                {
                    RawModel.MaterialPath = path;
                }

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.PlayUrl, out isReplace);
                if (isReplace)
                {
                    RawModel.PlayUrl = path;
                }

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.PreviewPath, out isReplace);
                if (isReplace)
                {
                    RawModel.PreviewPath = path;
                }

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.SourceFileAddress, out isReplace);
                if (isReplace)
                {
                    RawModel.SourceFileAddress = path;
                }

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.TextVideoPath, out isReplace);
                if (isReplace)
                {
                    RawModel.TextVideoPath = path;
                }

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.ThumImagePath, out isReplace);
                if (isReplace)
                {
                    RawModel.ThumImagePath = path;
                }
            }
        }
    }
}
