/*
 * Builds the preview command for an element material. The material's own preview file is placed on
 * Track1 for its full frame length, with a resize filter that fits it inside the display area
 * while keeping its aspect ratio. The display size comes from SetDisplay on the base class, so it
 * must be set before GetCommand. Unlike the effect and motion previews, the filter travels only in
 * the clip's EffectIds, and no separate AddFilter entry is sent. This preview also asks for an
 * attached track through NeedAttachTrack.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.PlayerModulePT.PreviewModule.MaterialPreview.PreivewCommand
{
    /// <summary>
    /// 元素素材预览
    /// </summary>
    internal class ElementMaterialPreview : MaterialPreviewBase
    {
        /// <summary>
        /// 图片文件地址
        /// </summary>
        private string _ImageFilePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ElementMaterialPreview() : base()
        {
            _ImageFilePath = Path.Combine(PathUtils.ImagesAppPath, "default.png");
        }

        /// <summary>
        /// 需要附加轨道
        /// </summary>
        /// <returns>bool</returns>
        protected override bool NeedAttachTrack()
        {
            // Overrides the base default of false, so CreateAttachTrack reports true for element
            // previews.
            return true;
        }

        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="materialModel">素材模型</param>
        /// <returns>命令模型</returns>
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            string resource = materialModel.PreviewPath;

            int clipIn = 0;
            // The clip length comes from the material's FpsLength, so 250 frames give Out 249.
            int clipOut = GetOut(materialModel);
            const int index = 0;
            // The service is chosen by IsImage, so only rigid picture materials use the image
            // service.
            string mltService = GetMLTService(materialModel);

            AddClipContent addClipModel = CreateClipContent("Track1", materialModel.EffectName, clipIn, clipOut, index, mltService, resource, materialModel);

            //设置用于预览图片为全屏显示
            AddFilterContent addFilterContent = CreateResizeFilterContent(addClipModel, GetDisplayWidth(), GetDisplayHeight());
            addClipModel.EffectIds.Add(addFilterContent);

            CommandModel result = new CommandModel();
            result.Combine(AddPlaceholder(clipOut - clipIn + 1), true);
            result.Add(MovieCommand.AddClip, addClipModel);
            return result;
        }

        /// <summary>
        /// 创建滤镜
        /// </summary>
        /// <param name="clipContent">片段内容</param>
        /// <param name="displayWidth">显示宽度</param>
        /// <param name="displayHeight">显示高度</param>
        /// <returns>滤镜内容</returns>
        private AddFilterContent CreateResizeFilterContent(AddClipContent clipContent, int displayWidth, int displayHeight)
        {
            // RawModel is the material passed to CreateClipContent, so its Width and Height drive
            // the fit and it must not be null here.
            CalculateSize(clipContent.RawModel.Width, clipContent.RawModel.Height, displayWidth, displayHeight, out double widthScale, out double heightScale);

            ResizeEditPropertiesModel resizeModel = new ResizeEditPropertiesModel();
            var dictionary = GetDictionaryOfProperty(resizeModel, widthScale, heightScale);

            AddFilterContent result = new AddFilterContent
            {
                Title = "attribute",
                In = clipContent.In,
                Out = clipContent.Out,
                Property = dictionary,
                Index = -1,
                TrackID = clipContent.TrackID,
                ClipID = clipContent.ID
            };

            return result;
        }

        private void CalculateSize(int materialWidth, int materialHeight, int displayWidth, int displayHeight, out double widthScale, out double heightScale)
        {
            // The fit-inside scale is the smaller of the two display-to-material ratios, so the
            // material never overflows either axis. For a 1920x1080 material in a 640x480 display
            // the ratio is 0.3333, giving 640x360.
            double ratio = Math.Min(Convert.ToDouble(displayWidth) / materialWidth, Convert.ToDouble(displayHeight) / materialHeight);
            int width = Convert.ToInt32(materialWidth * ratio);
            int height = Convert.ToInt32(materialHeight * ratio);

            //根据容器尺寸显示比例大小
            widthScale = Math.Round(Convert.ToDouble(width) / displayWidth, 4);
            // The scales are fractions of the display size, rounded to four places: 640/640 gives
            // 1.0 wide and 360/480 gives 0.75 high, so the limiting axis comes out at or near 1.0.
            heightScale = Math.Round(Convert.ToDouble(height) / displayHeight, 4);
        }

        private Dictionary<object, object> GetDictionaryOfProperty(ResizeEditPropertiesModel resizeModel, double widthScale, double heightScale)
        {
            // Flip flags become "1" or "0". All other values, including the two computed scales,
            // are written with string interpolation, which formats numbers in the current culture.
            Dictionary<object, object> result = new Dictionary<object, object>
            {
                {"avfilter.hflip", resizeModel.Flip_H?"1":"0" },
                {"avfilter.vflip", resizeModel.Flip_V?"1":"0" },
                {"transition.fix_rotate_x", $"{resizeModel.Rotate}" },
                {"scale.x", $"{resizeModel.Scale_X}" },
                {"scale.y", $"{resizeModel.Scale_Y}" },
                {"transform.x", $"{resizeModel.Transform_X}" },
                {"transform.y", $"{resizeModel.Transform_Y}" },
                {"width",$"{widthScale}" },
                {"height",$"{heightScale}" },
                {"alpha",$"{resizeModel.Alpha}" },
            };

            return result;
        }
    }
}
