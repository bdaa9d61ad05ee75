/*
 * A non-editable canvas item that hosts an element built from SVG data and keeps its geometry
 * independent of the canvas size. Width and height are stored in the space of a basic reference
 * size taken from TextEditConverter, and position is stored as top and left percentages.
 * Setlocation loads the stored values. UpdateLayoutLocation and UpdateChildElement turn them into
 * pixel bounds on the parent. OnMoveCompleted and OnSizeCompleted convert the user's drags back
 * into percentages and basic-space sizes. The SVG id, retained script, initial style and skew
 * angles are kept for callers to read back. Exceptions in the layout handlers are logged rather
 * than rethrown.
 */
using SelneTro.LogFactory;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit
{
    public class SvgCanvasItem : CanvasItem
    {
        #region

        /// <summary>
        /// The reference size that all svgWidth and svgHeight values are expressed against. It is
        /// read once, in the constructor.
        /// </summary>
        private double basicsWidth;
        private double basicsHeight;
        private double svgWidth;
        private double svgHeight;
        private double svgTopPercent;
        private double svgLeftPercent;
        private string svgID;
        private string initialStyle;
        private string retainScript;
        private double skewAngleX;
        private double skewAngleY;

        private double heightScale = 1;
        private double widthScale = 1;

        /// <summary>
        /// All conversions between percentages, basic sizes and pixels go through this converter.
        /// </summary>
        private LayoutConverter.IMetaEditConverter _MetaEditRatioConverter;
        LogFactory.ITF.ILog m_logger;
        #endregion

        #region

        public double BasicWidth => basicsWidth;
        public double BasicHeight => basicsHeight;

        public string InitialStyle => initialStyle;

        public double SvgWidth => svgWidth;
        public double SvgHeight => svgHeight;

        public double SvgTopPercent => svgTopPercent;
        public double SvgLeftPercent => svgLeftPercent;

        public string SvgID => svgID;

        public string RetainScript => retainScript;

        public double SkewAngleX => skewAngleX;
        public double SkewAngleY => skewAngleY;
        #endregion

        public SvgCanvasItem()
        {
            m_logger = Application.Current.GetService<LogFactory.ITF.ILog>();
            base.Editable = false;
            _MetaEditRatioConverter = new LayoutConverter.TextEditConverter();
            Size basicSize = _MetaEditRatioConverter.GetBasicSize();
            this.basicsWidth = basicSize.Width;
            this.basicsHeight = basicSize.Height;
        }

        internal void SetSvgElement(FrameworkElement element)
        {
            this.Content = element;
        }
        internal void Setlocation(double originalWidth, double originalHeight, double topPercent, double leftPercent, double rotate)
        {
            // originalWidth and originalHeight are percentages of the basic size. For example, 50
            // with a basic width of 1920 gives an svgWidth of 960.
            svgWidth = originalWidth / 100 * basicsWidth;
            svgHeight = originalHeight / 100 * basicsHeight;

            // The position stays in percentages and only becomes pixels in UpdateLayoutLocation or
            // UpdateChildElement.
            this.svgTopPercent = topPercent;
            this.svgLeftPercent = leftPercent;
            base.Rotate = rotate;
        }
        internal void SetSkew(double skewX, double skewY)
        {
            this.skewAngleX = skewX;
            this.skewAngleY = skewY;
            // The angles are kept in fields for reading back and are also applied to the transform
            // returned by the base class's GetSkewTransform.
            var skew = GetSkewTransform();
            skew.AngleX = skewX;
            skew.AngleY = skewY;
        }
        internal void SetIndex(int index)
        {
            SetZIndex(this, index);
        }

        internal void SetOpacity(double opacity)
        {
            SetValue(OpacityProperty, opacity);
        }

        public void SetBackground(Brush brush)
        {
            SetValue(BackgroundProperty, brush);
        }

        internal void SetSvgID(string value)
        {
            svgID = value;
        }
        internal void SetRetainScript(string value)
        {
            retainScript = value;
        }
        internal void SetInitialStyle(string value)
        {
            // The caller's declarations come after position: absolute, so a position inside value
            // would take precedence under CSS ordering.
            this.initialStyle = "position: absolute;" + value;
        }
        public override void OnMoveCompleted()
        {
            try
            {
                // Uses the visual parent. If that parent is not a DiagramCanvas, the stored
                // percentages stay unchanged but the base handler still runs.
                if (VisualTreeHelper.GetParent(this) is DiagramCanvas parentCanvas)
                {
                    var canvasSize = new Size(parentCanvas.Width, parentCanvas.Height);
                    var ownSize = new Size(this.Width, this.Height);
                    var ownLocation = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                    var ownLocationPercent = _MetaEditRatioConverter.ConverterToOffsetPercent(canvasSize, ownSize, ownLocation);

                    this.svgLeftPercent = (ownLocationPercent.X);
                    this.svgTopPercent = (ownLocationPercent.Y);
                }
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                m_logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }
        public override void OnSizeCompleted()
        {
            try
            {
                if (VisualTreeHelper.GetParent(this) is DiagramCanvas parentCanvas)
                {
                    // Stores the new pixel size back in basic space, so it scales correctly when
                    // the canvas is later shown at another size.
                    Size basciSize = this._MetaEditRatioConverter.ConverterToBasicSize(new Size(parentCanvas.Width, parentCanvas.Height),
                        new Size(this.Width, this.Height));
                    svgWidth = basciSize.Width;
                    svgHeight = basciSize.Height;
                }
                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                m_logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }
        public override void UpdateLayoutLocation()
        {
            try
            {
                // Uses the logical Parent, whereas the move and size handlers use the visual
                // parent.
                if (Parent is DiagramCanvas parent)
                {
                    var canvasSize = new Size(parent.Width, parent.Height);
                    var parentSize = new Size(svgWidth, svgHeight);
                    var parentLocationPercent = new Point(svgLeftPercent, svgTopPercent);
                    Rect rect = _MetaEditRatioConverter.ConverterToDisplay(canvasSize,
                            parentSize, parentLocationPercent);
                    Canvas.SetLeft(this, (rect.X));
                    Canvas.SetTop(this, (rect.Y));

                    Width = rect.Width;
                    Height = (rect.Height);
                }
                // Rotation is applied again even when there is no DiagramCanvas parent.
                this.SetRotate(base.Rotate);
            }
            catch (Exception ex)
            {
                m_logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }

        /// <summary>
        /// Scales against the actual parent canvas; the canvas argument is only checked for null.
        /// Example: svgWidth 960 over basic 1920 gives 0.5, so on an 800-wide parent the width is
        /// 400, and a top of 10% on a 600-high parent gives 60. If Parent is not a Canvas, the
        /// exception this causes is caught and logged.
        /// </summary>
        internal void UpdateChildElement(DiagramCanvas canvas)
        {
            try
            {
                Canvas canvasNow = Parent as Canvas;
                if (canvas != null)
                {
                    double widthscale = svgWidth / basicsWidth;
                    double heightScale = svgHeight / basicsHeight;
                    this.widthScale = widthscale;
                    this.heightScale = heightScale;
                    this.Width = canvasNow.Width * widthScale;
                    this.Height = canvasNow.Height * heightScale;
                    var parentTop = canvasNow.Height * svgTopPercent / 100;
                    var parentLeft = canvasNow.Width * svgLeftPercent / 100;
                    Canvas.SetLeft(this, parentLeft);
                    Canvas.SetTop(this, parentTop);
                }
                this.SetRotate(base.Rotate);
            }
            catch (Exception ex)
            {
                m_logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }
    }
}
