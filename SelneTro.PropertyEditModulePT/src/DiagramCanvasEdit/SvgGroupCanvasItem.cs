/*
 * Gives a group shape the same stored geometry as a single shape: size in basic-canvas units,
 * position as percentages, and rotation, skew, opacity and z-order. Its children sit in an inner
 * Canvas that is the group's Content. Setlocation only stores geometry; UpdateLayoutLocation later
 * turns it into pixels on a DiagramCanvas parent. Size changes, finished moves and finished
 * resizes all pass the new layout to each child's UpdateChildElement. Every override catches and
 * logs its exceptions, so a failed layout leaves the previous values in place.
 */
using SelneTro.LogFactory;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit
{
    /// <summary>
    /// A group whose children sit in an inner Canvas, with their positions expressed relative to
    /// the group's own size.
    /// </summary>
    public class SvgGroupCanvasItem : CanvasItem
    {
        #region

        private LogFactory.ITF.ILog _Logger;

        /// <summary>
        /// Read once from the converter's GetBasicSize in the constructor. svgWidth and svgHeight
        /// are measured in these units.
        /// </summary>
        private double basicsWidth;
        private double basicsHeight;
        /// <summary>
        /// Set by Setlocation, and overwritten by OnSizeCompleted only when the visual parent is a
        /// DiagramCanvas.
        /// </summary>
        private double svgWidth;
        private double svgHeight;
        /// <summary>
        /// Percentages of the parent canvas, set by Setlocation and recalculated by
        /// OnMoveCompleted.
        /// </summary>
        private double svgTopPercent;
        private double svgLeftPercent;
        private string svgID;
        private string initialStyle;
        private string retainScript;

        private double skewAngleX;
        private double skewAngleY;
        /// <summary>
        /// Holds the child items. Its size follows the group through the bindings set in the
        /// constructor.
        /// </summary>
        Canvas canvas;
        private LayoutConverter.IMetaEditConverter _MetaEditRatioConverter;
        #endregion
        #region

        public double BasicWidth => basicsWidth;
        public double BasicHeight => basicsHeight;
        public string InitialStyle => initialStyle;

        public double SvgWidth => svgWidth;
        public double SvgHeight => svgHeight;

        /// <summary>
        /// 当前元素的顶部位置在父元素中的像素比
        /// </summary>
        public double SvgTopPercent => svgTopPercent;
        /// <summary>
        /// 当前元素的左边位置在父元素中的像素比
        /// </summary>
        public double SvgLeftPercent => svgLeftPercent;

        public string SvgID => svgID;

        public string RetainScript => retainScript;
        public double SkewAngleX => skewAngleX;
        public double SkewAngleY => skewAngleY;

        #endregion


        public SvgGroupCanvasItem()
        {
            _Logger = Application.Current.GetService<LogFactory.ITF.ILog>();
            base.Editable = false;
            // The converter must exist before the basic size can be read from it.
            _MetaEditRatioConverter = new LayoutConverter.TextEditConverter();
            Size basicSize = _MetaEditRatioConverter.GetBasicSize();
            this.basicsWidth = basicSize.Width;
            this.basicsHeight = basicSize.Height;
            canvas = new Canvas();
            base.Content = canvas;
            // The inner canvas is bound to the group's Width and Height, so children that are laid
            // out by percentage follow every resize.
            Binding widthBinding = new Binding("Width");
            widthBinding.Source = this;

            Binding heightBinding = new Binding("Height") ;
            heightBinding.Source = this; ;
            canvas.VerticalAlignment = VerticalAlignment.Stretch;
            canvas.HorizontalAlignment = HorizontalAlignment.Stretch;
            canvas.SetBinding(Canvas.WidthProperty, widthBinding);
            canvas.SetBinding(Canvas.HeightProperty, heightBinding);
            // Every size change lays out the children again. Cast throws if a child is not an
            // SvgCanvasItem, which AddSvgElement does not prevent.
            this.SizeChanged += (sender,e) =>
            {
                // Parent is the logical parent, so this is null unless the group sits directly in
                // a DiagramCanvas. UpdateChildElement sizes and places a child only for a non-null
                // argument, so otherwise children just get their rotation reapplied.
                DiagramCanvas parentCanvas = Parent as DiagramCanvas;
                foreach (var child in canvas.Children.Cast<SvgCanvasItem>())
                {
                    child.UpdateChildElement(parentCanvas);
                }
            };
        }

        internal void AddSvgElement(CanvasItem svgCanvasItem)
        {
            canvas.Children.Add(svgCanvasItem);
            // The item is added before UpdateLayoutLocation runs because that call reads Parent.
            // The inner Canvas is not a DiagramCanvas, so only the rotation is applied.
            svgCanvasItem.UpdateLayoutLocation();
        }
        /// <summary>
        /// Each item is added and laid out in turn, as in the single-item overload. An empty list
        /// adds nothing.
        /// </summary>
        internal void AddSvgElement(System.Collections.Generic.IList<CanvasItem> svgCanvasItemList)
        {
            foreach (var item in svgCanvasItemList)
            {
                canvas.Children.Add(item);
                item.UpdateLayoutLocation();
            }
        }

        /// <summary>
        /// Width and height are percentages of the basic size. For example, 25 with a basic width
        /// of 1920 gives svgWidth 480. Nothing moves on screen until UpdateLayoutLocation runs.
        /// </summary>
        internal void Setlocation(double originalWidth, double originalHeight, double topPercent, double leftPercent, double rotate)
        {
            svgWidth = originalWidth / 100 * basicsWidth;
            svgHeight = originalHeight / 100 * basicsHeight;
            this.svgTopPercent = topPercent;
            this.svgLeftPercent = leftPercent;
            base.Rotate = rotate;
        }
        internal void SetSkew(double skewX, double skewY)
        {
            // The angles are kept so SkewAngleX and SkewAngleY can report them alongside the live
            // transform.
            this.skewAngleX = skewX;
            this.skewAngleY = skewY;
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
            // The value is appended unchanged. A null value leaves just the positioning prefix.
            this.initialStyle = "position: absolute;" + value;
        }
        public override void OnMoveCompleted()
        {
            try
            {
                // The visual parent is used here, while UpdateLayoutLocation checks the logical
                // Parent.
                DiagramCanvas parentCanvas = VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (parentCanvas != null)
                {
                    var canvasSize = new Size(parentCanvas.Width, parentCanvas.Height);
                    var ownSize = new Size(this.Width, this.Height);
                    var ownLocation = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                    // The pixel location is turned into percentages of the canvas size, so the
                    // group keeps its place at any display size.
                    var ownLocationPercent = _MetaEditRatioConverter.ConverterToOffsetPercent(canvasSize, ownSize, ownLocation);

                    this.svgLeftPercent = (ownLocationPercent.X);
                    this.svgTopPercent = (ownLocationPercent.Y);
                }
                // The children are laid out again even when the group has no DiagramCanvas parent,
                // because UpdateChildElement takes its sizes from the inner canvas.
                foreach (var child in canvas.Children.Cast<SvgCanvasItem>())
                {
                    child.UpdateChildElement(parentCanvas);
                }
                // The base handler runs only after the children have been laid out. If an
                // exception occurs earlier, it is skipped.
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

                DiagramCanvas parentCanvas = VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (parentCanvas != null)
                {
                    // The displayed pixel size is converted back into basic units before the
                    // children are refreshed.
                    Size basciSize = this._MetaEditRatioConverter.ConverterToBasicSize(new Size(parentCanvas.Width, parentCanvas.Height),
                        new Size(this.Width, this.Height));
                    svgWidth = basciSize.Width;
                    svgHeight = basciSize.Height;
                }

                // The children are refreshed after svgWidth and svgHeight change, which keeps
                // their scale consistent with the new group size.
                foreach (var child in canvas.Children.Cast<SvgCanvasItem>())
                {
                    child.UpdateChildElement(parentCanvas);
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
                if (Parent is DiagramCanvas parent)
                {
                    // ConverterToDisplay maps the stored basic size and percentages onto the
                    // canvas's current pixel size.
                    var canvasSize = new Size(parent.Width, parent.Height);
                    var parentSize = new Size(svgWidth, svgHeight);
                    var parentLocationPercent = new Point(svgLeftPercent, svgTopPercent);
                    Rect rect = _MetaEditRatioConverter.ConverterToDisplay(canvasSize,
                            parentSize, parentLocationPercent);
                    Canvas.SetLeft(this, (rect.X));
                    Canvas.SetTop(this, (rect.Y));

                    // Assigning Width and Height can raise SizeChanged, which lays out the
                    // children against the new size.
                    Width = rect.Width;
                    Height = (rect.Height);
                }
                // Rotation is applied whether or not the group sits on a DiagramCanvas.
                this.SetRotate(base.Rotate);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogFactory.LogType.ERROR, ex.Message, ex);
            }
        }
    }
}
