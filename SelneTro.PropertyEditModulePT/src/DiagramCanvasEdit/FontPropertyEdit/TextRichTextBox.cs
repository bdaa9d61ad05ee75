/*
 * A rich-text editor for text elements that can be read before it is shown. A hidden cache
 * RichTextBox stands in for the document and selection until the control loads. XAML assigned
 * through XamlContent is kept and loaded into the real document on the first Loaded event, and the
 * line spacing is applied again at that point. Font settings go to the selection, or to the whole
 * document when nothing is selected. Paste is routed through a command binding that sets IsPaste,
 * so the paste's TextChanged calls skip the per-character fallback-font pass and a single
 * notification is raised after the paste.
 */
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    public class TextRichTextBox : CaretRichTextBox
    {
        /// <summary>
        /// The last XAML assigned through XamlContent, kept so it can be loaded into the real
        /// document when the control first loads.
        /// </summary>
        private string _SectionXaml;
        /// <summary>
        /// A multiplier passed to SetFormattedTextLineHeight; it starts at 1.0.
        /// </summary>
        private double _LineSpace = 1.0;
        /// <summary>
        /// This box only serves document and selection reads before Loaded. It gets the same font
        /// family and size as the visible box so that early reads match.
        /// </summary>
        private RichTextBox _CacheRichTextBox;

        /// <summary>
        /// Each instance adds this binding in the constructor, so Paste on this control runs the
        /// static OnPaste.
        /// </summary>
        private CommandBinding CommandBinding =
            new CommandBinding(ApplicationCommands.Paste, ExecutedRoutedEventHandler);

        public double LineSpace
        {
            get { return _LineSpace; }
            set { _LineSpace = value; }
        }

        public Action TextRichBoxLoadEvent;

        /// <summary>
        /// Before Loaded, reads and XamlContent writes go to the cache document, so content set
        /// during construction is not lost.
        /// </summary>
        public FlowDocument FlowDocument
        {
            get
            {
                FlowDocument _document = this.Document;
                if (!this.IsLoaded)
                    _document = _CacheRichTextBox.Document;
                return _document;
            }
        }

        /// <summary>
        /// The range text ends with the newline that closes the last paragraph, and it is removed
        /// once. For example, "Hi\r\n" becomes "Hi".
        /// </summary>
        public string Text
        {
            get
            {
                FlowDocument flow = FlowDocument;
                string text = new TextRange(flow.ContentStart, flow.ContentEnd).Text;
                if (text.EndsWith(Environment.NewLine))
                    text = text.Remove(text.Length - Environment.NewLine.Length, Environment.NewLine.Length);
                return text;
            }
        }

        public string XamlContent
        {
            get
            {
                return FlowDocumentConvert.FlowDocumentToString(FlowDocument);
            }
            // Before load, this fills the cache document, and TextRichTextBox_Loaded later reloads
            // the stored string into the visible one.
            set
            {
                _SectionXaml = value;
                FlowDocument.LoadSectionXaml(_SectionXaml);
            }
        }

        private IHtmlToXamlConverter _htmlToXamlConverter;

        /// <summary>
        /// Page padding, margin and padding are all zero, so the width and height measured in
        /// UpdateWidth and UpdateHeight line up with the box edges.
        /// </summary>
        public TextRichTextBox()
        {
            _CacheRichTextBox = new RichTextBox();
            _CacheRichTextBox.Foreground = Brushes.White;
            AcceptsTab = true;
            BorderThickness = new Thickness(0);
            Background = new SolidColorBrush(Colors.Transparent);
            Foreground = new SolidColorBrush(Colors.White);
            RenderTransformOrigin = new Point(0, 0);
            this.Document.PagePadding = new Thickness(0);
            this.Margin = new Thickness(0);
            this.Padding = new Thickness(0);
            this.Loaded += TextRichTextBox_Loaded;
            this.CommandBindings.Add(CommandBinding);
            _htmlToXamlConverter = Application.Current.GetService<IHtmlToXamlConverter>();
        }

        /// <summary>
        /// WPF raises Loaded again each time the element re-enters the visual tree. This flag keeps
        /// the XAML from being reloaded over edits the user has already made.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// The stored line spacing is applied again after the load, so the reloaded content uses
        /// LineSpace. Only after that does the callback fire, so it sees the finished document.
        /// </summary>
        private void TextRichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;
            _isLoaded = true;
            this.Document.LoadSectionXaml(_SectionXaml);
            SetLineHeight(LineSpace);
            if (TextRichBoxLoadEvent != null)
            {
                TextRichBoxLoadEvent();
            }
        }

        /// <summary>
        /// Clears only the contents of the first block, using a select followed by a Backspace. The
        /// method returns false when that block is not a Paragraph.
        /// </summary>
        public bool ClearText()
        {
            bool isClear = false;
            Paragraph section = this.Document.Blocks.FirstBlock as Paragraph;
            if (section != null)
            {
                this.Selection.Select(section.ContentStart, section.ContentEnd);
                EditingCommands.Backspace.Execute(null, this);
                isClear = true;
            }
            return isClear;
        }

        internal void SetLineHeight(double lineHeight)
        {
            this.Document.SetFormattedTextLineHeight(lineHeight);
        }

        /// <summary>
        /// An empty font family or a size of zero or less leaves that setting unchanged on both
        /// boxes.
        /// </summary>
        public void SetFontFamilyAndFontSize(string fontFamily, double fontSize)
        {
            if (!string.IsNullOrEmpty(fontFamily))
            {
                this.FontFamily = new FontFamily(fontFamily);
                this._CacheRichTextBox.FontFamily = new FontFamily(fontFamily);
            }
            if (fontSize > 0)
            {
                this.FontSize = fontSize;
                this._CacheRichTextBox.FontSize = fontSize;
            }
        }

        /// <summary>
        /// Returns true for family, size, line spacing, bold and italic, and false for alignment,
        /// foreground and background.
        /// </summary>
        public bool SetPropertyValue(FontProperty fontProperty, object value)
        {
            TextSelection selection = this.Selection;
            TextRange allRange = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
            bool value_IsChanged = true;
            switch (fontProperty)
            {
                case FontProperty.FontFamily:
                    selection.ApplyPropertyValue(FlowDocument.FontFamilyProperty, value);
                    // On an empty selection the value only reaches the caret's typing format, so
                    // it is also applied to the whole document.
                    if (selection.IsEmpty)
                    {
                        allRange.ApplyPropertyValue(FlowDocument.FontFamilyProperty, value);
                    }
                    SetLineHeight(LineSpace);
                    break;
                case FontProperty.FontSize:
                    selection.ApplyPropertyValue(FlowDocument.FontSizeProperty, value);
                    if (selection.IsEmpty)
                    {
                        allRange.ApplyPropertyValue(FlowDocument.FontSizeProperty, value);
                        // Paragraph-level sizes are set only when the value parses as an int. For
                        // example, 18 sets every paragraph to 18, while 18.5 fails the parse and
                        // skips this step.
                        if (int.TryParse(value.ToString(), out int fontsize))
                        {
                            foreach (var item in this.Document.Blocks)
                            {
                                if (item is Paragraph)
                                {
                                    TextElement.SetFontSize(item, fontsize);
                                }
                            }
                        }
                    }
                    SetLineHeight(LineSpace);
                    break;
                case FontProperty.FontLineSpacing:
                    // The value must be a boxed double; a boxed int throws InvalidCastException on
                    // this unboxing cast.
                    LineSpace = (double)value;
                    SetLineHeight(LineSpace);
                    break;
                case FontProperty.FontIsBold:
                    selection.ApplyPropertyValue(FlowDocument.FontWeightProperty, value);
                    if (selection.IsEmpty)
                    {
                        allRange.ApplyPropertyValue(FlowDocument.FontWeightProperty, value);
                    }
                    break;
                case FontProperty.FontIsItalic:
                    selection.ApplyPropertyValue(FlowDocument.FontStyleProperty, value);
                    if (selection.IsEmpty)
                    {
                        allRange.ApplyPropertyValue(FlowDocument.FontStyleProperty, value);
                    }
                    break;
                case FontProperty.FontAlignment:
                    // Alignment always applies to the whole document, whatever is selected.
                    allRange.ApplyPropertyValue(FlowDocument.TextAlignmentProperty, value);
                    value_IsChanged = false;
                    break;
                case FontProperty.Foreground:
                    selection.ApplyPropertyValue(FlowDocument.ForegroundProperty, value);
                    if (selection.IsEmpty)
                    {
                        allRange.ApplyPropertyValue(FlowDocument.ForegroundProperty, value);
                    }
                    value_IsChanged = false;
                    break;
                case FontProperty.Background:
                    selection.ApplyPropertyValue(FlowDocument.BackgroundProperty, value);
                    if (selection.IsEmpty)
                    {
                        allRange.ApplyPropertyValue(FlowDocument.BackgroundProperty, value);
                    }
                    value_IsChanged = false;
                    break;
            }
            return value_IsChanged;
        }

        /// <summary>
        /// Reads from the cache selection before load. On a selection with mixed formatting, WPF's
        /// GetPropertyValue returns DependencyProperty.UnsetValue rather than a font value.
        /// </summary>
        public object GetPropertyValue(FontProperty fontProperty)
        {
            object result = null;
            TextSelection selection = this.IsLoaded ? this.Selection : this._CacheRichTextBox.Selection;
            switch (fontProperty)
            {
                case FontProperty.FontFamily:
                    result = selection.GetPropertyValue(FlowDocument.FontFamilyProperty);
                    break;
                case FontProperty.FontSize:
                    result = selection.GetPropertyValue(FlowDocument.FontSizeProperty);
                    break;
                case FontProperty.FontLineSpacing:
                    result = LineSpace;
                    break;
                case FontProperty.FontIsBold:
                    result = selection.GetPropertyValue(FlowDocument.FontWeightProperty);
                    break;
                case FontProperty.FontIsItalic:
                    result = selection.GetPropertyValue(FlowDocument.FontStyleProperty);
                    break;
                case FontProperty.FontAlignment:
                    result = selection.GetPropertyValue(FlowDocument.TextAlignmentProperty);
                    break;
                case FontProperty.Foreground:
                    result = selection.GetPropertyValue(FlowDocument.ForegroundProperty);
                    break;
                case FontProperty.Background:
                    result = selection.GetPropertyValue(FlowDocument.BackgroundProperty);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Each end is found by line index and character offset. If either pointer cannot be found,
        /// the current selection stays as it is.
        /// </summary>
        public void SetSelection(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            TextPointer start = this.Document.GetTextPointerAtChartOffset(startLineIndex, charAtStartLine);
            TextPointer end = this.Document.GetTextPointerAtChartOffset(endLineIndex, charAtEndLine);
            if (start != null && end != null)
            {
                this.Selection.Select(start, end);
            }
        }

        public bool AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            return this.Document.AddText(startLineIndex, caretPointAtLine, value);
        }

        /// <summary>
        /// 删除文字内容
        /// </summary>
        public void RemovedText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            // When SetSelection finds no range, the Backspace acts on whatever selection or caret
            // already exists.
            this.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
            EditingCommands.Backspace.Execute(null, this);
        }

        /// <summary>
        /// True only while OnPaste is inside Paste, so that OnTextChanged skips its work during the
        /// paste.
        /// </summary>
        private bool _isPaste;

        public bool IsPaste
        {
            get { return _isPaste; }
            set { _isPaste = value; }
        }

        public Action<TextChangedEventArgs> EventTextChanged;

        /// <summary>
        /// During a paste, the fallback-font pass and the callback are both skipped, and OnPaste
        /// raises one notification afterwards.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!IsPaste)
            {
                SetDocumentFallbackFont();
                if (EventTextChanged != null)
                {
                    EventTextChanged(e);
                }
            }
        }

        /// <summary>
        /// Passes null as the event args, so EventTextChanged handlers have to accept null.
        /// </summary>
        public void NotifyTextChanged()
        {
            if (EventTextChanged != null)
            {
                EventTextChanged(null);
            }
        }

        /// <summary>
        /// Static fields are initialised before any instance field, so this handler already exists
        /// when CommandBinding is created for each instance.
        /// </summary>
        private static ExecutedRoutedEventHandler ExecutedRoutedEventHandler = new ExecutedRoutedEventHandler(OnPaste);

        /// <summary>
        /// Pastes only when the clipboard holds string data. If reading the clipboard throws
        /// ExternalException, for example when another process holds the clipboard, it is treated
        /// as empty and nothing is pasted.
        /// </summary>
        private static void OnPaste(object target, ExecutedRoutedEventArgs args)
        {
            TextRichTextBox control = target as TextRichTextBox;

            if (control != null)
            {
                IDataObject dataObject = null;
                try
                {
                    dataObject = Clipboard.GetDataObject();
                }
                catch (ExternalException)
                {
                    dataObject = null;
                }
                if (dataObject != null)
                {
                    if (dataObject.GetData(typeof(string)) != null)
                    {
                        // Paste can raise many TextChanged events, and the flag reduces them to
                        // the single NotifyTextChanged. This path does not run
                        // SetDocumentFallbackFont.
                        control.IsPaste = true;
                        control.Paste();
                        control.IsPaste = false;
                        control.NotifyTextChanged();
                    }
                }
            }
        }

        /// <summary>
        /// The width is the measured text width plus 25, so a measured 120 gives 145. Page padding
        /// is reset after the width change.
        /// </summary>
        public void UpdateWidth()
        {
            // textblock width contains some whitespace string, minus will display whole text. 
            double minusWidth = 25;
            double textWidth = this.Document.GetFormattedTextWidth(_htmlToXamlConverter);
            this.Width = textWidth + minusWidth;
            this.Document.PagePadding = new Thickness(0);
        }

        public void UpdateHeight()
        {
            double height = this.Document.GetFormattedTextHeight();
            // The measured height is clamped to the allowed range. With MinHeight 20 and MaxHeight
            // 200, a measured 250 becomes 200 and 10 becomes 20; if MinHeight exceeds MaxHeight,
            // MaxHeight wins.
            this.Height = Math.Min(this.MaxHeight, Math.Max(this.MinHeight, height));
        }

        /// <summary>
        /// Checks each character one at a time, using one-character TextRanges. Whenever the
        /// converter's CanRenderText returns true, that character gets the font name it outputs, so
        /// the cost grows with the length of the text.
        /// </summary>
        private void SetDocumentFallbackFont()
        {
            // The loop steps through the document's context positions and processes only those
            // where text follows.
            for (TextPointer navigator = this.Document.ContentStart; navigator != null; navigator = navigator.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (navigator.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    string runText = navigator.GetTextInRun(LogicalDirection.Forward);
                    for (int charIndex = 0; charIndex < runText.Length; charIndex++)
                    {
                        TextPointer startPointer = navigator.GetPositionAtOffset(charIndex);
                        TextPointer endPointer = startPointer.GetPositionAtOffset(1);
                        TextRange charRange = new TextRange(startPointer, endPointer);
                        if (!string.IsNullOrEmpty(charRange.Text))
                        {
                            string fontName = string.Empty;
                            // The font name stays empty when the range does not resolve to a
                            // single FontFamily.
                            if (charRange.GetPropertyValue(FlowDocument.FontFamilyProperty) is FontFamily f)
                            {
                                fontName = f.Source;
                            }
                            if (_htmlToXamlConverter != null &&
                                _htmlToXamlConverter.CanRenderText(fontName, charRange.Text[0], out string missFontName))
                            {
                                charRange.ApplyPropertyValue(FlowDocument.FontFamilyProperty, new FontFamily(missFontName));
                            }
                        }
                    }
                }
            }

            // Page padding is reset to zero after the loop.
            this.Document.PagePadding = new Thickness(0);
        }

    }
}
