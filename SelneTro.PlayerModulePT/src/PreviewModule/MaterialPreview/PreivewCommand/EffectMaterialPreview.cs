/*
 * Builds the preview command for an effect material. A fixed sample clip, a webm video or a png
 * image chosen by the material's EffectType, is placed on Track1, and the material's effect is
 * attached to it as a filter. The filter's In and Out come from the clip range, the material's
 * duration and its VideoEffectType. The command holds a Track0 placeholder of the same length,
 * then AddClip, then AddFilter. The filter reads the clip's ID and range, so the clip must be
 * created first.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand
{
    /// <summary>
    /// 特效素材预览
    /// </summary>
    internal class EffectMaterialPreview : MaterialPreviewBase
    {
        /// <summary>
        /// 资源文件地址
        /// </summary>
        private string _videoResourceFilePath;

        /// <summary>
        /// 资源文件地址
        /// </summary>
        private string _imageResourceFilePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        public EffectMaterialPreview() : base()
        {
            // Both sample resources live under the resource cache folder; CreateCommand picks one
            // on each call.
            _videoResourceFilePath = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview1.webm");
            _imageResourceFilePath = Path.Combine(PathUtils.ResCachePath, "BaseVideo", "preview4.png");
        }

        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>命令模型</returns>
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            int clipIn = 0;
            // GetOut turns a length into the last inclusive frame, so the clip spans frames 0 to
            // 124.
            int clipOut = GetOut(125);
            int index = 0;
            string trackID = "Track1";
            string title = materialModel.DisplayName;
            EffectType effectType = materialModel.EffectType;

            // Only EffectType.Image selects the still image and the image service; every other
            // effect type previews on the video sample.
            string mltService = (effectType == EffectType.Image) ? GetImageMLTService() : GetVideoMLTService();
            string resource = (effectType == EffectType.Image) ? _imageResourceFilePath : _videoResourceFilePath;

            AddClipContent addClipModel = CreateClipContent(trackID, title, clipIn, clipOut, index, mltService, resource, null);

            //添加滤镜
            AddFilterContent addFilterContent = CreateFilterContent(addClipModel, materialModel);

            //特效
            addClipModel.EffectIds.Add(addFilterContent);

            CommandModel result = new CommandModel();
            // The placeholder length is clipOut - clipIn + 1, here 125, so the Track0 placeholder
            // covers exactly the frames of the Track1 clip.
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
            // The effect JSON pairs are copied as they are into an object-keyed dictionary that
            // becomes the filter's property set.
            Dictionary<object, object> dictionary = materialModel.EffectJson.ToDictionary(a => a.Key as object, a => a.Value as object);

            Tuple<int, int> clipTime = GetVisualEffectClipTime(clipContent, materialModel);

            AddFilterContent result = new AddFilterContent
            {
                Title = materialModel.EffectName,
                In = clipTime.Item1.ToString(),
                Out = clipTime.Item2.ToString(),

                Property = dictionary,
                Index = clipContent.Index,

                TrackID = clipContent.TrackID,
                ClipID = clipContent.ID
            };

            return result;
        }

        /// <summary>
        /// 获取片段时间
        /// </summary>
        /// <param name="clipContent">片段内容</param>
        /// <param name="materialModel">素材模型</param>
        /// <returns>片段开始与结束</returns>
        private Tuple<int, int> GetVisualEffectClipTime(AddClipContent clipContent, MaterialModel materialModel)
        {
            // The range is parsed back from the strings CreateClipContent wrote; for In 0 and Out
            // 124 the available span below is 124 frames.
            int totalIn = int.Parse(clipContent.In);
            int totalOut = int.Parse(clipContent.Out);

            int totalTime = totalOut - totalIn;

            int time = FrameUtil.ConvertToFrame(materialModel.Duration);
            // The effect's duration, converted to frames by FrameUtil, is clamped to the clip
            // span, so a 200-frame effect becomes 124.
            if (time > totalTime)
            {
                time = totalTime;
            }

            int clipIn = totalIn;
            int clipOut = clipIn + time;

            // Image2 anchors the effect to the end of the clip instead of the start: with span
            // 0–124 and a 50-frame effect, the range becomes 74–124 rather than 0–50.
            if (materialModel.VideoEffectType == VideoEffectType.Image2)
            {
                clipIn = totalOut - time;
                clipOut = clipIn + time;
            }

            // Cycle stretches the effect to the clip end and sets Loop on the caller's material
            // model, which stays set on that object after this call.
            if (materialModel.VideoEffectType == VideoEffectType.Cycle)
            {
                materialModel.Loop = true;
                clipOut = totalOut;
            }

            return Tuple.Create(clipIn, clipOut);
        }
    }
}
