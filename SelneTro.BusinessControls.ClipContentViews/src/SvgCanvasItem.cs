/*
 * Canvas item that hosts an SVG element and keeps its geometry independent of screen size. Size is
 * stored in the converter's basic units, and position as percentages of the parent canvas.
 * Setlocation and the Set methods load this state. UpdateLayoutLocation and UpdateChildElement
 * turn it into pixels on the parent. OnMoveCompleted and OnSizeCompleted turn a finished drag or
 * resize back into it.
 */
using SelneTro.LogFactory;
using SelneTro.BusinessControls.ClipContentViews.LayoutConverter;
using SelneTro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.BusinessControls.ClipContentViews
{
    internal class SvgCanvasItem:CanvasItem
    {
        public double BasicWidth { get => basicsWidth; }

        public double BasicHeight { get => basicsHeight; }

        public string InitialStyle
        {
            get => initialStyle; 
        }


        public double SvgWidth { get => svgWidth;  }

        public double SvgHeight { get => svgHeight; }

        public double SvgTopPercent { get => svgTopPercent; }

        public double SvgLeftPercent { get => svgLeftPercent;  }

        public string SvgID { get => svgID; }

        public string RetainScript { get => retainScript;  }

        public double SkewAngleX { get => skewAngleX; }

        public double SkewAngleY { get => skewAngleY; }
        #region 变量
        double heightScale = 1.0;
        double widthScale = 1.0;
        /// <summary>
        /// The basic size comes from TextEditConverter. svgWidth and svgHeight are in the same
        /// units, and svgTopPercent and svgLeftPercent run from 0 to 100 of the parent.
        /// </summary>
        double basicsWidth;
        double basicsHeight;
        double svgWidth;
        double svgHeight;
        double svgTopPercent;
        double svgLeftPercent;
        string svgID;
        string initialStyle;
        string retainScript;
        double skewAngleX;
        double skewAngleY;
        IMetaEditConverter _MetaEditRatioConverter;
        private SelneTro.LogFactory.ITF.ILog m_logger;
        #endregion

        public SvgCanvasItem() : base()
        {
            // The logger comes from the application's service container, so Application.Current
            // must be set before construction.
            this.m_logger = DependencyInjection.ApplicationServiceExtensions.GetService<LogFactory.ITF.ILog>(Application.Current);
            this.Editable = false;
            this._MetaEditRatioConverter = new TextEditConverter();
            // The basic size is read once and fixes the unit space that all size conversions use.
            Size basic_size = this._MetaEditRatioConverter.GetBasicSize();
            this.basicsWidth = basic_size.Width;
            this.basicsHeight = basic_size.Height;
        }
        internal void SetSvgElement(FrameworkElement element)
        {
            base.Content = element;
        }
        internal void Setlocation(double originalWidth, double originalHeight,
            double topPercent, double leftPercent, double rotate)
        {
                // Sizes arrive as percentages of the basic size: with a basic width of 1000, an
                // originalWidth of 25 stores 250.
                svgWidth = originalWidth/100*basicsWidth;
                svgHeight = originalHeight/100*basicsHeight;
                svgTopPercent = topPercent;
                svgLeftPercent = leftPercent;
                this.Rotate = rotate;
        }
        internal void SetSkew( double skewX, double skewY)
        {
            this.skewAngleX = skewX;
            this.skewAngleY = skewY;
            // Stores the angles so they can be read back, and applies them to the base class's
            // skew transform so they show at once.
            System.Windows.Media.SkewTransform skewTransform = base.GetSkewTransform();
            skewTransform.AngleX = skewX;
            skewTransform.AngleY = skewY;
        }
        internal void SetIndex( int index)
        {
            System.Windows.Controls.Panel.SetZIndex(this, index);
        }
      
        internal void SetOpacity( double opacity)
        {
            this.SetValue(System.Windows.Controls.Primitives.Selector.OpacityProperty, opacity);
        }
        public void SetBackground( System.Windows.Media.Brush brush)
        {
            this.SetValue(System.Windows.Controls.Primitives.Selector.BackgroundProperty, brush);
        }
        internal void SetSvgID(string value)
        {
            this.svgID = value;
        }
        internal void SetRetainScript(string value)
        {
            this.retainScript = value;
        }
        internal void SetInitialStyle(string value)
        {
            // The caller's style text is always prefixed with position: absolute;.
            this.initialStyle = "position: absolute;" + value;
        }
        public override void OnMoveCompleted()
        {
            try
            {
                // Only a DiagramCanvas parent supplies the size the conversion needs. Otherwise
                // the percentages stay unchanged and only the base handler runs.
                var parent = System.Windows.Media.VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (parent != null)
                {
                    var parentRealRender = new Size(parent.Width, parent.Height);
                    var childsize = new Size(this.Width, this.Height);
                    Point top_left = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                    // Converts the dropped pixel position back to offset percentages of the
                    // parent, so a later layout on a different canvas size puts the item in the
                    // same relative place.
                    var percent_lt = this._MetaEditRatioConverter.ConverterToOffsetPercent(parentRealRender, childsize, top_left);
                    this.svgLeftPercent = percent_lt.X;
                    this.svgTopPercent = percent_lt.Y;
                }
                base.OnMoveCompleted();
            }
            catch (Exception err)
            {
               this.m_logger.Log(LogFactory.LogType.Error, err.Message, err);
            }
        }
        public override void OnSizeCompleted()
        {
            try
            {
                var parent = VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (parent != null)
                {
                    var parentRealRender = new Size(parent.Width, parent.Height);
                    var childsize = new Size(this.Width, this.Height);
                    // The resized pixel size is converted back into basic units, keeping svgWidth
                    // and svgHeight in the same space as Setlocation.
                    var basic_size = this._MetaEditRatioConverter.
                   ConverterToBasicSize(parentRealRender, childsize);
                    this.svgWidth = basic_size.Width;
                    this.svgHeight = basic_size.Height;
                }
                base.OnSizeCompleted();
            }
            catch (Exception err)
            {
                this.m_logger.Log(LogFactory.LogType.Error, err.Message, err);
            }
        }
        public override void UpdateLayoutLocation()
        {
            try
            {
                // Uses the logical Parent here, while the move and size handlers use the visual
                // parent.
                var parent = base.Parent as DiagramCanvas;
                if (parent != null)
                {
                    var parentReal = new Size(parent.Width, parent.Height);
                    var childsize = new Size(this.svgWidth, this.svgHeight);
                    var percent = new Point(this.svgLeftPercent, this.svgTopPercent);
                    // The converter returns the pixel rectangle for the stored basic size and
                    // percentages.
                    var rect = this._MetaEditRatioConverter.ConverterToDisplay(parentReal, childsize, percent);
                    Canvas.SetLeft(this, rect.X);
                    Canvas.SetTop(this, rect.Y);
                    this.Width = rect.Width;
                    this.Height = rect.Height;
                }
                // Rotation is reapplied even without a DiagramCanvas parent.
                SetRotate(this.Rotate);
            }
            catch (Exception err)
            {
                this.m_logger.Log(LogFactory.LogType.Error, err.Message, err);
            }
        }
        internal void UpdateChildElement(DiagramCanvas canvas)
        {
            try
            {
                // Sizes against this item's own parent Canvas; the canvas argument only decides
                // whether the sizing runs.
                var panel = this.Parent as Canvas;
                if (canvas != null)
                {
                    // With a basic width of 1000 and an svgWidth of 250, the scale is 0.25, so on
                    // an 800-wide panel the item is 200 wide. A top percent of 10 on a 600-high
                    // panel places it 60 down.
                    double width_scale = this.svgWidth / this.basicsWidth;
                    double height_scale = this.svgHeight / this.basicsHeight;
                    this.widthScale = width_scale;
                    this.heightScale = height_scale;
                    this.Width = panel.Width * widthScale;
                    this.Height = panel.Height * heightScale;                  
                    var top = panel.Height * this.svgTopPercent / 100;
                    var left = panel.Width * this.svgLeftPercent / 100;
                    Canvas.SetLeft(this, left);
                    Canvas.SetTop(this, top);
                }
                SetRotate(this.Rotate);
            }
            catch (Exception err)
            {
                this.m_logger.Log(LogFactory.LogType.Error, err.Message, err);
            }
        }
    }
}
