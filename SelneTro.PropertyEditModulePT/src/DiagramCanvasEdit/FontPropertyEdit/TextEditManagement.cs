/*
 * Edits one text clip on the diagram canvas. It rebuilds the clip's font items, plus an optional
 * video-frame background item, from the clip's cached HTML file, tracks which font item is
 * selected, and routes font, text and resize edits to it. Edits flow from SetProperty, AddText and
 * RemoveText into the selected FontCanvasItem. SaveHtmlDocument writes the canvas items back to
 * the cached normal and full-screen HTML files that GetProperty later reads. Reset restores the
 * clip's raw HTML, swaps the rebuilt items into the canvas at the old position, then resets the
 * background transform. A messenger subscription, made in the constructor and removed in Dispose,
 * applies bubble selections aimed at this clip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EditDataModel;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit;
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.HtmlService;
using SelneTro.DependencyInjection;
using SelneTro.UICommon.Helper;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using SelneTro.FFmpeg;
using SelneTro.FFmpeg.FFmpeg;
using SelneTro.FFmpeg.Models.Response;
using SelneTro.FFmpeg.FFmpeg.Parameter;
using MVVMLight.Messaging;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit.FontPropertyEdit
{
    /// <summary>
    /// 字体属性编辑模块
    /// </summary>
    class TextEditManagement : DiagramEditBase
    {
        /// <summary>
        /// Background item that shows a video frame; it is only created when the raw model has both
        /// a TextType and a PreviewPath, and otherwise stays null.
        /// </summary>
        private TextVideoHeadCanvasItem elementCanvasItem;
        /// <summary>
        /// Target of bubble images in SetBackground; it is set only for raw models with Category
        /// "Default" and DisplayName "Default Text".
        /// </summary>
        private FontCanvasItem stickerCanvasItem;
        /// <summary>
        /// Callbacks stored by SetResetEvent; ResetText runs the first before its work and the
        /// second afterwards, even when the work fails or returns early.
        /// </summary>
        private Action _ResetBeiginAction;
        private Action _ResetEndAction;
        /// <summary>
        /// Font item that text, selection and property edits act on; its SelectionTextChanged and
        /// FontItemLayoutChanged handlers stay attached only while it is the selection.
        /// </summary>
        private FontCanvasItem selectionItem;
        /// <summary>
        /// Last item passed to SetSelectedItem, of any type; it holds the ChangedCompleted
        /// subscription.
        /// </summary>
        private CanvasItem currentCanvasItem;
        /// <summary>
        /// Resize values read when the background item was built.
        /// </summary>
        private ResizeEditPropertiesModel _orginResizeEditPropertiesModel;
        /// <summary>
        /// Bubble last applied; DoTextBubbleSelectedAction compares against it to skip repeated
        /// selections.
        /// </summary>
        private MaterialModel _currentBubbleModel = null;
        private AddClipContent _clipContent;

        public FontCanvasItem SelectItem => selectionItem;
        public ResizeEditPropertiesModel OrginResizeEditPropertiesModel => _orginResizeEditPropertiesModel;

        public TextEditManagement(DiagramCanvas diagramCanvas, TimeLineItemType elementType, ContentBase clipContent, int frame, ILog logger) :
            base(diagramCanvas, elementType, clipContent, frame, logger)
        {
            // The cast and the BubbleMaterial read assume the content is an AddClipContent; its
            // bubble becomes the starting point for duplicate detection.
            this._clipContent = clipContent as AddClipContent;
            this._currentBubbleModel = _clipContent.BubbleMaterial;
            AddTextBubbleSelectedMessage();
        }

        /// <summary>
        /// ChangedCompleted follows every selected item, but the font handlers and base selection
        /// only change when a FontCanvasItem results. If nothing is selected yet and a non-font
        /// item arrives, the first FontCanvasItem in the list is taken instead. Once a font item is
        /// selected, choosing a non-font item leaves it and the base selection unchanged.
        /// </summary>
        protected override void SetSelectedItem(CanvasItem canvasItem)
        {
            // Unhooking first stops the previous item from forwarding changes, and keeps a
            // reselected item from being subscribed twice.
            if (currentCanvasItem != null)
            {
                currentCanvasItem.ChangedCompleted -= SelectionItem_ChangedCompleted;//取消上次事件监听
            }
            currentCanvasItem = canvasItem;
            if (currentCanvasItem != null)
            {
                currentCanvasItem.ChangedCompleted += SelectionItem_ChangedCompleted;
            }
            var item = canvasItem;
            if (selectionItem == null && !(item is FontCanvasItem))
            {
                item = canvasItemList.FirstOrDefault(t => t is FontCanvasItem);
            }
            if (item is FontCanvasItem)
            {
                // Detach from the old font item before replacing it, so its text and layout events
                // stop reaching this manager.
                if (selectionItem != null)
                {
                    selectionItem.SelectionTextChanged -= SelectionItem_SelectionTextChanged;
                    selectionItem.FontItemLayoutChanged -= SelectionItem_FontItemLayoutChanged;
                }
                selectionItem = item as FontCanvasItem;
                if (selectionItem != null)
                {
                    selectionItem.SelectionTextChanged += SelectionItem_SelectionTextChanged;
                    selectionItem.FontItemLayoutChanged += SelectionItem_FontItemLayoutChanged;
                }
                // The base receives the original argument, not the fallback font item.
                base.SetSelectedItem(canvasItem);
            }
        }

        /// <summary>
        /// These three handlers forward the selected items' events to the base class Run methods.
        /// </summary>
        private void SelectionItem_SelectionTextChanged(object sender, EventArgs e)
        {
            RunTextSelectionChanged(sender, e);
        }

        private void SelectionItem_ChangedCompleted(object sender, EventArgs e)
        {
            RunChangedCompleted(sender, e);
        }

        private void SelectionItem_FontItemLayoutChanged(object sender, EventArgs e)
        {
            RunFontItemLayoutChanged(sender, e);
        }

        /// <summary>
        /// 保存文本
        /// </summary>
        public bool SaveHtmlDocument()
        {
            // The check throws rather than writing HTML from an empty collection.
            if (canvasItemList == null || canvasItemList.Count() == 0)
            {
                throw new ArgumentNullException("CanvasItem Collection is not null or Empty");
            }
            var editItem = canvasItemList.ConverterBy();
            // Both files are named from the clip ID; GetProperty and GetCanvasItem read the same
            // paths.
            string path = Path.Combine(PathUtils.TempFilesCachPath, this._clipContent.ID + ".HTML");
            string fullScreenPath = Path.Combine(PathUtils.TempFilesCachPath, this._clipContent.ID + "_fullscreen.HTML");
            XamlToHtmlByDocument xamlToHtmlByDocuments = new XamlToHtmlByDocument();
            xamlToHtmlByDocuments.SaveHtml(path, fullScreenPath, editItem);
            // Failures surface as exceptions, so the result is true whenever the method finishes.
            return true;
        }

        public void SetSelectionText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            // Selection, insertion and removal are silently ignored when no font item is selected.
            SelectItem?.SetSelection(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }

        /// <summary>
        /// 添加文本
        /// </summary>
        /// <param name="startLineIndex"></param>
        /// <param name="caretPointAtLine"></param>
        /// <param name="value"></param>
        public void AddText(int startLineIndex, int caretPointAtLine, string value)
        {
            SelectItem?.AddText(startLineIndex, caretPointAtLine, value);
        }

        /// <summary>
        /// 删除文本
        /// </summary>
        public void RemoveText(int startLineIndex, int charAtStartLine, int endLineIndex, int charAtEndLine)
        {
            selectionItem?.RemovedText(startLineIndex, charAtStartLine, endLineIndex, charAtEndLine);
        }

        /// <summary>
        /// 重置背景调节
        /// </summary>
        private void ResetBackground()
        {
            // A freshly constructed model carries its default flip, scale, offset and rotation,
            // which SetBackgroundProperty applies to the background item.
            var resizeProperty = new ResizeEditPropertiesModel();
            this.SetBackgroundProperty(resizeProperty);
        }

        /// <summary>
        /// 只重置文本
        /// </summary>
        private void ResetText()
        {
            // The try/finally pairs the begin and end callbacks, so the end callback also fires
            // after the early return or an exception.
            try
            {
                _ResetBeiginAction?.Invoke();
                if (_clipContent != null)
                {
                    // The first item locates the canvas; if it is not inside a DiagramCanvas the
                    // reset stops and nothing is changed.
                    CanvasItem e = canvasItemList.FirstOrDefault();
                    DiagramCanvas diagramCanvas = VisualHelper.GetParent<DiagramCanvas>(e);
                    if (diagramCanvas == null)
                    {
                        return;
                    }
                    try
                    {
                        //将修改的clip还原
                        FileHelper.CopyHtml(_clipContent.RawModel, _clipContent.ID);
                    }
                    catch (Exception ex)
                    {
                        // A failed copy is only logged, and the rebuild continues from whatever
                        // HTML the cache holds.
                        _logger.Log(SelneTro.LogFactory.LogType.ERROR, "text reset copy html fail.", ex);
                    }
                    // 将 _clip 对应的 CanvasItem 提取出来，封装成 List<CanvasItem>
                    List<CanvasItem> canvasItems = GetCanvasItem(_clipContent);
                    //查找被修改的Textclip的位置（ps:查找出来 去插入canvasItems 保证被修改的文本左右层级不变）
                    int trackIndex = diagramCanvas.Children.IndexOf(e);
                    // 将 diagramCanvas 中对应 e 的文本的所有 CanvasItem 删除
                    foreach (CanvasItem item in canvasItemList)
                    {
                        diagramCanvas.Remove(item);
                    }
                    // 将 e 对应的相关 CanvasItems 更新为上面提取到的 CanvasItem
                    this.canvasItemList.Clear();
                    this.canvasItemList.AddRange(canvasItems);
                    //将修改的文本canvasItem 重新插入到删除的位置（保证文本左右层级不变）
                    diagramCanvas.InsertRange(trackIndex, canvasItemList);
                    //重置层级关系
                    var trackId = SelneTro.Models.Ext.ObjectExt.GetTrackID(_clipContent.TrackID);
                    // Z order starts at ten times the track number, so track 3 starts at 30.
                    SetZIndex(trackId * 10);
                    //重置选择状态
                    var item = canvasItemList.FirstOrDefault(t => t is FontCanvasItem);
                    if (item != null)
                    {
                        // The first rebuilt font item becomes the selection, so later edits target
                        // the new instance rather than a removed one.
                        diagramCanvas.SelectedItem = item;
                        SetSelectionItem(item, true);
                    }
                    diagramCanvas.UpdateItemLayOut();
                }
            }
            finally
            {
                _ResetEndAction?.Invoke();
            }
        }

        public override void SetZIndex(int startIndex)
        {
            base.SetZIndex(startIndex);
        }

        /// <summary>
        /// Text items come first and the background item, when created, is appended last. A missing
        /// HTML file throws InvalidOperationException.
        /// </summary>
        protected override List<CanvasItem> GetCanvasItem(SelneTro.Models.JsonModels.ContentBase contentBase)
        {
            string path = Path.Combine(PathUtils.TempFilesCachPath, contentBase.ID + ".HTML");
            if (!System.IO.File.Exists(path))
            {
                throw new InvalidOperationException("File is not Exists");
            }
            // The converter is resolved from the application's service container on each call.
            IHtmlToXamlConverter converter = Application.Current.GetService<IHtmlToXamlConverter>();
            var editItemList = converter.Converter(path);
            // 将 HTML 转换得到的 EditItems 转成 CanvasItem
            var items = this.CreateTextCanvasItem(contentBase as AddClipContent, editItemList);
            // 生成背景
            this.CreateBackgroundCanvasItem(items, contentBase as AddClipContent);
            return items;
        }

        /// <summary>
        /// 创建文本Items
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="editItemList"></param>
        /// <returns></returns>
        private List<CanvasItem> CreateTextCanvasItem(AddClipContent clipContent, IEnumerable<EditItemBase> editItemList)
        {
            // Edit items whose conversion returns null are dropped; every kept item is stamped
            // with the clip ID.
            List<CanvasItem> items = new List<CanvasItem>();
            foreach (var editItem in editItemList)
            {
                var canvasItem = editItem.ConvertToCanvas();
                if (canvasItem != null)
                {
                    canvasItem.ClipId = clipContent.ID;
                    FontCanvasItem fontCanvasItem = canvasItem as FontCanvasItem;
                    if (fontCanvasItem != null)
                    {
                        SetFontCanvasItemProperty(clipContent, fontCanvasItem, editItem as TextModel);
                        // Only default text clips register a sticker item, so for other clips the
                        // bubble image in SetBackground has no target.
                        if (clipContent.RawModel.Category == "Default"
                            && clipContent.RawModel.DisplayName == "Default Text")
                        {
                            stickerCanvasItem = fontCanvasItem;
                        }
                    }
                    items.Add(canvasItem);
                }
            }
            return items;
        }

        /// <summary>
        /// 设置字体Item的属性
        /// </summary>
        /// <param name="fontCanvasItem"></param>
        /// <param name="textModel"></param>
        private void SetFontCanvasItemProperty(AddClipContent clipContent, FontCanvasItem fontCanvasItem, TextModel textModel)
        {
            // Bubble clips are placed from the bubble and the clip's resize values. Other clips
            // use the text model's own size, position and rotation.
            var resizeProperty = ElementHelper.GetProperty(clipContent);
            if (clipContent.BubbleMaterial != null)
            {
                fontCanvasItem.SetBubbleLocation(clipContent.BubbleMaterial, resizeProperty, textModel);
            }
            else
            {
                fontCanvasItem.SetOnlyHtmlLocation(textModel.Width, textModel.Height, textModel.Top, textModel.Left, textModel.Rotate);
            }
            fontCanvasItem.SetLineHeight(textModel.LineHeight);
            fontCanvasItem.SetFontFamilyAndFontSize(textModel.FontFamily, textModel.FontSize);
            fontCanvasItem.SetInitialStyle(textModel.InitialStyle);
            fontCanvasItem.SetTextScale(textModel.ScaleX, textModel.ScaleY);
            fontCanvasItem.LoadXaml(textModel.SectionContent);
        }

        /// <summary>
        /// A bubble clip only updates the sticker item's bubble image and stops there. Otherwise a
        /// frame image is shown only for clips that have both a preview video and a TextType.
        /// </summary>
        public override void SetBackground(string img)
        {
            AddClipContent clipContent = CurrentTimeLineItem as AddClipContent;
            if (clipContent.BubbleMaterial != null)
            {
                stickerCanvasItem?.SetBubbleImage(img);
                return;
            }
            //如果是时间元素 设置背景为当前视频的第一帧元素图片
            string videoResource = this.CurrentTimeLineItem?.RawModel.PreviewPath;
            if (!string.IsNullOrEmpty(videoResource)
                && !string.IsNullOrEmpty(clipContent.RawModel.TextType))
            {
                string elementImage = GetElementImage(clipContent, videoResource);
                // The image is only applied when the file exists after the extraction step.
                if (System.IO.File.Exists(elementImage))
                {
                    elementCanvasItem.SetElement(elementImage);
                }
            }
        }

        /// <summary>
        /// 创建背景元素
        /// </summary>
        private void CreateBackgroundCanvasItem(List<CanvasItem> items, AddClipContent clipContent)
        {
            var previewPath = clipContent.RawModel.PreviewPath;
            //只有当clip中包含 text的视频元素 才会使用截图(目前时间素材是基于Text的)
            if (!string.IsNullOrEmpty(clipContent.RawModel.TextType)
                && !string.IsNullOrEmpty(previewPath))
            {
                // The background starts at the video's display size and is then scaled, moved,
                // rotated and flipped by the clip's resize values, which are kept as the original
                // values.
                var resizeProperty = GetResizeProperty(clipContent);
                elementCanvasItem = new TextVideoHeadCanvasItem();
                var videoInfo = _ffmpeg.GetVideoInfo(previewPath);
                elementCanvasItem.Setlocation(videoInfo.DispWidth, videoInfo.DispHeight, resizeProperty.Scale_X, resizeProperty.Scale_Y, resizeProperty.Transform_X, resizeProperty.Transform_Y, resizeProperty.Rotate, resizeProperty.Flip_H, resizeProperty.Flip_V, _diagramCanvas);
                elementCanvasItem.SetOpacity(resizeProperty.Alpha);
                _orginResizeEditPropertiesModel = resizeProperty;
                items.Add(elementCanvasItem);
            }
        }

        public ResizeEditPropertiesModel GetResizeProperty(AddClipContent contentBase)
        {
            return ElementHelper.GetProperty(contentBase);
        }

        /// <summary>
        /// Packs both cached HTML strings with the clip's resize values into one model.
        /// </summary>
        public override object GetProperty(ContentBase contentBase)
        {

            string clipId = contentBase.ID;
            string path = Path.Combine(PathUtils.TempFilesCachPath, clipId + ".HTML");
            string fullScreenPath = Path.Combine(PathUtils.TempFilesCachPath, clipId + "_fullscreen.HTML");
            string htmlStr = string.Empty;
            string previewHtmlStr = string.Empty;
            // A missing HTML file yields an empty string instead of an error.
            if (System.IO.File.Exists(path))
            {
                htmlStr = System.IO.File.ReadAllText(path);
            }
            if (System.IO.File.Exists(fullScreenPath))
            {
                previewHtmlStr = System.IO.File.ReadAllText(fullScreenPath);
            }
            FontCanvasItem fontCanvasItem = (FontCanvasItem)this.CanvasItems.FirstOrDefault(t => t is FontCanvasItem);
            TextEditPropertiesModel model = new TextEditPropertiesModel(htmlStr, previewHtmlStr);
            model.ResizeModel = GetResizeProperty(contentBase as AddClipContent);
            // When a font item exists, its live scale, offset and rotation override the stored
            // resize values, so the model reflects edits made on the canvas.
            if (fontCanvasItem != null)
            {
                //记录对应属性 应用主题时 应用这些值
                model.BubbleMaterial = fontCanvasItem.BubbleMaterial;
                var tmp = fontCanvasItem.GetBubbleScale();
                model.ResizeModel.Scale_X = tmp.X;
                model.ResizeModel.Scale_Y = tmp.Y;
                model.ResizeModel.Transform_X = fontCanvasItem.Transform_X;
                model.ResizeModel.Transform_Y = fontCanvasItem.Transform_Y;
                model.ResizeModel.Rotate = fontCanvasItem.Rotate;
            }
            return model;
        }

        /// <summary>
        /// Frames are cached as PNG files named by raw model ID and source frame. An existing file
        /// is reused without extracting again.
        /// </summary>
        private string GetElementImage(AddClipContent clipContent, string videoResource)
        {
            // 时间元素只有视频 通过视频开始时间 计算出对应的帧数截取；
            var position = GetVideoPosition(_frame, clipContent);
            string timeLineCachePath = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            // The cache folder is created on first use.
            if (!Directory.Exists(timeLineCachePath))
            {
                System.IO.Directory.CreateDirectory(timeLineCachePath);
            }

            // For example, raw model ID m1 at source frame 140 gives m1_140.png.
            string image = Path.Combine(timeLineCachePath, $"{clipContent.RawModel.ID}_{position}.png");
            if (!System.IO.File.Exists(image))
            {
                _ffmpeg.FrameToImage(videoResource, position, image, clipContent.RawModel.Width, clipContent.RawModel.Height);
            }
            return image;
        }

        /// <summary>
        /// 根据视频相对高度 Clip相对帧数 计算出视频对应帧数
        /// </summary>
        /// <param name="position"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private int GetVideoPosition(int position, AddClipContent content)
        {
            // Maps a timeline frame to a frame of the source video. Example: frame 150, BeginTime
            // 100 and In "20" give 70. With a raw duration of 300 frames and a clip Duration of
            // 150 the ratio is 2, so the result is 140.
            try
            {
                var workPosition = content.BeginTime;
                position = position - workPosition + int.Parse(content.In);
                var videoBitRate = FrameUtil.ConvertToFrame(content.RawModel.Duration) * 1d / content.Duration;
                position = (int)(position * videoBitRate);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the position computed so far is returned,
                // which can still be the unmapped timeline frame.
                _logger.Log(SelneTro.LogFactory.LogType.FATAL, ex.Message, ex);
            }
            return position;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="dispose"></param>
        protected override void Dispose(bool dispose)
        {
            // The messenger registration is removed on every call, whatever the flag.
            RemoveTextBubbleSelectedMessage();
            if (dispose)
            {
                // Detaching before Dispose stops the released items from calling back into this
                // manager.
                if (currentCanvasItem != null)
                {
                    currentCanvasItem.ChangedCompleted -= SelectionItem_ChangedCompleted;//取消上次事件监听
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
                _ResetBeiginAction = null;
                _ResetEndAction = null;
            }
            base.Dispose(dispose);
        }

        /// <summary>
        /// Null and DependencyProperty.UnsetValue both fall back to the default; any other value is
        /// cast to T.
        /// </summary>
        private T GetProperty<T>(object property, T defaultValue)
        {
            var rtnProperty = defaultValue;
            if (property != null && property != DependencyProperty.UnsetValue)
            {
                rtnProperty = (T)property;
            }
            return rtnProperty;
        }

        /// <summary>
        /// With no font item selected every read is null, so the model holds only defaults: Arial,
        /// an empty size, NaN spacing, not bold or italic, left alignment, transparent brushes and
        /// null content.
        /// </summary>
        public TextPropertyModel GetTextProperty()
        {
            TextPropertyModel model = new TextPropertyModel();
            object fontFamilyValue = this.SelectItem?.GetPropertyValue(FontProperty.FontFamily);
            model.FontFamily = GetProperty<object>(fontFamilyValue, "Arial").ToString();
            object fontSizeValue = this.SelectItem?.GetPropertyValue(FontProperty.FontSize);
            model.FontSize = GetProperty<object>(fontSizeValue, "").ToString();
            object lineSpacingValue = this.SelectItem?.GetPropertyValue(FontProperty.FontLineSpacing);
            model.FontLineSpacing = GetProperty(lineSpacingValue, double.NaN);
            object fontIsBoldValue = this.SelectItem?.GetPropertyValue(FontProperty.FontIsBold);
            // Only a weight equal to FontWeights.Bold counts as bold, so any other weight reads as
            // false.
            model.FontIsBold = GetProperty(fontIsBoldValue, FontWeights.Normal) == FontWeights.Bold;
            object fontIsItalicValue = this.SelectItem?.GetPropertyValue(FontProperty.FontIsItalic);
            model.FontIsItalic = GetProperty(fontIsItalicValue, FontStyles.Normal) == FontStyles.Italic;
            object fontAlignmentValue = this.SelectItem?.GetPropertyValue(FontProperty.FontAlignment);
            model.FontAlignment = GetProperty(fontAlignmentValue, TextAlignment.Left);
            object foreColorValue = this.SelectItem?.GetPropertyValue(FontProperty.Foreground);
            model.Foreground = GetProperty(foreColorValue, Brushes.Transparent);
            object backColorValue = this.SelectItem?.GetPropertyValue(FontProperty.Background);
            model.Background = GetProperty(backColorValue, Brushes.Transparent);
            model.FontContent = this.SelectItem?.TextContent;
            return model;
        }

        public override object GetProperty(CanvasItem canvasItem = null)
        {
            // Background items get their resize values; any other item, null included, gets the
            // selected font item's text properties.
            if (canvasItem is TextVideoHeadCanvasItem)
            {
                return GetBackgroundProperty();
            }

            return GetTextProperty();
        }

        private ResizeEditPropertiesModel GetBackgroundProperty()
        {
            // Rotation is brought into the 0 to 360 range and truncated to an integer: 370 becomes
            // 10, and -30 becomes 330.
            var maxAngle = 360;
            var rotate = elementCanvasItem.Rotate;
            if (rotate > maxAngle)
            {
                rotate = rotate - maxAngle;
            }
            int angle = (int)(((rotate < 0) ? maxAngle : 0) + rotate);
            return new ResizeEditPropertiesModel()
            {
                Flip_H = elementCanvasItem.Flip_H,
                Flip_V = elementCanvasItem.Flip_V,
                Scale_X = elementCanvasItem.ScaleX,
                Scale_Y = elementCanvasItem.ScaleY,
                Transform_X = elementCanvasItem.TransformX,
                Transform_Y = elementCanvasItem.TransformY,
                Rotate = angle
            };
        }

        private void SetBackgroundProperty(ResizeEditPropertiesModel resizeProperty)
        {
            // The transform is applied only when a background item exists, but InitProperty
            // receives the values in every case.
            if (this.elementCanvasItem != null)
            {
                elementCanvasItem.Flip_H = resizeProperty.Flip_H;
                elementCanvasItem.Flip_V = resizeProperty.Flip_V;
                elementCanvasItem.ScaleX = resizeProperty.Scale_X;
                elementCanvasItem.ScaleY = resizeProperty.Scale_Y;
                elementCanvasItem.TransformX = resizeProperty.Transform_X;
                elementCanvasItem.TransformY = resizeProperty.Transform_Y;
                elementCanvasItem.Rotate = resizeProperty.Rotate;
                elementCanvasItem.UpdateLayoutLocation();
            }
            InitProperty(resizeProperty);
        }

        public override bool SetProperty(object property)
        {
            // Only properties that differ from the current selection are written, so unchanged
            // values are not reapplied.
            TextPropertyModel model = property as TextPropertyModel;
            if (model != null)
            {
                TextPropertyModel orginModel = GetTextProperty();
                if (model.FontFamily != orginModel.FontFamily)
                {
                    string fontFamily = model.FontFamily ?? "";
                    this.SelectItem?.SetPropertyValue(FontProperty.FontFamily, fontFamily);
                }
                // Size, line spacing and bold are not written while the selected item is in
                // sticker mode.
                if (model.FontSize != orginModel.FontSize && this.SelectItem != null && !this.SelectItem.IsStickerModel)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontSize, model.FontSize);
                }
                // Equals is used because NaN, the value read when nothing is selected, never
                // equals itself under == but does under Equals.
                if (!model.FontLineSpacing.Equals(orginModel.FontLineSpacing) && this.SelectItem != null && !this.SelectItem.IsStickerModel)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontLineSpacing, model.FontLineSpacing);
                }
                if (model.FontIsBold != orginModel.FontIsBold && this.SelectItem != null && !this.SelectItem.IsStickerModel)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontIsBold, model.FontIsBold ? FontWeights.Bold : FontWeights.Normal);
                }
                if (model.FontIsItalic != orginModel.FontIsItalic)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontIsItalic, model.FontIsItalic ? FontStyles.Italic : FontStyles.Normal);
                }
                if (model.FontAlignment != orginModel.FontAlignment)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.FontAlignment, model.FontAlignment);
                }
                // Brushes are compared by reference, so a new brush of the same colour still
                // counts as a change.
                if (model.Foreground != orginModel.Foreground)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.Foreground, model.Foreground);
                }
                if (model.Background != orginModel.Background)
                {
                    this.SelectItem?.SetPropertyValue(FontProperty.Background, model.Background);
                }
            }
            else
            {
                ResizeEditPropertiesModel resizeModel = property as ResizeEditPropertiesModel;
                if (resizeModel != null)
                {
                    this.SetBackgroundProperty(resizeModel);
                }
            }

            // The result is true for any input, including an object of neither model type.
            return true;
        }


        public bool SaveText()
        {
            return SaveHtmlDocument();
        }

        /// <summary>
        /// ResetText runs these callbacks around the rebuild, and Dispose clears them.
        /// </summary>
        public void SetResetEvent(Action resetBegin, Action resetEnd)
        {
            this._ResetBeiginAction = resetBegin;
            this._ResetEndAction = resetEnd;
        }

        public void Reset()
        {
            // Text is reset first because the rebuild can replace the background item.
            // ResetBackground then applies default resize values to whichever background item
            // remains.
            ResetText();
            ResetBackground();
        }

        private void AddTextBubbleSelectedMessage()
        {
            // The "TextBubbleSelected" token scopes the subscription; Dispose removes it.
            Messenger.Default.Register<TextBubbleMessageEntity>(this, "TextBubbleSelected", DoTextBubbleSelectedAction);
        }

        private void RemoveTextBubbleSelectedMessage()
        {
            Messenger.Default.Unregister<TextBubbleMessageEntity>(this, "TextBubbleSelected", DoTextBubbleSelectedAction);
        }

        private void DoTextBubbleSelectedAction(TextBubbleMessageEntity message)
        {
            // Messages for other clips are ignored. Repeats are also ignored: both bubbles null,
            // or both with the same ID. A change to or from null is applied.
            if (message.ClipId != _clipContent.ID)
            {
                return;
            }
            var materialModel = message.RawModel;
            if (_currentBubbleModel == null && materialModel == null)
            {
                return;
            }
            if (_currentBubbleModel != null && materialModel != null
                && _currentBubbleModel.ID == materialModel.ID)
            {
                return;
            }
            _currentBubbleModel = materialModel;
            SetSelectedTextBubble();
        }

        private void SetSelectedTextBubble()
        {
            // Only the first font item in the list receives the bubble.
            FontCanvasItem item = (FontCanvasItem)this.CanvasItems.FirstOrDefault(t => t is FontCanvasItem);
            if (item != null)
            {
                item.SetSelectedTextBubble(this._currentBubbleModel);
            }
        }
    }

}
