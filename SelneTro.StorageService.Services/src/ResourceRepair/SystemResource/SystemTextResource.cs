/*
 * Repairs a subtitle clip by swapping system-resource paths in its raw material, after rewriting
 * the clip's own resource string. The clip resource goes through cache-path replacement. Each of
 * the eight raw-model fields goes through system-resource replacement instead and is written back
 * only when the helper reports that it replaced something.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.SystemResource
{
    /// <summary>
    /// 修复字幕下元素
    /// </summary>
    internal class SystemTextResource
    {
        private AddClipContent _clipContent;

        public SystemTextResource(AddClipContent clipContent)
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
            // Unlike the raw-model fields, this string is rewritten and stored back without any
            // replace flag.
            string resource = ClipContentHelper.GetClipResource(_clipContent);
            resource = ClipContentHelper.ReplaceCachePath(resource);
            ClipContentHelper.ReplaceClipResource(_clipContent, resource);
        }

        private void RepairRawModel()
        {
            var RawModel = _clipContent.RawModel;
            // No local-cache check is made here. Every field is offered to the system-resource
            // replacement whenever the raw model exists.
            if (RawModel != null)
            {
                string path;
                // One flag is reused for all fields; each call sets it afresh before the following
                // check reads it.
                bool isReplace;

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.EditUrl, out isReplace);
                // A field the helper does not match keeps its stored value, whatever string the
                // call returned.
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
