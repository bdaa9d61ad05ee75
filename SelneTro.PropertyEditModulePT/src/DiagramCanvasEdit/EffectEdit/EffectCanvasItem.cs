/*
 * Shows one extracted frame of an overlay effect as a non-interactive layer sized to the diagram
 * canvas. SetLocation must run before SetElement, because it stores the canvas whose size drives
 * the crop, along with the flip flags and rotation that UpdateLayoutLocation applies later.
 * SetElement loads the frame, scales it to the canvas height keeping its aspect ratio, and cuts
 * out a canvas-wide strip from the center. The result goes into an Image whose ScaleTransform is
 * the same object UpdateLayoutLocation later sets to mirror it.
 */
using SelneTro.Bridge.Common;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.RatioService;
using SelneTro.UICommon.Control;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Drawing.Drawing2D;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Drawing.Imaging;
using System.Windows.Shapes;
using SelneTro.Themes;
using SelneTro.FFmpeg;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.EffectEdit
{
    internal class EffectCanvasItem : CanvasItem
    {
        private ILog _Logger;
        private IElementConverter _elementConverter;
        private DiagramCanvas _diagramCanvas;
        private double scaleX = 1;
        private double scaleY = 1;
        private double transformX;
        private double transformY;
        private bool flip_H;
        private bool flip_V;
        private Size _originalSize;
        private Size _elementSize;
        private double _originalWidth;

        private double _originalHeight;
        //尺寸变换
        private ScaleTransform _scaleTransform;
        public double ScaleX { get => scaleX; set => scaleX = value; }
        public double ScaleY { get => scaleY; set => scaleY = value; }
        public double TransformX { get => transformX; set => transformX = value; }
        public double TransformY { get => transformY; set => transformY = value; }
        public bool Flip_H { get => flip_H; set => flip_H = value; }
        public bool Flip_V { get => flip_V; set => flip_V = value; }
        public DiagramEditBase DiagramEdit { get; private set; }

        /// <summary>
        /// The item is made non-selectable, non-editable and invisible to hit testing. The element
        /// converter and logger are resolved from the application's service provider.
        /// </summary>
        public EffectCanvasItem(DiagramEditBase diagramEdit)
        {
            this.SelectEnable = false;
            this.Editable = false;
            this.IsHitTestVisible = false;
            DiagramEdit = diagramEdit;
            _scaleTransform = new ScaleTransform(1, 1);
            _elementConverter = Application.Current.GetService<IElementConverter>();
            _Logger = Application.Current.GetService<ILog>(); ;
        }

        /// <summary>
        /// Replaces the content with a new Image on each call but reuses the single ScaleTransform
        /// field, so flips set before or after this call still take effect. If cropping fails, the
        /// Image gets a null source and shows nothing.
        /// </summary>
        internal void SetElement(string imagePath)
        {
            var image = CropEffectImage(imagePath);
            var elementImage = new System.Windows.Controls.Image() { Source = image, Stretch = System.Windows.Media.Stretch.Uniform };
            var rgd = new TransformGroup();
            rgd.Children.Add(_scaleTransform);
            elementImage.RenderTransform = rgd;
            // Centering the transform origin makes a -1 scale mirror the image in place rather
            // than around its top-left corner.
            elementImage.RenderTransformOrigin = new Point(0.5, 0.5);
            this.Content = elementImage;
        }


        /// <summary>
        /// 裁剪特效图片
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private BitmapSource CropEffectImage(string imagePath)
        {
            BitmapSource tempBitmap;

            try
            {
                // The file and the intermediate bitmaps are released once the frame is converted.
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(imagePath))
                {
                    GetAspectRatioSize(image, out var scaleSize, out var srcSize);
                    using (var resized = ImageResizer.ResizeImage(image, scaleSize.Width, scaleSize.Height))
                    {
                        var cropArea = new RectangleF(new PointF((resized.Width - srcSize.Width) / 2f, 0), new SizeF(srcSize.Width, srcSize.Height));

                        using (var cropped = ImageResizer.CropImage(resized, cropArea))
                        {
                            return ImageResizer.BitmapToImageSource(cropped);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger?.Log(LogFactory.LogType.Error, "EffectCanvasItem->CropEffectImage Error.", ex);
            }

            return null;
        }
        /// <summary>
        /// The crop size is the canvas size truncated to int, and the scaled size gives the image
        /// the canvas height at the image's reduced aspect ratio. Example: 1920x1080 reduces to
        /// 16:9. On an 800x600 canvas, 600 / 9 = 66.67, and 66.67 times 16 truncates to 1066, so
        /// scaleSize is 1066x600 and the caller's crop starts at x = (1066 - 800) / 2 = 133. A 0x0
        /// canvas makes GCD return 0, and the division then throws into the caller's catch.
        /// </summary>
        private void GetAspectRatioSize(Image image, out System.Drawing.Size scaleSize, out System.Drawing.Size targetSize)
        {
            targetSize = new System.Drawing.Size((int)_diagramCanvas.Width, (int)_diagramCanvas.Height);
            GetImageAspectRatio(image.Width, image.Height, out var imageRatioW, out var imageRatioH);
            GetImageAspectRatio(targetSize.Width, targetSize.Height, out var ratioW, out var ratioH);

            double scaleW = targetSize.Height * 1.0 / imageRatioH;
            scaleSize = new System.Drawing.Size((int)(scaleW * imageRatioW), targetSize.Height);
        }

        private void GetImageAspectRatio(int width, int height, out int ratioW, out int ratioH)
        {
            int gcd = GCD(width, height);
            ratioW = width / gcd;
            ratioH = height / gcd;
        }

        /// <summary>
        /// Euclid's algorithm. For 1920 and 1080 the pairs go 1080 and 840, then 840 and 240, then
        /// 240 and 120, then 120 and 0, and it returns 120. When b starts at 0 it returns a
        /// unchanged, so GCD of 0 and 0 is 0.
        /// </summary>
        private int GCD(int a, int b)
        {
            while (b != 0)
            {
                int tmp = b;
                b = a % b;
                a = tmp;
            }

            return a;
        }

        /// <summary>
        /// Only stores values, and nothing is redrawn until UpdateLayoutLocation runs. The canvas
        /// kept here is also the one CropEffectImage measures.
        /// </summary>
        internal void SetLocation(double originalWidth, double originalHeight, double scaleX, double scaleY, double transformX, double transformY, 
            double rotate, bool flipH, bool flipV, DiagramCanvas diagramCanvas)
        {
            _originalWidth = originalWidth;
            _originalHeight = originalHeight;
            _originalSize = new Size(originalWidth, originalHeight);
            _diagramCanvas = diagramCanvas;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.transformX = transformX;
            this.transformY = transformY;
            this.Rotate = rotate;
            Flip_H = flipH;
            Flip_V = flipV;
        }

        internal void SetOpacity(double opacity)
        {
            base.SetValue(OpacityProperty, opacity);
        }

        /// <summary>
        /// Sizes the item to the canvas and turns each flip flag into a scale of -1 or 1 on the
        /// image transform. Rotation is applied even when no canvas has been set. Any exception is
        /// logged as fatal and not rethrown.
        /// </summary>
        public override void UpdateLayoutLocation()
        {
            try
            {
                var metaCanvas = _diagramCanvas;
                if (metaCanvas != null)
                {
                    this.Width = metaCanvas.Width;
                    this.Height = this._diagramCanvas.Height; 
                    this._scaleTransform.ScaleX = flip_H ? -1 : 1;
                    this._scaleTransform.ScaleY = flip_V ? -1 : 1;
                }
                SetRotate(this.Rotate);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.Fatal, ex.Message, ex);
            }
        }
    }
}
