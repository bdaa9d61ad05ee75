/*
 * Shows an image element on a DiagramCanvas and keeps its placement as the offset and scale values
 * that IElementConverter produces. Setlocation stores the saved values. UpdateLayoutLocation turns
 * them into Width, Height and Canvas.Left/Top, starting from a base size that comes from the
 * aspect ratio callback and the element's original size. After a user drag, OnMoveCompleted and
 * OnSizeCompleted convert the new pixel position and size back into those offsets and scales.
 * UpdateLayoutLocation has to run once before OnSizeCompleted, because it produces the base size
 * that the new scale is measured against.
 */
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.RatioService;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.BusinessControls.ClipContentViews.ElementEdit
{
    class ElementCanvasItem : CanvasItem
    {
        /// <summary>
        /// Used only to log exceptions caught in the layout and drag handlers.
        /// </summary>
        private ILog _Logger;
        /// <summary>
        /// Scale relative to _elementSize, passed to ConverterToDisplay as a Point; OnSizeCompleted
        /// overwrites both values after a resize.
        /// </summary>
        private double scaleX =1.0f;
        private double scaleY =1.0f;
        /// <summary>
        /// 横向缩放
        /// </summary>
        public double ScaleX { get => scaleX; set => scaleX = value; }
        /// <summary>
        /// 纵向缩放
        /// </summary>
        public double ScaleY { get => scaleY; set => scaleY = value; }

        /// <summary>
        /// Holds the converter's offset form, not Canvas.Left: OnMoveCompleted writes it from
        /// ConverterToOffsetPercent and UpdateLayoutLocation reads it back for ConverterToDisplay.
        /// </summary>
        private double transformX;
        /// <summary>
        /// 左边距
        /// </summary>
        public double TransformX { get => transformX; set=> transformX = value; }

        private double transformY;
        /// <summary>
        /// 顶边距
        /// </summary>
        public double TransformY { get => transformY; set => transformY = value; }

        /// <summary>
        /// Read only by UpdateLayoutLocation, which turns true into a ScaleX of -1 on
        /// scaleTransform.
        /// </summary>
        private bool flip_H;
        /// <summary>
        /// 左右翻转(左右为方向镜射翻转，垂直平面)
        /// </summary>
        public bool Flip_H { get => flip_H; set => flip_H = value; }
        private bool flip_V;
        /// <summary>
        /// 上下翻转(上下为方向镜射翻转，水平平面)
        /// </summary>
        public bool Flip_V { get => flip_V; set => flip_V = value; }

        /// <summary>
        /// One instance for the item's lifetime; SetElement places it in each new Image's
        /// TransformGroup, so flips set later reach the current image without rebuilding it.
        /// </summary>
        private ScaleTransform scaleTransform;

        /// <summary>
        /// Supplied by Setlocation; while null, UpdateLayoutLocation and OnSizeCompleted skip
        /// sizing and only rotation is applied.
        /// </summary>
        private DiagramCanvas _diagramCanvas;
        private IElementConverter _elementConverter;
        private System.Windows.Size _originalSize;//素材原始尺寸


        /// <summary>
        /// Base display size before user scaling, rebuilt on every UpdateLayoutLocation; it stays 0
        /// by 0 until the first layout.
        /// </summary>
        private System.Windows.Size _elementSize;
        /// <summary>
        /// Fractions of the canvas size from CalcAnimationUIBasicScale; e.g. a 1280 by 720 canvas
        /// with (0.25, 0.5) gives a base size of 320 by 360.
        /// </summary>
        private System.Windows.Point _basicScale;
        /// <summary>
        /// Invoked at every layout, so a changed aspect ratio is picked up on the next
        /// UpdateLayoutLocation.
        /// </summary>
        private Func<AspectRatioModel> _aspectRatioFunc;

        public ElementCanvasItem(Func<AspectRatioModel> aspectRatioFunc)
        {
            this._aspectRatioFunc = aspectRatioFunc;
            _Logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            this.Editable = false;
            this.scaleTransform = new ScaleTransform(1, 1);
            this._elementConverter = ApplicationServiceExtensions.GetService<IElementConverter>(Application.Current);
        }

        /// <summary>
        /// Replaces Content with a new Image; the centre RenderTransformOrigin makes a -1 scale
        /// mirror the picture in place instead of about its top-left corner.
        /// </summary>
        internal void SetElement(string imagePath)
        {
            var thumbImage = ImageSourceUtil.GetImageSource(imagePath);
            var image = new Image
            {
                Source = thumbImage,
                Stretch = Stretch.Uniform,
            };

            var group = new TransformGroup();
            group.Children.Add(this.scaleTransform);
            image.RenderTransform = group;
            image.RenderTransformOrigin = new Point(0.5d, 0.5d);
            this.Content = image;
        }

        /// <summary>
        /// Only stores values; nothing on screen changes until UpdateLayoutLocation runs.
        /// </summary>
        internal void Setlocation(double originalWidth, double originalHeight, double scaleX, double scaleY, double transformX, double transformY, double rotate, bool flipH, bool flipV, DiagramCanvas diagramCanvas)
        {
            this._diagramCanvas = diagramCanvas;
            this._originalSize = new System.Windows.Size(originalWidth,originalHeight);
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.transformX = transformX;
            this.transformY = transformY;
            this.Rotate = rotate;
            this.Flip_H = flipH;
            this.Flip_V = flipV;
        }

        internal void SetOpacity(double opacity)
        {
            this.SetValue(UIElement.OpacityProperty, opacity);
        }

        /// <summary>
        /// 位置发生移动
        /// </summary>
        public override void OnMoveCompleted()
        {
            try
            {
                // _diagramCanvas is used here without a null check, so Setlocation must have run;
                // otherwise the exception is caught and logged and the offsets keep their old
                // values.
                System.Windows.Size controlSize = new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height);
                System.Windows.Size elementSize = new System.Windows.Size(this.Width, this.Height);
                Point canvasPosition = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                var transformPercentXY = this._elementConverter.ConverterToOffsetPercent(controlSize, elementSize, canvasPosition);
                this.transformX = transformPercentXY.X;
                this.transformY = transformPercentXY.Y;

                // Reached only when the conversion succeeded, so a failed conversion leaves both
                // the offsets and the base handler untouched.
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                this._Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// 大小尺寸发生变化
        /// </summary>
        public override void OnSizeCompleted()
        {
            try
            {
                if (this._diagramCanvas != null)
                {
                    System.Windows.Size controlSize = new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height);
                    System.Windows.Size elementSize = new System.Windows.Size(this.Width, this.Height);
                    // Measures the dragged Width and Height against the base size from the last
                    // layout.
                    var value = this._elementConverter.CalcElementScaleXY(elementSize, this._elementSize);
                    this.scaleX = value.X;
                    this.scaleY = value.Y;
                }
                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                this._Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        public override void UpdateLayoutLocation()
        {
            try
            {
                if (this._diagramCanvas != null)
                {
                    var ratioModel = this._aspectRatioFunc.Invoke();
                    // The element's original size and the ratio from the callback decide what
                    // share of the canvas the base size takes.
                    this._basicScale = _elementConverter.CalcAnimationUIBasicScale(this._originalSize, new System.Windows.Size(ratioModel.RatioX, ratioModel.RatioY));
                    this._elementSize = new System.Windows.Size(this._diagramCanvas.Width * this._basicScale.X, this._diagramCanvas.Height * this._basicScale.Y);
                    System.Windows.Size controlSize = new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height);
                    System.Windows.Point transformPercentXY = new System.Windows.Point(this.transformX, this.transformY);
                    // The returned rectangle supplies the pixel size and the top-left position at
                    // once.
                    System.Windows.Rect controlRect = this._elementConverter.ConverterToDisplay(controlSize, this._elementSize,transformPercentXY, new System.Windows.Point(this.scaleX, this.scaleY));

                    this.Width = controlRect.Width;
                    this.Height = controlRect.Height;
                    Canvas.SetLeft(this, controlRect.X);
                    Canvas.SetTop(this, controlRect.Y);
                    // Flips are reapplied from the flags at every layout, so setting Flip_H or
                    // Flip_V takes effect only on the next UpdateLayoutLocation.
                    this.scaleTransform.ScaleX = this.flip_H ? -1 : 1;
                    this.scaleTransform.ScaleY = this.flip_V ? -1 : 1;
                }
                // Outside the canvas check, so rotation is applied even before Setlocation
                // supplies a canvas.
                this.SetRotate(this.Rotate);
            }
            catch (Exception ex)
            {
                this._Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// Always true for this item type.
        /// </summary>
        public override bool SupportGeometricScaling()
        {
            return true;
        }
    }
}
