/*
 * Canvas item that shows one image and keeps its layout as scale factors and offsets relative to
 * the diagram canvas rather than as pixels. SetLocation stores the raw size, the layout values and
 * the canvas, and SetCrop then shrinks the stored size. UpdateLayoutLocation turns these into
 * Width, Height and Canvas position through the injected element converter. After a drag or
 * resize, OnMoveCompleted and OnSizeCompleted run the conversion the other way to refresh the
 * offsets and scales. Flips are applied through one ScaleTransform shared with the image built in
 * SetElement.
 */
namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.MediaEdit
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using SelneTro.Common.Utls;
    using SelneTro.Controls;
    using SelneTro.DependencyInjection;
    using SelneTro.LogFactory;
    using SelneTro.LogFactory.ITF;
    using SelneTro.RatioService;

    /// <summary>
    /// The media canvas item.
    /// </summary>
    internal class MediaCanvasItem : CanvasItem
    {
        private ILog _Logger;
        /// <summary>
        /// Resolved from the application services in the constructor; all pixel-to-layout math in
        /// this class goes through it.
        /// </summary>
        private readonly IElementConverter _elementConverter;
        private DiagramCanvas _diagramCanvas;
        /// <summary>
        /// Image size after cropping. It is set by SetLocation, reduced by each SetCrop call, and
        /// feeds the basic display size computed in UpdateLayoutLocation.
        /// </summary>
        private Size _originalSize;
        /// <summary>
        /// Basic display size from the last UpdateLayoutLocation pass. OnSizeCompleted passes it as
        /// the reference size for the new scale, and it stays 0 by 0 until a layout pass with a
        /// canvas has run.
        /// </summary>
        private Size _elementSize;
        private double _originalWidth;
        private double _originalHeight;
        private double _left;
        private double _top;
        private double _right;
        private double _bottom;

        public MediaCanvasItem(DiagramEditBase diagramEdit)
        {
            this._Logger = Application.Current.GetService<ILog>();

            // Editable is set false, and the ScaleTransform is created before SetElement, which
            // adds this same instance to the image's transforms.
            this.Editable = false;
            this.scaleTransform = new ScaleTransform(1, 1);
            this._elementConverter = Application.Current.GetService<IElementConverter>();
            this.DiagramEdit = diagramEdit;
        }

        /// <summary>
        /// The scale x.
        /// </summary>
        public double ScaleX
        {
            get
            {
                return this.scaleX;
            }

            set
            {
                this.scaleX = value;
            }
        }

        /// <summary>
        /// The scale y.
        /// </summary>
        public double ScaleY
        {
            get
            {
                return this.scaleY;
            }

            set
            {
                this.scaleY = value;
            }
        }

        /// <summary>
        /// The transform x.
        /// </summary>
        public double TransformX
        {
            get
            {
                return this.transformX;
            }

            set
            {
                this.transformX = value;
            }
        }

        /// <summary>
        /// The transform y.
        /// </summary>
        public double TransformY
        {
            get
            {
                return this.transformY;
            }

            set
            {
                this.transformY = value;
            }
        }

        /// <summary>
        /// The DiagramEdit
        /// </summary>
        public DiagramEditBase DiagramEdit { get; private set; }

        private double transformX;
        private double transformY;
        private bool flip_H;
        private bool flip_V;
        /// <summary>
        /// Shared with the image's RenderTransform, so changing its ScaleX or ScaleY mirrors the
        /// displayed image without rebuilding it.
        /// </summary>
        private ScaleTransform scaleTransform;
        private double scaleY = 1;
        private double scaleX = 1;

        /// <summary>
        /// The Flip_H.
        /// </summary>
        public bool Flip_H
        {
            get
            {
                return this.flip_H;
            }

            set
            {
                this.flip_H = value;
            }
        }

        /// <summary>
        /// The Flip_V.
        /// </summary>
        public bool Flip_V
        {
            get
            {
                return this.flip_V;
            }

            set
            {
                this.flip_V = value;
            }
        }

        /// <summary>
        /// The set element.
        /// </summary>
        /// <param name="imagePath">The image path.</param>
        internal void SetElement(string imagePath)
        {
            var imageSource = ImageSourceUtil.GetImageSource(imagePath);

            Image image = new Image()
            {
                Source = imageSource,
                Stretch = Stretch.Uniform,
            };
            TransformGroup group = new TransformGroup();
            group.Children.Add(this.scaleTransform);
            image.RenderTransform = group;
            // Origin at the center makes a -1 scale mirror the image in place instead of about its
            // top-left corner.
            image.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Content = image;
        }

        /// <summary>
        /// The set crop.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="right">The right.</param>
        /// <param name="bottom">The bottom.</param>
        internal void SetCrop(double left, double top, double right, double bottom)
        {
            // The four values are fractions of the current stored size taken off each side. For
            // example, width 1000 with left 0.25 and right 0.1 keeps 1000 - 250 - 100 = 650,
            // truncated to an integer.
            this._left = left;
            this._top = top;
            this._right = right;
            this._bottom = bottom;
            double cropWidth = this._originalSize.Width * left;
            double cropWidthRight = this._originalSize.Width * right;
            double realPopWidth = this._originalSize.Width - cropWidth - cropWidthRight;

            double cropHeight = this._originalSize.Height * top;
            double cropHeightBottom = this._originalSize.Height * bottom;
            double realPopHeight = this._originalSize.Height - cropHeight - cropHeightBottom;

            // The result replaces _originalSize, so SetCrop has to follow SetLocation, which
            // resets it, as the management class does.
            this._originalSize = new Size((int)realPopWidth, (int)realPopHeight);
        }

        /// <summary>
        /// The set location.
        /// </summary>
        /// <param name="originalWidth">The original width.</param>
        /// <param name="originalHeight">The original height.</param>
        /// <param name="scaleX">The scale x.</param>
        /// <param name="scaleY">The scale y.</param>
        /// <param name="transformX">The transform x.</param>
        /// <param name="transformY">The transform y.</param>
        /// <param name="rotate">The rotate.</param>
        /// <param name="flipH">The flipH.</param>
        /// <param name="flipV">The flipV.</param>
        /// <param name="diagramCanvas">The diagram canvas.</param>
        internal void SetLocation(double originalWidth, double originalHeight, double scaleX, double scaleY, double transformX, double transformY, double rotate, bool flipH, bool flipV, DiagramCanvas diagramCanvas)
        {
            // Stores values only; nothing on screen changes until UpdateLayoutLocation runs.
            this._originalWidth = originalWidth;
            this._originalHeight = originalHeight;
            this._originalSize = new Size(originalWidth, originalHeight);
            _diagramCanvas = diagramCanvas;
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
            this.SetValue(OpacityProperty, opacity);
        }

        public override void OnMoveCompleted()
        {
            try
            {
                // Reads the item's current pixel position and size, and lets the converter turn
                // them into offsets relative to the canvas, which become TransformX and
                // TransformY.
                Size imgCanvasSize = new Size(_diagramCanvas.Width, _diagramCanvas.Height);
                Size imageSize = new Size(this.Width, this.Height);
                Point locationPoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                Point offsetPoint = this._elementConverter.ConverterToOffsetPercent(imgCanvasSize, imageSize, locationPoint);
                this.transformX = offsetPoint.X;
                this.transformY = offsetPoint.Y;
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. When the conversion throws, the offsets and
                // base.OnMoveCompleted are both skipped.
                this._Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        public override void OnSizeCompleted()
        {
            try
            {
                // Without a canvas the scale is left as it is, but base.OnSizeCompleted still
                // runs.
                if (this._diagramCanvas != null)
                {
                    Size imageSize = new Size(this.Width, this.Height);
                    // The new scale is taken against _elementSize from the last layout pass, so
                    // the stored scale is relative to the cropped image's basic display size.
                    Point scalePoint = this._elementConverter.CalcElementScaleXY(imageSize, this._elementSize);
                    this.scaleX = scalePoint.X;
                    this.scaleY = scalePoint.Y;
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
                var dc = this._diagramCanvas;
                // The basic size is recomputed on every pass from the canvas and the cropped size.
                // Resizing the canvas therefore rescales the image while ScaleX, ScaleY and the
                // offsets stay unchanged.
                if (dc != null)
                {
                    //计算图片基础缩放尺寸
                    this._elementSize = this._elementConverter.CalcMediaBasicDisplaySize(new Size(this._diagramCanvas.Width, this._diagramCanvas.Height), this._originalSize);
                    Size canvasSize = new Size(dc.Width, dc.Height);
                    Point offsetPoint = new Point(this.transformX, this.transformY);
                    Rect rect = this._elementConverter.ConverterToDisplay(canvasSize, this._elementSize, offsetPoint, new Point(this.scaleX, this.scaleY));
                    this.Width = rect.Width;
                    this.Height = rect.Height;
                    Canvas.SetLeft(this, rect.X);
                    Canvas.SetTop(this, rect.Y);
                    // A flip is a -1 factor on the shared transform; the layout scale lives in
                    // Width and Height, not in this transform.
                    this.scaleTransform.ScaleX = this.flip_H ? -1 : 1;
                    this.scaleTransform.ScaleY = this.flip_V ? -1 : 1;
                }

                // Rotation is applied even when no canvas is set.
                this.SetRotate(this.Rotate);
            }
            catch (Exception ex)
            {
                this._Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        public override bool SupportGeometricScaling()
        {
            return true;
        }
    }
}
