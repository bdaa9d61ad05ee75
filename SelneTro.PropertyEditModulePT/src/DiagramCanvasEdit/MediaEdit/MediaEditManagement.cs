/*
 * Edit manager for a single media clip on the diagram canvas. GetCanvasItem builds one
 * MediaCanvasItem from an AddClipContent, using layout values from ElementHelper.GetProperty, the
 * clip's raw size and an optional Crop effect. The item's change-completed event is forwarded
 * through RunChangedCompleted. GetProperty and SetProperty move layout between the item and a
 * ResizeEditPropertiesModel.
 */
namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.MediaEdit
{
    using SelneTro.Controls;
    using SelneTro.LogFactory;
    using SelneTro.LogFactory.ITF;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.Model.PropertyEditModel;
    using SelneTro.UICommon.Helper;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// The media edit management.
    /// </summary>
    internal class MediaEditManagement : DiagramEditBase
    {
        /// <summary>
        /// SetBackground, GetProperty(CanvasItem) and SetProperty expect this to have been built by
        /// GetCanvasItem first.
        /// </summary>
        private MediaCanvasItem elementCanvasItem;

        public MediaCanvasItem ElementCanvasItem { get => this.elementCanvasItem; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaEditManagement"/> class.
        /// </summary>
        /// <param name="diagramCanvas">The diagram canvas.</param>
        /// <param name="elementType">The element type.</param>
        /// <param name="timeLineItem">The time line item.</param>
        /// <param name="frame">The frame.</param>
        public MediaEditManagement(DiagramCanvas diagramCanvas, TimeLineItemType elementType, ContentBase timeLineItem, int frame, ILog logger) : base(diagramCanvas, elementType, timeLineItem, frame, logger)
        {
        }

        /// <summary>
        /// The get canvas Item.
        /// </summary>
        /// <param name="contentBase">The contentBase.</param>
        /// <returns>The <see cref="List{CanvasItem}"/>.</returns>
        protected override List<CanvasItem> GetCanvasItem(ContentBase contentBase)
        {
            // If contentBase is not an AddClipContent, the item is not rebuilt. The returned list
            // then holds the previous item, or null before any build.
            this.InitElmentCanvasItem(contentBase);
            return new List<CanvasItem> { this.elementCanvasItem };
        }

        /// <summary>
        /// The set z index.
        /// </summary>
        /// <param name="startIndex">The start index.</param>
        public override void SetZIndex(int startIndex)
        {
            base.SetZIndex(startIndex);     
        }

        /// <summary>
        /// The get property.
        /// </summary>
        /// <param name="contentBase">The content base.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public override object GetProperty(ContentBase contentBase)
        {
            // Reads layout values through ElementHelper; a content that is not an AddClipContent
            // is passed on as null.
            return ElementHelper.GetProperty(contentBase as AddClipContent);
        }

        /// <summary>
        /// The init elment canvas item.
        /// </summary>
        /// <param name="contentBase">The content base.</param>
        private void InitElmentCanvasItem(ContentBase contentBase)
        {
            var clipContent = contentBase as AddClipContent;
            if (clipContent == null)
            {
                this._logger.Log(LogType.Warning, "init elements fail,clip is empty.", null);
                return;
            }

            // The layout model is expected to be a ResizeEditPropertiesModel; its scales, offsets,
            // rotation, flips and alpha seed the new item.
            ResizeEditPropertiesModel layoutValue = this.GetProperty(clipContent) as ResizeEditPropertiesModel;
            this.elementCanvasItem = new MediaCanvasItem(this);
            // Subscribed here and removed in Dispose.
            this.elementCanvasItem.ChangedCompleted += this.Item_ChangedCompleted;
            this.elementCanvasItem.SetLocation(contentBase.RawModel.Width, contentBase.RawModel.Height, layoutValue.Scale_X, layoutValue.Scale_Y, layoutValue.Transform_X, layoutValue.Transform_Y, layoutValue.Rotate, layoutValue.Flip_H, layoutValue.Flip_V, this._diagramCanvas);
            this.elementCanvasItem.SetOpacity(layoutValue.Alpha);
            // Must follow SetLocation, which stores the raw clip size that the crop then shrinks.
            this.SetCrop(clipContent);
        }

        /// <summary>
        /// The set crop.
        /// </summary>
        /// <param name="clipContent">The clip content.</param>
        private void SetCrop(AddClipContent clipContent)
        {
            double left = 0, top = 0, right = 0, bottom = 0;
            // Only the first effect titled Crop is used. Without one, all four sides stay 0 and
            // the size passes through unchanged.
            AddFilterContent filterContent = clipContent.EffectIds.FirstOrDefault(t => t.Title == "Crop");
            if (filterContent != null)
            {
                var dicProperty = filterContent.Property;
                // Stored values are divided by 10000 to get fractions, so 2500 becomes 0.25, a
                // quarter of the width taken from the left.
                left = double.Parse(dicProperty["left"].ToString()) / 10000d;
                top = double.Parse(dicProperty["top"].ToString()) / 10000d;
                right = double.Parse(dicProperty["right"].ToString()) / 10000d;
                bottom = double.Parse(dicProperty["bottom"].ToString()) / 10000d;
            }

            this.elementCanvasItem.SetCrop(left, top, right, bottom);
        }

        /// <summary>
        /// The set background.
        /// </summary>
        /// <param name="imagePath">The image path.</param>
        public override void SetBackground(string imagePath)
        {
            // Loads the image from the path into the canvas item.
            this.elementCanvasItem.SetElement(imagePath);
        }

        private void Item_ChangedCompleted(object sender, EventArgs e)
        {
            this.RunChangedCompleted(sender, e);
        }

        protected override void Dispose(bool dispose)
        {
            base.Dispose(dispose);
            // Unhooks the handler before disposing the item, so no more change notifications reach
            // this manager.
            if (this.elementCanvasItem != null)
            {
                this.elementCanvasItem.ChangedCompleted -= this.Item_ChangedCompleted;
            }

            this.elementCanvasItem?.Dispose();
        }

        /// <summary>
        /// The GetProperty
        /// </summary>
        /// <param name="canvasItem">The canvasItem<see cref="CanvasItem"/></param>
        /// <returns>The <see cref="object"/></returns>
        public override object GetProperty(CanvasItem canvasItem = null)
        {
            // Normalizes rotation into whole degrees. One 360 is taken off values above 360, 360
            // is added to negatives, and the cast truncates toward zero. So 370 gives 10, -30
            // gives 330 and 45.7 gives 45.
            double totalRotate = 360.0;
            double rotate = this.elementCanvasItem.Rotate;
            if (rotate > totalRotate)
            {
                rotate = rotate - totalRotate;
            }

            int rotateOrigin = (int)((rotate < 0.0 ? totalRotate : 0.0) + rotate);
            // Alpha is not written back here; only flips, scales, offsets and rotation are.
            return new ResizeEditPropertiesModel()
            {
                Flip_H = this.elementCanvasItem.Flip_H,
                Flip_V = this.elementCanvasItem.Flip_V,
                Scale_X = this.elementCanvasItem.ScaleX,
                Scale_Y = this.elementCanvasItem.ScaleY,
                Transform_X = this.elementCanvasItem.TransformX,
                Transform_Y = this.elementCanvasItem.TransformY,
                Rotate = rotateOrigin,
            };
        }

        /// <summary>
        /// The SetProperty
        /// </summary>
        /// <param name="property">The property<see cref="object"/></param>
        /// <returns>The <see cref="bool"/></returns>
        public override bool SetProperty(object property)
        {
            // Any other type is ignored, but the method still returns true.
            if (property is ResizeEditPropertiesModel editModel)
            {
                this.elementCanvasItem.Flip_H = editModel.Flip_H;
                this.elementCanvasItem.Flip_V = editModel.Flip_V;
                this.elementCanvasItem.ScaleX = editModel.Scale_X;
                this.elementCanvasItem.ScaleY = editModel.Scale_Y;
                this.elementCanvasItem.TransformX = editModel.Transform_X;
                this.elementCanvasItem.TransformY = editModel.Transform_Y;
                this.elementCanvasItem.Rotate = editModel.Rotate;
                // The item only stores the values, so this call is needed to move and resize it on
                // the canvas before InitProperty receives the model.
                this.elementCanvasItem.UpdateLayoutLocation();
                this.InitProperty(editModel);
            }

            return true;
        }
    }
}
