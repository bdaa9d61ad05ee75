/*
 * Runs the basic text panel for one text clip. It reads the chosen text segment's styling from the
 * HTML edit container as JSON and copies it into backing fields, then raises property-change
 * notices so the view shows it. Setters for colour, alignment, font, size, spacing and opacity
 * send each change back to the page through UpdateHtmlObjectProperty, which raises a flag so the
 * next refresh call is skipped. Refreshes arrive through Initialize or UpdatePropertyValue and run
 * InitDataAndNotifyUi, which detaches the view's text-changed handler while the fields are
 * rewritten. A bubble-selection message keeps the clip's bubble material current until Dispose
 * unregisters it.
 */
namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    using SelneTro.Common.Base;
    using SelneTro.Common.Utls;
    using SelneTro.DataCache.Interfaces;
    using SelneTro.DependencyInjection;
    using SelneTro.GAService;
    using SelneTro.Infrastructure;
    using SelneTro.LogFactory;
    using SelneTro.LogFactory.ITF;
    using SelneTro.Models;
    using SelneTro.Models.Base;
    using SelneTro.Models.CustomerListBoxModel;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models.Model;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Models.Model.PropertyEditModel;
    using SelneTro.MVVM;
    using SelneTro.PropertyEditModulePT.Models;
    using SelneTro.PropertyEditModulePT.Service;
    using SelneTro.PropertyEditModulePT.Views.ComponentViewModels;
    using SelneTro.Translation;
    using SelneTro.UICommon.Helper;
    using MVVMLight.Messaging;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
    using HtmlEditContainer = SelneTro.PropertyEditModulePT.DiagramCanvasEdit.EditContainer;

    /// <summary>
    /// One instance serves one clip. Its view is exposed as EditContainer, and it listens for
    /// TextBubbleSelected messages until Dispose.
    /// </summary>
    public class TextBasicEditVm : PropertyEditBase
    {
        /// <summary>
        /// Created in the constructor with this instance. InitDataAndNotifyUi calls into it to
        /// detach and reattach its text-changed handler around each refresh.
        /// </summary>
        public TextBasicEditView View { get; private set; }

        /// <summary>
        /// Looks the clip up by _clipId on every read instead of holding it, so it reflects the
        /// latest stored content. The as cast gives null if the stored item is not an
        /// AddClipContent. Several methods copy it into a local once so that all their steps use
        /// one snapshot.
        /// </summary>
        private AddClipContent ClipContent
        {
            get
            {
                return ApiClient.GetClipContentById(_clipId) as AddClipContent;
            }
        }

        /// <summary>
        /// Static, so every instance shares it. It is filled on the first LoadCustomFontsFromCss
        /// call, and stays null when the CSS file is missing or has no matching names, in which
        /// case the next instance parses the file again.
        /// </summary>
        private static List<CoustomerComboBoxItem> _cachedCustomFonts = null;
        /// <summary>
        /// Pixel presets for the size combo. A size read from the page that is not listed here is
        /// inserted in numeric order by EnsureValueInList, so a page size of 23 lands between 22
        /// and 24.
        /// </summary>
        private readonly int[] _sizeComboBoxEditData = new[] { 8, 10, 12, 14, 16, 18, 20, 22, 24, 28, 32, 36, 40, 44, 48, 56, 62, 64, 68, 72, 80 };
        /// <summary>
        /// Line-height multipliers kept as strings because they are matched as text against the
        /// value UpdateTextModel derives from the page.
        /// </summary>
        private readonly string[] _lineComboBoxEditData = new[] { "1", "1.2", "1.5", "2", "2.5", "3" };
        /// <summary>
        /// Letter-spacing presets used to fill LetterSpacingList in InitializeData.
        /// </summary>
        private readonly int[] _letterComboBoxEditData = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 12, 14, 16, 18, 20, 25, 30, 35, 40, 50 };
        /// <summary>
        /// Bubble material last known for the clip. It is seeded from the clip in the constructor
        /// and replaced by TextBubbleSelected messages.
        /// </summary>
        private MaterialModel _currentBubbleModel;
        /// <summary>
        /// Segment last read from the page. Its segmentIndex picks the segment a refresh reads when
        /// no index is passed, and its id is the target of every page update. While it is null,
        /// GetTextSegmentDataModel prefers the main text of a shared-text group.
        /// </summary>
        private TextSegmentDataModel _textDataModel;
        /// <summary>
        /// Set by each page update sent from this panel. The next UpdatePropertyValue call clears
        /// it and returns without reloading, so only one refresh is skipped no matter how many
        /// edits were sent.
        /// </summary>
        private bool _isEditingFromWpf;
        /// <summary>
        /// Captured from the constructor argument so ClipContent can look the clip up again later.
        /// </summary>
        private string _clipId;

        #region TF
        [Translation("PropertyEdit_Text_Editor")]
        public string Text_Editor_Name { get; private set; }
        [Translation("PropertyEdit_Line_Spacing_ToolTip")]
        public string Line_Spacing_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Bold_ToolTip")]
        public string Bold_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Italic_ToolTip")]
        public string Italic_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Align_Left_ToolTip")]
        public string Align_Left_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Align_Center_ToolTip")]
        public string Align_Center_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Align_Right_ToolTip")]
        public string Align_Right_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Text_Color_ToolTip")]
        public string Text_Color_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Text_HighLight_Color_ToolTip")]
        public string Text_HighLight_Color_ToolTip_Name { get; private set; }
        [Translation("PropertyEdit_Opacity")]
        public string Opacity_Name { get; private set; }
        [Translation("Common_Reset")]
        public string Reset_Name { get; private set; }
        #endregion

        /// <summary>
        /// The order matters here. _clipId must be set before ClipContent is read for the bubble
        /// material, and the view is built before InitializeData fills the lists. The fields are
        /// not loaded from textDataModel here, which may be null; they stay at defaults until
        /// Initialize or UpdatePropertyValue runs.
        /// </summary>
        public TextBasicEditVm(AddClipContent timeLineItem, SelneTro.LogFactory.ITF.ILog logger, TextSegmentDataModel textDataModel)
            : base(logger, timeLineItem)
        {
            _textDataModel = textDataModel;
            TitleKey = "PropertyEdit_Basic";
            ElementType = TimeLineItemType.Text;
            _clipId = timeLineItem.ID;
            _currentBubbleModel = ClipContent.BubbleMaterial;
            View = new TextBasicEditView(this);
            AddTextBubbleSelectedMessage();

            InitializeData();
            InitializeCommand();
        }

        private void AddTextBubbleSelectedMessage()
        {
            // The same token and handler are passed to Unregister, which only removes a
            // registration that matches both.
            Messenger.Default.Register<TextBubbleMessageEntity>(this, "TextBubbleSelected", DoTextBubbleSelectedAction);
        }
        private void RemoveTextBubbleSelectedMessage()
        {
            Messenger.Default.Unregister<TextBubbleMessageEntity>(this, "TextBubbleSelected", DoTextBubbleSelectedAction);
        }

        private void DoTextBubbleSelectedAction(TextBubbleMessageEntity message)
        {
            // Ignores messages for other clips. It returns early when both the old and new bubble
            // are null or share an ID, so only an actual change replaces _currentBubbleModel.
            if (message.ClipId != ClipContent.ID) return;
            var clip = message.RawModel;
            if (_currentBubbleModel == null && clip == null) return;
            if (_currentBubbleModel != null && clip != null && _currentBubbleModel.ID == clip.ID) return;
            _currentBubbleModel = clip;
            if (_currentBubbleModel != null)
            {
                var rect = _currentBubbleModel.EffectJson["rect"].Split(',');
            }
        }

        ///重新获取数据，更新UI
        public async Task<bool> Initialize()
        {
            // Reads the segment at the current model's segmentIndex, or the main text when no
            // model exists yet. The result replaces _textDataModel even when it is null, but the
            // UI is refreshed only when a segment was found, and the method returns true either
            // way.
            var result = await GetTextSegmentDataModel();
            _textDataModel = result;
            if (_textDataModel != null)
                InitDataAndNotifyUi();
            return true;
        }

        #region Properties Property
        private Color _fontForeground;
        public Color FontForeground
        {
            get { return _fontForeground; }
            set
            {
                if (_fontForeground != value)
                {
                    _fontForeground = value;
                    OnPropertyChanged("FontForeground");
                    // Sends the colour as #RRGGBB with alpha dropped, so R=255, G=128, B=0 becomes
                    // "#FF8000".
                    var color = $"#{_fontForeground.R:X2}{_fontForeground.G:X2}{_fontForeground.B:X2}";
                    UpdateHtmlObjectProperty("color", color);
                }
            }
        }

        private Color _fontBackground;
        public Color FontBackground
        {
            get { return _fontBackground; }
            set
            {
                if (_fontBackground != value)
                {
                    _fontBackground = value;
                    OnPropertyChanged("FontBackground");
                    var color = $"#{_fontBackground.R:X2}{_fontBackground.G:X2}{_fontBackground.B:X2}";
                    // Only an exact match with Colors.Transparent (#00FFFFFF) is sent as
                    // "transparent". Any other colour with zero alpha is still sent as its RGB
                    // hex.
                    if (_fontBackground == Colors.Transparent)
                        color = "transparent";
                    UpdateHtmlObjectProperty("backgroundColor", color);
                }
            }
        }

        #endregion

        #region Command
        public ICommand ReSetCommand { get; private set; }
        /// <summary>
        /// Each read of this property builds a new RelayCommand instance.
        /// </summary>
        public ICommand SwitchPlayEditViewCmd { get => new RelayCommand<bool>(SwitchPlayEditViewCmdHandler); }
        /// <summary>
        /// Does nothing while the player status is Work, while the edit view is already shown, or
        /// while the current frame is outside the clip: a clip spanning frames 100 to 200 with
        /// frame 250 showing returns here. Awaiting BeginInvoke only waits until each async lambda
        /// reaches its first await. The 100 ms delay in the second queued action is what lets the
        /// background refresh and selection start before the preview switches to the edit view.
        /// </summary>
        private async void SwitchPlayEditViewCmdHandler(bool isEdit)
        {
            AddClipContent clipContent = ClipContent;
            var playerStatus = ServiceFactory.Instance.PreviewService.GetPlayerStatus();
            if (playerStatus == PlayStatus.Work || HtmlEditContainer.Instance.IsShowEditView) return;
            var frameIndex = ServiceFactory.Instance.PreviewService.GetCurrentFrameIndex();
            if (clipContent.BeginTime > frameIndex || clipContent.EndTime < frameIndex) return;
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await HtmlEditContainer.Instance.RefreshBackground();
                await HtmlEditContainer.Instance.SelectHtmlObjectById(clipContent.ID);
            }));
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await Task.Delay(100);
                ApiClient.SwitchPreviewEditView(true);
            }));
        }

        /// <summary>
        /// Reads the container's edit data for the clip first. A clip with a bubble is reset as a
        /// sticker using a clone whose bubble is removed, so the stored clip keeps its
        /// BubbleMaterial; any other clip has its text properties reset. Either way
        /// ResetHtmlTextObject then saves the reset state.
        /// </summary>
        private async void ReSetCommandExecute(object obj)
        {
            AddClipContent clipContent = ClipContent;
            await HtmlEditContainer.Instance.GetHtmlTextObjectEdit(clipContent);
            if (clipContent.BubbleMaterial != null)
            {
                var addClipContent = clipContent.Clone() as AddClipContent;
                addClipContent.BubbleMaterial = null;
                await HtmlEditContainer.Instance.ResetHtmlStickerObject(addClipContent);
            }
            else
            {
                await HtmlEditContainer.Instance.ResetHtmlTextObjectProperty(clipContent);
            }
            ResetHtmlTextObject();
        }

        /// <summary>
        /// Builds two models from files read synchronously: the template JSON from clip.Resource
        /// and the render JSON from RawModel.PlayUrl, each passed twice to the model constructor.
        /// Only the template model carries the bubble. A missing file throws from File.ReadAllText.
        /// </summary>
        private void ResetHtmlTextObject()
        {
            AddClipContent clipContent = ClipContent;
            //模板
            var sourceJson = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
            var model = new TextEditPropertiesModel(sourceJson, sourceJson);
            model.BubbleMaterial = clipContent.BubbleMaterial;
            //渲染
            var previewSourceJson = File.ReadAllText(clipContent.RawModel.PlayUrl, Encoding.UTF8);
            var previewModel = new TextEditPropertiesModel(previewSourceJson, previewSourceJson);
            previewModel.BubbleMaterial = null;
            // Video text, media text templates and bubble clips keep their animation sizing on the
            // template model, while the render model gets an empty resize model.
            if (clipContent.RawModel.IsVideoText() ||
         clipContent.RawModel.IsMediaTextTemplate() || clipContent.BubbleMaterial != null)
            {
                model.ResizeModel = ElementHelper.GetAnimationProperty(clipContent);
                previewModel.ResizeModel = new ResizeEditPropertiesModel();
            }
            ApiClient.SavePropertyEdit(clipContent, model, previewModel, TimeLineItemType.Text);
        }
        #endregion

        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Properties
        private bool _isFontAlignLeft;
        public bool IsFontAlignLeft
        {
            get { return _isFontAlignLeft; }
            set
            {
                if (_isFontAlignLeft != value)
                {
                    _isFontAlignLeft = value;
                    OnPropertyChanged("IsFontAlignLeft");
                    // Only switching an alignment on sends anything. Setting it to false sends
                    // nothing to the page, so a new alignment reaches the page through the setter
                    // that becomes true.
                    if (_isFontAlignLeft)
                        UpdateHtmlObjectProperty("textAlign", _isFontAlignLeft ? "left" : "");
                }
            }
        }

        private bool _isFontAlignRight;
        public bool IsFontAlignRight
        {
            get { return _isFontAlignRight; }
            set
            {
                if (_isFontAlignRight != value)
                {
                    _isFontAlignRight = value;
                    OnPropertyChanged("IsFontAlignRight");

                    if (_isFontAlignRight)
                        UpdateHtmlObjectProperty("textAlign", _isFontAlignRight ? "right" : "left");
                }
            }
        }

        private bool _isFontAlignCenter;
        public bool IsFontAlignCenter
        {
            get { return _isFontAlignCenter; }
            set
            {
                if (_isFontAlignCenter != value)
                {
                    _isFontAlignCenter = value;
                    OnPropertyChanged("IsFontAlignCenter");
                    if (_isFontAlignCenter)
                        UpdateHtmlObjectProperty("textAlign", _isFontAlignCenter ? "center" : "left");
                }
            }
        }

        private string _fontFamily;
        public string FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (_fontFamily != value)
                {
                    _fontFamily = value;
                    OnPropertyChanged("FontFamily");
                    // The backing field keeps the plain name for the combo, while the page
                    // receives the name after EncodeFontFamily.
                    UpdateHtmlObjectProperty("fontName", _fontFamily.EncodeFontFamily());
                }
            }
        }
        private bool _fontIsBold;
        public bool FontIsBold
        {
            get { return _fontIsBold; }
            set
            {
                if (_fontIsBold != value)
                {
                    _fontIsBold = value;
                    OnPropertyChanged("FontIsBold");
                    // An empty string is sent to turn bold off, and the same applies to italic
                    // below.
                    UpdateHtmlObjectProperty("fontWeight", _fontIsBold ? "bold" : "");
                }
            }
        }

        private bool _fontIsItalic;
        public bool FontIsItalic
        {
            get { return _fontIsItalic; }
            set
            {
                if (_fontIsItalic != value)
                {
                    _fontIsItalic = value;
                    OnPropertyChanged("FontIsItalic");
                    UpdateHtmlObjectProperty("fontStyle", _fontIsItalic ? "italic" : "");
                }
            }
        }

        public ObservableCollection<CoustomerComboBoxItem> FontFamilyList { get; private set; }

        private string _fontLineSpacing;
        public string FontLineSpacing
        {
            get { return _fontLineSpacing; }
            set
            {
                if (_fontLineSpacing != value)
                {
                    _fontLineSpacing = value;
                    OnPropertyChanged("FontLineSpacing");
                    // Sent as the bare multiplier text, such as "1.5", without a unit.
                    UpdateHtmlObjectProperty("lineHeight", _fontLineSpacing);
                }
            }
        }

        public ObservableCollection<CoustomerComboBoxItem> LetterSpacingList { get; private set; }

        public ObservableCollection<CoustomerComboBoxItem> LineSpacingList { get; private set; }

        public ObservableCollection<CoustomerComboBoxItem> FontSizeList { get; private set; }

        /// <summary>
        /// Set by UpdateTextModel when the page size has a fraction. _originalFontSize holds it,
        /// say "23.5", and _fixOriginalFontSize holds the integer part "23" shown in the combo.
        /// Choosing 23 again sends "23.5px", so the fraction is kept instead of rounded; any other
        /// choice sends the plain value with "px".
        /// </summary>
        private string _originalFontSize = null;
        private string _fixOriginalFontSize = null;
        private string _fontSize;
        public string FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged("FontSize");
                    if (!string.IsNullOrEmpty(_fixOriginalFontSize) && _fixOriginalFontSize == value)
                    {
                        UpdateHtmlObjectProperty("fontSize", _originalFontSize + "px");
                    }
                    else
                        UpdateHtmlObjectProperty("fontSize", _fontSize + "px");
                }
            }
        }

        private double _opacity;
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    _opacity = value;
                    OnPropertyChanged("Opacity");
                    // The UI works in 0 to 100 and the page in 0 to 1, so 75 is sent as 0.75;
                    // UpdateTextModel applies the reverse factor.
                    UpdateHtmlObjectProperty("opacity", _opacity / 100);
                }
            }
        }

        private string _fontContent;
        public string FontContent
        {
            get { return _fontContent; }
            set
            {
                // Unlike the other setters, this one raises the notice on every set and sends
                // nothing to the page.
                _fontContent = value; OnPropertyChanged("FontContent");
            }
        }

        public List<CoustomerComboBoxItem> BackgroundList { get; private set; }

        /// <summary>
        /// Gets every text object of the clip from the container as JSON. The target index is the
        /// explicit index if given, else the current model's segmentIndex, else 0. With no current
        /// model, a sameText item is taken only if it is also mainText; a sameText item that is not
        /// main is skipped before its index is checked. Otherwise the first item whose segmentIndex
        /// matches wins. Returns null when the container returns null or nothing matches.
        /// </summary>
        private async Task<TextSegmentDataModel> GetTextSegmentDataModel(int? index = null)
        {
            var clip = ClipContent;
            JObject jData = null;
            var clips = await HtmlEditContainer.Instance.GetHtmlTextObjectEdit(clip);
            if (clips != null)
            {
                var segmentIndex = _textDataModel == null ? 0 : _textDataModel.segmentIndex;
                if (index != null)
                    segmentIndex = (int)(index);
                foreach (JObject item in clips)
                {
                    bool isSameText = false;
                    if (item.ContainsKey("sameText"))
                        isSameText = item["sameText"].ToObject<bool>();
                    bool isMainText = false;
                    if (item.ContainsKey("mainText"))
                        isMainText = item["mainText"].ToObject<bool>();
                    // For example, with no model and items [sameText, not main, index 0] and
                    // [sameText, mainText, index 1], the first is skipped and the second is
                    // returned even though the target index is 0.
                    if (_textDataModel == default)
                    {
                        if (isSameText)
                        {
                            if (!isMainText)
                                continue;
                            jData = item;
                            break;
                        }
                    }

                    if (item.ContainsKey("segmentIndex"))
                    {
                        var curIndex = item["segmentIndex"].ToObject<int>();
                        if (curIndex == segmentIndex)
                        {
                            jData = item;
                            break;
                        }
                    }
                }
            }
            return jData == null ? null : jData.ToObject<TextSegmentDataModel>();
        }

        /// <summary>
        /// Lets the caller choose the segment. A null result leaves the old model and the UI as
        /// they were, instead of clearing them as Initialize does.
        /// </summary>
        internal async Task UpdatePropertyValue(object editClip, int? segmentIndex)
        {
            if (_isEditingFromWpf)
            {
                _isEditingFromWpf = false;
                return;
            }
            var result = await GetTextSegmentDataModel(segmentIndex);
            if (result == null) return;
            _textDataModel = result;
            if (_textDataModel != null)
                InitDataAndNotifyUi();
        }

        /// <summary>
        /// Same as the overload but reads the current segment. As an async void override, its
        /// exceptions do not reach the caller.
        /// </summary>
        public override async void UpdatePropertyValue(object editClip)
        {
            if (_isEditingFromWpf)
            {
                _isEditingFromWpf = false;
                return;
            }
            var result = await GetTextSegmentDataModel();
            if (result == null) return;
            _textDataModel = result;
            if (_textDataModel != null)
                InitDataAndNotifyUi();
        }

        /// <summary>
        /// The handler is detached first so that raising FontContent and setting the old text do
        /// not reach the view's text-changed handling. UpdateTextModel writes only the backing
        /// fields, so loading sends nothing back to the page. The view is given the loaded text as
        /// its baseline before the handler is reattached.
        /// </summary>
        private void InitDataAndNotifyUi()
        {
            View.RemoveTextChangedEvent();
            UpdateTextModel();
            NotifyPropertyChanged();
            OnPropertyChanged("FontContent");
            View.UpdateOldTextContent(FontContent);
            View.AddTextChangedEvent();
        }

        private void InitializeData()
        {
            try
            {
                // Custom CSS fonts and system fonts are merged and then sorted by display text. An
                // exception anywhere is logged and leaves the lists after that point null;
                // EnsureValueInList tolerates a null list.
                FontFamilyList = new ObservableCollection<CoustomerComboBoxItem>();
                List<CoustomerComboBoxItem> tempList = new List<CoustomerComboBoxItem>();

                var customFonts = LoadCustomFontsFromCss();
                if (customFonts != null)
                    tempList.AddRange(customFonts);

                // The font service may be absent; the null-conditional then yields null and only
                // custom fonts are listed.
                var systemFonstList = ApplicationServiceExtensions.GetService<ISystemFont>(System.Windows.Application.Current)?.GetSystemFont();
                if (systemFonstList != null)
                    tempList.AddRange(systemFonstList);
                foreach (var item in tempList.OrderBy(t => t.DisplayValue))
                {
                    FontFamilyList.Add(item);
                }

                FontSizeList = new ObservableCollection<CoustomerComboBoxItem>();
                foreach (var item in _sizeComboBoxEditData)
                {
                    FontSizeList.Add(new CoustomerComboBoxItem(item.ToString(), item.ToString()));
                }

                LetterSpacingList = new ObservableCollection<CoustomerComboBoxItem>();
                foreach (var item in _letterComboBoxEditData)
                {
                    LetterSpacingList.Add(new CoustomerComboBoxItem(item.ToString(), item.ToString()));
                }

                LineSpacingList = new ObservableCollection<CoustomerComboBoxItem>();
                foreach (var item in _lineComboBoxEditData)
                {
                    LineSpacingList.Add(new CoustomerComboBoxItem(item, item));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        private static List<CoustomerComboBoxItem> ParseCustomFontsFromCss()
        {
            // Reads fonts.css under the application path's TempFiles/css folder. A missing file
            // gives null rather than an empty list.
            var cssFilePath = Path.Combine(PathUtils.AppPath, "TempFiles", "css", "fonts.css");
            if (!File.Exists(cssFilePath))
            {
                return null;
            }

            var cssContent = File.ReadAllText(cssFilePath);
            var fontList = new List<CoustomerComboBoxItem>();
            // Captures only single-quoted names after font-family. Double-quoted or unquoted names
            // are not matched.
            var regex = new Regex(@"font-family:\s*'([^']+)'");
            var matches = regex.Matches(cssContent);

            // Keeps the first occurrence of each name, then reverses the list. Matches A, B, A
            // give [B, A].
            var addedFonts = new HashSet<string>();
            foreach (Match match in matches)
            {
                var fontName = match.Groups[1].Value;
                if (!string.IsNullOrEmpty(fontName) && addedFonts.Add(fontName))
                {
                    fontList.Add(new CoustomerComboBoxItem(fontName, fontName));
                }
            }
            if (fontList.Count > 0)
            {
                fontList.Reverse();
            }
            return fontList.Count > 0 ? fontList : null;
        }

        private List<CoustomerComboBoxItem> LoadCustomFontsFromCss()
        {
            // A parse failure is logged and the cache is left unchanged, so the caller may receive
            // null and the file is tried again by the next instance.
            try
            {
                if (_cachedCustomFonts == null)
                {
                    _cachedCustomFonts = ParseCustomFontsFromCss();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, "加载自定义字体失败: " + ex.Message, ex);
            }

            return _cachedCustomFonts;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void InitializeCommand()
        {
            // The reset command runs ReSetCommandExecute.
            ReSetCommand = new CommandBase(ReSetCommandExecute);
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            try
            {
                // The view binds in the constructor before the lists and the reset command are
                // set, so they are announced here with the values.
                OnPropertyChanged("FontFamilyList");
                OnPropertyChanged("FontSizeList");
                OnPropertyChanged("LineSpacingList");
                OnPropertyChanged("ReSetCommand");
                OnPropertyChanged("IsFontAlignLeft");
                OnPropertyChanged("IsFontAlignRight");
                OnPropertyChanged("IsFontAlignCenter");
                OnPropertyChanged("FontFamily");
                OnPropertyChanged("FontIsBold");
                OnPropertyChanged("FontIsItalic");
                OnPropertyChanged("FontLineSpacing");
                OnPropertyChanged("FontSize");
                OnPropertyChanged("FontForeground");
                OnPropertyChanged("FontBackground");
                OnPropertyChanged("Opacity");
                OnPropertyChanged("FontContent");
            }
            catch (Exception ex)
            {
                Logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds a value the combo lacks so it can still show it. A numeric value goes before the
        /// first numeric item that is larger, else at the end: "23" lands before "24" and "90"
        /// after "80". Non-numeric values such as font names are appended, which puts them after
        /// the sorted fonts. Null lists, empty values and values already present are left alone.
        /// </summary>
        private void EnsureValueInList(ObservableCollection<CoustomerComboBoxItem> list, string value)
        {
            if (list == null || string.IsNullOrEmpty(value))
                return;
            if (!list.Any(item => item.SelectedValue == value))
            {
                var newItem = new CoustomerComboBoxItem(value, value);
                if (double.TryParse(value, out double targetValue))
                {
                    int insertIndex = -1;
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (double.TryParse(list[i].SelectedValue, out double currentValue))
                        {
                            if (currentValue > targetValue)
                            {
                                insertIndex = i;
                                break;
                            }
                        }
                    }
                    if (insertIndex >= 0)
                        list.Insert(insertIndex, newItem);
                    else
                        list.Add(newItem);
                }
                else
                {
                    list.Add(newItem);
                }
            }
        }

        private void UpdateTextModel()
        {
            UpdateTextAlign();
            _fontFamily = _textDataModel.fontName;
            // The page reports the font quoted ('Arial') and the list holds names unquoted, so it is
            // unquoted, then put in the list like size and spacing below, so the font combo can show
            // a font it lacks.
            _fontFamily = _fontFamily?.Trim('\'', '"');
            EnsureValueInList(FontFamilyList, _fontFamily);
            // Backing fields are written directly so that loading sends nothing back to the page
            // through the setters.
            _fontIsBold = _textDataModel.isBold;
            _fontIsItalic = _textDataModel.isItalic;
            // The page's line height goes through LineHeightNormalTo12 before it is matched
            // against the spacing list.
            _fontLineSpacing = _textDataModel.lineHeight.LineHeightNormalTo12();
            EnsureValueInList(LineSpacingList, _fontLineSpacing);

            // Assumes the page reports fontSize, for example "24px", which becomes "24".
            _fontSize = _textDataModel.fontSize.Replace("px", "");

            // Cleared first so that a fraction from a previously loaded segment does not affect
            // the size setter for this one.
            _originalFontSize = null;
            _fixOriginalFontSize = null;
            // A page size of "23.5" keeps "23.5" as the original and shows "23", which is then
            // inserted into the size list if it is missing.
            if (_fontSize.Contains("."))
            {
                var fixTemp = _fontSize.Split('.');
                _originalFontSize = _fontSize;
                _fixOriginalFontSize = fixTemp[0];
                _fontSize = _fixOriginalFontSize;
            }

            EnsureValueInList(FontSizeList, _fontSize);

            // A page opacity of 0.8 is shown as 80.
            _opacity = _textDataModel.opacity * 100;
            _fontContent = _textDataModel.text;
            UpdateUIFontForeground();
            UpdateUIFontBackground();
        }

        private void UpdateTextAlign()
        {
            // All three are cleared first so at most one is true. An empty or unknown value, such
            // as "justify", leaves all three false.
            _isFontAlignLeft = false; _isFontAlignCenter = false; _isFontAlignRight = false;
            if (!string.IsNullOrEmpty(_textDataModel.textAlign))
            {
                switch (_textDataModel.textAlign.ToLower())
                {
                    case "left": _isFontAlignLeft = true; break;
                    case "center": _isFontAlignCenter = true; break;
                    case "right": _isFontAlignRight = true; break;
                }
            }
        }

        private void UpdateUIFontForeground()
        {
            // A missing colour is shown as white.
            var result = _textDataModel.color;
            if (string.IsNullOrEmpty(result))
            {
                result = "#fff";
            }
            _fontForeground = ConvertRgbStringColor(result);
        }

        /// <summary>
        /// For rgb or rgba text, the prefixes and brackets are stripped and the rest is split on
        /// commas. "rgba" is removed before "rgb" so that no stray "a" remains. Three or four parts
        /// give an opaque colour from the first three, and any other count gives white. "rgba(255,
        /// 0, 0, 0.5)" becomes opaque red, since byte.Parse accepts the leading spaces. Other text
        /// goes to ColorConverter, which reads hex or named colours. Malformed numbers or text
        /// throw.
        /// </summary>
        private Color ConvertRgbStringColor(string colorStr)
        {
            if (colorStr.StartsWith("rgb"))
            {
                var strColor = colorStr.Replace("rgba", "").Replace("rgb", "").Replace("(", "").Replace(")", "").Split(',');
                if (strColor.Length == 3)
                {
                    return Color.FromRgb(byte.Parse(strColor[0]), byte.Parse(strColor[1]), byte.Parse(strColor[2]));
                }
                else if (strColor.Length == 4)
                {
                    return Color.FromRgb(byte.Parse(strColor[0]), byte.Parse(strColor[1]), byte.Parse(strColor[2]));
                }
                return Colors.White;
            }
            else
            {
                return (Color)ColorConverter.ConvertFromString(colorStr);
            }
        }

        private void UpdateUIFontBackground()
        {
            var result = _textDataModel.backgroundColor;
            if (string.IsNullOrEmpty(result))
            {
                // A transparent brush's string form is #00FFFFFF, which parses back to
                // Colors.Transparent. This keeps the FontBackground setter's transparent
                // comparison consistent with what was loaded.
                result = Brushes.Transparent.ToString();
            }
            _fontBackground = ConvertRgbStringColor(result);
        }

        internal void SaveFontForeground()
        {
            var oldColor = _fontForeground;
        }
        internal void SaveFontBackground()
        {
            var oldColor = (Color)ColorConverter.ConvertFromString(_fontBackground.ToString());
        }
        #endregion

        #region Override methods
        /// <summary>
        /// Gets the edit container.
        /// </summary>
        /// <value>The edit container.</value>
        public override object EditContainer { get { return View; } }
        #endregion

        public bool IsEditing { get; private set; }

        private void Reset() { }
        public override void SavePropertyEdit()
        {
        }

        /// <summary>
        /// Calls the base first, then stops listening for bubble messages and disposes the view.
        /// SavePropertyEdit has an empty body in this class, so the final call does nothing here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            RemoveTextBubbleSelectedMessage();
            View.Dispose();
            SavePropertyEdit();
        }

        /// <summary>
        /// The flag is set before any awaiting, so the refresh the page sends back after this
        /// change is skipped. The update targets _textDataModel.id, the segment last loaded. The
        /// setters start this call without awaiting it, so the page is updated after the setter has
        /// returned.
        /// </summary>
        public async Task UpdateHtmlObjectProperty(string prop, object value)
        {
            _isEditingFromWpf = true;
            var result = await GetTextSegmentDataModel();
            await HtmlEditContainer.Instance.UpdateHtmlObjectProperty(_textDataModel.id, prop, value);
        }
    }
}
