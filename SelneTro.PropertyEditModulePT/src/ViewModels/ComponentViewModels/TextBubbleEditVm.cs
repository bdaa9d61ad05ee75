/*
 * Shows the text-bubble materials for one clip, keeps the clip's current bubble selected, and
 * pushes a clicked bubble onto the canvas. The constructor registers a process-wide material-event
 * callback once, points the static OnBubbleTextMaterialEvent at this instance, asks ApiClient for
 * the bubble category and subscribes to download progress. When a DataAny event arrives, LoadData
 * rebuilds TextBubbles with a leading "None" entry followed by the materials, then reselects the
 * bubble whose ID matches the clip's BubbleMaterial. A click updates SelectedBubble, records
 * analytics for real materials, and sends the clip and the chosen material to the canvas editor,
 * with a null material for "None".
 */
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.BubbleTexts;
using SelneTro.GAService.ITF;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Models.OperationFlow;
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.Translation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.PropertyEditModulePT.ViewModels.ComponentViewModels
{
    /// <summary>
    /// 编辑文本气泡VM
    /// </summary>
    public class TextBubbleEditVm : PropertyEditBase
    {
        /// <summary>
        /// 添加气泡素材下载监听
        /// </summary>
        private static Action<MaterialEventEntity> OnBubbleTextMaterialEvent;

        #region 数据源

        /// <summary>
        /// 加载文案
        /// </summary>
        [Translation("Common_Loading")]
        public string Loading_Name { get; private set; }


        private string _clipId;
        private readonly ILog _logger;
        /// <summary>
        /// Looked up from ApiClient by _clipId on every read rather than held, so each use sees the
        /// clip as ApiClient currently has it; the as cast yields null if the stored content is not
        /// an AddClipContent.
        /// </summary>
        private AddClipContent ClipContent => ApiClient.GetClipContentById(_clipId) as AddClipContent;
        /// <summary>
        /// LoadData clears and refills this collection instead of replacing it, so the view stays
        /// bound to the same instance.
        /// </summary>
        private readonly ObservableCollection<TextBubbleModel> _textBubbles = new ObservableCollection<TextBubbleModel>();
        public ObservableCollection<TextBubbleModel> TextBubbles => _textBubbles;

        private TextBubbleModel _selectedBubble;
        public TextBubbleModel SelectedBubble => _selectedBubble;

        #endregion 数据源
        #region UI数据

        private bool _loadingData = false;
        public bool LoadingData
        {
            get
            {
                return _loadingData;
            }
            set => SetProperty(ref _loadingData, value);
        }



        #endregion UI数据

        private readonly IGAService _gAService;

        /// <summary>
        /// 编辑文本气泡VM
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="editClip"></param>
        public TextBubbleEditVm(ILog logger, object editClip) : base(logger, editClip)
        {
            TitleKey = "PropertyEdit_Bubble";
            // The explicit cast throws InvalidCastException when editClip is not an
            // AddClipContent; only the ID is kept, and ClipContent resolves the clip from it
            // later.
            _clipId = ((AddClipContent)editClip).ID;
            _logger = logger;
            _gAService = Application.Current.GetService<IGAService>();
            ApiClientInit();    //初始化素材状态推送监听
            // The static delegate is overwritten by each constructor, so only the most recently
            // created instance receives material events.
            OnBubbleTextMaterialEvent = OnBubbleTextMaterial;
            // Sets LoadingData and starts the category request; the list is filled later, when the
            // resulting DataAny event reaches OnBubbleTextMaterial.
            LoadTextBubble();
            AddDownLoadProgressEnevt();
        }

        /// <summary>
        /// 编辑界面
        /// </summary>
        public override object EditContainer => new Views.ComponentViewModels.TextBubbleEditView()
        {
            DataContext = this
        };

        /// <summary>
        /// 更新数据源
        /// </summary>
        /// <param name="editClip"></param>
        public override void UpdatePropertyValue(object editClip)
        {
            // The argument is not read; the selection is recomputed from the clip found by the
            // stored _clipId, against the list already loaded.
            SetDefaultSelected();
        }

        /// <summary>
        /// 执行下载素材
        /// </summary>
        /// <param name="bubbleModel"></param>
        public void ExecuteDownloadMaterial(TextBubbleModel bubbleModel)
        {
            // Marked as downloading before the request so the item shows progress at once;
            // UpdateDownLoadProgress clears the flag when the matching event reports completion.
            bubbleModel.Downloading = true;
            ApiClient.Download(ResourceTypes.Bubble, new List<MaterialModelProxy> { new MaterialModelProxy(bubbleModel.RawModel) });
        }

        /// <summary>
        /// 鼠标点击设置气泡
        /// </summary>
        /// <param name="bubbleModel"></param>
        public async Task SetSelectedBubbleByClick(TextBubbleModel bubbleModel)
        {
            // Reference comparison: clicking the bubble that is already selected does nothing, so
            // there is no analytics record and no canvas update.
            if (_selectedBubble == bubbleModel) { return; }
            _selectedBubble = bubbleModel;
            OnPropertyChanged(nameof(SelectedBubble));

            // The "None" entry has no RawModel, so choosing it is not recorded as bubble use, but
            // it is still sent to the canvas below.
            if(_selectedBubble.RawModel != null)
            {
                _gAService?.RecordBehavior(new UseBubbleTexts(_selectedBubble.Title));
            }

            //发送数据给界面
            await SendTextBubbleSelectedMessage();
        }

        /// <summary>
        /// 添加素材下载状态变化监听
        /// </summary>
        private void AddDownLoadProgressEnevt()
        {
            ApiClient.SetDownLoadProgressUp(ResourceTypes.Bubble, UpdateDownLoadProgress);
        }

        /// <summary>
        /// 更新本地数据下载状态
        /// </summary>
        /// <param name="downloadEvent"></param>
        private void UpdateDownLoadProgress(DownloadEventHandleModel downloadEvent)
        {
            // The "None" entry has no Id; an event for a material not in the list leaves
            // updateMaterial null and is ignored.
            var updateMaterial = _textBubbles.FirstOrDefault(t => t.Id == downloadEvent.MaterialModel.ID);
            if (updateMaterial == null) { return; }
            updateMaterial.Downloading = downloadEvent.IsDownloading;
            updateMaterial.IsDownload = downloadEvent.IsDownload;
            updateMaterial.Progress = downloadEvent.ProgressValue;
            //加载完成后 进度条隐藏
            if (updateMaterial.IsDownload)
            {
                // Completion overrides the progress and downloading values the event carried; for
                // example, a final event with ProgressValue 97 still shows 100.
                updateMaterial.Progress = 100;
                updateMaterial.Downloading = false;
            }
        }

        /// <summary>
        /// 素材下载监听
        /// </summary>
        /// <param name="materialEvent"></param>
        private void OnBubbleTextMaterial(MaterialEventEntity materialEvent)
        {
            // Other statuses are ignored; only DataAny carries the material list used to rebuild
            // TextBubbles.
            if (materialEvent.Status == MaterialEventType.DataAny)
            {
                LoadData(materialEvent.Materials);
            }
        }

        #region 获取素材数据

        /// <summary>
        /// 加载气泡文案数据
        /// </summary>
        private void LoadTextBubble()
        {
            LoadingData = true;
            ApiClient.LoadCategoryItems(MaterialCategoryType.Text_Bubble, string.Empty);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        private void LoadData(List<MaterialModel> Materials)
        {
            // Each DataAny event replaces the whole list, so the previous TextBubbleModel objects
            // and their Downloading and Progress state are discarded, and the selection is
            // recomputed at the end.
            _textBubbles.Clear();
            // The "None" entry always comes first and is already marked downloaded, with a
            // thumbnail from the Images folder under the application base directory.
            _textBubbles.Add(new TextBubbleModel()
            {
                Title = "None",
                ThumImagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images", "TextBubbleNone.png"),
                IsDownload = true
            });
            foreach (MaterialModel item in Materials)
            {
                _textBubbles.Add(new TextBubbleModel()
                {
                    Id = item.ID,
                    Title = item.DisplayName,
                    ThumImagePath = item.ThumImagePath,
                    RawModel = item,
                    IsDownload = item.IsDownload,
                });
            }
            // Must run after the list is filled, because it matches the clip's BubbleMaterial ID
            // against the new entries.
            SetDefaultSelected();
            LoadingData = false;
        }


        /// <summary>
        /// 设置默认选中
        /// </summary>
        private void SetDefaultSelected()
        {
            var bubbleMaterial = ClipContent.BubbleMaterial;
            // A clip without a bubble gives a null selection rather than the "None" entry; an ID
            // that is absent from the list also yields null through FirstOrDefault.
            if (bubbleMaterial == null)
            {
                _selectedBubble = null;
            }
            else
            {
                _selectedBubble = _textBubbles.FirstOrDefault(t => t.Id == bubbleMaterial.ID);
            }
            OnPropertyChanged(nameof(SelectedBubble));
        }

        /// <summary>
        /// ApiClient状态事件推送初始化
        /// </summary>
        private static void ApiClientInit()
        {
            // Double-checked lock: the outer test skips locking once registration is done, and the
            // inner test stops two threads that both passed the outer test from registering
            // OnMaterialEvent twice.
            if (!_isApiClientInitialized)
            {
                lock (_lockObject)
                {
                    if (!_isApiClientInitialized)
                    {
                        _isApiClientInitialized = true;
                        ApiClient.SetMaterialEvent(OnMaterialEvent);
                    }
                }
            }
        }

        private static object _lockObject = new object();
        private static bool _isApiClientInitialized = false;

        private static void OnMaterialEvent(MaterialEventEntity materialEvent)
        {
            // Forwards to whichever instance handler was stored last; before any instance sets
            // one, the event is dropped.
            OnBubbleTextMaterialEvent?.Invoke(materialEvent);
        }

        /// <summary>
        /// 设置气泡数据
        /// </summary>
        private async Task SendTextBubbleSelectedMessage()
        {
            await GetTextSegmentDataModel();
            await DiagramCanvasEdit.EditContainer.Instance.ChangeTextSticker(ClipContent, SelectedBubble.RawModel);
        }

        /// <summary>
        /// 获取文本对象的JSON序列化对象
        /// </summary>
        /// <returns></returns>
        private async Task<TextSegmentDataModel> GetTextSegmentDataModel()
        {
            JObject textObject = null;
            var jTextObject = await DiagramCanvasEdit.EditContainer.Instance.GetHtmlTextObjectEdit(ClipContent);
            // Null when the canvas returns no HTML text object for the clip, and the method then
            // returns null.
            if (jTextObject == null)
            {
                return null;
            }
            var textIndex = 0;
            // Scans every item and keeps the last one whose segmentIndex equals 0, so with
            // duplicate indexes the later item wins; ContainsKey skips items without the key
            // before the value is read.
            foreach (JObject item in jTextObject)
            {
                if (item.ContainsKey("segmentIndex") && item["segmentIndex"].ToObject<int>() == textIndex)
                {
                    textObject = item;
                }
            }
            return textObject == null ? null : textObject.ToObject<TextSegmentDataModel>();
        }
        #endregion 获取素材数据
    }
}
