/*
 * Editing manager for a single picture or video clip layer on the preview canvas. GetCanvasItem
 * builds one MediaCanvasItem from an AddClipContent. It reads the resize properties, places the
 * item, applies the crop taken from the clip's "Crop" effect, loads a still image and sets
 * opacity. For pictures the still is a copy of the preview; for videos it is a frame extracted
 * with ffmpeg at the playhead. Both are cached under the timeline cache's "Elements" folder. The
 * item's ChangedCompleted event is forwarded to the base's RunChangedCompleted. GetProperty and
 * SetProperty move transform values between the item and a ResizeEditPropertiesModel, and Dispose
 * unhooks and disposes the item.
 */
using SelneTro.BusinessControls.ClipContentViews.MediaEdit;
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.UICommon.Unitity.Speed;
using SelneTro.Models.Model.EditDataModel;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.UICommon.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SelneTro.BusinessControls.ClipContentViews.MediaEdit
{
    /// <summary>
    /// 素材页面管理类
    /// </summary>
    internal class MediaEditManagement : DiagramEditBase
    {
        /// <summary>
        /// 元素
        /// </summary>
        private MediaCanvasItem elementCanvasItem = null;

        /// <summary>
        /// 元素图层
        /// </summary>
        public MediaCanvasItem ElementCanvasItem { get { return elementCanvasItem; } }

        /// <summary>
        /// 初始化素材页面管理类
        /// </summary>
        /// <param name="diagramCanvas">帧预览图层</param>
        /// <param name="elementType">预览图素材类型</param>
        /// <param name="timeLineItem"></param>
        /// <param name="frame">播放位置</param>
        /// <param name="logger"></param>
        /// <param name="aspectRatioFunc">宽高比函数</param>
        public MediaEditManagement(
            DiagramCanvas diagramCanvas,
            TimeLineItemType elementType,
            ContentBase timeLineItem,
            int frame,
            ILog logger,
            Func<AspectRatioModel> aspectRatioFunc)
            : base(diagramCanvas, elementType, timeLineItem, frame, logger, aspectRatioFunc)
        {
        }

        /// <summary>
        /// 获取图层
        /// </summary>
        /// <param name="contentBase"></param>
        /// <returns></returns>
        protected override List<CanvasItem> GetCanvasItem(ContentBase contentBase)
        {
            // The returned list always has exactly one entry: the field just set by
            // InitElmentCanvasItem.
            InitElmentCanvasItem(contentBase);
            return new List<CanvasItem>() { elementCanvasItem };
        }

        /// <summary>
        /// 配置图层的Z坐标
        /// </summary>
        /// <param name="startIndex"></param>
        public override void SetZIndex(int startIndex)
        {
            // After the base call, each item in canvasItemList gets a consecutive Z index from
            // startIndex, e.g. 5, 6, 7.
            base.SetZIndex(startIndex);

            foreach (var item in canvasItemList)
            {
                System.Windows.Controls.Panel.SetZIndex(item, startIndex++);
            }
        }

        /// <summary>
        /// 获取图层属性
        /// </summary>
        /// <param name="contentBase"></param>
        /// <returns></returns>
        public override object GetProperty(ContentBase contentBase)
        {
            AddClipContent content = contentBase as AddClipContent;
            // Delegates to ElementHelper with the content cast to AddClipContent, or null if the
            // cast fails.
            return ElementHelper.GetProperty(content);
        }

        /// <summary>
        /// 初始化素材图层
        /// </summary>
        private void InitElmentCanvasItem(ContentBase contentBase)
        {
            AddClipContent clipContent = contentBase as AddClipContent;
            if (clipContent == null)
            {
                // Logs a warning and returns, leaving elementCanvasItem unchanged.
                _logger.Log(LogFactory.LogType.WARN, "init elements fail,clip is empty.");
                return;
            }

            // The argument is an AddClipContent, so overload resolution picks
            // GetProperty(ContentBase) rather than the CanvasItem overload.
            var propertyModel = GetProperty(clipContent) as ResizeEditPropertiesModel;
            elementCanvasItem = new MediaCanvasItem();
            // Subscribed on creation; Dispose removes this handler before disposing the item.
            elementCanvasItem.ChangedCompleted += Item_ChangedCompleted;

            // Places the item from the raw material size plus stored scale, translation, rotation
            // and flips, relative to the diagram canvas.
            elementCanvasItem.Setlocation(
                clipContent.RawModel.Width,
                clipContent.RawModel.Height,
                propertyModel.Scale_X,
                propertyModel.Scale_Y,
                propertyModel.Transform_X,
                propertyModel.Transform_Y,
                propertyModel.Rotate,
                propertyModel.Flip_H,
                propertyModel.Flip_V,
                _diagramCanvas);

            SetCrop(clipContent);

            string imagePath = GetElementImage(clipContent);
            // If no file exists at the path, the item keeps its location, crop and opacity but
            // gets no image.
            if (File.Exists(imagePath))
            {
                elementCanvasItem.SetElement(imagePath);
            }

            elementCanvasItem.SetOpacity(propertyModel.Alpha);
        }

        /// <summary>
        /// 设置视频截图的显示大小
        /// </summary>
        /// <param name="clipContent"></param>
        private void SetCrop(AddClipContent clipContent)
        {
            double left = 0;
            double top = 0;
            double right = 0;
            double bottom = 0;
            //裁剪比例写在filter里
            var cropModel = clipContent.EffectIds.FirstOrDefault(t => t.Title == "Crop");
            if (cropModel != null)
            {
                Dictionary<object, object> property = cropModel.Property;

                left = double.Parse(property["left"].ToString()) / 10000d;
                top = double.Parse(property["top"].ToString()) / 10000d;
                right = double.Parse(property["right"].ToString()) / 10000d;
                bottom = double.Parse(property["bottom"].ToString()) / 10000d;
            }

            elementCanvasItem.SetCrop(left, top, right, bottom);
        }

        private void Item_ChangedCompleted(object sender, EventArgs e)
        {
            // Passes the canvas item's completion event straight to the base class handler.
            RunChangedCompleted(sender, e);
        }

        /// <summary>
        /// 从视频上截取图片当素材
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        private string GetElementImage(AddClipContent clipContent)
        {
            // The cache name is ID_frame.png, so each frame of a clip is extracted at most once
            // while the file exists.
            var videoFramePosition = GetVideoPosition(_frame, clipContent);
            string path = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string imagePath = Path.Combine(path, string.Format("{0}_{1}.png", clipContent.RawModel.ID, videoFramePosition));

            //图片的话 直接取素材图片
            if (clipContent.RawModel.Category == MediaType.Pictures)
            {
                //从预览图拷贝一份
                var previewFile = clipContent.RawModel.PreviewPath;
                // Pictures are cached by ID and preview extension only, so one copy serves every
                // frame. File.Copy throws if the preview file is missing.
                imagePath = Path.Combine(path, clipContent.RawModel.ID + Path.GetExtension(previewFile));

                if (!File.Exists(imagePath))
                {
                    File.Copy(previewFile, imagePath, true);
                }
            }
            //从视频取帧
            else if (!File.Exists(imagePath))
            {
                // Extraction runs only when no cached frame exists, at the material's raw width
                // and height.
                _ffmpeg.FrameToImage(clipContent.RawModel.SourceFileAddress, videoFramePosition, imagePath, clipContent.RawModel.Width, clipContent.RawModel.Height);
            }

            return imagePath;
        }

        /// <summary>
        /// 根据当前播放位置，计算视频当前帧的位置
        /// </summary>
        /// <param name="position"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private int GetVideoPosition(int position, AddClipContent content)
        {
            try
            {
                var bt = content.BeginTime;
                // Maps the playhead into the clip's material: playhead minus clip start plus the
                // In point. For example, frame 150, BeginTime 100 and In "30" give 80; at speed 2
                // this becomes 160, and reversed with FpsLength 1000 it becomes 839.
                position = position - bt + int.Parse(content.In);

                //现在是通过速度和逆序 来控制
                //比如素材长度为1000 正常速度那么0给他显示0  0.5*2  倍速过去800给他显示800 
                double speed = SpeedUtil.GetSpeed(content.Resource);
                bool isReverse = SpeedUtil.GetIsReverse(content.Resource);
                double currentPosition = position * speed;
                if (isReverse)
                {
                    // Reverse playback counts back from the last frame index. The int cast
                    // truncates the fraction.
                    position = (int)(content.RawModel.FpsLength - 1 - currentPosition);
                }
                else
                {
                    position = (int)currentPosition;
                }
            }
            catch (Exception ex)
            {
                // On failure, the method returns position as last assigned. This is the unadjusted
                // playhead frame if parsing In threw.
                _logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }

            return position;
        }

        /// <summary>
        /// 释放
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            // The base is disposed first, then the handler is removed and the item disposed. The
            // null-conditional call makes this a no-op when no item was created.
            base.Dispose(dispose);
            if (elementCanvasItem != null)
            {
                elementCanvasItem.ChangedCompleted -= Item_ChangedCompleted;
            }
            elementCanvasItem?.Dispose();
        }

        public override object GetProperty(CanvasItem canvasItem = null)
        {
            // Normalises rotation into 0 to 360 by subtracting 360 once or adding 360 to
            // negatives. For example, 370 becomes 10, -30 becomes 330, and exactly 360 stays 360;
            // the int cast then drops fractions, so 45.7 becomes 45.
            double max = 360;
            var rotate = elementCanvasItem.Rotate;
            if (rotate > max)
                rotate -= max; //旋转角度取余

            double current = rotate < 0 ? max : 0;
            double newRotate = current + rotate;   //rotate为负数，固实际上是个减法
            return new SelneTro.Models.Model.PropertyEditModel.ResizeEditPropertiesModel()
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
            // Values of any other type are ignored.
            var pro = property as SelneTro.Models.Model.PropertyEditModel.ResizeEditPropertiesModel;
            if (pro != null)
            {
                //根据数据更新图层信息
                elementCanvasItem.Flip_H = pro.Flip_H;
                elementCanvasItem.Flip_V = pro.Flip_V;
                elementCanvasItem.ScaleX = pro.Scale_X;
                elementCanvasItem.ScaleY = pro.Scale_Y;
                elementCanvasItem.TransformX = pro.Transform_X;
                elementCanvasItem.TransformY = pro.Transform_Y;
                elementCanvasItem.Rotate = pro.Rotate;
                // The layout is recomputed once, after all seven values are set, and then the base
                // InitProperty receives the same model.
                elementCanvasItem.UpdateLayoutLocation();

                InitProperty(pro);
            }
        }
    }
}
