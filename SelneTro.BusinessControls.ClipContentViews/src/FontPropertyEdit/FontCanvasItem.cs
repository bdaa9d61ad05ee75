/*
 * Hosts a rich text box as a canvas item and keeps its geometry in two forms: the display size and
 * position on the canvas, and a stored size with percent offsets in the html fields. Editing calls
 * pass through to the text box and, when it reports a change, resize the item with AutoSize, which
 * ends in OnSizeCompleted so the stored size follows. OnMoveCompleted and OnSizeCompleted turn
 * display geometry into stored values, and UpdateLayoutLocation maps stored values back onto the
 * current parent canvas. The text box's text and selection events are handled only while it has
 * keyboard focus.
 */
using SelneTro.Controls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EditDataModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    using BusinessControls.ClipContentViews.LayoutConverter;
    using DependencyInjection;

    /// <summary>
    /// Canvas Font Item
    /// </summary>
    public class FontCanvasItem : CanvasItem
    {
        #region Constructors
        public FontCanvasItem()
        {
            // Every catch block in this class logs through this service, so it has to resolve
            // here.
            this._Logger = Application.Current.GetService<ILog>();
            // The same converter is used in both directions between canvas geometry and the stored
            // html values.
            this._MetaEditRatioConverter = new TextEditConverter();

            this.Editable = true;

            // The focus handlers are the only permanent subscriptions; they attach and detach the
            // text and selection handlers.
            this._TextRichTextBox = new TextRichTextBox();
            this._TextRichTextBox.GotKeyboardFocus += this.RichTextBox_GotKeyboardFocus;
            this._TextRichTextBox.LostKeyboardFocus += this.RichTextBox_LostKeyboardFocus;

            this.Content = this._TextRichTextBox;
        }
        #endregion

        #region Events
        /// <summary>
        /// OnSelectionTextChanged
        /// </summary>
        public event EventHandler SelectionTextChanged;

        /// <summary>
        /// Raised after each text change handled while focused, once AutoSize has already resized
        /// the item.
        /// </summary>
        public event EventHandler FontItemLayoutChanged;
        #endregion Events

        #region Private Members
        private ILog _Logger;
        private TextRichTextBox _TextRichTextBox;
        /// <summary>
        /// Stored size as returned by the converter's basic-size mapping; set by Setlocation and
        /// refreshed by OnSizeCompleted.
        /// </summary>
        private double htmlWidth;
        private double htmlHeight;
        /// <summary>
        /// Offsets kept as percentages so that UpdateLayoutLocation can place the item on a canvas
        /// of any size.
        /// </summary>
        private double htmlTopPercent;
        private double htmlLeftPercent;
        private String htmlID;
        private String initialStyle;
        private IMetaEditConverter _MetaEditRatioConverter;
        /// <summary>
        /// Snapshot of the text taken on focus gain and compared on focus loss.
        /// </summary>
        private string textContent = string.Empty;
        #endregion

        #region Public Properties
        public string InitialStyle
        {
            get { return initialStyle; }
        }

        public double HtmlWidht
        {
            get { return htmlWidth; }
        }

        public double HtmlHeight
        {
            get { return htmlHeight; }
        }

        public double HtmlTopPercent
        {
            get { return htmlTopPercent; }
        }

        public double HtmlLeftPercent
        {
            get { return htmlLeftPercent; }
        }

        public string HtmlID
        {
            get { return htmlID; }
        }

        public string TextContent
        {
            get { return _TextRichTextBox.Text; }
        }
        #endregion Public Properties

        #region Handle Event
        /// <summary>
        /// RichTextBox_LostKeyboardFocus
        /// </summary>
        private void RichTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // After focus is lost, text changes raise no events from this item; programmatic edits
            // such as AddText resize through their own AutoSize call instead. UpdateCompleted runs
            // only when the text differs from the snapshot.
            _TextRichTextBox.SelectionChanged -= RichTextBox_SelectionChanged;
            _TextRichTextBox.TextChanged -= RichTextBox_TextChanged;
            if (TextContent != textContent)
            {
                this.UpdateCompleted();
            }
        }

        /// <summary>
        /// RichTextBox_GotKeyboardFocus
        /// </summary>
        private void RichTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //Delete handler,to avoid repeat action
            _TextRichTextBox.SelectionChanged -= RichTextBox_SelectionChanged;
            // Removing before adding keeps exactly one subscription even if focus arrives twice
            // without a loss in between, because removing a handler that was never added does
            // nothing.
            _TextRichTextBox.TextChanged -= RichTextBox_TextChanged;
            _TextRichTextBox.SelectionChanged += RichTextBox_SelectionChanged;
            _TextRichTextBox.TextChanged += RichTextBox_TextChanged;

            //save initial TextContent
            textContent = TextContent;
        }

        /// <summary>
        /// RichTextBox_TextChanged
        /// </summary>
        private void RichTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Resizing comes first so that listeners of FontItemLayoutChanged read the new size.
            this.AutoSize();

            if (this.FontItemLayoutChanged != null)
            {
                this.FontItemLayoutChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// RichTextBox_SelectionChanged
        /// </summary>
        private void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this.SelectionTextChanged != null)
            {
                this.SelectionTextChanged(this, new EventArgs());
            }
        }
        #endregion Handle Event

        #region Private Function
        private void AutoAdjustWidth()
        {
            try
            {
                // The ratio turns a change in text box width into a change in item width. For
                // example, a content box of 200 and a text box of 100 give ratio 2, so growing the
                // text box from 100 to 130 widens the item by 60.
                double currentWidth = _TextRichTextBox.ActualWidth;
                double currentContentBoxActualWidth = this.ContentBox.ActualWidth;
                double ratio = currentContentBoxActualWidth / currentWidth;

                // UpdateWidth recomputes the text box Width from its content, so newWidth is read
                // only after it.
                this._TextRichTextBox.UpdateWidth();
                double newWidth = _TextRichTextBox.Width;

                // With no laid-out width yet, the ratio is meaningless, so the item simply takes
                // the new width.
                if (double.IsNaN(currentWidth) || currentWidth == 0)
                {
                    this.Width = newWidth;
                }
                else
                {
                    this.SetWidthWithRotate((newWidth - currentWidth) * ratio);
                }

            }
            catch (Exception ex)
            {
                this._Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        private void AutoAdjustHeight()
        {
            try
            {
                // Unlike the width path, this reads the set Height values rather than actual
                // sizes. For example, an item of 60 and a box of 30 give ratio 2, so the box
                // growing from 30 to 45 adds 30 to the item.
                double currentHeight = _TextRichTextBox.Height;
                double ratio = this.Height / currentHeight;

                this._TextRichTextBox.UpdateHeight();
                double newHeight = _TextRichTextBox.Height;

                // NaN means no explicit height has been set on the box yet, so the item takes the
                // new height directly.
                if (double.IsNaN(currentHeight))
                {
                    this.Height = newHeight;
                }
                else
                {
                    this.SetHeightWithRotate((newHeight - currentHeight) * ratio);
                }
            }
            catch (Exception ex)
            {
                this._Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }
        #endregion Private Function

        #region Public Function
        public void AutoSize()
        {
            // Width goes before height, and OnSizeCompleted runs last so the stored size reflects
            // both adjustments.
            this.AutoAdjustWidth();
            this.AutoAdjustHeight();
            this.OnSizeCompleted();
        }

        internal void LoadXaml(string sectionXaml)
        {
            this._TextRichTextBox.XamlContent = sectionXaml;
        }

        internal string GetXaml()
        {
            string result = string.Empty;
            try
            {
                result = this._TextRichTextBox.XamlContent;
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
            return result;
        }

        internal double GetLineSpace()
        {
            return this._TextRichTextBox.LineSpace;
        }

        /// <summary>
        /// The values are stored as given and also applied directly as the display size;
        /// UpdateLayoutLocation later maps them through the converter.
        /// </summary>
        internal void Setlocation(double originalWidth, double originalHeight, double topPercent, double leftPercent, double rotate)
        {
            this.htmlWidth = originalWidth;
            this.htmlHeight = originalHeight;
            this.htmlTopPercent = topPercent;
            this.htmlLeftPercent = leftPercent;
            this.Rotate = rotate;

            this.Width = this.htmlWidth;
            this.Height = this.HtmlHeight;
        }

        internal void SetHtmlID(string value)
        {
            this.htmlID = value;
        }

        double srcTextScaleX = 1;
        double srcTextScaleY = 1;
        /// <summary>
        /// The text box is sized to the item size divided by the scale. For example, an item width
        /// of 200 with scaleX 2 gives a box width of 100. A zero scale leaves that axis unchanged.
        /// </summary>
        internal void SetTextScale(double scaleX, double scaleY)
        {
            this.srcTextScaleX = scaleX;
            this.srcTextScaleY = scaleY;
            if (scaleX != 0)
            {
                _TextRichTextBox.Width = this.Width / scaleX;
            }
            if (scaleY != 0)
            {
                _TextRichTextBox.Height = this.Height / scaleY;
            }
        }

        internal Point GetTextScale()
        {
            Point result = new Point(0, 0);
            try
            {
                // The result is the stored size over the text box size, rounded to four decimals
                // away from zero; for example, 200 over 150 gives 1.3333. If an exception is
                // thrown, the point keeps any axis not yet set at 0.
                result.X = Math.Round(htmlWidth / _TextRichTextBox.Width, 4, MidpointRounding.AwayFromZero);
                result.Y = Math.Round(htmlHeight / _TextRichTextBox.Height, 4, MidpointRounding.AwayFromZero);
            }
            catch (Exception ex)
            {
                this._Logger.Log(LogType.Exception, ex.Message, ex);
            }
            return result;
        }

        internal void SetInitialStyle(string value)
        {
            // The prefix makes the stored style always begin with absolute positioning, no
            // resizing and preserved white space, ahead of whatever style text is passed.
            this.initialStyle = "position: absolute;resize: none;white-space: pre;" + value;
        }

        internal void SetFontFamilyAndFontSize(string fontFamily, double fontSize)
        {
            this._TextRichTextBox.SetFontFamilyAndFontSize(fontFamily, fontSize);
        }

        internal void SetLineHeight(double lineHeight)
        {
            this._TextRichTextBox.LineSpace = lineHeight;
        }

        /// <summary>
        /// set text selection
        /// </summary>
        /// <param name="startLineIndex">selection start in document lines</param>
        /// <param name="charAtStartLine">selection start char at start line</param>
        /// <param name="endLineIndex">selection end in document lines</param>
        /// <param name="charAtEndLine">selction end char at start line</param>
        public void SetSelection(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            try
            {
                this._TextRichTextBox.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        /// <summary>
        /// add text,must set selection
        /// </summary>
        /// <param name="startLineIndex">selection start in document lines</param>
        /// <param name="caretPointAtLine"></param>
        /// <param name="value"></param>
        public void AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            try
            {
                // The item is resized only when the text box reports that the text was inserted.
                if (this._TextRichTextBox.AddText(startLineIndex, caretPointAtLine, value))
                {
                    AutoSize();
                }
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        public void RemovedText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            try
            {
                // Removal always triggers a resize, whatever the text box did.
                this._TextRichTextBox.RemovedText(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
                this.AutoSize();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        public void ClearText()
        {
            // The event is raised here directly because the box's own selection handler is
            // attached only while it has focus.
            if (this._TextRichTextBox.ClearText())
            {
                this.AutoSize();

                if (this.SelectionTextChanged != null)
                {
                    this.SelectionTextChanged(this, new EventArgs());
                }
            }
        }

        public void SetPropertyValue(FontProperty fontProperty, object value)
        {
            try
            {
                if (this._TextRichTextBox.SetPropertyValue(fontProperty, value))
                {
                    this.AutoSize();
                }
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        public object GetPropertyValue(FontProperty fontProperty)
        {
            object result = null;
            // After Dispose the text box is null, so this returns null instead of throwing.
            if (this._TextRichTextBox == null)
            {
                return result;
            }
            try
            {
                result = this._TextRichTextBox.GetPropertyValue(fontProperty);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
            return result;
        }
        #endregion Public Function

        #region Override Member
        public override void OnMoveCompleted()
        {
            try
            {
                // The visual parent must be a DiagramCanvas; otherwise the stored offsets stay
                // unchanged and only the base handling runs.
                var canvas = VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (canvas != null)
                {
                    Size Canvas = new Size(canvas.Width, canvas.Height);
                    Size item = new Size(this.Width, this.Height);
                    Point location = new Point(System.Windows.Controls.Canvas.GetLeft(this), System.Windows.Controls.Canvas.GetTop(this));
                    // The canvas size, item size and top-left position are converted into left and
                    // top percentages, which UpdateLayoutLocation turns back into a position.
                    var percent = this._MetaEditRatioConverter.ConverterToOffsetPercent(Canvas, item, location);
                    this.htmlLeftPercent = percent.X;
                    this.htmlTopPercent = percent.Y;
                }
                base.OnMoveCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        public override void OnSizeCompleted()
        {
            try
            {
                var canvas = VisualTreeHelper.GetParent(this) as DiagramCanvas;
                if (canvas != null)
                {
                    // The display size is converted into the stored size relative to the canvas
                    // size, so UpdateLayoutLocation can later scale it again.
                    Size basicSize = this._MetaEditRatioConverter.ConverterToBasicSize(new Size(canvas.Width, canvas.Height), new Size(this.Width, this.Height));
                    htmlWidth = basicSize.Width;
                    htmlHeight = basicSize.Height;
                }

                base.OnSizeCompleted();
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        /// <summary>
        /// 当预览窗口初始化或者尺寸改变时更新位置
        /// </summary>
        public override void UpdateLayoutLocation()
        {
            try
            {
                // This uses the logical parent, while the move and size handlers use the visual
                // parent.
                var canvas = this.Parent as DiagramCanvas;
                if (canvas != null)
                {
                    Size Canvas = new Size(canvas.Width, canvas.Height);
                    Size item = new Size(this.htmlWidth, this.htmlHeight);
                    Point location = new Point(this.htmlLeftPercent, this.htmlTopPercent);
                    // The converter returns both position and size for the current canvas from the
                    // stored size and percent offsets.
                    var layout = this._MetaEditRatioConverter.ConverterToDisplay(Canvas, item, location);
                    System.Windows.Controls.Canvas.SetLeft(this, layout.X);
                    System.Windows.Controls.Canvas.SetTop(this, layout.Y);
                    this.Width = layout.Width;
                    this.Height = layout.Height;
                }
                // Rotation is applied again even when there is no DiagramCanvas parent.
                this.SetRotate(this.Rotate);
            }
            catch (Exception ex)
            {
                _Logger.Log(LogType.Exception, ex.Message, ex);
            }
        }

        #region IDisposable

        bool bSendSaveTextEditMessage = false;
        protected override void Dispose(bool dispose)
        {
            if (dispose)
            {
                if (!bSendSaveTextEditMessage)
                {
                    bSendSaveTextEditMessage = true;
                    bSendSaveTextEditMessage = false;
                }

                if (this._TextRichTextBox != null)
                {
                    // All four handlers are detached before the text box is disposed, so it holds
                    // no references back to this item.
                    this._TextRichTextBox.GotKeyboardFocus -= RichTextBox_GotKeyboardFocus;
                    this._TextRichTextBox.LostKeyboardFocus -= RichTextBox_LostKeyboardFocus;
                    this._TextRichTextBox.SelectionChanged -= RichTextBox_SelectionChanged;
                    this._TextRichTextBox.TextChanged -= RichTextBox_TextChanged;
                    this._TextRichTextBox.Dispose();
                    this._TextRichTextBox = null;
                }
            }
            // The base dispose runs whether or not managed resources were released above.
            base.Dispose(dispose);
        }
        #endregion
        #endregion
    }
}
