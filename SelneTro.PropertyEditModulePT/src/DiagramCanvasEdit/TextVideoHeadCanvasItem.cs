/*
 * An editable, selectable canvas item that shows an image loaded from a path. Its position is kept
 * as offset percentages, its size as scale factors relative to a basic display size, and it also
 * carries rotation and horizontal and vertical flips. Setlocation has to run before layout,
 * because it supplies the DiagramCanvas and the original media size. UpdateLayoutLocation then
 * derives _elementSize from those and converts the scales and percentages to pixel bounds through
 * IElementConverter. OnMoveCompleted and OnSizeCompleted turn user edits back into percentages and
 * scales, relative to the _elementSize from the last layout. Flips act only on the image through a
 * ScaleTransform.
 */
using SelneTro.LogFactory;
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit
{
    internal class TextVideoHeadCanvasItem : CanvasItem
    {
        #region 类变量

        LogFactory.ITF.ILog _Logger;

        /// <summary>
        /// Offset percentages produced by the converter, not pixels.
        /// </summary>
        private double transformX;
        private double transformY;
        private bool flip_H = false;
        private bool flip_V = false;
        /// <summary>
        /// Created in the constructor, placed on the image in SetElement, and set to +1 or -1 per
        /// axis in UpdateLayoutLocation. It carries only the flips, never the size scale.
        /// </summary>
        private ScaleTransform scaleTransform;
        private RatioService.IElementConverter _elementConverter;
        /// <summary>
        /// 元素所在的画布
        /// </summary>
        private DiagramCanvas _diagramCanvas;

        /// <summary>
        /// 元素的初始值 (如果原始视频/图片最大最小缩放尺寸为1920x1080，那么这里应当直接传入 1920x1080)
        /// </summary>
        Size _originalSize;
        /// <summary>
        /// 第一次从画布读取进来计算的元素宽高尺寸
        /// </summary>
        Size _elementSize;

        /// <summary>
        /// Hold the same values as _originalSize, which is the value used for layout.
        /// </summary>
        double _originalWidth;
        double _originalHeight;
        #endregion

        #region 属性
        /// <summary>
        /// 水平缩放比例
        /// </summary>
        public double ScaleX {
            get
            {
                return scaleX;
            }
            set
            {
                scaleX = value;
            }
        }
        /// <summary>
        /// 垂直缩放比例
        /// </summary>
        public double ScaleY {
            get
            {
                return scaleY;
            }
            set
            {
                scaleY = value;
            }
        }
        /// <summary>
        /// 水平平移比例
        /// </summary>
        public double TransformX
        {
            get
            {
                return transformX;
            }
            set
            {
                transformX = value;
            }
        }
        /// <summary>
        /// 垂直平移比例
        /// </summary>
        public double TransformY
        {
            get
            {
                return transformY;
            }
            set
            {
                transformY = value;
            }
        }
        public bool Flip_H
        {
            get
            {
                return flip_H;
            }
            set
            {
                flip_H = value;
            }
        }
        public bool Flip_V
        {
            get
            {
                return flip_V;
            }
            set
            {
                flip_V = value;
            }
        }
        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A scale of 1 shows the element at its basic display size.
        /// </summary>
        private double scaleX = 1;
        private double scaleY = 1;
        public TextVideoHeadCanvasItem()
        {
            base.SelectEnable = true;
            _Logger = Application.Current.GetService<LogFactory.ITF.ILog>();
            base.Editable = true;
            scaleTransform = new ScaleTransform(1, 1);
            // If the converter is not registered, later layout calls fail, and the exception is
            // caught and logged.
            _elementConverter = Application.Current.GetService<RatioService.IElementConverter>();
        }

        internal void SetElement(string imagePath)
        {
            ImageSource imgSource = ImageSourceUtil.GetImageSource(imagePath);

            // Uniform keeps the image's aspect ratio inside the item's box, so unequal scaleX and
            // scaleY change the box but not the image's proportions.
            Image img = new Image { Source = imgSource, Stretch = Stretch.Uniform };
            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(scaleTransform);
            img.RenderTransform = transformGroup;
            // Centring the origin makes a flip mirror the image in place instead of moving it out
            // of the box.
            img.RenderTransformOrigin = new Point(.5, .5);
            base.Content = img;
        }

        /// <summary>
        /// Only stores values. UpdateLayoutLocation must run afterwards to move, size or flip
        /// anything on screen.
        /// </summary>
        internal void Setlocation(double originalWidth, double originalHeight, double scaleX, double scaleY, double transformX, double transformY, double rotate, bool flipH, bool flipV, DiagramCanvas diagramCanvas)
        {
            this._originalWidth = originalWidth;
            this._originalHeight = originalHeight;
            this._originalSize = new Size(originalWidth, originalHeight);
            this._diagramCanvas = diagramCanvas;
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
            SetValue(OpacityProperty, opacity);
        }

        public override void OnMoveCompleted()
        {
            try
            {
                // If Setlocation has not supplied a canvas, the exception here is caught and
                // logged, and base.OnMoveCompleted is not reached.
                Size canvasSize = new Size(_diagramCanvas.Width, _diagramCanvas.Height);
                Size ownSize = new Size(this.Width, this.Height);
                Point ownLocation = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                Point ownLocationPercent = _elementConverter.ConverterToOffsetPercent(canvasSize, ownSize, ownLocation);

                this.transformX = ownLocationPercent.X;
                this.transformY = ownLocationPercent.Y;
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }
        public override void OnSizeCompleted()
        {
            try
            {
                if (_diagramCanvas != null)
                {
                    Size canvasSize = new Size(_diagramCanvas.Width, _diagramCanvas.Height);
                    Size ownSize = new Size(this.Width, this.Height);
                    // _elementSize comes from the last UpdateLayoutLocation call; before any
                    // layout it is the default 0x0 Size.
                    Point newScaleXY = _elementConverter.CalcElementScaleXY(ownSize, _elementSize);
                    this.scaleX = newScaleXY.X;
                    this.scaleY = newScaleXY.Y;
                }
                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }
        public override void UpdateLayoutLocation()
        {
            try
            {
                var parent = _diagramCanvas;
                if (parent != null)
                {
                    //元素最开始显示在画布中的尺寸
                    _elementSize = _elementConverter.CalcMediaBasicDisplaySize(
                        new Size(_diagramCanvas.Width, _diagramCanvas.Height),
                        _originalSize);
                    var canvasSize = new Size(parent.Width, parent.Height);
                    var parentLocationPercent = new Point(transformX, transformY);
                    Rect rect = _elementConverter.ConverterToDisplay(canvasSize,
                            _elementSize, parentLocationPercent,
                            new Point(this.scaleX, this.scaleY));
                    Width = rect.Width;
                    Height = rect.Height;
                    Canvas.SetLeft(this, rect.X);
                    Canvas.SetTop(this, rect.Y);
                    // Flip states are written as absolute values each time, so repeated layouts
                    // never flip twice.
                    scaleTransform.ScaleX = flip_H ? -1 : 1;
                    scaleTransform.ScaleY = flip_V ? -1 : 1;
                }
                // Rotation is applied again even when no canvas has been set.
                this.SetRotate(base.Rotate);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }

        /// <summary>
        /// 支持几何拉伸
        /// </summary>
        public override bool SupportGeometricScaling()
        {
            return true;
        }
    }
}
