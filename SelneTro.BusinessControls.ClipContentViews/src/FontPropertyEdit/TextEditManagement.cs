/*
 * Manages the items of a text clip on a DiagramCanvas. The items are loaded from the clip's cached
 * HTML file through an HTML-to-XAML converter, can be led by a background item showing a frame
 * from the clip's preview video, and are written back to HTML on save. One FontCanvasItem is
 * tracked as the text target: text edits and font property reads and writes go to it, while resize
 * properties go to the background item. Selection changes rewire event handlers so only the
 * current items raise into the base class, and Reset reloads the items from a fresh HTML copy and
 * restores default background properties.
 */
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.HtmlService;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EditDataModel;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.UICommon.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneTro.BusinessControls.ClipContentViews.FontPropertyEdit
{
    public class TextEditManagement : DiagramEditBase
    {
        /// <summary>
        /// Set only when CreateBackgroundCanvasItem builds a background item; GetBackgroundProperty
        /// and SetBackgroundProperty work on it.
        /// </summary>
        TextVideoHeadCanvasItem elementCanvasItem;

        /// <summary>
        /// Invoked around ResetText; the end action runs even when the reset throws or returns
        /// early.
        /// </summary>
        private Action _ResetBeiginAction;
        private Action _ResetEndAction;

        /// <summary>
        /// Font item that text and font-property calls go to; it can differ from currentCanvasItem
        /// when a non-font item is selected.
        /// </summary>
        private FontCanvasItem selectionItem;
        public FontCanvasItem SelectItem { get { return selectionItem; } }

        private CanvasItem currentCanvasItem;
        AddClipContent _clipContent;

        public TextEditManagement(DiagramCanvas diagramCanvas, TimeLineItemType elementType, ContentBase clipContent, int frame, ILog logger, Func<AspectRatioModel> aspectRatioFunc) : base(diagramCanvas, elementType, clipContent, frame, logger, aspectRatioFunc)
        {
            _clipContent = clipContent as AddClipContent;
        }
        /// <summary>
        /// ChangedCompleted always follows the newly selected item. Text handlers move only when
        /// the choice is a FontCanvasItem. If no font item is tracked yet and a non-font item is
        /// chosen, the first FontCanvasItem in the list is tracked instead. Base selection runs
        /// only on that font path, so selecting a non-font item after a font item is tracked leaves
        /// base state as it was.
        /// </summary>
        protected override void SetSelectedItem(CanvasItem canvasItem)
        {
            if (currentCanvasItem != null)
            {
                currentCanvasItem.ChangedCompleted -= SelectionItem_ChangedCompleted;
            }
            this.currentCanvasItem = canvasItem;
            if (currentCanvasItem != null)
            {
                currentCanvasItem.ChangedCompleted += SelectionItem_ChangedCompleted;
            }
            var selectItem = canvasItem;
            if (selectionItem == null && !(selectItem is FontCanvasItem))
            {
                selectItem = canvasItemList.FirstOrDefault(t => t is FontCanvasItem);
            }
            if (selectItem is FontCanvasItem)
            {
                if (selectionItem != null)
                {
                    selectionItem.SelectionTextChanged -= SelectionItem_SelectionTextChanged;
                    selectionItem.FontItemLayoutChanged -= SelectionItem_FontItemLayoutChanged;
                }
                selectionItem = selectItem as FontCanvasItem;
                if (selectionItem != null)
                {
                    selectionItem.SelectionTextChanged += SelectionItem_SelectionTextChanged;
                    selectionItem.FontItemLayoutChanged += SelectionItem_FontItemLayoutChanged;
                }
                base.SetSelectedItem(canvasItem);
            }
        }



        private void SelectionItem_SelectionTextChanged(object sender, System.EventArgs e)
        {
            RunTextSelectionChanged(sender, e);
        }

        private void SelectionItem_ChangedCompleted(object sender, System.EventArgs e)
        {
            RunChangedCompleted(sender, e);
        }

        private void SelectionItem_FontItemLayoutChanged(object sender, System.EventArgs e)
        {
            RunFontItemLayoutChanged(sender, e);
        }

        /// <summary>
        /// Writes two HTML files for the clip, &lt;ID&gt;.HTML and &lt;ID&gt;_fullscreen.HTML, in
        /// the temp cache; the first is the file GetCanvasItem reads back. It returns true or
        /// throws, including ArgumentNullException for an empty item list.
        /// </summary>
        public bool SaveHtmlDocument()
        {
            if (canvasItemList == null || canvasItemList.Count() == 0)
            {
                throw new ArgumentNullException("CanvasItem Collection is not null or Empty");
            }

            var itemList = canvasItemList.ConverterBy();
            var htmlFile = System.IO.Path.Combine(Common.Utls.PathUtils.TempFilesCachPath, _clipContent.ID + ".HTML");
            var fullScreenHtmlFile = System.IO.Path.Combine(Common.Utls.PathUtils.TempFilesCachPath, _clipContent.ID + "_fullscreen" + ".HTML");

            XamlToHtmlByDocument document = new XamlToHtmlByDocument();
            document.SaveHtml(htmlFile, fullScreenHtmlFile, itemList);
            return true;
        }

        /// <summary>
        /// Calls here and in AddText and RemoveText are ignored when no font item is tracked.
        /// </summary>
        public void SetSelectionText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            this.SelectItem?.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }

        public void AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            this.SelectItem?.AddText(startLineIndex, caretPointAtLine, value);
        }

        public void RemoveText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            this.selectionItem?.RemovedText(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }

        private void ResetBackground()
        {
            var bkpropertyModel = new ResizeEditPropertiesModel();
            SetBackgroundProperty(bkpropertyModel);
        }

        private void ResetText()
        {
            try
            {
                this._ResetBeiginAction?.Invoke();

                if (_clipContent != null)
                {
                    var item = canvasItemList.FirstOrDefault();
                    var diagramCanvas = item.GetParent<DiagramCanvas>();
                    if (diagramCanvas == null)
                        return;
                    try
                    {
                        // The copy runs before GetCanvasItem reads <ID>.HTML. A failed copy is
                        // only logged, and loading goes on with whatever file is there.
                        FileHelper.CopyHtml(_clipContent.RawModel, _clipContent.ID);
                    }
                    catch (Exception ex)
                    {
                        _logger.Log(LogFactory.LogType.Info, "text reset copy html fail.", ex);
                    }

                    var insertItemList = GetCanvasItem(_clipContent);

                    // The index and the selection are taken before the old items are removed, so the
                    // new items go back at the same place in the canvas.
                    var startIndex = diagramCanvas.Children.IndexOf(item);
                    var selected = diagramCanvas.SelectedItem as CanvasItem;
                    // -1 when nothing is selected or the selection is not one of this clip's
                    // items; in the latter case the old selection is selected again below.
                    var selectedOffset = selected != null ? canvasItemList.IndexOf(selected) : -1;

                    foreach (var canvasItem in canvasItemList)
                    {
                        diagramCanvas.Remove(canvasItem);
                    }
                    canvasItemList.Clear();
                    canvasItemList.AddRange(insertItemList);
                    diagramCanvas.InsertRange(startIndex, canvasItemList);
                    // startZIndex is held by the base class; SetZIndex offsets the fresh items
                    // from it.
                    SetZIndex(startZIndex);

                    // The selection goes to the new item at the same position in the list, or to the
                    // last new item when the new list is shorter.
                    CanvasItem lastItem = selected;
                    if (selected == null)
                        lastItem = canvasItemList.FirstOrDefault();
                    else if (selectedOffset >= 0)
                        lastItem = canvasItemList.ElementAtOrDefault(Math.Min(selectedOffset, canvasItemList.Count() - 1));
                    if (lastItem != null)
                    {
                        diagramCanvas.SelectedItem = lastItem;
                        SetSelectionItem(lastItem);
                    }

                    diagramCanvas.UpdateItemLayOut();
                }
            }
            finally
            {
                this._ResetEndAction?.Invoke();
            }
        }

        /// <summary>
        /// Each item's Z-index is raised by startIndex after the base call: an item at 2 with
        /// startIndex 10 ends at 12, and a second call adds the offset again.
        /// </summary>
        public override void SetZIndex(int startIndex)
        {
            base.SetZIndex(startIndex);
            foreach (var item in canvasItemList)
            {
                var lastIndex = System.Windows.Controls.Panel.GetZIndex(item);
                System.Windows.Controls.Panel.SetZIndex(item, lastIndex + startIndex);
            }
        }

        /// <summary>
        /// Requires the cached &lt;ID&gt;.HTML to exist and throws InvalidOperationException
        /// otherwise. Items come from the registered IHtmlToXamlConverter service, and a background
        /// item, when one is built, is placed at index 0.
        /// </summary>
        protected override List<CanvasItem> GetCanvasItem(ContentBase contentBase)
        {
            var htmlFile = System.IO.Path.Combine(Common.Utls.PathUtils.TempFilesCachPath, contentBase.ID + ".HTML");
            if (!File.Exists(htmlFile))
            {
                throw new InvalidOperationException("File is not Exists");
            }
            var converter = Application.Current.GetService<SelneTro.HtmlService.IHtmlToXamlConverter>();
            List<CanvasItem> itemList = converter.Converter(htmlFile).ConverterTo().ToList();
            CreateBackgroundCanvasItem(itemList, contentBase as AddClipContent);
            return itemList;
        }

        /// <summary>
        /// A background item is built only when the clip has both a text type and a preview video
        /// path; otherwise the list is left unchanged and elementCanvasItem keeps its previous
        /// value.
        /// </summary>
        private void CreateBackgroundCanvasItem(List<CanvasItem> items, AddClipContent clipContent)
        {
            var videoPreview = clipContent.RawModel.PreviewPath;

            if (!string.IsNullOrEmpty(clipContent.RawModel.TextType) && !string.IsNullOrEmpty(videoPreview))
            {
                var property = GetProperty(clipContent) as ResizeEditPropertiesModel;
                elementCanvasItem = new TextVideoHeadCanvasItem();
                VideoInfo videoInfo = _ffmpeg.GetVideoInfo(videoPreview);

                // The video's display size and the stored scale, offset, rotation and flips place
                // the item on _diagramCanvas.
                elementCanvasItem.Setlocation(videoInfo.DispWidth, videoInfo.DispHeight, property.Scale_X, property.Scale_Y, property.Transform_X, property.Transform_Y, property.Rotate, property.Flip_H, property.Flip_V, _diagramCanvas);

                var imageFile = GetElementImage(clipContent, videoPreview);

                // If frame extraction produced no file, the item is still added, just without an
                // image.
                if (System.IO.File.Exists(imageFile))
                {
                    elementCanvasItem.SetElement(imageFile);
                }

                elementCanvasItem.SetOpacity(property.Alpha);
                items.Insert(0, elementCanvasItem);
            }
        }

        public override object GetProperty(ContentBase contentBase)
        {
            return ElementHelper.GetProperty(contentBase as AddClipContent);
        }

        /// <summary>
        /// The frame is taken relative to the clip start: frame 150 with BeginTime 100 gives offset
        /// 50 and the file &lt;ID&gt;_50.png. An existing file is reused, so each offset is
        /// extracted at most once.
        /// </summary>
        private string GetElementImage(AddClipContent clipContent, string videoResource)
        {
            var offset = _frame - clipContent.BeginTime;
            var path = System.IO.Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            var filePath = System.IO.Path.Combine(path, $"{clipContent.RawModel.ID}_{offset}.png");

            if (!System.IO.File.Exists(filePath))
            {
                _ffmpeg.FrameToImage(videoResource, offset, filePath, clipContent.RawModel.Width, clipContent.RawModel.Height);
            }
            return filePath;
        }

        /// <summary>
        /// Handlers are detached before each item is disposed, and the reset callbacks are
        /// released.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            if (dispose)
            {
                if (currentCanvasItem != null)
                {
                    currentCanvasItem.ChangedCompleted -= SelectionItem_ChangedCompleted;
                    currentCanvasItem.Dispose();
                    currentCanvasItem = null;
                }
                if (selectionItem != null)
                {
                    selectionItem.SelectionTextChanged -= SelectionItem_SelectionTextChanged;
                    selectionItem.FontItemLayoutChanged -= SelectionItem_FontItemLayoutChanged;
                    selectionItem.Dispose();
                    selectionItem = null;
                }

                this._ResetBeiginAction = null;
                this._ResetEndAction = null;
            }
            base.Dispose(dispose);
        }

        /// <summary>
        /// Returns the default for null or DependencyProperty.UnsetValue; any other value is cast
        /// directly and throws InvalidCastException when its type does not match T.
        /// </summary>
        private T GetProperty<T>(object property, T defaultValue)
        {
            T value = defaultValue;

            if (property != null && property != DependencyProperty.UnsetValue)
            {
                value = (T)property;
            }
            return value;
        }

        /// <summary>
        /// With no tracked font item every read is null, so the model holds only defaults: Arial,
        /// an empty size, NaN spacing, not bold, not italic, left alignment, transparent brushes
        /// and null content.
        /// </summary>
        public TextPropertyModel GetTextProperty()
        {
            TextPropertyModel propertyModel = new TextPropertyModel();
            var tempFontFamily = this.SelectItem?.GetPropertyValue(FontProperty.FontFamily);
            propertyModel.FontFamily = GetProperty<object>(tempFontFamily, "Arial").ToString();
            var tempFontSize = this.SelectItem?.GetPropertyValue(FontProperty.FontSize);
            propertyModel.FontSize = GetProperty<object>(tempFontSize, "").ToString();
            var tempFontLineSpacing = this.SelectItem?.GetPropertyValue(FontProperty.FontLineSpacing);
            propertyModel.FontLineSpacing = GetProperty(tempFontLineSpacing, Double.NaN);
            var tempFontIsBold = this.SelectItem?.GetPropertyValue(FontProperty.FontIsBold);
            // Bold and italic become flags by comparing with FontWeights.Bold and
            // FontStyles.Italic, so weights such as SemiBold count as not bold.
            propertyModel.FontIsBold = GetProperty(tempFontIsBold, FontWeights.Normal) == FontWeights.Bold;
            var tempFontIsItalic = this.SelectItem?.GetPropertyValue(FontProperty.FontIsItalic);
            propertyModel.FontIsItalic = GetProperty(tempFontIsItalic, FontStyles.Normal) == FontStyles.Italic;
            var tempFontAlignment = this.SelectItem?.GetPropertyValue(FontProperty.FontAlignment);
            propertyModel.FontAlignment = GetProperty(tempFontAlignment, TextAlignment.Left);
            var tempForeground = this.SelectItem?.GetPropertyValue(FontProperty.Foreground);
            propertyModel.Foreground = GetProperty(tempForeground, Brushes.Transparent);
            var tempBackground = this.SelectItem?.GetPropertyValue(FontProperty.Background);
            propertyModel.Background = GetProperty(tempBackground, Brushes.Transparent);
            var tempFontContent = this.SelectItem?.TextContent;
            propertyModel.FontContent = tempFontContent;

            return propertyModel;
        }

        /// <summary>
        /// The background item gets resize properties; any other item, including null, gets the
        /// text properties of the tracked font item.
        /// </summary>
        public override object GetProperty(CanvasItem canvasItem = null)
        {
            if (canvasItem is TextVideoHeadCanvasItem)
            {
                return GetBackgroundProperty();
            }
            else
            {
                return GetTextProperty();
            }
        }

        /// <summary>
        /// Rotation is brought into range with one correction each way and then truncated: 370
        /// gives 10, and -30.5 gives 329.5 and then 329.
        /// </summary>
        private ResizeEditPropertiesModel GetBackgroundProperty()
        {
            var angle = 360.0;
            var rotate = elementCanvasItem.Rotate;
            if (rotate > angle)
            {
                rotate -= angle;
            }

            var rotateValue = (int)((rotate < 0 ? angle : 0) + rotate);
            var resizeProperty = new ResizeEditPropertiesModel
            {
                Flip_H = elementCanvasItem.Flip_H,
                Flip_V = elementCanvasItem.Flip_V,
                Scale_X = elementCanvasItem.ScaleX,
                Scale_Y = elementCanvasItem.ScaleY,
                Transform_X = elementCanvasItem.TransformX,
                Transform_Y = elementCanvasItem.TransformY,
                Rotate = rotateValue,
            };
            return resizeProperty;
        }

        /// <summary>
        /// When the clip has no preview video, elementCanvasItem is null, and this call does
        /// nothing.
        /// </summary>
        void SetBackgroundProperty(ResizeEditPropertiesModel resizeProperty)
        {
            if (elementCanvasItem == null)
                return;
            elementCanvasItem.Flip_H = resizeProperty.Flip_H;
            elementCanvasItem.Flip_V = resizeProperty.Flip_V;
            elementCanvasItem.ScaleX = resizeProperty.Scale_X;
            elementCanvasItem.ScaleY = resizeProperty.Scale_Y;
            elementCanvasItem.TransformX = resizeProperty.Transform_X;
            elementCanvasItem.TransformY = resizeProperty.Transform_Y;
            elementCanvasItem.Rotate = resizeProperty.Rotate;
            elementCanvasItem.UpdateLayoutLocation();
            InitProperty(resizeProperty);
        }

        /// <summary>
        /// Reads the current text properties and sends only those that differ. Brushes compare by
        /// reference, so a new brush of the same colour is still sent, and a NaN line spacing never
        /// equals the current value, so it is sent on every call. A ResizeEditPropertiesModel goes
        /// to the background item instead.
        /// </summary>
        public override void SetProperty(object property)
        {
            TextPropertyModel textProperty = property as TextPropertyModel;
            if (textProperty != null)
            {
                var propertyModel = this.GetTextProperty();
                if (textProperty.FontFamily != propertyModel.FontFamily)
                {
                    // A null family is sent as an empty string.
                    var fontFamily = textProperty.FontFamily ?? "";
                    this.SelectItem?.SetPropertyValue(FontProperty.FontFamily, fontFamily);
                }
                if (textProperty.FontSize != propertyModel.FontSize)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontSize, textProperty.FontSize);
                }
                if (textProperty.FontLineSpacing != propertyModel.FontLineSpacing)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontLineSpacing, textProperty.FontLineSpacing);
                }
                if (textProperty.FontIsBold != propertyModel.FontIsBold)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontIsBold, textProperty.FontIsBold ? FontWeights.Bold : FontWeights.Normal);
                }
                if (textProperty.FontIsItalic != propertyModel.FontIsItalic)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontIsItalic, textProperty.FontIsItalic ? FontStyles.Italic : FontStyles.Normal);
                }
                if (textProperty.FontAlignment != propertyModel.FontAlignment)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontAlignment, textProperty.FontAlignment);
                }
                if (textProperty.Foreground != propertyModel.Foreground)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.Foreground, textProperty.Foreground);
                }
                if (textProperty.Background != propertyModel.Background)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.Background, textProperty.Background);
                }
            }
            else
            {
                ResizeEditPropertiesModel resizeEditProperties = property as ResizeEditPropertiesModel;
                if (resizeEditProperties != null)
                {
                    SetBackgroundProperty(resizeEditProperties);
                }
            }
        }

        public bool SaveText()
        {
            return SaveHtmlDocument();
        }

        /// <summary>
        /// Stores the callbacks ResetText invokes; null disables either one.
        /// </summary>
        public void SetResetEvent(Action resetBegin, Action resetEnd)
        {
            _ResetBeiginAction = resetBegin;
            _ResetEndAction = resetEnd;
        }


        /// <summary>
        /// Text is reloaded first, then the background item gets a fresh ResizeEditPropertiesModel
        /// with its default values.
        /// </summary>
        public void Reset()
        {
            ResetText();
            ResetBackground();
        }
    }
}
