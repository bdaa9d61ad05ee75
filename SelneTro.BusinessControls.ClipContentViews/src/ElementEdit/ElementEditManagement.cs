/*
 * Builds and drives a single canvas item that shows an element clip on the diagram canvas. When
 * the base asks for canvas items, the clip's cached PNG frame is loaded into a new
 * ElementCanvasItem, which is then positioned from the clip's resize properties and given its
 * opacity. Edits flow both ways: GetProperty(CanvasItem) reads the item's flip, scale, translation
 * and rotation back into a ResizeEditPropertiesModel, and SetProperty pushes such a model onto the
 * item and lays it out again. The item's ChangedCompleted event is forwarded to the base and
 * detached on dispose.
 */
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.LogFactory;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.JsonModels;
using SelneTro.UICommon.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SelneTro.BusinessControls.ClipContentViews.ElementEdit
{
    internal class ElementEditManagement : DiagramEditBase
    {
        private ElementCanvasItem elementCanvasItem;
        public ElementCanvasItem ElementCanvasItem => elementCanvasItem;

        public ElementEditManagement(DiagramCanvas diagramCanvas, TimeLineItemType elementType, ContentBase timeLineItem, int frame, SelneTro.LogFactory.ITF.ILog logger, Func<AspectRatioModel> aspectRatioFunc) : base(diagramCanvas, elementType, timeLineItem, frame, logger, aspectRatioFunc)
        {

        }

        protected override List<CanvasItem> GetCanvasItem(ContentBase contentBase)
        {
            InitElmentCanvasItem(contentBase);
            return new List<CanvasItem>() { elementCanvasItem };
        }

        /// <summary>
        /// Gives the items consecutive z-indexes in list order after the base call, so with
        /// startIndex 5 the first item gets 5 and the next 6.
        /// </summary>
        public override void SetZIndex(int startIndex)
        {
            base.SetZIndex(startIndex);
            int zindex = startIndex;
            foreach (var canvasItem in canvasItemList)
            {
                Panel.SetZIndex(canvasItem, zindex++);
            }
        }

        public override object GetProperty(ContentBase contentBase)
        {
            return ElementHelper.GetAnimationProperty(contentBase as AddClipContent);
        }

        /// <summary>
        /// If the clip is not an AddClipContent, it logs an error and returns without creating an
        /// item.
        /// </summary>
        private void InitElmentCanvasItem(ContentBase contentBase)
        {
            var content = contentBase as AddClipContent;
            if (content == null)
            {
                _logger.Log(LogType.Error, "init elements fail,clip is empty.", null);
                return;
            }

            var property = GetProperty(content) as ResizeEditPropertiesModel;
            elementCanvasItem = new ElementCanvasItem(AspectRatioFunc);
            elementCanvasItem.ChangedCompleted += Item_ChangedCompleted;
            var itemImage = GetElementImage(content);

            // The image is set only if the frame file exists. If extraction produced no file, the
            // item is still positioned but has no picture.
            if (File.Exists(itemImage))
            {
                elementCanvasItem.SetElement(itemImage);
            }

            elementCanvasItem.Setlocation(content.RawModel.Width, content.RawModel.Height, property.Scale_X, property.Scale_Y, property.Transform_X, property.Transform_Y, property.Rotate, property.Flip_H, property.Flip_V, _diagramCanvas);
            elementCanvasItem.SetOpacity(property.Alpha);
        }

        private void Item_ChangedCompleted(object sender, EventArgs e)
        {
            RunChangedCompleted(sender, e);
        }

        /// <summary>
        /// Caches one PNG per clip ID under the timeline cache's Elements folder. The frame at
        /// ThumbPosition is extracted only when that file is absent, so later calls reuse it.
        /// </summary>
        private string GetElementImage(AddClipContent content)
        {
            var folder = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var filePath = Path.Combine(folder, $"{content.RawModel.ID}.png");
            if (!File.Exists(filePath))
            {
                var thumb = content.RawModel.ThumbPosition;
                _ffmpeg.FrameToImage(content.RawModel.SourceFileAddress, thumb, filePath, content.RawModel.Width, content.RawModel.Height);
            }
            return filePath;
        }

        protected override void Dispose(bool dispose)
        {
            base.Dispose(dispose);
            if (elementCanvasItem != null)
            {
                // Detaches the handler before disposing the item, so a disposed item can no longer
                // reach this manager.
                elementCanvasItem.ChangedCompleted -= Item_ChangedCompleted;
            }
            elementCanvasItem?.Dispose();
        }

        /// <summary>
        /// Rotation is wrapped by one subtraction or one addition of 360 and then truncated to int.
        /// For example, 370 gives 10, -30 gives 330, 360 stays 360, and 12.7 gives 12.
        /// </summary>
        public override object GetProperty(CanvasItem canvasItem = null)
        {
            var max = 360.0;
            var rotate = elementCanvasItem.Rotate;
            if (rotate > max)
            {
                rotate -= max;
            }
            var newRotate = (rotate < 0 ? max : 0) + rotate;
            return new ResizeEditPropertiesModel()
            {
                Flip_H = elementCanvasItem.Flip_H,
                Flip_V = elementCanvasItem.Flip_V,
                Scale_X = elementCanvasItem.ScaleX,
                Scale_Y = elementCanvasItem.ScaleY,
                Transform_X = elementCanvasItem.TransformX,
                Transform_Y = elementCanvasItem.TransformY,
                Rotate = (int)newRotate,
            };
        }

        public override void SetProperty(object property)
        {
            // Any other property type is ignored.
            var resize = property as ResizeEditPropertiesModel;
            if (resize != null)
            {
                elementCanvasItem.Flip_H = resize.Flip_H;
                elementCanvasItem.Flip_V = resize.Flip_V;
                elementCanvasItem.ScaleX = resize.Scale_X;
                elementCanvasItem.ScaleY = resize.Scale_Y;
                elementCanvasItem.TransformX = resize.Transform_X;
                elementCanvasItem.TransformY = resize.Transform_Y;
                elementCanvasItem.Rotate = resize.Rotate;
                // Runs once after all values are assigned, so the layout uses the complete new
                // state.
                elementCanvasItem.UpdateLayoutLocation();
                InitProperty(resize);
            }
        }
    }
}
