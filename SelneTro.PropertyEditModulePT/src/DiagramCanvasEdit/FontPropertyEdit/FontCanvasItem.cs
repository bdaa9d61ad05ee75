/*
 * Hosts a rich text box as a text item on a DiagramCanvas and keeps two views of it in step: the
 * displayed pixel position and size, and a stored html size with left/top percentages. It runs in
 * one of two modes. In plain mode, sizes and positions go through TextEditConverter. In bubble
 * (sticker) mode, the text box sits in a Viewbox over a bubble image, and placement is kept as
 * scale and offset values through IElementConverter. Edits (typed text, AddText, RemovedText,
 * property changes) lead to AutoSize, which resizes the item and recomputes the html values.
 * Layout conversion runs only when Parent is a DiagramCanvas, so SetOnlyHtmlLocation or
 * SetBubbleLocation must fill the stored values before the text box first loads.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.Models.Model.EditDataModel;
using SelneTro.RatioService;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit.LayoutConverter;
using SelneTro.Models.Model.PropertyEditModel;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.Models;
using MVVMLight.Messaging;
using SelneTro.Models.Model;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    public class FontCanvasItem : CanvasItem
    {
        private ILog _Logger;
        /// <summary>
        /// Snapshot of the text taken when the box gains keyboard focus; on focus loss it is
        /// compared with the live text to decide whether UpdateCompleted runs.
        /// </summary>
        private string textContent = string.Empty;
        private TextRichTextBox _TextRichTextBox;
        /// <summary>
        /// Stored html size. In plain mode it comes from ConverterToBasicSize of the displayed
        /// size; in bubble mode it is the preview size times _scaleX/_scaleY.
        /// </summary>
        private double htmlWidth;
        private double htmlHeight;
        /// <summary>
        /// Position as left/top percentages of the canvas, used by the plain-mode converter and by
        /// CalcBubbleCenterPercent when switching into bubble mode.
        /// </summary>
        private double htmlTopPercent;
        private double htmlLeftPercent;
        private string htmlID;
        private string initialStyle;
        private IMetaEditConverter _MetaEditRatioConverter;
        /// <summary>
        /// Size of the text box itself before any item scaling, recorded after each resize or font
        /// fit.
        /// </summary>
        private double _noScaleHtmlWidth;
        private double _noScaleHtmlHeight;
        /// <summary>
        /// Last scale passed to SetTextScale; RestoreGeneralText multiplies the measured text box
        /// size by it to rebuild the item size when leaving bubble mode.
        /// </summary>
        private double srcTextScaleX = 1d;
        private double srcTextScaleY = 1d;

        /// <summary>
        /// Makes OnTextRichBoxLoadEvent lay the item out from stored values only on the first load.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Set around the SaveTextEdit send in Dispose, so a Dispose re-entered during that send
        /// does not send the message again.
        /// </summary>
        private bool bSendSaveTextEditMessage;
        private IElementConverter _elementConverter;

        private bool _isBubbleModel = false;
        public event EventHandler SelectionTextChanged;
        public event EventHandler FontItemLayoutChanged;
        private System.Windows.Controls.Image _bubbleImage = new System.Windows.Controls.Image();
        /// <summary>
        /// Bubble offsets as fractions of the canvas size, produced by ConverterToOffsetPercent or
        /// CalcBubbleCenterPercent and fed back to ConverterToDisplay.
        /// </summary>
        private double _transformX;
        private double _transformY;
        /// <summary>
        /// Bubble scale factors applied on top of the displayed bubble size; both start at 1.
        /// </summary>
        private double _scaleX = 1d;
        private double _scaleY = 1d;
        private double _displayOrginHtmlWidth;
        private double _displayOrginHtmlHeight;
        /// <summary>
        /// Inner grid that holds the text box inside the Viewbox; it is sized to the bubble content
        /// rectangle so the Viewbox can stretch it.
        /// </summary>
        private Grid _textBoxContainer = new Grid();

        /// <summary>
        /// Only the ratios of these sizes are used, in CalcBubbleHtmlSize: 800/1920 and 450/1080
        /// both give about 0.4167 as the preview zoom.
        /// </summary>
        private double _basicFullViewWidth = 1920d;
        private double _basicFullViewHeight = 1080d;
        private double _basicViewWidth = 800d;
        private double _basicViewHeight = 450d;
        /// <summary>
        /// Bubble material size in its own units; _bubbleSize is the same bubble scaled to the
        /// current canvas by CalcElementDisplaySize.
        /// </summary>
        private Size _bubbleOriginalSize;
        private System.Windows.Size _bubbleSize;
        /// <summary>
        /// Text area inside the bubble, in material units; SetBubbleTextBoud overwrites this
        /// initial value from the material's "rect" entry.
        /// </summary>
        private System.Windows.Rect _bubbleContentRec = new System.Windows.Rect(100, 100, 300, 200);
        /// <summary>
        /// Defaults that SetBubbleTextBoud restores before reading optional "alignment" and "color"
        /// entries from the material.
        /// </summary>
        private string _bubbleTextAlignment = "center";
        private string _bubbleTextColor = "#FFF";
        private string _bubbleBackgroundColor = "#00000000";
        private ScaleTransform _scaleTransform;
        private MaterialModel _bubbleMaterial;
        /// <summary>
        /// Outer grid holding the bubble image and the Viewbox; it is set to null when bubble mode
        /// is removed.
        /// </summary>
        private Grid _gridContainer;
        private Viewbox _textContentViewBox;
        /// <summary>
        /// Unscaled text box size times the preview zoom; OnBubbleSizeCompleted multiplies it by
        /// the new scale to get the html size.
        /// </summary>
        private double _previewWidth;
        private double _previewHeight;
        /// <summary>
        /// Results of CalcStickerHtmlSize: _htmlStyle gives the fitted width, height and font size;
        /// GetXaml swaps _wpfStyle's font size for _htmlStyle's.
        /// </summary>
        private FlowDocumentConvert.StickerFontStyle _htmlStyle;
        private FlowDocumentConvert.StickerFontStyle _wpfStyle;

        public string InitialStyle => initialStyle;

        public double HtmlWidht => htmlWidth;

        public double HtmlHeight => htmlHeight;

        public double HtmlTopPercent => htmlTopPercent;

        public double HtmlLeftPercent => htmlLeftPercent;

        public string HtmlID => htmlID;

        public double NoScaleHtmlWidth => _noScaleHtmlWidth;

        public double NoScaleHtmlHeight => _noScaleHtmlHeight;

        public double Transform_X => _transformX;
        public double Transform_Y => _transformY;
        public MaterialModel BubbleMaterial => _bubbleMaterial;
        public string TextContent
        {
            get { return _TextRichTextBox.Text; }
        }
        /// <summary>
        /// The setter only flips the flag; rebuilding the visual tree for a mode change is done by
        /// SetSelectedTextBubble.
        /// </summary>
        public bool IsStickerModel
        {
            get { return _isBubbleModel; }
            set { _isBubbleModel = value; }
        }

        /// <summary>
        /// Services come from the running Application, so the item must be created where
        /// Application.Current is set up with ILog and IElementConverter registered. The focus
        /// handlers attach and detach the selection and text-change callbacks, so typed edits are
        /// reported only while the box has focus.
        /// </summary>
        public FontCanvasItem()
        {
            _Logger = (Application.Current as DispatcherObject).GetService<ILog>();
            _elementConverter = (Application.Current as DispatcherObject).GetService<IElementConverter>();
            _MetaEditRatioConverter = new TextEditConverter();
            Editable = true;
            _TextRichTextBox = new TextRichTextBox();
            _TextRichTextBox.TextRichBoxLoadEvent = OnTextRichBoxLoadEvent;
            _TextRichTextBox.BorderThickness = new Thickness(0);
            _TextRichTextBox.GotKeyboardFocus += RichTextBox_GotKeyboardFocus;
            _TextRichTextBox.LostKeyboardFocus += RichTextBox_LostKeyboardFocus;
            Loaded += FontCanvasItem_Loaded;
        }

        /// <summary>
        /// Runs on every text box load, but positions the item from stored html values only the
        /// first time; later loads keep whatever position the item has by then.
        /// </summary>
        private void OnTextRichBoxLoadEvent()
        {
            if (_isLoaded)
            {
                return;
            }

            _isLoaded = true;
            UpdateLayoutLocation();
        }

        private void FontCanvasItem_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Detaches the callbacks so later programmatic edits do not raise text or selection
        /// events; those edits call AutoSize themselves. UpdateCompleted runs only when the text
        /// differs from the snapshot taken on focus.
        /// </summary>
        private void RichTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _TextRichTextBox.SelectionChanged -= RichTextBox_SelectionChanged;
            _TextRichTextBox.EventTextChanged = null;
            if (TextContent!=textContent)
            {
                UpdateCompleted();
            }
        }

        private void RichTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Removing before adding keeps a single subscription if focus is gained twice without
            // a loss in between.
            _TextRichTextBox.SelectionChanged -= RichTextBox_SelectionChanged;
            _TextRichTextBox.SelectionChanged += RichTextBox_SelectionChanged;
            _TextRichTextBox.EventTextChanged = OnTextChanged;
            textContent = TextContent;
        }

        /// <summary>
        /// Passing true defers the bubble-mode font fit to Background priority, so it runs after
        /// the dispatcher's layout and render work for this change.
        /// </summary>
        private void OnTextChanged(TextChangedEventArgs e)
        {
            AutoSize(true);
            FontItemLayoutChanged?.Invoke(this, new EventArgs());
        }

        private void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            SelectionTextChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Measures the text box width before and after UpdateWidth. If the box had no width (NaN),
        /// the item takes the new width directly. Otherwise the change is converted to item units
        /// by zoom, which is the displayed content width over the box width. Example: a box 200
        /// wide shown at 100 gives zoom 0.5; if the box grows to 240, the item grows by 20 through
        /// SetWidthWithRotate.
        /// </summary>
        private void AutoAdjustWidth()
        {
            try
            {
                var originWidth = _TextRichTextBox.Width;
                var zoom = ContentBox.ActualWidth / originWidth;
                _TextRichTextBox.UpdateWidth();
                var newWidth = _TextRichTextBox.Width;
                if (double.IsNaN(originWidth))
                {
                    Width = newWidth;
                }
                else
                {
                    SetWidthWithRotate((newWidth - originWidth) * zoom);
                }
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        /// <summary>
        /// Same scheme as AutoAdjustWidth, but zoom is the item Height over the box height.
        /// Example: Height 60 with a box 120 high gives 0.5; if the box grows to 150, the item
        /// grows by 15.
        /// </summary>
        private void AutoAdjustHeight()
        {
            try
            {
                var originHeight = _TextRichTextBox.Height;
                var zoom = Height / originHeight;
                _TextRichTextBox.UpdateHeight();
                var newHeight = _TextRichTextBox.Height;
                if (double.IsNaN(originHeight))
                {
                    Height = newHeight;
                }
                else
                {
                    SetHeightWithRotate((newHeight - originHeight) * zoom);
                }

            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        /// <summary>
        /// In plain mode the item is resized to the text, the unscaled size is recorded, and
        /// OnSizeCompleted recomputes the html size. In bubble mode the item size is left alone;
        /// only the font fit and html size are recalculated, and only when the parent is a
        /// DiagramCanvas.
        /// </summary>
        public void AutoSize(bool needBackground = false)
        {
            if (!_isBubbleModel)
            {
                AutoAdjustWidth();
                AutoAdjustHeight();
                _noScaleHtmlWidth = _TextRichTextBox.Width;
                _noScaleHtmlHeight = _TextRichTextBox.Height;
                OnSizeCompleted();
            }
            else
            {
                var canvas = Parent;
                if (canvas is DiagramCanvas dc)
                {
                    if (needBackground)
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            CalcBubbleHtmlSize(dc);
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else
                    {
                        CalcBubbleHtmlSize(dc);
                    }
                }

            }
        }

        internal void LoadXaml(string sectionXaml)
        {
            _TextRichTextBox.XamlContent = sectionXaml;
        }

        /// <summary>
        /// In bubble mode the serialized text has its font size attribute rewritten from the
        /// WPF-side size to the html-side size. The replacement is textual, so it matches only
        /// attributes whose text equals the wpf size as formatted by ToString. If reading fails,
        /// the value read so far (empty) is returned.
        /// </summary>
        internal string GetXaml()
        {
            var result = string.Empty;
            try
            {
                result = _TextRichTextBox.XamlContent;
                if (_isBubbleModel)
                {
                    return result.Replace("FontSize=\"" + _wpfStyle.FontSize + "\"", "FontSize=\"" + _htmlStyle.FontSize + "\"");
                }
                else
                {
                    return result;
                }
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
                return result;
            }
        }

        internal double GetLineSpace()
        {
            return _TextRichTextBox.LineSpace;
        }

        /// <summary>
        /// Percentages are converted in place by TextEditConverter, which the constructor always
        /// installs. Width and Height are set straight to the html size; UpdateLayoutLocation later
        /// replaces them with display values. Setting Content to the text box puts the item in
        /// plain-mode layout.
        /// </summary>
        public void SetOnlyHtmlLocation(double originalWidth, double originalHeight, double topPercent, double leftPercent, double rotate)
        {
            if (_MetaEditRatioConverter is TextEditConverter r)
            {
                r.ConvertToLocationPercent(ref leftPercent, ref topPercent);
            }
            htmlWidth = originalWidth;
            htmlHeight = originalHeight;
            htmlTopPercent = topPercent;
            htmlLeftPercent = leftPercent;
            Rotate = rotate;
            Width = htmlWidth;
            Height = htmlHeight;
            Content = _TextRichTextBox;
        }

        internal void SetHtmlID(string value)
        {
            htmlID = value;
        }

        /// <summary>
        /// In plain mode the text box is sized to the item size divided by the scale, so the box
        /// keeps its unscaled size while the item shows it scaled. Example: Width 300 with scaleX
        /// 1.5 gives a box 200 wide. A zero scale leaves that dimension of the box unchanged.
        /// </summary>
        internal void SetTextScale(double scaleX, double scaleY)
        {
            srcTextScaleX = scaleX;
            srcTextScaleY = scaleY;
            if (!_isBubbleModel)
            {
                if (scaleX != 0)
                {
                    _TextRichTextBox.Width = Width / scaleX;
                }
                if (scaleY != 0)
                {
                    _TextRichTextBox.Height = Height / scaleY;
                }
                _noScaleHtmlWidth = _TextRichTextBox.Width;
                _noScaleHtmlHeight = _TextRichTextBox.Height;
            }
            else
            {
                SetStickerTextScale(scaleX, scaleY);
            }
        }

        /// <summary>
        /// Inverse of SetTextScale: html size over text box size, rounded to 4 decimals away from
        /// zero. Example: 300 / 200 gives 1.5. The result stays (0,0) only when an exception is
        /// thrown.
        /// </summary>
        internal Point GetTextScale()
        {
            if (!IsStickerModel)
            {
                var result = new Point(0, 0);
                try
                {
                    result.X = Math.Round(htmlWidth / _TextRichTextBox.Width, 4, MidpointRounding.AwayFromZero);
                    result.Y = Math.Round(htmlHeight / _TextRichTextBox.Height, 4, MidpointRounding.AwayFromZero);
                }
                catch (Exception e)
                {
                    _Logger.Log(LogFactory.LogType.Error, e.Message, e);
                }
                return result;
            }
            else
            {
                return GetStickerTextScale();
            }
        }

        internal void SetInitialStyle(string value)
        {
            // The fixed declarations come first, so declarations in value, which follow them, take
            // precedence under CSS ordering.
            this.initialStyle = "position: absolute;resize: none;white-space: pre;" + value;
        }

        internal void SetLineHeight(double lineHeight)
        {
            // Bubble mode always uses a line height of 1, whatever the caller passes.
            if (_isBubbleModel)
            {
                lineHeight = 1;
            }
            _TextRichTextBox.LineSpace = lineHeight;
        }

        internal void SetFontFamilyAndFontSize(string fontFamily, double fontSize)
        {
            // Ignored in bubble mode, where the font size is set by the fit in CalcBubbleHtmlSize.
            if (!_isBubbleModel)
            {
                _TextRichTextBox.SetFontFamilyAndFontSize(fontFamily, fontSize);
            }
        }

        public void SetSelection(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            try
            {
                _TextRichTextBox.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        /// <summary>
        /// AutoSize runs only when the text box reports a change. These edit methods work whether
        /// or not the box has focus, and while it lacks focus this call is what resizes the item.
        /// </summary>
        public void AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            try
            {
                if (_TextRichTextBox.AddText(startLineIndex, caretPointAtLine, value))
                {
                    AutoSize();
                }
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        /// <summary>
        /// Unlike AddText, AutoSize runs after every removal, with no check on the text box result.
        /// </summary>
        public void RemovedText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            try
            {
                _TextRichTextBox.RemovedText(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
                AutoSize();
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        /// <summary>
        /// Raises SelectionTextChanged itself, so listeners hear of the cleared text even while the
        /// box is unfocused and its selection handler is detached.
        /// </summary>
        public void ClearText()
        {
            if (_TextRichTextBox.ClearText())
            {
                AutoSize();
                SelectionTextChanged?.Invoke(this, new EventArgs());
            }
        }

        public void SetPropertyValue(FontProperty fontProperty, object value)
        {
            try
            {
                if (_TextRichTextBox.SetPropertyValue(fontProperty, value))
                {
                    AutoSize();
                }
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        public object GetPropertyValue(FontProperty fontProperty)
        {
            object result = null;
            // Null after Dispose, in which case null is returned instead of a property value.
            if (_TextRichTextBox == null)
            {
                return result;
            }
            try
            {
                result = _TextRichTextBox.GetPropertyValue(fontProperty);
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
            return result;
        }

        /// <summary>
        /// Plain mode converts the top-left pixel position into left/top percentages.
        /// base.OnMoveCompleted runs even when the parent is not a DiagramCanvas. Bubble mode
        /// stores offsets instead.
        /// </summary>
        public override void OnMoveCompleted()
        {
            if (!_isBubbleModel)
            {
                try
                {
                    var canvas = Parent;
                    if (canvas is DiagramCanvas dc)
                    {
                        var canvasSize = new Size(dc.Width, dc.Height);
                        var itemSize = new Size(Width, Height);
                        var pointAtBasic = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                        var leftTop = _MetaEditRatioConverter.ConverterToOffsetPercent(canvasSize, itemSize, pointAtBasic);
                        htmlLeftPercent = leftTop.X;
                        htmlTopPercent = leftTop.Y;
                    }
                    base.OnMoveCompleted();
                }
                catch (Exception e)
                {
                    _Logger.Log(LogFactory.LogType.Error, e.Message, e);
                }
            }
            else
            {
                OnBubbleMoveCompleted();
            }
        }

        /// <summary>
        /// Plain mode converts the displayed size back into html size; bubble mode turns the resize
        /// into a scale change instead.
        /// </summary>
        public override void OnSizeCompleted()
        {
            if (!_isBubbleModel)
            {
                try
                {
                    var canvas = Parent;
                    if (canvas is DiagramCanvas dc)
                    {
                        var htmlSize = _MetaEditRatioConverter.ConverterToBasicSize(new Size(dc.Width, dc.Height), new Size(Width, Height));
                        htmlWidth = htmlSize.Width;
                        htmlHeight = htmlSize.Height;
                    }
                    base.OnSizeCompleted();
                }
                catch (Exception e)
                {
                    _Logger.Log(LogFactory.LogType.Error, e.Message, e);
                }
            }
            else
            {
                OnBubbleSizeCompleted();
            }
        }

        /// <summary>
        /// Inverse of OnMoveCompleted and OnSizeCompleted: stored html size and percentages give
        /// the displayed rectangle. Rotation is reapplied even without a DiagramCanvas parent.
        /// </summary>
        public override void UpdateLayoutLocation()
        {
            if (!_isBubbleModel)
            {
                try
                {
                    var canvas = Parent;
                    if (canvas is DiagramCanvas dc)
                    {
                        var canvasSize = new Size(dc.Width, dc.Height);
                        var itemSize = new Size(htmlWidth, htmlHeight);
                        var leftTop = new Point(htmlLeftPercent, htmlTopPercent);
                        var rect = _MetaEditRatioConverter.ConverterToDisplay(canvasSize, itemSize, leftTop);
                        Canvas.SetLeft(this, rect.X);
                        Canvas.SetTop(this, rect.Y);
                        Width = rect.Width;
                        Height = rect.Height;
                    }
                    SetRotate(Rotate);
                }
                catch (Exception e)
                {
                    _Logger.Log(LogFactory.LogType.Error, e.Message, e);
                }
            }
            else
            {
                UpdateBubbleLayout();
            }

        }

        /// <summary>
        /// The SaveTextEdit message is sent while the text box still exists, before its handlers
        /// are removed and it is disposed and set to null. After this, methods that use the box
        /// without a null check cannot be used.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            if (dispose)
            {
                if (!bSendSaveTextEditMessage)
                {
                    bSendSaveTextEditMessage = true;
                    Messenger.Default.Send("", Models.Model.EnumType.MessageTokenType.SaveTextEdit);
                    bSendSaveTextEditMessage = false;
                }

                if (this._TextRichTextBox != null)
                {
                    this._TextRichTextBox.GotKeyboardFocus -= RichTextBox_GotKeyboardFocus;
                    this._TextRichTextBox.LostKeyboardFocus -= RichTextBox_LostKeyboardFocus;
                    this._TextRichTextBox.SelectionChanged -= RichTextBox_SelectionChanged;
                    this._TextRichTextBox.EventTextChanged = null;
                    this._TextRichTextBox.Dispose();
                    this._TextRichTextBox = null;
                }
            }
            base.Dispose(dispose);
        }

        internal Point GetBubbleScale()
        {
            return new Point(_scaleX, _scaleY);
        }

        /// <summary>
        /// Builds the bubble visual tree: outer grid holding the image, then a Viewbox holding the
        /// inner grid and text box. The image is added first, so it draws beneath the text.
        /// Stretch.Fill lets the Viewbox scale the text in X and Y independently to its own width
        /// and height.
        /// </summary>
        private void AddBubbleTextBox()
        {
            _TextRichTextBox.IsBubbleModel = true;
            _TextRichTextBox.VerticalAlignment = VerticalAlignment.Center;
            _TextRichTextBox.HorizontalAlignment = HorizontalAlignment.Center;

            //外围containner包含2个，图片和textBox.
            _gridContainer = new Grid();

            //通过定义一个viewBox，来达到通过设置width，height，使textbox的scale变化.
            _textBoxContainer.Children.Add(_TextRichTextBox);
            _textContentViewBox = new Viewbox()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Name = "contentViewBox",
                Child = _textBoxContainer,
                Margin = new Thickness(0),
                Stretch = System.Windows.Media.Stretch.Fill
            };


            _gridContainer.Children.Add(_bubbleImage);
            _gridContainer.Children.Add(_textContentViewBox);
            Content = _gridContainer;
        }

        /// <summary>
        /// For non-video bubbles the argument is ignored and the material's source file is used.
        /// For video bubbles, a missing or empty path falls back to a .png with the same name
        /// beside the source file. A path that does not exist leaves the image blank. The scale
        /// transform starts at 1 and is centered on the image.
        /// </summary>
        public void SetBubbleImage(string imagePath = "")
        {
            if (!_bubbleMaterial.IsVideoBubbleText())
            {
                imagePath = _bubbleMaterial.SourceFileAddress;
            }
            else if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
            {
                imagePath = Path.Combine(Path.GetDirectoryName(_bubbleMaterial.SourceFileAddress),
                    Path.GetFileNameWithoutExtension(_bubbleMaterial.SourceFileAddress) + ".png");
            }
            _scaleTransform = new ScaleTransform()
            {
                ScaleX = 1,
                ScaleY = 1,
            };
            if (System.IO.File.Exists(imagePath))
            {
                ImageSource imgSource = ImageSourceUtil.GetImageSource(imagePath);
                _bubbleImage.Source = imgSource;
            }
            else
            {
                _bubbleImage.Source = null;
            }

            TransformGroup transformGroup = new TransformGroup();
            transformGroup.Children.Add(_scaleTransform);

            _bubbleImage.RenderTransform = transformGroup;
            _bubbleImage.RenderTransformOrigin = new Point(0.5, 0.5);
        }

        /// <summary>
        /// Loads saved bubble state and builds the bubble tree without laying it out; layout
        /// happens later through UpdateLayoutLocation, for example on the first text box load.
        /// </summary>
        public void SetBubbleLocation(MaterialModel bubbleMaterial, ResizeEditPropertiesModel resizeModel, TextModel textModel)
        {
            _bubbleMaterial = bubbleMaterial;
            SetBubbleTextBoud();
            Rotate = resizeModel.Rotate;
            _scaleX = resizeModel.Scale_X;
            _scaleY = resizeModel.Scale_Y;
            _transformX = resizeModel.Transform_X;
            _transformY = resizeModel.Transform_Y;
            htmlTopPercent = textModel.Top;
            htmlLeftPercent = textModel.Left;

            AddBubbleTextBox();
        }

        /// <summary>
        /// Stores the new position as canvas-relative offsets; unlike plain mode,
        /// base.OnMoveCompleted runs only when the parent is a DiagramCanvas.
        /// </summary>
        private void OnBubbleMoveCompleted()
        {
            var canvas = Parent;

            try
            {
                if (canvas is DiagramCanvas dc)
                {
                    var canvasSize = new Size(dc.Width, dc.Height);
                    var itemSize = new Size(Width, Height);
                    var pointAtBasic = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                    var leftTop = _elementConverter.ConverterToOffsetPercent(canvasSize, itemSize, pointAtBasic);
                    _transformX = leftTop.X;
                    _transformY = leftTop.Y;
                    base.OnMoveCompleted();
                }
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        /// <summary>
        /// Turns the resized item into a scale relative to the displayed bubble. If the X scale
        /// falls below the converter's minimum for this bubble and aspect ratio, both axes take the
        /// minimum. The offset is then recomputed from the current position, and the layout is
        /// rebuilt so the item snaps to that size. The html size is always the preview size times
        /// the chosen scale.
        /// </summary>
        private void OnBubbleSizeCompleted()
        {
            try
            {
                var canvas = Parent;
                if (canvas is DiagramCanvas dc)
                {
                    var canvasSize = new Size(dc.Width, dc.Height);
                    var itemSize = new Size(Width, Height);
                    var scaleXY = _elementConverter.CalcElementScaleXY(itemSize, _bubbleSize);
                    bool isLimit = false;
                    var minScale = _elementConverter.CalcAnimationMinScale(_bubbleOriginalSize, new Size(EditContainer.Instance.AspectRatio.RatioX, EditContainer.Instance.AspectRatio.RatioY));
                    if (scaleXY.X < minScale.X)
                    {
                        scaleXY = minScale;
                        isLimit = true;
                    }
                    _scaleX = scaleXY.X;
                    _scaleY = scaleXY.Y;
                    htmlWidth = _previewWidth * _scaleX;
                    htmlHeight = _previewHeight * _scaleY;
                    if (isLimit)
                    {
                        var pointAtBasic = new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
                        scaleXY = _elementConverter.ConverterToOffsetPercent(canvasSize, itemSize, pointAtBasic);
                        _transformX = scaleXY.X;
                        _transformY = scaleXY.Y;
                        UpdateBubbleLayout();
                    }
                }
                base.OnSizeCompleted();
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
        }

        /// <summary>
        /// The converter's base scale for the element against the project aspect ratio, multiplied
        /// by the canvas size.
        /// </summary>
        private Size CalcElementDisplaySize(DiagramCanvas diagramCanvas, Size elementOrginSize)
        {
            var scale = _elementConverter.CalcAnimationUIBasicScale(elementOrginSize, new Size(EditContainer.Instance.AspectRatio.RatioX, EditContainer.Instance.AspectRatio.RatioY));
            return new Size(diagramCanvas.Width * scale.X, diagramCanvas.Height * scale.Y);
        }

        /// <summary>
        /// The order matters: CalcStickerWidth sets _bubbleSize, SetTextEditWidthLocation reads it,
        /// and the font fit then sizes the text box inside the resulting area.
        /// </summary>
        private void UpdateBubbleLayout()
        {
            var canvas = Parent;
            if (canvas is DiagramCanvas dc && _TextRichTextBox != null)
            {
                CalcStickerWidth(dc);
                SetTextEditWidthLocation(dc);
                CalcBubbleHtmlSize(dc);
                SetBubbleTextAlignment();
            }
            SetRotate(Rotate);
        }

        /// <summary>
        /// The outer grid gets the displayed bubble size without scale, while the item's own size
        /// and position come from the converter rectangle, which also takes the offsets and scale.
        /// </summary>
        private void CalcStickerWidth(DiagramCanvas diagramCanvas)
        {
            _bubbleSize = CalcElementDisplaySize(diagramCanvas, _bubbleOriginalSize);
            var canvasSize = new Size(diagramCanvas.Width, diagramCanvas.Height);
            var location = new Point(_transformX, _transformY);
            var rect = _elementConverter.ConverterToDisplay(canvasSize, _bubbleSize, location, new Point(_scaleX, _scaleY));
            _gridContainer.Width = _bubbleSize.Width;
            _gridContainer.Height = _bubbleSize.Height;
            Width = rect.Width;
            Height = rect.Height;
            Canvas.SetLeft(this, rect.X);
            Canvas.SetTop(this, rect.Y);
        }


        /// <summary>
        /// The text area's offset is kept as a fraction of the original bubble and applied to the
        /// displayed bubble. Example: rect left 100 in a 400-wide bubble gives 0.25; on a 200-wide
        /// display the left margin is 50.
        /// </summary>
        private void SetTextEditWidthLocation(DiagramCanvas diagramCanvas)
        {
            var textHorizontalPercent = _bubbleContentRec.Left / _bubbleOriginalSize.Width;
            var textVerticalPercent = _bubbleContentRec.Top / _bubbleOriginalSize.Height;
            var boundSize = CalcElementDisplaySize(diagramCanvas, _bubbleContentRec.Size);
            _textContentViewBox.Width = boundSize.Width;
            _textContentViewBox.Height = boundSize.Height;
            var valueThickness = new Thickness(0);
            valueThickness.Left = textHorizontalPercent * _bubbleSize.Width;
            valueThickness.Top = textVerticalPercent * _bubbleSize.Height;
            _textContentViewBox.Margin = valueThickness;

        }

        /// <summary>
        /// Fits the text to the content rectangle in material units, then applies the fitted html
        /// font size to the whole document. The box takes the fitted width plus 1 and the fitted
        /// height. The inner grid takes the rectangle size so the Viewbox stretches it onto the
        /// displayed text area. Example: fitted width 240 gives 241 unscaled, about 100.4 in
        /// preview, and about 200.8 html at scale 2.
        /// </summary>
        private void CalcBubbleHtmlSize(DiagramCanvas diagramCanvas)
        {
            var zoomX = _basicViewWidth / _basicFullViewWidth;
            var zoomY = _basicViewHeight / _basicFullViewHeight;
            var boundWidth = _bubbleContentRec.Width;
            var boundHeight = _bubbleContentRec.Height;
            if (_TextRichTextBox != null)
            {
                FlowDocumentConvert.CalcStickerHtmlSize(_TextRichTextBox.FlowDocument, new Size(boundWidth, boundHeight), 1, 0, out _htmlStyle, out _wpfStyle);
                SetRichTextBoxFontSize(_htmlStyle.FontSize);
                _TextRichTextBox.Width = _htmlStyle.Width + 1;
                _TextRichTextBox.Height = _htmlStyle.Height;

                _textBoxContainer.Width = boundWidth;
                _textBoxContainer.Height = boundHeight;

                _noScaleHtmlWidth = _htmlStyle.Width + 1;
                _noScaleHtmlHeight = _htmlStyle.Height;
                _previewWidth = _noScaleHtmlWidth * zoomX;
                _previewHeight = _noScaleHtmlHeight * zoomY;

                htmlWidth = _previewWidth * _scaleX;
                htmlHeight = _previewHeight * _scaleY;
            }
        }

        private void SetRichTextBoxFontSize(double fontSize)
        {
            var fd = _TextRichTextBox.FlowDocument;
            var textRange = new TextRange(fd.ContentStart, fd.ContentEnd);
            textRange.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize);
        }

        private void SetStickerTextScale(double scaleX, double scaleY)
        {

        }

        /// <summary>
        /// Divides by the fitted width from _htmlStyle, not the stored unscaled width, which has 1
        /// added to it.
        /// </summary>
        private Point GetStickerTextScale()
        {
            var result = new Point(0, 0);
            try
            {
                result.X = Math.Round(htmlWidth / _htmlStyle.Width, 4, MidpointRounding.AwayFromZero);
                result.Y = Math.Round(htmlHeight / _htmlStyle.Height, 4, MidpointRounding.AwayFromZero);
            }
            catch (Exception e)
            {
                _Logger.Log(LogFactory.LogType.Error, e.Message, e);
            }
            return result;
        }

        /// <summary>
        /// A null material switches the item back to plain text; any other material switches it
        /// into, or between, bubbles. Does nothing after Dispose.
        /// </summary>
        public void SetSelectedTextBubble(MaterialModel bubbleModel)
        {
            if (_TextRichTextBox == null)
            {
                return;
            }
            _bubbleMaterial = bubbleModel;
            if (bubbleModel == null)
            {
                RemoveBubbleTextBoxControl();
            }
            else
            {
                BubbleTextBoxControl();
            }
        }

        private void RemoveBubbleTextBoxControl()
        {
            // The text box must leave the inner grid before it becomes Content again, because a
            // WPF element can have only one logical parent.
            if (_textBoxContainer.Children.Contains(_TextRichTextBox))
            {
                _textBoxContainer.Children.Remove(_TextRichTextBox);
            }

            _gridContainer.Children.Remove(_bubbleImage);
            _gridContainer.Children.Remove(_textContentViewBox);
            _textContentViewBox.Child = null;
            _gridContainer = null;
            _textContentViewBox = null;
            _isBubbleModel = false;
            _TextRichTextBox.IsBubbleModel = false;

            _TextRichTextBox.VerticalAlignment = VerticalAlignment.Top;
            _TextRichTextBox.HorizontalAlignment = HorizontalAlignment.Left;
            Content = _TextRichTextBox;
            RestoreGeneralText();
            ChangedCompleted(this, null);
        }

        private void RestoreGeneralText()
        {
            // Measures the document at the current line spacing, adds 25 to the width, and scales
            // the result by the last text scale to get the item size. The parent must be a
            // DiagramCanvas here, since its size is read without a check. UpdateLayoutLocation
            // then places the item from the stored percentages.
            var size = FlowDocumentConvert.CalcDocumentSize(_TextRichTextBox.FlowDocument, GetLineSpace());
            _TextRichTextBox.Width = size.Width + 25;
            _TextRichTextBox.Height = size.Height;
            _noScaleHtmlWidth = _TextRichTextBox.Width;
            _noScaleHtmlHeight = _TextRichTextBox.Height;
            Width = _noScaleHtmlWidth * srcTextScaleX;
            Height = _noScaleHtmlHeight * srcTextScaleY;
            var canvas = Parent as DiagramCanvas;
            var htmlSize = _MetaEditRatioConverter.ConverterToBasicSize(new Size(canvas.Width, canvas.Height), new Size(Width, Height));
            htmlWidth = htmlSize.Width;
            htmlHeight = htmlSize.Height;
            UpdateLayoutLocation();
        }

        /// <summary>
        /// "rect" must hold four comma-separated numbers: x, y, width, height. double.Parse reads
        /// them with the current culture. Alignment and colour fall back to their defaults when
        /// their keys are absent.
        /// </summary>
        private void SetBubbleTextBoud()
        {
            _bubbleOriginalSize = new Size(_bubbleMaterial.Width, _bubbleMaterial.Height);
            var contentBound = _bubbleMaterial.EffectJson["rect"].Split(',');
            _bubbleContentRec.X = double.Parse(contentBound[0]);
            _bubbleContentRec.Y = double.Parse(contentBound[1]);
            _bubbleContentRec.Width = double.Parse(contentBound[2]);
            _bubbleContentRec.Height = double.Parse(contentBound[3]);
            _bubbleTextAlignment = "center";
            if (_bubbleMaterial.EffectJson.ContainsKey("alignment"))
            {
                _bubbleTextAlignment = _bubbleMaterial.EffectJson["alignment"];
            }
            _bubbleTextColor = "#FFF";
            if (_bubbleMaterial.EffectJson.ContainsKey("color"))
            {
                _bubbleTextColor = _bubbleMaterial.EffectJson["color"];
            }
            _isBubbleModel = true;
            _TextRichTextBox.IsBubbleModel = true;
        }

        /// <summary>
        /// A new bubble tree and centre offsets are built only when switching from plain mode
        /// (Content is the bare text box). Switching from one bubble to another keeps the existing
        /// tree and offsets and only reloads bounds, image, alignment, colour and layout.
        /// </summary>
        private void BubbleTextBoxControl()
        {
            SetLineHeight(1);
            _TextRichTextBox.SetLineHeight(1);
            SetBubbleTextBoud();
            SetBubbleImage();
            if (Content == _TextRichTextBox)
            {
                Content = null;
                AddBubbleTextBox();
                CalcBubbleCenterPercent();
            }
            SetBubbleTextAlignment();
            SetBubbleTextColor();
            UpdateLayoutLocation();
            ChangedCompleted(this, null);
        }

        /// <summary>
        /// Treats the stored percentages as a canvas point and expresses its distance from a
        /// canvas-centered text box as fractions of the canvas. Example: canvas 800 wide, left 50%
        /// gives 400; a box 200 wide centered starts at 300, so the offset is 100 and _transformX
        /// is 0.125.
        /// </summary>
        private void CalcBubbleCenterPercent()
        {
            var canvas = Parent as DiagramCanvas;
            var centerX = canvas.Width * htmlLeftPercent / 100;
            var centerY = canvas.Height * htmlTopPercent / 100;
            var offsetX = centerX - (canvas.Width / 2 - _TextRichTextBox.Width / 2);
            var offsetY = centerY - (canvas.Height / 2 - _TextRichTextBox.Height / 2);
            _transformX = offsetX / canvas.Width;
            _transformY = offsetY / canvas.Height;
        }

        private void SetBubbleTextAlignment()
        {
            // Any value other than "left" or "right" leaves the text centered.
            _TextRichTextBox.HorizontalAlignment = HorizontalAlignment.Center;
            if (_bubbleTextAlignment == "left")
            {
                _TextRichTextBox.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (_bubbleTextAlignment == "right")
            {
                _TextRichTextBox.HorizontalAlignment = HorizontalAlignment.Right;
            }
        }

        private void SetBubbleTextColor()
        {
            // ColorConverter throws on a string it cannot parse. Applying to the whole document
            // also clears the background and resets the weight to normal.
            var foreBrush = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString(_bubbleTextColor));
            var fd = _TextRichTextBox.FlowDocument;
            var textRange = new TextRange(fd.ContentStart, fd.ContentEnd);
            textRange.ApplyPropertyValue(TextElement.ForegroundProperty, foreBrush);
            textRange.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
            textRange.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);
        }

        public BubbleTextConfig GetBubbleText()
        {
            // Outside bubble mode a default config is returned; otherwise the numbers are written
            // with ToString in the current culture.
            if (!_isBubbleModel)
            {
                return new BubbleTextConfig();
            }
            return new BubbleTextConfig()
            {
                BubbleOriginalSize = string.Format("{0},{1}", _bubbleMaterial.Width, _bubbleMaterial.Height),
                BubbleContentRec = _bubbleMaterial.EffectJson["rect"],
                ScaleX = _scaleX.ToString(),
                ScaleY = _scaleY.ToString(),
                TransformX = _transformX.ToString(),
                TransformY = _transformY.ToString(),
                Alignment = _bubbleTextAlignment,
            };
        }

        public override bool SupportGeometricScaling()
        {
            return _isBubbleModel;
        }
    }
}
