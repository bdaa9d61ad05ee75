/*
 * Builds the preview of an effect material: one clip of a fixed cached preview video on Track0,
 * plus a filter that carries the material's effect JSON. CreateCommand gets the clip from the base
 * class's CreateClipContent, then gives the filter the clip's in/out range, index, track and ID.
 * The returned CommandModel adds the clip before the filter, and the filter is also recorded in
 * the clip's EffectIds.
 */
using System.IO;
using System.Linq;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.PlayerModule.PreviewModule
{
    internal class EffectMaterialPreview : MaterialPreviewBase
    {
        // 预览文件名
        private string _ResourceFilePath;

        public EffectMaterialPreview()
        {
            // The preview source is fixed when the object is built, so every effect is shown on
            // the same cached video.
            _ResourceFilePath = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview1.webm");
        }

        /// <summary>
        /// 创建一个命令
        /// </summary>
        /// <param name="materialModel">素材信息</param>
        /// <returns></returns>
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            int begin = 0;
            // The clip length comes from the base class's GetOut with 125 and is never read from
            // the file, unlike the motion preview.
            int end = GetOut(125);
            int layer = 0;
            string trackID = "Track0";
            string title = materialModel.DisplayName;
            string mltService = GetVideoMLTService();
            var clipContent = CreateClipContent(trackID, title, begin, end, layer, mltService, _ResourceFilePath, null);
            var filterContent = CreateFilterContent(clipContent, materialModel);
            // The filter is linked to the clip here and also sent as its own AddFilter command
            // after AddClip, so the clip exists before its filter is applied.
            clipContent.EffectIds.Add(filterContent);
            var cmds = new CommandModel();
            cmds.Add(MovieCommand.AddClip, clipContent);
            cmds.Add(MovieCommand.AddFilter, filterContent);
            return cmds;
        }

        /// <summary>
        /// 创建特效效果
        /// </summary>
        /// <param name="clipContent">预览素材片段</param>
        /// <param name="materialModel">素材信息</param>
        /// <returns></returns>
        private AddFilterContent CreateFilterContent(AddClipContent clipContent, MaterialModel materialModel)
        {
            // This copies every effect JSON entry into an object-keyed dictionary. EffectJson must
            // be non-null or ToDictionary throws.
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
