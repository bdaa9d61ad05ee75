/*
 * Builds the preview command for a motion material. A fixed sample webm from the resource cache is
 * placed on Track1, and the material's effect JSON is applied to it as a filter covering the whole
 * clip. The clip length is read from the sample file's properties when they are available. The
 * command holds the Track0 placeholder, the clip, and the filter as a separate AddFilter entry,
 * while the same filter also sits in the clip's EffectIds.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using System.IO;
using System.Linq;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand
{
    /// <summary>
    /// 动态效果素材预览
    /// </summary>
    internal class MotionMaterialPreview : MaterialPreviewBase
    {
        /// <summary>
        /// 资源文件地址
        /// </summary>
        private string _ResourceFilePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MotionMaterialPreview() : base()
        {
            _ResourceFilePath = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview3.webm");
        }

        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>命令模型</returns>
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            int clipIn = 0;
            // The fallback end frame is 124, used when the sample's properties cannot be read.
            int clipOut = GetOut(125);
            int index = 0;
            string trackID = "Track1";
            string title = materialModel.DisplayName;
            string mltService = GetVideoMLTService();

            // GetProperty returns null when no file-operation service was set. In that case, or
            // when there is no video stream, the fallback length stays.
            PropertiesInfo property = GetProperty(_ResourceFilePath);
            if (property != null && property.Video != null)
            {
                // A 250-frame sample gives clipOut 249, and the placeholder below then spans 250
                // frames.
                clipOut = property.Video.Length - 1;
            }

            AddClipContent addClipModel = CreateClipContent(trackID, title, clipIn, clipOut, index, mltService, _ResourceFilePath, null);

            AddFilterContent addFilterContent = CreateFilterContent(addClipModel, materialModel);

            //特效
            addClipModel.EffectIds.Add(addFilterContent);

            CommandModel result = new CommandModel();
            result.Combine(AddPlaceholder(clipOut - clipIn + 1), true);
            result.Add(MovieCommand.AddClip, addClipModel);
            result.Add(MovieCommand.AddFilter, addFilterContent);
            return result;
        }

        /// <summary>
        /// 创建滤镜
        /// </summary>
        /// <param name="clipContent">片段内容</param>
        /// <param name="materialModel">素材模型</param>
        /// <returns>滤镜内容</returns>
        private AddFilterContent CreateFilterContent(AddClipContent clipContent, MaterialModel materialModel)
        {
            var dictionary = materialModel.EffectJson.ToDictionary(a => a.Key as object, a => a.Value as object);

            // Unlike the effect preview, the filter's In and Out copy the clip's range unchanged,
            // with no duration clamp or loop handling.
            AddFilterContent result = new AddFilterContent
            {
                Title = materialModel.EffectName,
                In = clipContent.In,
                Out = clipContent.Out,

                Property = dictionary,
                Index = clipContent.Index,

                TrackID = clipContent.TrackID,
                ClipID = clipContent.ID
            };

            return result;
        }
    }
}
