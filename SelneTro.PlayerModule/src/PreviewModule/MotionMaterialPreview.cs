/*
 * Builds the preview of a motion material the same way as the effect preview: one cached video
 * clip on Track0 with a filter built from the material's effect JSON over the clip's full range.
 * The difference is the source file. The clip's out point becomes the file's video length when
 * GetProperty reports one, and falls back to GetOut(125) otherwise. Commands are added with the
 * clip first, then the filter that refers to it.
 */
using System.IO;
using System.Linq;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.PlayerModule.PreviewModule
{
    internal class MotionMaterialPreview : MaterialPreviewBase
    {
        // 预览文件名
        private string _ResourceFilePath;

        public MotionMaterialPreview()
        {
            // This uses a different cached video from the effect preview, which plays
            // preview1.webm.
            _ResourceFilePath = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview3.webm");
        }

        /// <summary>
        /// 创建一个命令
        /// </summary>
        /// <param name="materialModel">素材信息</param>
        /// <returns></returns>
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            int begin = 0;
            int end = GetOut(125);
            int layer = 0;
            string trackID = "Track0";
            string title = materialModel.DisplayName;
            string mltService = GetVideoMLTService();
            // If the property lookup yields null, or has no video part, end keeps the GetOut(125)
            // fallback.
            var info = GetProperty(_ResourceFilePath);
            if (info != null)
            {
                if (info.Video != null)
                {
                    end = info.Video.Length;
                }
            }
            var clipContent = CreateClipContent(trackID, title, begin, end, layer, mltService, _ResourceFilePath, null);
            var filterContent = CreateFilterContent(clipContent, materialModel);
            // The filter is linked to the clip and also queued after AddClip, so the clip it names
            // already exists.
            clipContent.EffectIds.Add(filterContent);
            var cmds = new CommandModel();
            cmds.Add(MovieCommand.AddClip, clipContent);
            cmds.Add(MovieCommand.AddFilter, filterContent);
            return cmds;
        }

        /// <summary>
        /// 创建动画效果
        /// </summary>
        /// <param name="clipContent">预览素材片段</param>
        /// <param name="materialModel">素材信息</param>
        /// <returns></returns>
        private AddFilterContent CreateFilterContent(AddClipContent clipContent, MaterialModel materialModel)
        {
            // EffectJson must be non-null, and its entries become the filter properties unchanged.
            var property = materialModel.EffectJson.ToDictionary(a => (object)a.Key, a => (object)a.Value);
            var materialcontent = new AddFilterContent()
            {
                Title = materialModel.EffectName,
                In = clipContent.In,
                Out = clipContent.Out,
                Property = property,
                Index = clipContent.Index,
                TrackID = clipContent.TrackID,
                ClipID = clipContent.ID
            };
            return materialcontent;
        }
    }
}
