/*
 * Swaps system-resource paths in the raw material of one transition, which may be given as either
 * of two content types. The material, preview, source and thumbnail paths each pass through the
 * helper's system-resource replacement. Each is written back only when the helper reports a match.
 */
using SelneTro.Models.JsonModels;
using SelneTro.StorageService.Helper;

namespace SelneTro.StorageService.Services.ResourceRepair.SystemResource
{
    /// <summary>
    /// 修复转场
    /// </summary>
    internal class SystemTransitionResource
    {
        /// <summary>
        /// Only one of these is set, by whichever constructor was used. The raw-model pass uses the
        /// AddTransitionContent when it is set and otherwise reads the TransitionContent.
        /// </summary>
        private AddTransitionContent _addTransitionContent;
        private TransitionContent _transitionContent;

        public SystemTransitionResource(AddTransitionContent transitionContent)
        {
            _addTransitionContent = transitionContent;
        }
        public SystemTransitionResource(TransitionContent transitionContent)
        {
            _transitionContent = transitionContent;
        }

        public void Repair()
        {
            RepairTransitionContent();
            RepairRawModel();
        }

        private void RepairTransitionContent()
        {
        }


        private void RepairRawModel()
        {
            var RawModel = _addTransitionContent != null ? _addTransitionContent.RawModel : _transitionContent.RawModel;
            // A transition without a raw model is left unchanged.
            if (RawModel != null)
            {
                string path;
                bool isReplace;

                // The replace flag gates each assignment, so unmatched fields keep their stored
                // value.
                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.MaterialPath, out isReplace);
                if (isReplace)
                {
                    RawModel.MaterialPath = path;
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

                path = ClipContentHelper.ReplaceSystemResourcePath(RawModel.ThumImagePath, out isReplace);
                if (isReplace)
                {
                    RawModel.ThumImagePath = path;
                }
            }
        }
    }
}
