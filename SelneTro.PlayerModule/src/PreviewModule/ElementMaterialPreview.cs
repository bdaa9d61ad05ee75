/*
 * Builds the player command that previews a material on top of a fixed background image. Two clips
 * cover the material's frame range: default.png on Track0 through the image service, and the
 * material itself on Track1 through the service its type selects. A resize filter attached to the
 * Track1 clip carries width and height fractions that fit the material inside the display size set
 * on the base class, keeping its aspect ratio. Because NeedAttachTrack returns true,
 * PreviewContext clears the project with one attach track before sending this command.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Contants;
using SelneTro.Models.JsonModels;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SelneTro.PlayerModule.PreviewModule
{
    class ElementMaterialPreview : MaterialPreviewBase
    {
        /// <summary>
        /// Background image drawn under the material. It is fixed at construction to default.png in
        /// the application's image folder.
        /// </summary>
        string _ImageFilePath;
        public ElementMaterialPreview()
        {
            _ImageFilePath = Path.Combine(PathUtils.ImagesAppPath, "default.png");            
        }

        /// <summary>
        /// Returning true makes PreviewContext.Display clear the project with one attach track and
        /// centre/middle alignment instead of none.
        /// </summary>
        protected override bool NeedAttachTrack()
        {            
            return true;
        }
        protected override CommandModel CreateCommand(MaterialModel materialModel)
        {
            string resource = materialModel.PreviewPath;
            int clipIn = 0;
            // Both clips use the same 0..clipOut range, so the background lasts exactly as long as
            // the material.
            int clipOut = GetOut(materialModel);
            int index = 0;
            string mltService = GetImageMLTService();

            // The background clip gets a null material model, so its RawModel is null and no
            // resize filter is built for it.
            var backgroundClip = CreateClipContent("Track0", materialModel.EffectName, clipIn, clipOut, index, mltService, this._ImageFilePath, null);   // 为贴纸绘制，叠加一个背景
            var clipContent = CreateClipContent("Track1", materialModel.EffectName, clipIn, clipOut, index, GetMLTService(materialModel), resource, materialModel);
            // The filter reads the material's pixel size from clipContent.RawModel, which is
            // materialModel here. It reads the display size from what PreviewContext passed to
            // SetDisplay; without that call, both display values are 0.
            var filterContent = CreateResizeFilterContent(clipContent, base.GetDisplayWidth(), base.GetDisplayHeight());
            // No separate filter command is added; the filter is carried inside the Track1 clip
            // content.
            clipContent.EffectIds.Add(filterContent);

            CommandModel command = new CommandModel();
            command.Add(MovieCommand.AddClip, backgroundClip);
            command.Add(MovieCommand.AddClip, clipContent);
            return command;
        }

        /// <summary>
        /// The filter spans the clip's In/Out and is tied to it by track and clip ID. Only its
        /// width and height depend on the material; every other value comes from a default
        /// ResizeEditPropertiesModel.
        /// </summary>
        private AddFilterContent CreateResizeFilterContent(AddClipContent clipContent, int displayWidth, int displayHeight)
        {
            double widthScale = 0, heightScale = 0;
            CalculateSize(clipContent.RawModel.Width, clipContent.RawModel.Height, displayWidth, displayHeight, out widthScale, out heightScale);

            var property = GetDictionaryOfProperty(new Models.Model.PropertyEditModel.ResizeEditPropertiesModel(), widthScale, heightScale);
            AddFilterContent filterContent = new AddFilterContent();
            filterContent.Title = "attribute";
            filterContent.In = clipContent.In;
            filterContent.Out = clipContent.Out;
            filterContent.Property = property;
            filterContent.Index = -1;
            filterContent.TrackID = clipContent.TrackID;
            filterContent.ClipID = clipContent.ID;
            return filterContent;
        }
        /// <summary>
        /// Fits the material inside the display without distortion and returns the fitted size as
        /// fractions of the display, rounded to four places. Example: a 1920x1080 material in a
        /// 640x480 display gives scale min(0.3333, 0.4444) = 0.3333 and a 640x360 fit, so
        /// widthScale is 1.0 and heightScale is 0.75.
        /// </summary>
        void CalculateSize(int materialWidth, int materialHeight, int displayWidth, int displayHeight, out double widthScale, out double heightScale)
        {
            double scale = System.Math.Min(System.Convert.ToDouble(displayWidth) / materialWidth, System.Convert.ToDouble(displayHeight) / materialHeight);
            // Convert.ToInt32 rounds to the nearest integer, with ties to even, rather than
            // truncating.
            int new_w = System.Convert.ToInt32(materialWidth * scale);
            int new_h = System.Convert.ToInt32(materialHeight * scale);

            widthScale = System.Math.Round(System.Convert.ToDouble(new_w) / displayWidth, 4);
            heightScale = System.Math.Round(System.Convert.ToDouble(new_h) / displayHeight, 4);
        }

        //size 计算比例，把图片缩放到和显示窗口一样
        Dictionary<object, object> GetDictionaryOfProperty(Models.Model.PropertyEditModel.ResizeEditPropertiesModel resizeModel, double widthScale, double heightScale)
        {
            // Flip flags become "1" or "0"; every other value is turned into a string with
            // string.Format.
            var dic = new Dictionary<object, object>() {
                    { "avfilter.hflip", resizeModel.Flip_H?"1":"0"},
                    { "avfilter.vflip", resizeModel.Flip_V ?"1":"0"},
                    { "transition.fix_rotate_x", string.Format("{0}", resizeModel.Rotate)},
                    { "scale.x", string.Format("{0}", resizeModel.Scale_X)},
                    { "scale.y", string.Format("{0}", resizeModel.Scale_Y)},
                    { "transform.x", string.Format("{0}", resizeModel.Transform_X)},
                    { "transform.y", string.Format("{0}", resizeModel.Transform_Y)},
                    { "width", string.Format("{0}", widthScale)},
                    { "height", string.Format("{0}", heightScale)},
                    { "alpha",  string.Format("{0}", resizeModel.Alpha)}
                };
            return dic;
        }
    }
}
