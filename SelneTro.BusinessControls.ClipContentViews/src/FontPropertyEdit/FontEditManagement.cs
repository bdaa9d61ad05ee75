/*
 * Tracks the one font canvas item being edited and lets callers read and change its font
 * properties through it, with each property falling back to a fixed default when nothing is
 * selected. SetSelectionItem and SetSvgSelectionItem move event subscriptions so that the
 * manager's own events relay those of the current items, passing the item itself as sender.
 * LoadHtmlDocument and SaveHtmlDocument share editFlage and fileID. Loading records the document
 * id, and a later load first saves the current canvas under the previous id before it converts the
 * new HTML file into canvas items.
 */
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.EditDataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    /// <summary>
    /// 字体编辑管理类
    /// 所有字体编辑的方法都通过该类
    /// </summary>
    public class FontEditManagement
    {
        #region Constructor
        public FontEditManagement(ILog in_logger)
        {
            this.m_logger = in_logger;
        }
        #endregion Constructor

        #region Events
        /// <summary>
        /// 选中项内容发生变化时触发
        /// </summary>
        public event System.EventHandler SelectionItemChanged;

        /// <summary>
        /// 选中文本内容发生变化时触发
        /// </summary>
        public event System.EventHandler TextSelectionChanged;
        /// <summary>
        /// Relayed from the selected font item's FontItemLayoutChanged, with that item as sender.
        /// </summary>
        public event System.EventHandler FontItemLayoutChanged;
        /// <summary>
        /// Relayed from ChangedCompleted of both the selected font item and the selected SVG item,
        /// so handlers must use sender to tell them apart.
        /// </summary>
        public event System.EventHandler ChangedCompleted;
        #endregion Events

        #region Private Members
        /// <summary>
        /// Becomes true on the first LoadHtmlDocument. While it is true, the next non-reset load
        /// saves the current canvas before switching documents; SetEditing can clear it to skip
        /// that save.
        /// </summary>
        private bool editFlage = false;
        /// <summary>
        /// Null until SetSelectionItem is first called; every font property below reads and writes
        /// through it.
        /// </summary>
        private FontCanvasItem selectionItem = null;
        /// <summary>
        /// Only its ChangedCompleted event is relayed; it takes no part in the font properties.
        /// </summary>
        private CanvasItem svgSelectionItem = null;
        private ILog m_logger;
        /// <summary>
        /// Empty until the first load. It names the cache files written by SaveHtmlDocument, so it
        /// must be set before saving.
        /// </summary>
        private string fileID = string.Empty;
        #endregion

        #region Public Properties
        /// <summary>
        /// 选中的文本编辑项
        /// </summary>
        public FontCanvasItem SelectItem { get { return selectionItem; } }

        /// <summary>
        /// 字体
        /// </summary>
        public string FontFamily
        {
            get
            {
                // Yields null when nothing is selected; otherwise the stored value is turned into
                // text with ToString.
                return this.SelectItem?.GetPropertyValue(FontProperty.FontFamily).ToString();
            }
            set
            {
                this.SelectItem?.SetPropertyValue(FontProperty.FontFamily, value);
            }
        }

        /// <summary>
        /// 字号
        /// </summary>
        public string FontSize
        {
            get
            {
                return this.SelectItem?.GetPropertyValue(FontProperty.FontSize).ToString();
            }
            set
            {
                this.SelectItem?.SetPropertyValue(FontProperty.FontSize, value);
            }
        }

        /// <summary>
        /// 行间距
        /// </summary>
        public double FontLineSpacing
        {
            get
            {
                if (this.SelectItem != null)
                {
                    // Unboxing cast: the item must hold a boxed double here, or the cast throws
                    // InvalidCastException.
                    return (double)this.SelectItem.GetPropertyValue(FontProperty.FontLineSpacing);
                }
                // NaN marks the no-selection case, so callers can tell it apart from any real
                // spacing.
                return double.NaN;
            }
            set
            {
                this.SelectItem?.SetPropertyValue(FontProperty.FontLineSpacing, value);
            }
        }

        /// <summary>
        /// 是否粗体
        /// </summary>
        public bool FontIsBold
        {
            get
            {
                // With no selection the fallback FontWeights.Normal makes this false. Any weight
                // other than Bold, for example SemiBold, also reads as false.
                return (System.Windows.FontWeight)(this.SelectItem?.GetPropertyValue(FontProperty.FontIsBold) ?? FontWeights.Normal) == FontWeights.Bold;
            }
            set
            {
                // Stored as a FontWeight, not a bool, so the getter above can compare it with
                // FontWeights.Bold.
                this.SelectItem?.SetPropertyValue(FontProperty.FontIsBold, value ? FontWeights.Bold : FontWeights.Normal);
            }
        }

        /// <summary>
        /// 是否斜体
        /// </summary>
        public bool FontIsItalic
        {
            get
            {
                // Same pattern as FontIsBold: no selection, or any style that is not Italic such
                // as Oblique, reads as false.
                return (System.Windows.FontStyle)(this.SelectItem?.GetPropertyValue(FontProperty.FontIsItalic) ?? FontStyles.Normal) == FontStyles.Italic;
            }
            set
            {
                this.SelectItem?.SetPropertyValue(FontProperty.FontIsItalic, value ? FontStyles.Italic : FontStyles.Normal);
            }
        }

        /// <summary>
        /// 横向对齐
        /// </summary>
        public TextAlignment FontAlignment
        {
            get
            {
                if (this.SelectItem != null)
                {
                    return (TextAlignment)this.SelectItem.GetPropertyValue(FontProperty.FontAlignment);
                }
                // Left is returned when nothing is selected.
                return TextAlignment.Left;
            }
            set
            {
                this.SelectItem?.SetPropertyValue(FontProperty.FontAlignment, value);
            }
        }

        /// <summary>
        /// 字体颜色
        /// </summary>
        public Brush Foreground
        {
            get
            {
                if (this.SelectItem != null)
                {
                    // The as cast gives null rather than throwing when the stored value is not a
                    // Brush.
                    return this.SelectItem.GetPropertyValue(FontProperty.Foreground) as Brush;
                }
                // A new transparent brush is created on every call while nothing is selected.
                return new SolidColorBrush(Colors.Transparent);
            }
            set
            {
                this.SelectItem?.SetPropertyValue(FontProperty.Foreground, value);
            }
        }

        /// <summary>
        /// 高亮颜色
        /// </summary>
        public Brush Background
        {
            get
            {
                if (this.SelectItem != null)
                {
                    return this.SelectItem.GetPropertyValue(FontProperty.Background) as Brush;
                }
                return new SolidColorBrush(Colors.Transparent);
            }
            set
            {
                SelectItem?.SetPropertyValue(FontProperty.Background, value);
            }
        }

        /// <summary>
        /// 选中源文件编辑项内容
        /// </summary>
        public string FontContent
        {
            get { return this.SelectItem?.TextContent; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// 当编辑区域发生变化之后
        /// </summary>
        /// <param name="fontCanvasItem">当前可用的编辑项</param> 
        public void SetSelectionItem(FontCanvasItem fontCanvasItem)
        {
            // Selecting a font item drops any SVG selection, so only one kind of item relays
            // ChangedCompleted at a time.
            if (this.svgSelectionItem != null)
            {
                this.svgSelectionItem.ChangedCompleted -= SelectionItem_ChangedCompleted;
            }

            this.svgSelectionItem = null;


            // Unhooking the previous item first stops its events from still being relayed. If the
            // same item is passed again, the -= and += pair leaves exactly one subscription per
            // event.
            if (this.selectionItem != null)
            {
                this.selectionItem.SelectionTextChanged -= this.SelectionItem_SelectionTextChanged;
                this.selectionItem.ChangedCompleted -= this.SelectionItem_ChangedCompleted;
                this.selectionItem.FontItemLayoutChanged -= this.SelectionItem_FontItemLayoutChanged;
            }

            this.selectionItem = fontCanvasItem;
            // fontCanvasItem must not be null, because this line dereferences it.
            this.selectionItem.SelectionTextChanged += this.SelectionItem_SelectionTextChanged;
            this.selectionItem.ChangedCompleted += this.SelectionItem_ChangedCompleted;
            this.selectionItem.FontItemLayoutChanged += this.SelectionItem_FontItemLayoutChanged;
            fontCanvasItem.Focus();

            // Raised after the handlers are attached and focus is set, so listeners can read the
            // new item's properties at once.
            if (this.SelectionItemChanged != null)
            {
                SelectionItemChanged(this, new EventArgs());
            }
        }

        internal void SetSvgSelectionItem(CanvasItem canvasItem)
        {
            // Unlike SetSelectionItem, this leaves the font item and its subscriptions in place,
            // so SelectItem still returns the last font item. Passing null only clears the SVG
            // selection.
            if (this.svgSelectionItem != null)
            {
                this.svgSelectionItem.ChangedCompleted -= SelectionItem_ChangedCompleted;
            }

            this.svgSelectionItem = canvasItem;
            if (canvasItem != null)
            {
                this.svgSelectionItem.ChangedCompleted += SelectionItem_ChangedCompleted;
                canvasItem.Focus();
            }
        }

        private void SelectionItem_RotateComplete(object sender, RotateCompletedEventArgs e)
        {
            if (this.FontItemLayoutChanged != null)
            {
                this.FontItemLayoutChanged(sender, e);
            }
        }

        private void SelectionItem_FontItemLayoutChanged(object sender, System.EventArgs e)
        {
            if (this.FontItemLayoutChanged != null)
            {
                FontItemLayoutChanged(sender, e);
            }
        }

        /// <summary>
        /// Both the font item and the SVG item feed this handler, and the original sender is passed
        /// on.
        /// </summary>
        private void SelectionItem_ChangedCompleted(object sender, System.EventArgs e)
        {
            if (this.ChangedCompleted != null)
            {
                ChangedCompleted(sender, e);
            }
        }

        private void SelectionItem_SelectionTextChanged(object sender, System.EventArgs e)
        {
            if (this.TextSelectionChanged != null)
            {
                TextSelectionChanged(sender, e);
            }
        }

        /// <summary>
        /// 加载Html文档,转为XAML
        /// </summary>
        /// <param name="htmlDocumentPath">html文件路径</param>
        public IEnumerable<CanvasItem> LoadHtmlDocument(string htmlDocumentPath, string fileID, IEnumerable<CanvasItem> currentItems, bool isReset = false)
        {
            // The existence check runs before any state change, so a missing file leaves fileID
            // and editFlage untouched.
            if (!File.Exists(htmlDocumentPath))
            {
                throw new InvalidOperationException("File is not Exists");
            }

            // The save must come before fileID is overwritten, because SaveHtmlDocument names its
            // files from fileID. With an empty currentItems the save throws, and the load stops
            // with the old document still current.
            if (this.editFlage && !isReset)
            {
                this.SaveHtmlDocument(currentItems, Path.Combine(PathUtils.TempFilesCachPath, this.fileID + ".HTML"));
            }
            this.fileID = fileID;
            this.editFlage = true;

            // The converter is resolved from the application's service container on each call, and
            // its result becomes the new canvas content.
            return Application.Current.GetService<IHtmlToXamlConverter>().Converter(htmlDocumentPath).ConverterTo();
        }

        public bool GetEditing()
        {
            return editFlage;
        }

        /// <summary>
        /// Setting false makes the next LoadHtmlDocument skip saving the current canvas.
        /// </summary>
        public void SetEditing(bool falg)
        {
            editFlage = falg;
        }

        /// <summary>
        ///保存Html文档
        /// </summary>
        /// <param name="items">要保存的画布项</param>
        /// <param name="htmlDocumentPath">html文件保存路径</param>
        public bool SaveHtmlDocument(IEnumerable<CanvasItem> items, string htmlDocumentPath)
        {
            // Count() enumerates the whole sequence once to test for emptiness; null and empty
            // both throw ArgumentNullException.
            if (items == null || items.Count() == 0)
            {
                throw new ArgumentNullException("CanvasItem Collection is not null or Empty");
            }

            //画布内容转DOM
            IEnumerable<EditItemBase> list = items.ConverterBy();

            //DOM转Xml保存
            string filePath = Path.Combine(PathUtils.TempFilesCachPath, fileID + ".HTML");
            // Two files are written in the temp cache folder, both named from the stored fileID:
            // with fileID "a1" they are a1.HTML and a1_fullscreen.HTML.
            string fullpath = Path.Combine(PathUtils.TempFilesCachPath, fileID + "_fullscreen.HTML");

            //DOM转html，页面视图
            new XamlToHtmlByDocument().SaveHtml(filePath, fullpath, list);
            // Failures surface as exceptions, so a normal return is always true.
            return true;
        }

        /// <summary>
        /// set text selection
        /// </summary>
        /// <param name="startLineIndex">selection start in document lines</param>
        /// <param name="charAtStartLine">selection start char at start line</param>
        /// <param name="endLineIndex">selection end in document lines</param>
        /// <param name="charAtEndLine">selction end char at start line</param>
        public void SetSelectionText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            // Like the other text methods, this does nothing while no font item is selected.
            this.SelectItem?.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }

        /// <summary>
        /// add text,must set selection
        /// </summary>
        /// <param name="startLineIndex">selection start in document lines</param>
        /// <param name="caretPointAtLine"></param>
        /// <param name="value"></param>
        public void AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            // Line and caret indexes are passed to the selected item unchanged.
            this.SelectItem?.AddText(startLineIndex, caretPointAtLine, value);
        }

        /// <summary>
        /// 移除文本
        /// </summary>
        public void RemoveText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            // Reads the field directly, which holds the same object SelectItem returns.
            this.selectionItem?.RemovedText(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }
        #endregion
    }
}
