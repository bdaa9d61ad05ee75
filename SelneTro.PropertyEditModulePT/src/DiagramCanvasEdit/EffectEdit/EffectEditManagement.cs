/*
 * Manages the canvas layer for an overlay-effect filter clip. GetCanvasItem builds one
 * EffectCanvasItem from the clip's video resource, passing it the video's display size, the canvas
 * and a property model. SetBackground then extracts the frame at the current position into a PNG
 * cache and loads it into that item. The item is built and filled only when the clip's model
 * reports overlay effects, and SetBackground relies on the item already existing.
 */
using SelneTro.Bridge.Common;
using SelneTro.Common.Configs;
using SelneTro.Common.Global;
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.FFmpeg.Models;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Plugin;
using SelneTro.Themes;
using SelneTro.Themes.Resx;
using SelneTro.UICommon.Control.InputControl;
using SelneTro.UICommon.Control.Meta;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DColor = System.Drawing.Color;
using DPoint = System.Drawing.Point;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.EffectEdit
{
    internal class EffectEditManagement : DiagramEditBase
    {
        private EffectCanvasItem elementCanvasItem;
        private int _dispWidth;
        private int _dispHeight;

        public EffectCanvasItem ElementCanvasItem => elementCanvasItem;

        public EffectEditManagement(DiagramCanvas diagramCanvas, SelneTro.Models.Model.EnumType.TimeLineItemType elementType, ContentBase timeLineItem, int frame,ILog logger)
            : base(diagramCanvas, elementType, timeLineItem,frame,logger)
        {
        }
        protected override List<CanvasItem> GetCanvasItem(ContentBase contentBase)
        {
            InitElmentCanvasItem(contentBase);
            return new List<CanvasItem> { elementCanvasItem };
        }

        /// <summary>
        /// Sets content only when the PNG file exists, so if no file was produced the previously
        /// shown frame stays.
        /// </summary>
        public override void SetBackground(string img)
        {
            AddFilterContent selectClip = CurrentTimeLineItem as AddFilterContent;
            string videoResource = selectClip.Property["resource"].ToString();
            if (selectClip.RawModel.IsOverlayEffects())
            {
                string imagePath = GetElementImage(selectClip, videoResource);
                if (File.Exists(imagePath))
                {
                    elementCanvasItem.SetElement(imagePath);
                }
            }
        }
        /// <summary>
        /// Picks which frame of the effect video to show and returns its cached PNG path. The frame
        /// is extracted with ffmpeg, at the clip model's width and height, only when no cached file
        /// exists yet. A frame before BeginTime keeps a negative remainder, because C# % takes the
        /// sign of the dividend: -5 % 30 is -5.
        /// </summary>
        private string GetElementImage(AddFilterContent clipContent, string videoResource)
        {
            int duration = clipContent.RawModel.Duration.ConvertToFrame();
            int relFrame = _frame - clipContent.BeginTime;
            // Maps the absolute frame into one loop of the effect. Example: duration 30 and offset
            // 65 give 65 % 30 = 5. A zero duration throws.
            relFrame = relFrame % duration;

            string dir = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // The file name combines the clip ID and the looped frame, so each pass through the
            // loop reuses one file per frame per clip.
            string imagePath = Path.Combine(dir, string.Format("{0}_{1}.png", clipContent.RawModel.ID, relFrame));

            if (!File.Exists(imagePath))
            {
                _ffmpeg.FrameToImage(videoResource, relFrame, imagePath, clipContent.RawModel.Width, clipContent.RawModel.Height);
            }

            return imagePath;
        }

        /// <summary>
        /// When the item is not an AddFilterContent, or its model reports no overlay effects,
        /// elementCanvasItem is left as it was.
        /// </summary>
        private void InitElmentCanvasItem(ContentBase item)
        {
            AddFilterContent clip = item as AddFilterContent;
            if (clip == null)
            {
                _logger.Log(LogFactory.LogType.Error, "init elements fail,clip is empty.", null);
                return;
            }
            var videoResource = clip.Property["resource"].ToString();

            if (clip.RawModel.IsOverlayEffects())
            {
                ResizeEditPropertiesModel property = GetProperty(clip) as ResizeEditPropertiesModel;
                this.elementCanvasItem = new EffectCanvasItem(this);
                VideoInfo videoInfo = _ffmpeg.GetVideoInfo(videoResource);
                this._dispWidth = videoInfo.DispWidth;
                this._dispHeight = videoInfo.DispHeight;
                this.elementCanvasItem.SetLocation(_dispWidth, _dispHeight, property.Scale_X, property.Scale_Y, property.Transform_X, property.Transform_Y, property.Rotate, property.Flip_H, property.Flip_V, _diagramCanvas);

                this.elementCanvasItem.SetOpacity(property.Alpha);
            }
        }

        /// <summary>
        /// Ignores its argument and returns a new model each time, so the scale, offset, rotation,
        /// flip and alpha passed to the item are that model's defaults.
        /// </summary>
        public override object GetProperty(ContentBase contentBase)
        {
            return new ResizeEditPropertiesModel();
        }
    }
}
