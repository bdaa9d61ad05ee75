/*
 * Shows an image on a DiagramCanvas as a non-selectable, non-editable item whose placement is kept
 * as converter offsets and scale factors. Setlocation stores the saved values.
 * UpdateLayoutLocation derives a base display size from the canvas size and the original size
 * through CalcMediaBasicDisplaySize, then places the item with ConverterToDisplay. OnMoveCompleted
 * and OnSizeCompleted turn the dragged position and size back into offsets and scales, the latter
 * measured against the base size from the last layout.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Controls;
using SelneTro.Common.Utls;
using SelneTro.RatioService;
using SelneTro.DependencyInjection;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    class TextVideoHeadCanvasItem : CanvasItem
    {
        /// <summary>
        /// Used only to log exceptions from the layout and drag handlers.
        /// </summary>
        private ILog _Logger;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Scale relative to _elementSize; it defaults to 1 and is replaced by OnSizeCompleted
        /// after a resize.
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
        /// Offset in the converter's form: written by OnMoveCompleted from ConverterToOffsetPercent
        /// and read by UpdateLayoutLocation for ConverterToDisplay.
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
        /// Applied only in UpdateLayoutLocation, as a ScaleX of -1 on scaleTransform.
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
        /// Shared with each Image built by SetElement, so flip changes reach the current image
        /// without replacing it.
        /// </summary>
        private ScaleTransform scaleTransform;

        private IElementConverter _elementConverter;
        /// <summary>
        /// Selection and editing are switched off; services come from Application.Current.
        /// </summary>
        public TextVideoHeadCanvasItem()
        {
            this.SelectEnable = false;
            _Logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            this.Editable = false;
            this.scaleTransform = new ScaleTransform(1, 1);
            this._elementConverter = ApplicationServiceExtensions.GetService<IElementConverter>(Application.Current);
        }

        /// <summary>
        /// The centred RenderTransformOrigin makes a flip mirror the image in place.
        /// </summary>
        internal void SetElement(string imagePath)
        {
            var thumbImage = ImageSourceUtil.GetImageSource(imagePath);
            var image = new Image
            {
                Source = thumbImage,
                Stretch = System.Windows.Media.Stretch.Uniform,
            };

            var group = new System.Windows.Media.TransformGroup();
            group.Children.Add(this.scaleTransform);
            image.RenderTransform = group;
            image.RenderTransformOrigin = new Point(0.5d, 0.5d);
            this.Content = image;
        }

        private double _originalWidth;
        private double _originalHeight;
        /// <summary>
        /// Null until Setlocation runs; while null, the layout and resize handlers skip sizing.
        /// </summary>
        private  DiagramCanvas _diagramCanvas;
        /// <summary>
        /// Feeds CalcMediaBasicDisplaySize at each layout.
        /// </summary>
        private System.Windows.Size _originalSize;

        /// <summary>
        /// Stores values only; UpdateLayoutLocation must be called afterwards to redraw.
        /// </summary>
        internal void Setlocation(double originalWidth,double originalHeight, double scaleX, double scaleY, double transformX, double transformY, double rotate, bool flipH, bool flipV,DiagramCanvas diagramCanvas)
        {
            this._originalWidth = originalWidth;
            this._originalHeight = originalHeight;
            this._originalSize = new System.Windows.Size(originalWidth, originalHeight);
            this._diagramCanvas = diagramCanvas;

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
        /// Base display size from the last layout; it stays 0 by 0 until then.
        /// </summary>
        System.Windows.Size _elementSize;

        /// <summary>
        /// 位置发生移动
        /// </summary>
        public override void OnMoveCompleted()
        {
            try
            {
                // Needs the canvas from Setlocation; without it the exception is caught and logged
                // and the offsets stay as they were.
                System.Windows.Size controlSize = new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height);
                System.Windows.Size elementSize = new System.Windows.Size(this.Width, this.Height);
                Point canvasPosition = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                var transformPercentXY = _elementConverter.ConverterToOffsetPercent(controlSize, elementSize, canvasPosition);
                this.transformX = transformPercentXY.X;
                this.transformY = transformPercentXY.Y;

                // Reached only after both offsets were updated.
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// 大小尺寸发生变化
        /// </summary>
        public override void OnSizeCompleted()
        {
            try
            {
                //计算宽度、高度缩放比例
                if(this._diagramCanvas != null)
                {
                    System.Windows.Size controlSize = new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height);
                    System.Windows.Size elementSize = new System.Windows.Size(this.Width, this.Height);
                    // Measures the dragged size against the base size, so UpdateLayoutLocation
                    // must have run first.
                    var remixValueXY = _elementConverter.CalcElementScaleXY(elementSize, this._elementSize);
                    scaleX = remixValueXY.X;
                    scaleY = remixValueXY.Y;
                }

                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.Error, ex.Message, ex);
            }
        }

        public override void UpdateLayoutLocation()
        {
            try
            {
                if (_diagramCanvas != null)
                {
                    //计算显示尺寸
                    this._elementSize = this._elementConverter.CalcMediaBasicDisplaySize(new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height), this._originalSize);

                    System.Windows.Size controlSize = new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height);
                    System.Windows.Point transformPercentXY = new System.Windows.Point(this.transformX, this.transformY);
                    // The returned rectangle gives both the pixel size and the top-left position.
                    System.Windows.Rect controlRect = this._elementConverter.ConverterToDisplay(controlSize, this._elementSize, transformPercentXY, new System.Windows.Point(this.scaleX, this.scaleY));

                    this.Width = controlRect.Width;
                    this.Height = controlRect.Height;
                    Canvas.SetLeft(this, controlRect.X);
                    Canvas.SetTop(this, controlRect.Y);
                    // The flags are applied only here, so changing Flip_H or Flip_V shows on the
                    // next layout.
                    this.scaleTransform.ScaleX = this.flip_H ? -1 : 1;
                    this.scaleTransform.ScaleY = this.flip_V ? -1 : 1;
                }
                // Outside the canvas check, so rotation applies even before a canvas is set.
                this.SetRotate(this.Rotate);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// Always true for this item.
        /// </summary>
        public override bool SupportGeometricScaling()
        {
            return true;
        }
    }
}
