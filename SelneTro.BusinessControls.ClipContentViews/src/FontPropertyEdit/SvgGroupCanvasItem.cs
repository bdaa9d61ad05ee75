/*
 * A non-editable canvas item that hosts child SVG items on an inner Canvas sized to match it. It
 * keeps its placement as a size in basic-size units plus top and left offsets, and the
 * TextEditConverter turns these into display pixels and back. Setlocation stores a placement,
 * UpdateLayoutLocation applies it as Canvas.Left/Top, Width and Height, and OnMoveCompleted and
 * OnSizeCompleted write user drags and resizes back into it. After every size change, move or
 * resize, each child updates itself against the parent DiagramCanvas. The other setters only hold
 * SVG attributes (ID, style, script, skew) for readers elsewhere.
 */
using SelneTro.BusinessControls.ClipContentViews.LayoutConverter;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    class SvgGroupCanvasItem : CanvasItem
    {
        private ILog _Logger = null;

        /// <summary>
        /// Basic width and height are read from the converter once, in the constructor, and are the
        /// reference size that Setlocation scales percentages against.
        /// </summary>
        public double BasicWidth { get { return basicsWidth; } }
        private double basicsWidth;
        public double BasicHeight { get { return basicsHeight; } }
        private double basicsHeight;

        public string InitialStyle { get { return initialStyle; } }

        /// <summary>
        /// Stored in basic-size units, not screen pixels; UpdateLayoutLocation converts it for
        /// display.
        /// </summary>
        public double SvgWidth { get { return svgWidth; } }
        private double svgWidth;

        public double SvgHeight { get { return svgHeight; } }
        private double svgHeight;

        /// <summary>
        /// Offsets as produced by ConverterToOffsetPercent and consumed by ConverterToDisplay;
        /// OnMoveCompleted overwrites them after a drag.
        /// </summary>
        public double SvgTopPercent { get { return svgTopPercent; } }
        private double svgTopPercent;

        public double SvgLeftPercent { get { return svgLeftPercent; } }
        private double svgLeftPercent;

        public string SvgID { get { return svgID; } }
        private string svgID;
        private string initialStyle;
        private string retainScript;
        public string RetainScript { get { return retainScript; } }

        public double SkewAngleX { get { return skewAngleX; } }
        public double SkewAngleY { get { return skewAngleY; } }

        private double skewAngleX;
        private double skewAngleY;

        Canvas canvas;

        private IMetaEditConverter _MetaEditRatioConverter;

        public SvgGroupCanvasItem()
        {
            _Logger = Application.Current.GetService<ILog>();
            this.Editable = false;
            _MetaEditRatioConverter = new TextEditConverter();

            var basicSize = _MetaEditRatioConverter.GetBasicSize();
            basicsWidth = basicSize.Width;
            basicsHeight = basicSize.Height;

            canvas = new Canvas();
            this.Content = canvas;

            canvas.VerticalAlignment = VerticalAlignment.Stretch;
            canvas.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Binding the inner canvas to this item's own Width and Height keeps both the same
            // size, so children laid out against it follow every resize.
            Binding widthBinding = new Binding(nameof(this.Width));
            widthBinding.Source = this;

            Binding heightBinding = new Binding(nameof(this.Height));
            heightBinding.Source = this;

            canvas.SetBinding(FrameworkElement.WidthProperty, widthBinding);
            canvas.SetBinding(FrameworkElement.HeightProperty, heightBinding);

            // Cast expects every child to be an SvgCanvasItem, and any other child type makes the
            // enumeration throw InvalidCastException. If Parent is not a DiagramCanvas, each child
            // receives null.
            this.SizeChanged += (sender, e) =>
            {
                var diagramCanvas = this.Parent as DiagramCanvas;
                foreach (SvgCanvasItem item in canvas.Children.Cast<SvgCanvasItem>())
                {
                    item.UpdateChildElement(diagramCanvas);
                }
            };

        }
        /// <summary>
        /// Each child is positioned right after it is added, so it is already on the canvas when
        /// UpdateLayoutLocation runs.
        /// </summary>
        internal void AddSvgElement(CanvasItem svgCanvasItem)
        {
            canvas.Children.Add(svgCanvasItem);
            svgCanvasItem.UpdateLayoutLocation();
        }

        internal void AddSvgElement(IList<CanvasItem> svgCanvasItemList)
        {
            foreach (var item in svgCanvasItemList)
            {
                canvas.Children.Add(item);
                item.UpdateLayoutLocation();
            }
        }

        /// <summary>
        /// Width and height arrive as percentages of the basic size: with a basic width of 1920, an
        /// originalWidth of 50 gives svgWidth 960. Top and left are kept as given, and nothing
        /// moves until UpdateLayoutLocation runs.
        /// </summary>
        internal void Setlocation(double originalWidth, double originalHeight, double topPercent, double leftPercent, double rotate)
        {
            this.svgWidth = originalWidth / 100 * basicsWidth;
            this.svgHeight = originalHeight / 100 * basicsHeight;
            this.svgTopPercent = topPercent;
            this.svgLeftPercent = leftPercent;
            this.Rotate = rotate;
        }

        /// <summary>
        /// The angles are stored for readers and also written straight into the base item's skew
        /// transform, so the display changes at once.
        /// </summary>
        internal void SetSkew(double skewX, double skewY)
        {
            this.skewAngleX = skewX;
            this.skewAngleY = skewY;

            var skew = base.GetSkewTransform();
            skew.AngleX = skewX;
            skew.AngleY = skewY;
        }

        internal void SetIndex(int index)
        {
            System.Windows.Controls.Panel.SetZIndex(this, index);
        }

        internal void SetOpacity(double opacity)
        {
            this.SetValue(Canvas.OpacityProperty, opacity);
        }

        public void SetBackground(Brush brush)
        {
            this.SetValue(BackgroundProperty, brush);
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
            // Every stored style starts with an absolute-position declaration, so "left:0;"
            // becomes "position: absolute;left:0;".
            this.initialStyle = "position: absolute;" + value;
        }
        
        /// <summary>
        /// Reads the dropped position back from Canvas.Left/Top and converts it to offsets, so a
        /// later UpdateLayoutLocation keeps the item where the user left it. Children are updated
        /// even when there is no DiagramCanvas parent. Any exception is logged as Fatal and
        /// swallowed, so base.OnMoveCompleted is skipped when an earlier step throws.
        /// </summary>
        public override void OnMoveCompleted()
        {
            try
            {
                var parent = VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (parent != null)
                {
                    Size parentSize = new Size { Width = parent.Width, Height = parent.Height };
                    Size itemSize = new Size { Width = this.Width, Height = this.Height };
                    var location = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));

                    var logoOffset = _MetaEditRatioConverter.ConverterToOffsetPercent(parentSize, itemSize, location);

                    this.svgLeftPercent = logoOffset.X;
                    this.svgTopPercent = logoOffset.Y;
                }
                foreach (SvgCanvasItem item in canvas.Children.Cast<SvgCanvasItem>())
                {
                    item.UpdateChildElement(parent);
                }
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.Fatal, ex.Message, ex);
            }
        }

        /// <summary>
        /// Mirrors OnMoveCompleted for size: the displayed Width and Height are converted back into
        /// basic-size units.
        /// </summary>
        public override void OnSizeCompleted()
        {
            try
            {
                var parent = VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (parent != null)
                {
                    Size parentSize = new Size { Width = parent.Width, Height = parent.Height };
                    Size logoSize = new Size { Width = this.Width, Height = this.Height };

                    var size = _MetaEditRatioConverter.ConverterToBasicSize(parentSize, logoSize);
                    this.svgWidth = size.Width;
                    this.svgHeight = size.Height;
                }
                foreach (SvgCanvasItem item in canvas.Children.Cast<SvgCanvasItem>())
                {
                    item.UpdateChildElement(parent);
                }
                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.Fatal, ex.Message, ex);
            }
        }

        /// <summary>
        /// Inverse of the two completion handlers: converts the stored size and offsets into pixel
        /// position and size inside the parent. Rotation is reapplied even when Parent is not a
        /// DiagramCanvas and nothing else changes.
        /// </summary>
        public override void UpdateLayoutLocation()
        {
            try
            {
                var parent = this.Parent as DiagramCanvas;
                if (parent != null)
                {
                    Size parentSize = new Size { Width = parent.Width, Height = parent.Height };
                    Size logoSize = new Size { Width = svgWidth, Height = svgHeight };
                    var logoOffset = new Point(svgLeftPercent, svgTopPercent);

                    var display = _MetaEditRatioConverter.ConverterToDisplay(parentSize, logoSize, logoOffset);
                    Canvas.SetLeft(this, display.X);
                    Canvas.SetTop(this, display.Y);
                    this.Width = display.Width;
                    this.Height = display.Height;
                }
                base.SetRotate(this.Rotate);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.Fatal, ex.Message, ex);
            }
        }
    }
}
