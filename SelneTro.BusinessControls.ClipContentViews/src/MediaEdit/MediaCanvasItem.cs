/*
 * MediaCanvasItem shows one media image on a DiagramCanvas and converts between its on-canvas
 * rectangle and stored offset, scale, flip and crop values. Setlocation stores the source size and
 * transform. SetCrop then shrinks the size by the crop fractions, and SetElement writes a cropped
 * copy of the image file and displays it. UpdateLayoutLocation maps the stored values to a canvas
 * rectangle through IElementConverter, and OnMoveCompleted and OnSizeCompleted map drags and
 * resizes back. That gives a required order: Setlocation before SetCrop before SetElement, and
 * UpdateLayoutLocation before OnSizeCompleted, because the latter uses the display size the former
 * computes.
 */
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.RatioService;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.BusinessControls.ClipContentViews.MediaEdit
{
    /// <summary>
    /// 媒体编辑项
    /// </summary>
    class MediaCanvasItem : CanvasItem
    {
        /// <summary>
        /// Receives exceptions caught in the move, resize and layout handlers.
        /// </summary>
        private ILog _Logger;

        #region 属性

        /// <summary>
        /// 缩放X
        /// </summary>
        public double ScaleX { get => scaleX; set => scaleX = value; }

        /// <summary>
        /// 缩放Y
        /// </summary>
        public double ScaleY { get => scaleY; set => scaleY = value; }

        /// <summary>
        /// 位移X
        /// </summary>
        public double TransformX { get => transformX; set => transformX = value; }

        /// <summary>
        /// 位移Y
        /// </summary>
        public double TransformY { get => transformY; set => transformY = value; }

        /// <summary>
        /// 翻转Horizontal
        /// </summary>
        public bool Flip_H { get => flip_H; set => flip_H = value; }

        /// <summary>
        /// 翻转Vertical
        /// </summary>
        public bool Flip_V { get => flip_V; set => flip_V = value; }

        /// <summary>
        /// 属性更改事件
        /// </summary>                                           
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
        //opentimeline模型属性
        double scaleX = 1;
        /// <summary>
        /// Defaults are scale 1, offset 0 and no flip until Setlocation overwrites them.
        /// </summary>
        double scaleY = 1;
        double transformX = 0;
        double transformY = 0;
        bool flip_H = false;
        bool flip_V = false;

        /// <summary>
        /// Shared with the image's render transform and used only for flips, so its values are
        /// always 1 or -1.
        /// </summary>
        private ScaleTransform scaleTransform;
        private IElementConverter _elementConverter;
        private DiagramCanvas _diagramCanvas;

        /// <summary>
        /// Starts as the source pixel size and is replaced by the cropped size in SetCrop.
        /// </summary>
        private System.Windows.Size _originalSize;
        /// <summary>
        /// Basic display size computed in UpdateLayoutLocation and used in OnSizeCompleted as the
        /// reference for scale 1.
        /// </summary>
        private System.Windows.Size _elementSize;

        /// <summary>
        /// Uncropped source dimensions, kept so Crop can turn crop fractions into pixel offsets.
        /// </summary>
        private double _originalWidth;
        private double _originalHeight;

        /// <summary>
        /// Crop fractions of the source size for each side.
        /// </summary>
        private double _left;
        private double _top;
        private double _right;
        private double _bottom;
        public MediaCanvasItem()
        {
            this._Logger = Application.Current.GetService<ILog>();
            this.Editable = false;
            this.scaleTransform = new ScaleTransform(1, 1);
            this._elementConverter = Application.Current.GetService<IElementConverter>();
        }

        internal void SetElement(string imagePath)
        {
            // The path may change here to a cropped copy of the file.
            imagePath = Crop(imagePath);
            var imageS = ImageSourceUtil.GetImageSource(imagePath);
            // Uniform keeps the aspect ratio inside the item's bounds.
            Image image = new Image() { Source = imageS, Stretch = System.Windows.Media.Stretch.Uniform };
            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(scaleTransform);

            image.RenderTransform = transformGroup;
            // A centre origin makes a flip mirror the image in place rather than about its
            // top-left edge.
            image.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
            this.Content = image;
        }

        private string Crop(string imagePath)
        {
            // When all four fractions are zero the source file is used as is and nothing is
            // written.
            if (this._left == 0 && this._right == 0 && this._bottom == 0 && this._top == 0)
            {
                return imagePath;
            }
            System.Drawing.Image image = System.Drawing.Image.FromFile(imagePath);
            // GDI+ cannot create a Graphics on an indexed-format bitmap, so indexed sources get a
            // 32bpp ARGB target instead.
            var newImage = new System.Drawing.Bitmap((int)this._originalSize.Width, (int)this._originalSize.Height, (image.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) != 0 ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : image.PixelFormat);//容纳裁剪后的图像大小
            // Example: with a width of 1920 and left 0.1, cropX is 192.
            float cropX = (float)(this._left * this._originalWidth);
            float cropY = (float)(this._top * this._originalHeight);

            var grapRect = new System.Drawing.RectangleF(0, 0, (float)this._originalSize.Width, (float)this._originalSize.Height);
            // The source rectangle starts at the left and top cut and has the cropped size, which
            // trims the right and bottom cuts implicitly.
            var cropRect = new System.Drawing.RectangleF(cropX, cropY, (float)this._originalSize.Width, (float)this._originalSize.Height);

            //处理图片 
            using (var g = System.Drawing.Graphics.FromImage(newImage))
            {
                g.Clear(System.Drawing.Color.Transparent);
                g.DrawImage(image, grapRect, cropRect, System.Drawing.GraphicsUnit.Pixel);
                g.Save();
            }
            image.Dispose();
            // The copy is saved beside the source with crop appended to the name, for example
            // photo.png becomes photocrop.png, and is overwritten on each call.
            imagePath = Path.Combine(Path.GetDirectoryName(imagePath), Path.GetFileNameWithoutExtension(imagePath) + "crop" + Path.GetExtension(imagePath));
            newImage.Save(imagePath);
            newImage.Dispose();
            return imagePath;
        }

        /// <summary>
        /// 设置位置信息
        /// </summary>
        /// <param name="originalWidth">图片原始宽度</param>
        /// <param name="originalHeight">图片原始高度</param>
        /// <param name="scaleX">缩放X</param>
        /// <param name="scaleY">缩放Y</param>
        /// <param name="transformX">位移X</param>
        /// <param name="transformY">位移Y</param>
        /// <param name="rotate">旋转</param>
        /// <param name="flipH">水平翻转</param>
        /// <param name="flipV">垂直翻转</param>
        /// <param name="diagramCanvas">画布</param>
        internal void Setlocation(double originalWidth, double originalHeight, double scaleX, double scaleY, double transformX, double transformY, double rotate, bool flipH, bool flipV, DiagramCanvas diagramCanvas)
        {
            // This overwrites _originalSize, so calling it after SetCrop would discard the cropped
            // size.
            _originalWidth = originalWidth;
            _originalHeight = originalHeight;
            _originalSize = new System.Windows.Size(originalWidth, originalHeight);
            this._diagramCanvas = diagramCanvas;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.transformX = transformX;
            this.transformY = transformY;
            this.Rotate = rotate;
            this.Flip_H = flipH;
            this.Flip_V = flipV;
        }

        internal void SetCrop(double left, double top, double right, double bottom)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;

            // Example: 1920x1080 with left 0.1, right 0.05, top 0 and bottom 0.2 becomes 1632x864;
            // results are truncated to whole pixels.
            var cutLeft = _originalSize.Width * left;
            var cutRight = _originalSize.Width * right;
            var newWidth = _originalSize.Width - cutLeft - cutRight;

            var cutTop = _originalSize.Height * top;
            var cutBottom = _originalSize.Height * bottom;
            var newHeight = _originalSize.Height - cutTop - cutBottom;
            _originalSize = new System.Windows.Size((int)newWidth, (int)newHeight);
        }

        internal void SetOpacity(double opacity)
        {
            this.SetValue(OpacityProperty, opacity);
        }

        /// <summary>
        /// 移动完成后需要保存移动距离信息
        /// </summary>
        public override void OnMoveCompleted()
        {
            // Turns the item's top-left canvas position into the stored offset; a failure is
            // logged, and the base handler is then not called.
            try
            {
                //画布大小
                System.Windows.Size canvasSize = new System.Windows.Size(_diagramCanvas.Width, _diagramCanvas.Height);
                //图形大小
                System.Windows.Size itemSize = new System.Windows.Size(this.Width, this.Height);
                //图形左上角x y
                System.Windows.Point itemPosition = new System.Windows.Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                //依据画布转变图形左上角屏幕位置为播放比例
                var transPoint = this._elementConverter.ConverterToOffsetPercent(canvasSize, itemSize, itemPosition);
                this.transformX = transPoint.X;
                this.transformY = transPoint.Y;
                // The base handler runs after the new offset is stored, so anything it triggers
                // sees the updated values.
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.CRASH, ex.Message, ex);
            }
        }

        /// <summary>
        /// 缩放完成后需要保存缩放信息
        /// </summary>
        public override void OnSizeCompleted()
        {
            try
            {
                // Without a canvas the scale stays unchanged, but the base handler still runs.
                if (this._diagramCanvas != null)
                {
                    System.Windows.Size canvasSize = new System.Windows.Size(_diagramCanvas.Width, _diagramCanvas.Height);
                    //依据图形大小变化与图片原始大小换算得到缩放比例
                    System.Windows.Size itemSize = new System.Windows.Size(this.Width, this.Height);
                    // The scale is relative to _elementSize from the last UpdateLayoutLocation
                    // call.
                    System.Windows.Point point = this._elementConverter.CalcElementScaleXY(itemSize, this._elementSize);
                    this.scaleX = point.X;
                    this.scaleY = point.Y;
                }
                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.CRASH, ex.Message, ex);
            }
        }

        /// <summary>
        /// 更新布局位置信息
        /// </summary>
        public override void UpdateLayoutLocation()
        {
            try
            {
                // The display size is recomputed on every call, so canvas resizes and crops are
                // reflected here.
                var diagramCanvas = this._diagramCanvas;
                if (diagramCanvas != null)
                {
                    //计算图片初始编辑大小（宽高一块缩放尽量适应画布）
                    this._elementSize = this._elementConverter.CalcMediaBasicDisplaySize(
                            new System.Windows.Size(this._diagramCanvas.Width, this._diagramCanvas.Height),
                            this._originalSize);
                    //画布大小
                    System.Windows.Size canvasSize = new System.Windows.Size(diagramCanvas.Width, diagramCanvas.Height);
                    // Offset and scale are in the converter's units, not pixels.
                    System.Windows.Point offset = new System.Windows.Point(this.transformX, this.transformY);
                    //依据播放比例和画布计算屏幕位置
                    System.Windows.Rect rect = this._elementConverter.ConverterToDisplay(canvasSize, this._elementSize, offset, new System.Windows.Point(this.scaleX, this.scaleY));
                    //设定编辑控件宽高
                    this.Width = rect.Width;
                    this.Height = rect.Height;
                    Canvas.SetLeft(this, rect.X);
                    Canvas.SetTop(this, rect.Y);
                    //设置翻转
                    this.scaleTransform.ScaleX = this.flip_H ? -1 : 1;
                    this.scaleTransform.ScaleY = this.flip_V ? -1 : 1;
                }
                // Rotation is reapplied even when no canvas is set.
                base.SetRotate(base.Rotate);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.CRASH, ex.Message, ex);
            }
        }

        public override bool SupportGeometricScaling()
        {
            return true;
        }
    }
}
