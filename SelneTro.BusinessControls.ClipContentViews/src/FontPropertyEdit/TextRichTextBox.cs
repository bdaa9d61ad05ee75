/*
 * A caption text editor that keeps its content as XAML and, while not loaded, routes reads and
 * writes to a hidden RichTextBox, _CacheRichTextBox. Setting XamlContent both records the XAML in
 * _SectionXaml and loads it into whichever document is current. Loaded replays _SectionXaml into
 * the real document and reapplies the line height, and Unloaded captures the live document back
 * into _SectionXaml. SetPropertyValue formats the selection, widening to the whole document when
 * nothing is selected, while GetPropertyValue reads from the selection. Paste is rebound so only
 * clipboard data with a string form is pasted, and UpdateWidth and UpdateHeight fit the control to
 * its formatted text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Media;
using SelneTro.Controls;
using SelneTro.Common;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    public class TextRichTextBox : CaretRichTextBox
    {
        /// <summary>
        /// Last XAML assigned through XamlContent, or the live document captured on Unloaded,
        /// replayed into the live document on Loaded so content set before load is not lost.
        /// </summary>
        private string _SectionXaml;
        /// <summary>
        /// Never placed in the visual tree; it holds content and font settings given before the
        /// control loads, and has the same white foreground as this control.
        /// </summary>
        private RichTextBox _CacheRichTextBox;
        public TextRichTextBox()
        {
            _CacheRichTextBox = new RichTextBox
            {
                Foreground = Brushes.White
            };
            // Lets Tab insert a tab character instead of moving focus.
            this.AcceptsTab = true;
            this.BorderThickness = new Thickness(0);
            this.Background = new SolidColorBrush(Colors.Transparent);
            this.Foreground = new SolidColorBrush(Colors.White);
            this.RenderTransformOrigin = new Point(0, 0);
            // MaxHeight stacking lets a line grow to its tallest content even when the LineHeight
            // from SetLineHeight is smaller, and zero page padding keeps the measured text size
            // free of the document's default margin.
            this.Document.LineStackingStrategy = LineStackingStrategy.MaxHeight;
            this.Document.PagePadding = new Thickness(0);
            this.Loaded += TextRichTextBox_Loaded;
            // Capturing on Unloaded means a later Loaded restores what was typed, not just the
            // last XamlContent value.
            this.Unloaded += (s, e) => this._SectionXaml = FlowDocumentExtensions.GetXaml(this.Document);
            // The CommandBinding field is initialized before this constructor body runs, so it is
            // ready to register here.
            this.CommandBindings.Add(this.CommandBinding);
        }

        /// <summary>
        /// Line spacing factor, 1.0 by default; it is passed to SetFormattedTextLineHeight on load
        /// and after font changes.
        /// </summary>
        private double _LineSpace = 1.0f; //行间距

        private void TextRichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Line height is applied after the XAML so that it covers the replayed text.
            FlowDocumentExtensions.LoadXaml(this.Document, this._SectionXaml);
            this.SetLineHeight(this.LineSpace);
        }

        /// <summary>
        /// The setter only stores the value; SetPropertyValue with FontLineSpacing is what applies
        /// a new one to the document.
        /// </summary>
        public double LineSpace
        {
            get { return _LineSpace; }
            set { _LineSpace = value; }
        }

        public string Text
        {
            get
            {
                // A whole-document TextRange ends with the last paragraph's line break, and one
                // trailing newline is trimmed: a single paragraph "Hi" reads as "Hi\r\n" and
                // returns "Hi".
                FlowDocument document = this.IsLoaded ? this.Document : this._CacheRichTextBox.Document;
                string value = new TextRange(document.ContentStart, document.ContentEnd).Text;
                if (value.EndsWith(Environment.NewLine))
                {
                    value = value.Remove(value.Length - Environment.NewLine.Length,Environment.NewLine.Length);
                }
                return value; 
            }
        }
        public string XamlContent
        {
            get
            {
                // Reads the cache document until the control is loaded, so XAML set earlier is
                // still returned.
                return FlowDocumentExtensions.GetXaml(this.IsLoaded ? this.Document : this._CacheRichTextBox.Document);
            }
            set
            {
                // Stored as well as loaded so the Loaded handler can replay it into the real
                // document.
                this._SectionXaml = value;
                FlowDocumentExtensions.LoadXaml(this.IsLoaded ? this.Document : this._CacheRichTextBox.Document, value);
            }
        }


        /// <summary>
        /// Selects the first block's content and deletes it with Backspace, so only the first
        /// paragraph is cleared; it returns false without changes when there are no blocks or the
        /// first block is not a Paragraph.
        /// </summary>
        public bool ClearText()
        {
            bool result = false;

            Paragraph blockBegin = this.Document.Blocks.FirstBlock as Paragraph;
            if (blockBegin != null)
            {
                this.Selection.Select(blockBegin.ContentStart, blockBegin.ContentEnd);
                System.Windows.Documents.EditingCommands.Backspace.Execute(null, this);
                result = true;
            }
            return result;
        }

        private void SetLineHeight(double lineHeight)
        {
            FlowDocumentExtensions.SetFormattedTextLineHeight(this.Document, lineHeight);
        }
        /// <summary>
        /// Both boxes get the font, so the cache document's defaults match this control's while it
        /// is not loaded.
        /// </summary>
        public void SetFontFamilyAndFontSize(string fontFamily,double fontSize)
        {
            this.FontFamily = new System.Windows.Media.FontFamily(fontFamily);
            this.FontSize = fontSize;

            this._CacheRichTextBox.FontFamily = new System.Windows.Media.FontFamily(fontFamily);
            this._CacheRichTextBox.FontSize = fontSize;
        }
        


        /// <summary>
        /// Applies one formatting property; it returns true for font family, size, line spacing,
        /// bold, italic and any unlisted property, and false for alignment, foreground and
        /// background.
        /// </summary>
        public bool SetPropertyValue(FontProperty fontProperty, object value)
        {
            TextSelection currentSelection = this.Selection;
            TextRange wholeDocument = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);

            bool isForwardNeedSelectionText = true;

            switch (fontProperty)
            {
                case FontProperty.FontFamily:
                    currentSelection.ApplyPropertyValue(System.Windows.Documents.TextElement.FontFamilyProperty, value);
                    // With an empty selection the first call only affects the caret position, so
                    // the whole document is formatted as well.
                    if (currentSelection.IsEmpty)
                    {
                        wholeDocument.ApplyPropertyValue(System.Windows.Documents.TextElement.FontFamilyProperty, value);
                    }
                    // Font changes alter line metrics, so line height is reapplied from LineSpace.
                    this.SetLineHeight(this.LineSpace);
                    break;
                case FontProperty.FontSize:
                    currentSelection.ApplyPropertyValue(System.Windows.Documents.TextElement.FontSizeProperty, value);
                    if (currentSelection.IsEmpty)
                    {
                        wholeDocument.ApplyPropertyValue(System.Windows.Documents.TextElement.FontSizeProperty, value);
                        int fontSize;
                        // Paragraph sizes are also set only when the value's text parses as an
                        // int: 24 does, 12.5 does not, and then only the whole-range change
                        // applies.
                        if (int.TryParse(value.ToString(), out fontSize))
                        {
                            foreach (Block each in this.Document.Blocks)
                            {
                                if (each is Paragraph)
                                {
                                    System.Windows.Documents.TextElement.SetFontSize(each, fontSize);
                                }
                            }
                        }
                    }
                    this.SetLineHeight(this.LineSpace);
                    break;
                case FontProperty.FontLineSpacing:
                    // value must be a boxed double; any other boxed type throws, and the exception
                    // is not caught here.
                    this.LineSpace = (double)value;
                    this.SetLineHeight(this.LineSpace);
                    break;
                case FontProperty.FontIsBold:
                    currentSelection.ApplyPropertyValue(System.Windows.Documents.TextElement.FontWeightProperty, value);
                    if (currentSelection.IsEmpty)
                    {
                        wholeDocument.ApplyPropertyValue(System.Windows.Documents.TextElement.FontWeightProperty, value);
                    }
                    break;
                case FontProperty.FontIsItalic:
                    currentSelection.ApplyPropertyValue(System.Windows.Documents.TextElement.FontStyleProperty, value);
                    if (currentSelection.IsEmpty)
                    {
                        wholeDocument.ApplyPropertyValue(System.Windows.Documents.TextElement.FontStyleProperty, value);
                    }
                    break;
                case FontProperty.FontAlignment:
                    // Alignment ignores the selection and always covers the whole document.
                    wholeDocument.ApplyPropertyValue(System.Windows.Documents.FlowDocument.TextAlignmentProperty, value);
                    isForwardNeedSelectionText = false;
                    break;
                case FontProperty.Foreground:
                    currentSelection.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, value);
                    if (currentSelection.IsEmpty)
                    {
                        wholeDocument.ApplyPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty, value);
                    }
                    isForwardNeedSelectionText = false;
                    break;
                case FontProperty.Background:
                    currentSelection.ApplyPropertyValue(System.Windows.Documents.TextElement.BackgroundProperty, value);
                    if (currentSelection.IsEmpty)
                    {
                        wholeDocument.ApplyPropertyValue(System.Windows.Documents.TextElement.BackgroundProperty, value);
                    }
                    isForwardNeedSelectionText = false;
                    break;
                default:
                    break;
            }
            return isForwardNeedSelectionText;
        }

        public object GetPropertyValue(FontProperty fontProperty)
        {
            object value = null;
            // Before load, the hidden box's selection is read, so values come from its document.
            TextSelection currentTextSelection = this.IsLoaded ? this.Selection : this._CacheRichTextBox.Selection;
            // For a selection with mixed values, TextSelection.GetPropertyValue returns
            // DependencyProperty.UnsetValue; an unlisted property returns null.
            switch (fontProperty)
            {
                case FontProperty.FontFamily:
                    value = currentTextSelection.GetPropertyValue(System.Windows.Documents.TextElement.FontFamilyProperty);
                    break;
                case FontProperty.FontSize:
                    value = currentTextSelection.GetPropertyValue(System.Windows.Documents.TextElement.FontSizeProperty);
                    break;
                case FontProperty.FontLineSpacing:
                    // Taken from the stored field, not read from the document.
                    value = this.LineSpace;
                    break;
                case FontProperty.FontIsBold:
                    value = currentTextSelection.GetPropertyValue(System.Windows.Documents.TextElement.FontWeightProperty);
                    break;
                case FontProperty.FontIsItalic:
                    value = currentTextSelection.GetPropertyValue(System.Windows.Documents.TextElement.FontStyleProperty);
                    break;
                case FontProperty.FontAlignment:
                    value = currentTextSelection.GetPropertyValue(System.Windows.Documents.FlowDocument.TextAlignmentProperty);
                    break;
                case FontProperty.Foreground:
                    value = currentTextSelection.GetPropertyValue(System.Windows.Documents.TextElement.ForegroundProperty);
                    break;
                case FontProperty.Background:
                    value = currentTextSelection.GetPropertyValue(System.Windows.Documents.TextElement.BackgroundProperty);
                    break;
                default:
                    break;
            }
            return value;
        }

        #region  选择部分文字的处理


        /// <summary>
        /// Converts two line-index and character-offset pairs to positions through the document's
        /// GetTextPointerAtChartOffset and selects between them.
        /// </summary>
        public void SetSelection(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            TextPointer startSelectPoint = this.Document.GetTextPointerAtChartOffset(startLineIndex, charAtStartLine);
            TextPointer endSelectPoint = this.Document.GetTextPointerAtChartOffset(endLineIndex, charAtEndLine);
            this.Selection.Select(startSelectPoint, endSelectPoint);
        }
        public bool AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            // Delegates to the document extension and returns its result as is.
            return this.Document.AddText(startLineIndex, caretPointAtLine, value);
        }

        /// <summary>
        /// Selects the range first because Backspace deletes the current selection.
        /// </summary>
        public void RemovedText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            this.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
            System.Windows.Documents.EditingCommands.Backspace.Execute(null, this);
        }

        #endregion

        #region  重写支持粘贴板粘贴文字

        /// <summary>
        /// Static handler shared by all instances; each instance adds its own binding in the
        /// constructor, so Paste on this control reaches OnPaste.
        /// </summary>
        private static ExecutedRoutedEventHandler ExecutedRoutedEventHandler = new ExecutedRoutedEventHandler(OnPaste);
        private CommandBinding CommandBinding = new CommandBinding(ApplicationCommands.Paste, ExecutedRoutedEventHandler);

        private static void OnPaste(object target, ExecutedRoutedEventArgs args)
        {
            RichTextBox rtb = target as RichTextBox;


            if (rtb != null)
            {
                IDataObject dataObj = null;
                try
                {
                    // Clipboard.GetDataObject can throw ExternalException when the clipboard
                    // cannot be opened, and that case is treated as nothing to paste.
                    dataObj = Clipboard.GetDataObject();
                }
                catch (ExternalException)
                {
                    dataObj = null;
                }

                // Only data with a string form is pasted; other formats such as images are
                // ignored.
                if (dataObj != null && (dataObj.GetData(typeof(string)) != null))
                {
                    rtb.Paste();
                }
            }

        }
        #endregion
        public void UpdateWidth()
        {
            const double thumbWidth = 25;
            // Adds a fixed 25 units to the measured text width, so text 180 wide gives a control
            // 205 wide; padding is zeroed again afterwards.
            this.Width = this.Document.GetFormattedTextWidth() + thumbWidth;
            this.Document.PagePadding = new Thickness(0);
        }

        public void UpdateHeight()
        {
            double realHeight = this.Document.GetFormattedTextHeight();
            // Clamps the measured height between MinHeight and MaxHeight: with 20 and 200, text
            // 250 high gives 200 and text 10 high gives 20.
            this.Height = Math.Min(this.MaxHeight, Math.Max(this.MinHeight, realHeight));
        }
    }
}
