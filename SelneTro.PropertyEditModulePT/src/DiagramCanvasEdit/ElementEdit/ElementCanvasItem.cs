/*
 * Shows one image element on a diagram canvas and keeps its placement as values relative to the
 * canvas rather than as pixels. Setlocation stores the saved offset, scale, rotation and flip.
 * UpdateLayoutLocation then turns them into pixel size and Canvas position through the element
 * converter. After a drag or resize, OnMoveCompleted and OnSizeCompleted run the reverse
 * conversion into transformX/Y and scaleX/Y. SetElement supplies the image, and its ScaleTransform
 * is the one UpdateLayoutLocation sets for flips. Every override catches exceptions and logs them
 * instead of letting them escape.
 */
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.RatioService;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.ElementEdit
{
    class ElementCanvasItem : CanvasItem
    {
        /// <summary>
        /// Resolved once in the constructor; each override's catch block writes its exceptions
        /// here.
        /// </summary>
        private ILog _Logger;

        public DiagramEditBase DiagramEdit { get; private set; }

        public double ScaleX
        {
            get { return scaleX; }
            set { scaleX = value; }
        }

        public double ScaleY
        {
            get { return scaleY; }
            set { scaleY = value; }
        }

        public double TransformX
        {
            get { return transformX; }
            set { transformX = value; }
        }

        public double TransformY
        {
            get { return transformY; }
            set { transformY = value; }
        }

        public bool Flip_H
        {
            get { return flip_H; }
            set { flip_H = value; }
        }

        public bool Flip_V
        {
            get { return flip_V; }
            set { flip_V = value; }
        }

        /// <summary>
        /// Scale starts at 1, so an item that never receives values from Setlocation or the
        /// properties is laid out at its base element size.
        /// </summary>
        private double scaleX = 1;
        private double scaleY = 1;
        /// <summary>
        /// Offsets are kept in the form ConverterToOffsetPercent produces and ConverterToDisplay
        /// consumes, so they stay valid when the canvas is resized.
        /// </summary>
        private double transformX;
        private double transformY;
        private bool flip_H;
        private bool flip_V;

        /// <summary>
        /// The image's TransformGroup holds this transform, so setting its axes to -1 in
        /// UpdateLayoutLocation mirrors the image that is already shown without rebuilding it.
        /// </summary>
        private ScaleTransform scaleTransform;
        private DiagramCanvas _diagramCanvas;
        private IElementConverter _elementConverter;
        /// <summary>
        /// _originalSize is the raw element size from Setlocation. _elementSize and _basicScale are
        /// recomputed on each UpdateLayoutLocation, and OnSizeCompleted measures the new scale
        /// against that _elementSize.
        /// </summary>
        private Size _originalSize;
        private Size _elementSize;
        private Point _basicScale;

        /// <summary>
        /// The item starts with Editable set to false, and the flip transform starts at identity
        /// (1, 1) until UpdateLayoutLocation applies the flip flags.
        /// </summary>
        public ElementCanvasItem(DiagramEditBase diagramEdit)
        {
            _Logger = Application.Current.GetService<ILog>();
            this.Editable = false;
            scaleTransform = new ScaleTransform(1, 1);
            _elementConverter = Application.Current.GetService<IElementConverter>();
            DiagramEdit = diagramEdit;
        }

        /// <summary>
        /// Stretch.Uniform keeps the image's aspect ratio inside whatever box UpdateLayoutLocation
        /// sets. The 0.5, 0.5 transform origin makes a -1 flip mirror the image around its centre,
        /// so it stays inside the box instead of swinging out past the left or top edge.
        /// </summary>
        internal void SetElement(string imagePath)
        {
            ImageSource imageSource = ImageSourceUtil.GetImageSource(imagePath);
            Image image = new Image
            {
                Source = imageSource,
                Stretch = Stretch.Uniform,
            };
            var transform = new TransformGroup();
            transform.Children.Add(scaleTransform);
            image.RenderTransform = transform;
            image.RenderTransformOrigin = new Point(0.5, 0.5);
            base.Content = image;
        }

        /// <summary>
        /// Only stores values and the canvas reference; nothing moves on screen until
        /// UpdateLayoutLocation runs.
        /// </summary>
        internal void Setlocation(double originalWidth, double originalHeight, double scaleX, double scaleY, double transformX, double transformY, double rotate, bool flipH, bool flipV, DiagramCanvas diagramCanvas)
        {
            _diagramCanvas = diagramCanvas;
            _originalSize = new Size(originalWidth, originalHeight);
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.transformX = transformX;
            this.transformY = transformY;
            base.Rotate = rotate;
            this.Flip_H = flipH;
            this.Flip_V = flipV;
        }

        internal void SetOpacity(double opacity)
        {
            base.SetValue(Canvas.OpacityProperty, opacity);
        }

        /// <summary>
        /// Turns the new Canvas left/top into an offset for the current canvas and image size. The
        /// base handler runs only after transformX/Y are updated.
        /// </summary>
        public override void OnMoveCompleted()
        {
            try
            {
                Size diagramCanvasSize = new Size(_diagramCanvas.Width, _diagramCanvas.Height);
                Size imageSize = new Size(this.Width, this.Height);
                Point imagePoint = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                Point offsetPercent = _elementConverter.ConverterToOffsetPercent(diagramCanvasSize, imageSize, imagePoint);
                transformX = offsetPercent.X;
                transformY = offsetPercent.Y;
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.ERROR, ex.Message, ex);
            }
        }

        /// <summary>
        /// The new scale is the resized box compared with _elementSize from the last
        /// UpdateLayoutLocation, so a layout pass has to come before any resize for the ratio to
        /// mean anything.
        /// </summary>
        public override void OnSizeCompleted()
        {
            try
            {
                if (_diagramCanvas != null)
                {
                    Size diagramCanvasSize = new Size(_diagramCanvas.Width, _diagramCanvas.Height);
                    Size imageSize = new Size(this.Width, this.Height);
                    Point offsetPercent = _elementConverter.CalcElementScaleXY(imageSize, _elementSize);
                    scaleX = offsetPercent.X;
                    scaleY = offsetPercent.Y;
                }
                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.ERROR, ex.Message, ex);
            }
        }

        /// <summary>
        /// Builds the base element size first: _basicScale comes from the raw size and the project
        /// aspect ratio and is multiplied by the canvas size. For example, a canvas of 800×450 and
        /// a basic scale of (0.25, 0.5) gives 200×225. ConverterToDisplay then applies offset and
        /// scale to get the final rectangle.
        /// </summary>
        public override void UpdateLayoutLocation()
        {
            try
            {
                if (_diagramCanvas != null)
                {
                    _basicScale = _elementConverter.CalcAnimationUIBasicScale(_originalSize, new Size(EditContainer.Instance.AspectRatio.RatioX, EditContainer.Instance.AspectRatio.RatioY));
                    _elementSize = new Size(_diagramCanvas.Width * _basicScale.X, _diagramCanvas.Height * _basicScale.Y);


                    Size diagramCanvasSize = new Size(_diagramCanvas.Width, _diagramCanvas.Height);
                    Point offsetPercent = new Point(transformX, transformY);
                    Rect imageRect = _elementConverter.ConverterToDisplay(diagramCanvasSize, _elementSize, offsetPercent, new Point(scaleX, scaleY));

                    this.Width = imageRect.Width;
                    this.Height = imageRect.Height;
                    Canvas.SetLeft(this, imageRect.X);
                    Canvas.SetTop(this, imageRect.Y);

                    // Flip is carried only by the sign of the render transform, so Width and
                    // Height stay positive whatever the flip state.
                    scaleTransform.ScaleX = Flip_H ? -1 : 1;
                    scaleTransform.ScaleY = Flip_V ? -1 : 1;
                }


                // Rotation is applied outside the canvas check, so it still takes effect before
                // Setlocation has supplied a canvas.
                this.SetRotate(this.Rotate);

            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.ERROR, ex.Message, ex);
            }
        }


        /// <summary>
        /// Reports that this item supports geometric scaling.
        /// </summary>
        public override bool SupportGeometricScaling()
        {
            return true;
        }
    }
}
