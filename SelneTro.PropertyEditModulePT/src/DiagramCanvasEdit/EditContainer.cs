/*
 * Hosts a CefSharp page with a window.previewer object over a canvas, and keeps it in step with
 * the timeline elements chosen for editing. UpdateEditView starts a fresh screenshot folder,
 * captures frames and turns each element into camel-case JSON objects (image, animation, text,
 * svg, sticker, template text, video header or effect) that are sent to the page. Edits made in
 * the page come back as JSON through the bridge object into OnWebMessageReceived, which builds old
 * and new property models for ApiClient.SavePropertyEdit. The browser plugin, Instance, the
 * current PreviewEditEntity, the session folder and a pending bubble material are shared state.
 */
using SelneTro.Common;
using SelneTro.Common.Utls;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.GuideService.Interfaces;
using SelneTro.Infrastructure.Helpers;
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.MessengerModel.Timeline;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Plugin.Plugins.ChromiumWebPlugin;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.PropertyEditModulePT.Models;
using SelneTro.PropertyEditModulePT.Service;
using SelneTro.UICommon.Helper;
using SelneTro.UICommon.Helper.TimeLineItemHelper;
using SelneTro.Translation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MVVMLight.Messaging;
using System.Windows.Media;
using System.Windows.Threading;
using CefSharp;
using CefSharp.Wpf;
using SelneTro.PropertyEditModulePT.Views;
using SelneTro.BusinessControls.ClipContentViews;

namespace SelneTro.PropertyEditModulePT.DiagramCanvasEdit
{
    /// <summary>
    /// 编辑主窗口（类似dvpanel）
    /// </summary>
    public class EditContainer : DiagramCanvas
    {
        /// <summary>
        /// Resolved from the application's service container in the constructor. ImageToHtmlUrl and
        /// GetAllHtmlTextObjectsData call it with ?., while GetElementImage and GetEffectImage call
        /// it directly.
        /// </summary>
        private readonly LogFactory.ITF.ILog _logger;
        /// <summary>
        /// Parses text objects and SVG panels out of an element's HTML resource, writes edited text
        /// or SVG values back into that HTML, and converts sticker HTML back to text HTML.
        /// </summary>
        private readonly TextHtmlService _textHtmlService = new TextHtmlService();
        /// <summary>
        /// Parses sticker HTML into one sticker object, and produces updated or converted sticker
        /// HTML for the sticker save handlers.
        /// </summary>
        private readonly StickerHtmlService _stickerHtmlService = new StickerHtmlService();
        internal SelneTro.Models.Model.RatioModel.AspectRatioModel AspectRatio;

        /// <summary>
        /// Bound to RefreshEditItem in the constructor, so invoking it re-sends a non-text
        /// element's current properties to the page.
        /// </summary>
        internal Action<AbstractPropertiesModel> RefreshEditView { get; private set; }

        /// <summary>
        /// Points at the most recently constructed EditContainer. The static members
        /// AddWebBrowserToChild and Size go through it, so they act on that one instance.
        /// </summary>
        public static EditContainer Instance { get; private set; }


        public Action<object, EventArgs> OnChangedCompleted { get; set; }


        /// <summary>
        /// UpdateEditView reads this flag together with the entity's Screenshot flag to decide
        /// whether a single selected item triggers a fresh screenshot.
        /// </summary>
        private bool _isShowEditView;

        /// <summary>
        /// 是否显示编辑按钮
        /// </summary>
        internal bool IsShowEditView
        {
            get { return _isShowEditView; }
            set
            {
                _isShowEditView = value;
            }
        }

        /// <summary>
        /// Built from the latest Instance's Width and Height in device-independent units, and
        /// recomputed on every read.
        /// </summary>
        internal static System.Windows.Size Size => new System.Windows.Size(Instance.Width, Instance.Height);


        /// <summary>
        /// HTML选中对象预览
        /// </summary>
        private static ChromiumWebBrowserPlugin ChromiumWebBrowserPlugin { get; set; }


        /// <summary>
        /// WebBrowser
        /// </summary>
        private ChromiumWebBrowser WebBrowser => ChromiumWebBrowserPlugin?.ChromiumWebBrowser;

        /// <summary>
        /// Fixed parent folder under the timeline cache, created in the constructor. Each editing
        /// session gets its own GUID-named subfolder beneath it.
        /// </summary>
        private string _rootBackgroundCachePath;//编辑区域缓存文件夹
        /// <summary>
        /// The current session's screenshot folder. CreateTempBackgroundPath deletes the previous
        /// folder and replaces this path, and FindEditProducers reads the screenshot results from
        /// it.
        /// </summary>
        private string _backgroundCachePath;//编辑区域缓存文件夹
        /// <summary>
        /// Set by UpdateEditView. Screenshot, the frame-position helpers and the builders read it.
        /// RefreshBackground and RefreshEditItem return early while it is still null.
        /// </summary>
        private PreviewEditEntity _previewEditEntity;

        private IGuideService _guideService;//引导

        /// <summary>
        /// Stored only by SetPlayControl, and only when the sender is a WinForms PictureBox.
        /// </summary>
        private System.Windows.Forms.PictureBox _playerPictureBox;
        /// <summary>
        /// FFmpeg service used to read video display sizes and to extract single frames into the
        /// shared Elements cache.
        /// </summary>
        protected IFFmpeg _ffmpeg;

        private Border _backgroundBorder;

        public EditContainer()
        {
            // Must be assigned before AddWebBrowserToChild, which reads the static Instance to
            // find the canvas that receives the browser.
            Instance = this;

            // 如果已经准备好CEF，则直接添加到Children
            AddWebBrowserToChild();

            ClipToBounds = true;
            SnapsToDevicePixels = true;
            Background = System.Windows.Media.Brushes.Transparent;

            // Services come from the application container through GetService. The guide service
            // is used by SetSelectedOfMouse, and FFmpeg by the frame-extraction helpers.
            _logger = Application.Current.GetService<LogFactory.ITF.ILog>();
            _ffmpeg = Application.Current.GetService<IFFmpeg>();
            _guideService = Application.Current.GetService<IGuideService>();

            RefreshEditView = RefreshEditItem;

            // Hooks the base canvas's selection event. The handler passes the selected item on as
            // a CanvasItem, or as null when the item is of another type.
            base.SelectionChanged += DiagramCanvas_SelectionChanged;

            // Root folder for edit backgrounds. It is created once here, while per-session
            // subfolders are created and removed in CreateTempBackgroundPath.
            _rootBackgroundCachePath = Path.Combine(PathUtils.TimeLineCachePath, "EditBackgroundCache");
            if (!Directory.Exists(_rootBackgroundCachePath))
            {
                Directory.CreateDirectory(_rootBackgroundCachePath);
            }
            _backgroundBorder = new Border();
            Children.Add(_backgroundBorder);

            // Creates the first session folder. _backgroundCachePath is still null at this point,
            // and Directory.Exists returns false for null, so nothing is deleted.
            CreateTempBackgroundPath();
        }

        /// <summary>
        /// 使用指定的ChromiumWebBrowserPlugin
        /// </summary>
        /// <param name="plugin"></param>
        public static void SetChromiumWebBrowserPlugin(ChromiumWebBrowserPlugin plugin)
        {
            // The plugin is held in a static property, so every EditContainer shares one browser.
            // Legacy binding is turned on before attaching, which lets the bridge registered in
            // SetWebMessageReceived reach the page without the page calling
            // CefSharp.BindObjectAsync.
            ChromiumWebBrowserPlugin = plugin;
            // 手动启用遗留绑定功能
            ChromiumWebBrowserPlugin.ChromiumWebBrowser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            AddWebBrowserToChild();
        }

        private static void AddWebBrowserToChild()
        {
            // Runs only while Children is empty. The constructor calls this before adding the
            // background border, so the browser becomes the first child. After the border is
            // added, later calls add nothing. If the plugin is still null here, the browser is
            // skipped.
            if (Instance != null && Instance.Children.Count == 0 && ChromiumWebBrowserPlugin != null)
            {
                // The bridge is registered first, then the view is added as a child, then the load
                // handler is attached. Each successful attachment subscribes FrameLoadEnd once.
                Instance.SetWebMessageReceived();
                Instance.Children.Add(ChromiumWebBrowserPlugin.View);
                Instance.WebBrowser.FrameLoadEnd += Instance.WebBrowser_FrameLoadEnd;
            }
        }

        /// <summary>
        /// Set to true on the first FrameLoadEnd and never reset. Later frame loads therefore skip
        /// the language and size setup, and SetBounds uses the flag to decide whether to push the
        /// canvas size at once.
        /// </summary>
        private bool _isLoaded;

        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (!_isLoaded)
            {
                SetWebviewLanguage();
                _isLoaded = true;
                
                // 在页面加载完成后设置画布大小
                Application.Current.Dispatcher.Invoke(()=>
                {
                    // The size script runs through the application dispatcher, where Width and
                    // Height can be read. CefSharp raises FrameLoadEnd on its own thread, not on
                    // the WPF one.
                    SetWebBrowserCanvasSize();
                });
            }
        }

        /// <summary>
        /// The browser control is resized to the canvas size before the base class applies the
        /// bounds. The page canvas gets the new size only after the first frame has loaded; before
        /// that, the FrameLoadEnd handler sends it.
        /// </summary>
        public override void SetBounds(double width, double height)
        {
            if (WebBrowser != null)
            {
                WebBrowser.Width = width;
                WebBrowser.Height = height;
            }
            base.SetBounds(width, height);
            
            // 如果已加载，立即应用新的画布大小
            if (_isLoaded)
            {
                SetWebBrowserCanvasSize();
            }
        }

        public override void SetWebviewLanguage()
        {
            // Holds the translated labels for the page's copy, cut and paste items. They are sent
            // as one object; if window.previewer is missing, the page only logs a console error.
            var jsonData = new Dictionary<string, string>
            {
                ["Webview_Copy"] = LanguageLoader._T("Webview_Copy"),
                ["Webview_Cut"] = LanguageLoader._T("Webview_Cut"),
                ["Webview_Paste"] = LanguageLoader._T("Webview_Paste")
            };
            // Json.NET output is a valid JavaScript object literal and is pasted straight into the
            // script, so quotes inside translated text arrive escaped.
            string dataModelJson = JsonConvert.SerializeObject(jsonData);
            string script = $@"
            (function() {{
                if (window.previewer) {{
                    const dataModel = {dataModelJson};       
                    window.previewer.setLanguage(dataModel);
                }} else {{
                    console.error('Previewer instance not found on window object.');
                }}
            }})();
        ";
            // ExecuteScriptAsync returns no result, and the call does not wait for the page to run
            // the script.
            WebBrowser?.ExecuteScriptAsync(script);
        }

        /// <summary>
        /// 根据鼠标的点选定object
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public async Task SetSelectedOfMouse(double x, double y)
        {
            //引导层显示的时候，屏蔽掉选择对象
            if (_guideService.IsShowGuide())
            {
                return;
            }

            //截图并更新html预览背景图片
            ApiClient.TakePlayViewScreenshot();
            await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //将遮罩控件置顶
                ApiClient.ShadowControlBringToFront(true);
            }));

            //等待截图和背景图片更新
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await RefreshBackground();
            }));

            // x and y are screen coordinates. PointFromScreen maps them into the canvas, and
            // dividing by the size gives fractions: a point 200 units from the left of an 800-wide
            // canvas gives 0.25. A zero size yields 0 instead of dividing.
            System.Windows.Point position = PointFromScreen(new System.Windows.Point(x, y));
            double xPercent = Width > 0 ? position.X / Width : 0.0;
            double yPercent = Height > 0 ? position.Y / Height : 0.0;
            await SetHtmlObjectSelectedOfMouse(xPercent, yPercent);

            //等待html对象渲染和选中，会触发EditViewController的html预览对象选中事件
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // The 150 ms wait is fixed, not a signal from the page. The preview edit view is
                // switched on whether or not an object was selected.
                await Task.Delay(150);
                //显示预览编辑界面
                ApiClient.SwitchPreviewEditView(true);
            }));
        }

        /// <summary>
        /// 未编辑对象的时候,隐藏界面,这里是预览区域(子类Canvas),也是GetSplitContainer的事件触发者
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DiagramCanvas_SelectionChanged(object sender, SelneTro.Controls.SelectionChangedEventArgs e)
        {
            // SelectItem is cast with as, so a selection that is not a CanvasItem reaches
            // DoSelectionChanged as null.
            var selectCanvasItem = e.SelectItem as CanvasItem;
            DoSelectionChanged(selectCanvasItem);
        }

        private void DoSelectionChanged(CanvasItem canvasItem)
        {

        }

        public override void SetPlayControlBackGround()
        {
        }
        public override void SetPlayControl(object sender)
        {
            // Any sender other than a WinForms PictureBox leaves the stored control unchanged.
            System.Windows.Forms.PictureBox figure = sender as System.Windows.Forms.PictureBox;
            if (figure != null)
            {
                _playerPictureBox = figure;
            }
        }

        public void ClearPropertyEditCacheEditPreview()
        {
            Clear();
            SetPlayControlBackGround();
        }

        /// <summary>
        /// Captures the control's window through its handle at its current pixel size, then lets
        /// drawAction paint over the bitmap. Any failure during capture or drawing returns null.
        /// The caller owns the returned bitmap.
        /// </summary>
        private Bitmap GetPlayControl(System.Windows.Forms.Control control, Action<Graphics> drawAction)
        {
            try
            {
                Bitmap bitmap = CaptureImageUtil.CaptureControl(control.Handle, control.Width, control.Height);
                if (drawAction != null)
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        drawAction.Invoke(g);
                    }
                }
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 更新编辑界面
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task UpdateEditView(PreviewEditEntity entity)
        {
            // The new entity becomes current before any other step, because
            // CreateTempBackgroundPath's callers, Screenshot, CreateHtmlEdit and the position
            // helpers all read _previewEditEntity.
            var oldEntity = _previewEditEntity;
            _previewEditEntity = entity;

            // Every update starts a fresh screenshot folder, so FindEditProducers no longer finds
            // the previous entity's images.
            CreateTempBackgroundPath();
            var reCreate = false;
            var previewEditItemList = entity.SelectionItemList;
            var selectedItem = previewEditItemList.FirstOrDefault()?.Element;
            var reload = entity.ReloadEdit;
            var editItems = entity.EditItems;

            // A fresh screenshot is taken only when exactly one item is selected and either the
            // edit view is shown or the entity asks for one. With zero or several items, or with
            // neither flag set, CreateHtmlEdit works from an empty session folder.
            if (previewEditItemList.Count == 1)
            {
                if (IsShowEditView||_previewEditEntity.Screenshot)
                {
                    reCreate = true;
                }
            }

            if (reCreate)
            {
                Screenshot();
            }

            //创建编辑对象，html，用作选择渲染对象
            await CreateHtmlEdit();

            //选择编辑元素
            if (selectedItem != null)
            {
                // Only the first selected element is selected in the page, even when the selection
                // list holds several.
                await SelectHtmlObjectById(selectedItem.ID);
            }
        }

        /// <summary>
        /// 刷新HTML对象编辑内容
        /// </summary>
        public async Task RefreshHtmlObjectEdit(ContentBase content)
        {
            // Only text content is refreshed; RefreshHtmlObjectEditProperty returns at once for
            // null or non-text content.
            await RefreshHtmlObjectEditProperty(content);
        }

        /// <summary>
        /// 创建html编辑所需的参数
        /// </summary>
        /// <returns></returns>
        private async Task CreateHtmlEdit()
        {
            // FindEditProducers reads the session folder. Each producer's Id is matched against an
            // element ID to pick that element's screenshot.
            var producerInfos = EditBackgroundYuv.FindEditProducers(_backgroundCachePath);

            var parsedDatas = new List<HtmlObjectParsedData>();
            // Iterates EditItems rather than the selection, so every element being edited gets
            // page objects. The raw material type picks the builder: text can yield several
            // objects, effects yield one only when they are overlay effects with a webm resource,
            // and other types yield none.
            foreach (var item in _previewEditEntity.EditItems)
            {
                var clipContent = item.Element;

                //截图信息
                var screenshortProducer = producerInfos.FirstOrDefault(t => t.Id == clipContent.ID);

                //图片
                if (clipContent.RawModel._Type == MaterialType.Media)
                {
                    parsedDatas.Add(this.CreateHtmlMediaElement(clipContent as AddClipContent, screenshortProducer?.ImagePath));
                }
                else if (clipContent.RawModel._Type == MaterialType.Animation)
                {
                    parsedDatas.Add(this.CreateHtmlAnimationElement(clipContent as AddClipContent, screenshortProducer?.ImagePath));
                }
                else if (clipContent.RawModel._Type == MaterialType.Text)
                {
                    //文本,包括媒体，纯文本，气泡，特效，视频片头中的文本
                    parsedDatas.AddRange(this.CreateHtmlTextElement(clipContent as AddClipContent, screenshortProducer?.ImagePath));
                }
                else if (clipContent.RawModel._Type == MaterialType.Effects)
                {
                    if(clipContent.RawModel.IsOverlayEffects())
                    {
                        var obj = this.CreateEffectHtmlObject(clipContent as AddFilterContent, screenshortProducer?.ImagePath);
                        if (obj != null)
                        {
                            parsedDatas.Add(obj);
                        }
                    }
                }
            }

            // clear is true, so the page drops its current objects before the new set is created.
            // Objects from an earlier entity therefore do not linger.
            await CreateHtmlObjectWithParsedData(parsedDatas, true);
        }

        /// <summary>
        /// 创建文本编辑的dom,不要的清空，只保留用到的
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        private async Task CreateVirtualHtmlTextObjectEdit(AddClipContent clipContent)
        {
            //文本,包括媒体，纯文本，气泡，特效，视频片头中的文本,统一使用CreateHtmlTextElement方法创建
            var elements = CreateHtmlTextElement(clipContent, "", false, true);

            // Passes an empty image path, no reset and isVirtual true, so every created text and
            // SVG object is flagged virtual. No clear is sent, so the page keeps its other
            // objects.
            await CreateHtmlObjectWithParsedData(elements);
        }

        /// <summary>
        /// 获得文本编辑界面需要的数据
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        internal async Task<JArray> GetHtmlTextObjectEdit(AddClipContent clipContent)
        {
            //如果返回为null则创建它
            if(await GetAllHtmlTextObjectsData(clipContent.ID)==null)
            {
                // A null result means the page has no text data for this ID. All virtual objects
                // are removed first, so only this element's virtual copies exist afterwards. The
                // data is then queried again, and that query can still return null.
                await DeleteAllVirtualObjects();
                await CreateVirtualHtmlTextObjectEdit(clipContent);
            }

            return await GetAllHtmlTextObjectsData(clipContent.ID);
        }

        /// <summary>
        /// 是否与当前的编辑对象相同
        /// </summary>
        /// <param name="oldEditEntity"></param>
        /// <returns></returns>
        private bool IsSamePreviewEditEntity(PreviewEditEntity oldEditEntity)
        {
            var result = false;
            // Two entities match when both have the same non-zero number of edit items and the
            // same frame, and every current item's ID appears among the old items. The check runs
            // one way only, so current [A, A] against old [A, B] counts as the same.
            if (_previewEditEntity != null && oldEditEntity != null
                && _previewEditEntity.EditItems.Count > 0
                && oldEditEntity.EditItems.Count > 0
                && _previewEditEntity.EditItems.Count == oldEditEntity.EditItems.Count
                && _previewEditEntity.Frame == oldEditEntity.Frame)
            {
                foreach (var item in _previewEditEntity.EditItems)
                {
                    var n = oldEditEntity.EditItems.FirstOrDefault(t => t.Element.ID == item.Element.ID);
                    if (n == null)
                    {
                        return result;
                    }
                }
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 建立临时用作背景的文件夹
        /// </summary>
        private void CreateTempBackgroundPath()
        {
            // A failed delete, for example while a file inside is still open, is only written to
            // the console. The old folder stays on disk and a new one is created anyway.
            if (Directory.Exists(_backgroundCachePath))
            {
                try
                {
                    Directory.Delete(_backgroundCachePath, true);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Delete:" + _backgroundCachePath + ",fail:" + e.Message);
                }
            }
            // Format N gives 32 hex digits without dashes, so each session gets a new folder name.
            _backgroundCachePath = Path.Combine(_rootBackgroundCachePath, Guid.NewGuid().ToString("N"));
            if (!Directory.Exists(_backgroundCachePath))
            {
                Directory.CreateDirectory(_backgroundCachePath);
            }
        }

        internal async Task RefreshBackground()
        {
            if (_previewEditEntity == null) return;

            var selectedItems = _previewEditEntity.SelectionItemList;
            var editItems = _previewEditEntity.EditItems;

            // Only the first edit item's screenshot, named element ID plus .png in the session
            // folder, is checked. When that file is missing, a full Screenshot pass runs for all
            // items.
            if (editItems.Any())
            {
                var first = editItems.First();

                if (!File.Exists(Path.Combine(_backgroundCachePath, first.Element.ID + ".png")))
                {
                    Screenshot();
                }
            }

            var producerInfos = EditBackgroundYuv.FindEditProducers(_backgroundCachePath);

            //更新背景
            var list = new List<ElementBackgroundModel>();

            // Effect, template and video-text backgrounds come from the shared Elements cache. The
            // file name is the raw material ID, an underscore, the frame position and .png, so ID
            // m1 at position 48 gives m1_48.png.
            var timelimeCachePath = Path.Combine(PathUtils.TimeLineCachePath, "Elements");

            foreach (var item in editItems)
            {
                var clipContent = item.Element;
                //截图信息
                var screenshortProducer = producerInfos.FirstOrDefault(t => t.Id == clipContent.ID);

                // The order matters: overlay effects are checked before template text and video
                // text. Anything else falls back to its session screenshot, whose path is null
                // when no screenshot was produced.
                if (item.ElementType == TimeLineItemType.Effects && item.Element.RawModel.IsOverlayEffects())
                {
                    int position = CalcEffectImagePosition(clipContent);
                    string videoResource = Path.Combine(timelimeCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                    list.Add(new ElementBackgroundModel() { id = clipContent.ID, src = videoResource });
                }
                else if (clipContent.RawModel.IsMediaTextTemplate())
                {
                    int position = CalcEffectImagePosition(clipContent);
                    string videoResource = Path.Combine(timelimeCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                    list.Add(new ElementBackgroundModel() { id = clipContent.ID, src = videoResource });
                }
                else if (clipContent.RawModel.IsVideoText())
                {
                    int position = GetVideoPosition(_previewEditEntity.Frame, clipContent);
                    string videoResource = Path.Combine(timelimeCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                    list.Add(new ElementBackgroundModel() { id = clipContent.ID, src = videoResource });
                }
                else
                {
                    // A null src is later turned into an empty string by ImageToHtmlUrl, which
                    // also logs the missing file.
                    list.Add(new ElementBackgroundModel() { id = clipContent.ID, src = screenshortProducer?.ImagePath });
                }
            }

            // SetHtmlElementBackground rewrites each src into a data URL before sending the list
            // to the page.
            await SetHtmlElementBackground(list);
        }

        private bool Screenshot()
        {
            // For the entity's current frame, video-like elements are registered for the player to
            // capture into the session folder. Video text, template text and overlay effects
            // instead get single frames extracted into the Elements cache right away.
            ProducersScreenshot screenshot = new ProducersScreenshot();
            screenshot.OutPath = _backgroundCachePath;
            screenshot.Position = _previewEditEntity.Frame;
            foreach (var item in _previewEditEntity.EditItems)
            {
                var content = item.Element;
                if (content != null)
                {
                    //生成截图
                    if (item.ElementType == TimeLineItemType.AudioAndVideo ||
                        item.ElementType == TimeLineItemType.Video ||
                        item.ElementType == TimeLineItemType.ELEMENT)
                    {
                        var clip = new ScreenshotProducer();
                        clip.ID = content.ID;
                        clip.TrackID = content.TrackID;
                        screenshot.Producers.Add(clip);
                    }
                    else if (content.RawModel.IsVideoText())
                    {
                        //抽取图片
                        string resource = content.RawModel.PreviewPath;
                        var vi = _ffmpeg.GetVideoInfo(resource);
                        // GetElementImage maps the timeline frame onto a frame of the source video
                        // before extracting it.
                        GetElementImage(content, resource);
                    }
                    else if (content.RawModel.IsMediaTextTemplate())
                    {
                        string resource = content.RawModel.PreviewPath;
                        // Template text and overlay effects use CalcEffectImagePosition instead,
                        // which wraps the frame within the material's duration.
                        GetEffectImage(content, resource);
                    }
                    else if (content.RawModel._Type == MaterialType.Effects && content.RawModel.IsOverlayEffects())
                    {
                        AddFilterContent flit = content as AddFilterContent;
                        if (flit != null)
                        {
                            // An effect's source file comes from the resource entry of its
                            // property bag, not from PreviewPath.
                            var resource = (flit.Property["resource"]).ToString();
                            GetEffectImage(content, resource);
                        }
                    }
                }
            }
            // Every caller ignores the returned success flag.
            return ApiClient.Screenshot(screenshot);

        }

        /// <summary>
        /// 清空编辑内容
        /// </summary>
        private void Clear()
        {

        }

        /// <summary>
        /// 编辑单个素材项属性
        /// </summary>
        /// <param name="propertiesModel"></param>
        private void RefreshEditItem(AbstractPropertiesModel propertiesModel)
        {
            if (_previewEditEntity == null) return;

            // Matches the model's Id against the element IDs of the current edit items. A model
            // for an element outside the entity is ignored.
            var editItem = _previewEditEntity.EditItems.FirstOrDefault(t => t.Element.ID == propertiesModel.Id);
            if (editItem == null) return;

            var clipContent = editItem.Element as AddClipContent;
            //文本是由html预览生成属性传入，这里不处理
            if(clipContent.RawModel._Type != MaterialType.Text)
            {
                // Rebuilds that element's page objects from its current properties and sends them
                // with refreshObjectProperty.
                this.RefreshHtmlObjectProperty(clipContent);
            }
        }


        private void ChangedCompleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 获得编辑管理
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        internal DiagramEditBase GetEditManage(AddClipContent clipContent)
        {
            return null;
        }

        // ============ WebBrowser画布大小设置 ============

        private void SetWebBrowserCanvasSize()
        {
            // A zero or negative width skips the call. Both sizes are cast to int, so 1280.6 by
            // 720.4 becomes 1280 by 720.
            if (Width <= 0)
                return;

            var js = $"if (window.previewer) {{ window.previewer.setCanvasSize({(int)Width}, {(int)Height}); }}";

            if (WebBrowser != null)
            {
                WebBrowser?.ExecuteScriptAsync(js);
            }
        }

        // ============ WebBrowser消息处理 ============

        private void SetWebMessageReceived()
        {
            if (WebBrowser != null)
            {
                // Registers the bridge under the name bridge with isAsync true, so calls from the
                // page return promises. JsBridge receives OnWebMessageReceived as its callback.
                WebBrowser.JavascriptObjectRepository.Register("bridge", new JsBridge(OnWebMessageReceived), true);
            }
        }

        /// <summary>
        /// 对应html的window.bridge.postMessage，处理隐藏对象相关
        /// </summary>
        /// <param name="msg"></param>
        private void OnWebMessageReceived(string msg)
        {
            try
            {
                // Messages are JSON objects with a type and an optional data object. A message
                // without a type is dropped. Malformed JSON, or any exception thrown by a handler
                // below, ends in the empty catch.
                var jsonData = JsonConvert.DeserializeObject<JObject>(msg);
                if (!jsonData.ContainsKey("type"))
                    return;

                var type = jsonData["type"].ToString();
                JObject data = null;
                if (jsonData.ContainsKey("data"))
                {
                    data = jsonData["data"] as JObject;
                }

                //select 为选取对象上报事件，update为编辑过程上报事件
                if (type == "select")
                {
                    OnWebObjectSelectChange(data);
                }
                else if (data != null)
                {
                    if (type == "update")
                    {
                        this.OnWebObjectPropertyChange(data);
                    }
                    else if (type == "textToSticker")
                    {
                        SaveTextToStickerText(data);
                    }
                    else if (type == "stickerToText")
                    {
                        SaveStickerTextToText(data);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///选中html预览对象
        /// </summary>
        /// <param name="jData"></param>
        private void OnWebObjectSelectChange(JObject jData)
        {
            var editItems = new List<PropertyEditEntity>();
            ContentBase content = null;
            if (jData != null)
            {
                // mainId wins over id when it is present, so a text fragment with its own
                // generated ID resolves to the element that owns it.
                var id = jData["id"]?.ToString();
                var mainId = jData["mainId"]?.ToString();
                if (!string.IsNullOrEmpty(mainId))
                {
                    id = mainId;
                }

                content = ApiClient.GetClipContentById(id);
                // An ID that matches no clip ends the method, and neither the property view nor
                // the timeline is updated.
                if (content == null) return;


                // The raw selection JSON travels with the entity as TextDataModel.
                editItems.Add(new PropertyEditEntity(content) { TextDataModel = jData });
            }
            //系统后台处理选择列表
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //处理添加混色器的属性传入。
                Views.PropertyEditMainView.ActionUpdatePropertyEdit?.Invoke(new RefreshPropertyEditEntity()
                {
                    EditItems = editItems,
                    ReloadEdit = true

                });

            }));

            // After the property view is updated, the timeline is told which element is selected.
            // With null data, both receive empty lists, which clears the selection.
            SetTimelineSelected(content);
        }

        private void SetTimelineSelected(ContentBase content)
        {
            //选中对象列表
            var timelineSelectedItems = new List<TimelineSelectedItemModel>();
            // The list holds at most one entry, ID plus track ID. It is sent on the dispatcher
            // thread with the preview-selection token.
            if (content != null)
            {
                timelineSelectedItems.Add(new TimelineSelectedItemModel() { Id = content.ID, TrackId = content.TrackID });
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Messenger.Default.Send(timelineSelectedItems, ProfessionalTrackMessageTokenType.PreviewSelectItemChanged);
            }));
        }

        private void OnWebObjectPropertyChange(JObject jData)
        {
            // The nested type picks the save handler, and an unrecognised type does nothing. A
            // missing type throws, and the exception ends in OnWebMessageReceived's catch.
            var type = jData["type"].ToString();

            if (type == "animation")
            {
                this.SaveHtmlAnimationEdit(jData);
            }
            else if (type == "image")
            {
                this.SaveHtmlImageEdit(jData);
            }
            else if (type == "text")
            {
                this.SaveHtmlTextEdit(jData);
            }
            else if (type == "svg")
            {
                this.SaveHtmlSvgEdit(jData);
            }
            else if (type == "textVideoHeader")
            {
                this.SaveTextVideoHeaderEdit(jData);
            }
            else if (type == "sticker")
            {
                this.SaveHtmlStickerTextEdit(jData);
            }
            else if (type == "templateText")
            {
                this.SaveTemplateTextBackgroumd(jData);
            }
        }

        private void SaveHtmlAnimationEdit(JObject jData)
        {
            // oldValue and newValue carry the page's transform before and after the edit. The clip
            // is looked up by the old value's id. Fields map one to one: percent offsets go to
            // Transform_X and Transform_Y, and flips go to Flip_H and Flip_V.
            var oldValue = jData["oldValue"].ToObject<HtmlPreviewerBaseData>();
            var newValue = jData["newValue"].ToObject<HtmlPreviewerBaseData>();
            var content = ApiClient.GetClipContentById(oldValue.id);
            if (content == null) return;

            var oldProperty = new ResizeEditPropertiesModel
            {
                Scale_X = oldValue.scaleX,
                Scale_Y = oldValue.scaleY,
                Flip_H = oldValue.flipX,
                Flip_V = oldValue.flipY,
                Rotate = oldValue.rotation,
                Transform_X = oldValue.offsetXPercent,
                Transform_Y = oldValue.offsetYPercent
            };

            var newProperty = new ResizeEditPropertiesModel
            {
                Scale_X = newValue.scaleX,
                Scale_Y = newValue.scaleY,
                Flip_H = newValue.flipX,
                Flip_V = newValue.flipY,
                Rotate = newValue.rotation,
                Transform_X = newValue.offsetXPercent,
                Transform_Y = newValue.offsetYPercent
            };

            // Both models are handed over, so SavePropertyEdit receives the before and after state
            // of the same element.
            ApiClient.SavePropertyEdit(content, oldProperty, newProperty, 0);
        }

        /// <summary>
        /// 保存html图像编辑属性
        /// </summary>
        /// <param name="jData"></param>
        private void SaveHtmlImageEdit(JObject jData)
        {
            var oldValue = jData["oldValue"].ToObject<HtmlPreviewerBaseData>();
            var newValue = jData["newValue"].ToObject<HtmlPreviewerBaseData>();
            // Uses the same mapping as SaveHtmlAnimationEdit, driven by image objects in the page.
            // The clip ID comes from the old value.
            var content = ApiClient.GetClipContentById(oldValue.id);
            if (content == null) return;

            var oldProperty = new ResizeEditPropertiesModel
            {
                Scale_X = oldValue.scaleX,
                Scale_Y = oldValue.scaleY,
                Flip_H = oldValue.flipX,
                Flip_V = oldValue.flipY,
                Rotate = oldValue.rotation,
                Transform_X = oldValue.offsetXPercent,
                Transform_Y = oldValue.offsetYPercent
            };

            var newProperty = new ResizeEditPropertiesModel
            {
                Scale_X = newValue.scaleX,
                Scale_Y = newValue.scaleY,
                Flip_H = newValue.flipX,
                Flip_V = newValue.flipY,
                Rotate = newValue.rotation,
                Transform_X = newValue.offsetXPercent,
                Transform_Y = newValue.offsetYPercent
            };

            ApiClient.SavePropertyEdit(content, oldProperty, newProperty, 0);
        }

        /// <summary>
        /// 保存视频片头属性
        /// </summary>
        /// <param name="jData"></param>
        private void SaveTextVideoHeaderEdit(JObject jData)
        {
            var oldValue = jData["oldValue"].ToObject<HtmlPreviewerBaseData>();
            var newValue = jData["newValue"].ToObject<HtmlPreviewerBaseData>();
            // Uses the same mapping again, here for the video header background object. The text
            // inside the header is saved through the text handler instead.
            var content = ApiClient.GetClipContentById(oldValue.id);
            if (content == null) return;

            var oldProperty = new ResizeEditPropertiesModel
            {
                Scale_X = oldValue.scaleX,
                Scale_Y = oldValue.scaleY,
                Flip_H = oldValue.flipX,
                Flip_V = oldValue.flipY,
                Rotate = oldValue.rotation,
                Transform_X = oldValue.offsetXPercent,
                Transform_Y = oldValue.offsetYPercent
            };

            var newProperty = new ResizeEditPropertiesModel
            {
                Scale_X = newValue.scaleX,
                Scale_Y = newValue.scaleY,
                Flip_H = newValue.flipX,
                Flip_V = newValue.flipY,
                Rotate = newValue.rotation,
                Transform_X = newValue.offsetXPercent,
                Transform_Y = newValue.offsetYPercent
            };

            ApiClient.SavePropertyEdit(content, oldProperty, newProperty, 0);
        }


        /// <summary>
        /// 保存特制背景图属性
        /// </summary>
        /// <param name="jData"></param>
        private void SaveTemplateTextBackgroumd(JObject jData)
        {
            var oldValue = jData["oldValue"].ToObject<HtmlPreviewerBaseData>();
            var newValue = jData["newValue"].ToObject<HtmlPreviewerBaseData>();
            // Uses the same mapping for the background image of a template text. Its text children
            // report separately as text.
            var content = ApiClient.GetClipContentById(oldValue.id);
            if (content == null) return;

            var oldProperty = new ResizeEditPropertiesModel
            {
                Scale_X = oldValue.scaleX,
                Scale_Y = oldValue.scaleY,
                Flip_H = oldValue.flipX,
                Flip_V = oldValue.flipY,
                Rotate = oldValue.rotation,
                Transform_X = oldValue.offsetXPercent,
                Transform_Y = oldValue.offsetYPercent
            };

            var newProperty = new ResizeEditPropertiesModel
            {
                Scale_X = newValue.scaleX,
                Scale_Y = newValue.scaleY,
                Flip_H = newValue.flipX,
                Flip_V = newValue.flipY,
                Rotate = newValue.rotation,
                Transform_X = newValue.offsetXPercent,
                Transform_Y = newValue.offsetYPercent
            };

            ApiClient.SavePropertyEdit(content, oldProperty, newProperty, 0);
        }

        /// <summary>
        /// 保存html文字属性
        /// </summary>
        /// <param name="jData"></param>
        private void SaveHtmlTextEdit(JObject jData)
        {
            TextEditPropertiesModel oldProperties = null;
            TextEditPropertiesModel newProperties = null;

            AddClipContent clipContent = null;
            // oldValue arrives either as one text object or as an array of them. Any other shape
            // leaves both models null, and nothing is saved.
            if (jData["oldValue"] is JObject)
            {
                var oldValue = jData["oldValue"].ToObject<TextObjectDataModel>();
                var newValue = jData["newValue"].ToObject<TextObjectDataModel>();
                //文本的id是随时新生成的,应以主属性ID为准
                clipContent = ApiClient.GetClipContentById(oldValue.MainId) as AddClipContent;
                if (clipContent == null) return;

                // The element's current HTML file on disk is the old state. The new state is that
                // HTML with the edited values merged in, and each model receives the same HTML for
                // both of its arguments.
                var oldHtml = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
                var newHtml = _textHtmlService.UpdateHtmlContent(oldHtml, newValue);
                oldProperties = new TextEditPropertiesModel(oldHtml,oldHtml);
                newProperties = new TextEditPropertiesModel(newHtml, newHtml);
            }
            else if (jData["oldValue"] is JArray)
            {
                // For an array, the first entry's MainId identifies the clip. An empty array makes
                // First throw, and the message handler's catch swallows the exception.
                var oldValue = jData["oldValue"].ToObject<List<TextObjectDataModel>>();
                var newValue = jData["newValue"].ToObject<List<TextObjectDataModel>>();
                //文本的id是随时新生成的,应以主属性ID为准
                clipContent = ApiClient.GetClipContentById(oldValue.First().MainId) as AddClipContent;
                if (clipContent == null) return;

                var oldHtml = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
                var newHtml = _textHtmlService.UpdateHtmlContent(oldHtml, newValue);

                oldProperties = new TextEditPropertiesModel(oldHtml, oldHtml);
                newProperties = new TextEditPropertiesModel(newHtml, newHtml);
            }

            if (oldProperties != null && newProperties != null)
            {
                ApiClient.SavePropertyEdit(clipContent, oldProperties, newProperties, 0);
            }
        }

        /// <summary>
        /// 保存HTML贴纸文字属性
        /// </summary>
        /// <param name="jData"></param>
        private void SaveHtmlStickerTextEdit(JObject jData)
        {
            TextEditPropertiesModel oldProperties = null;
            TextEditPropertiesModel newProperties = null;

            AddClipContent clipContent = null;
            // Only newValue is read. The old state is taken from the clip itself: its HTML file,
            // its bubble material and its current resize properties.
            var newValue = jData["newValue"].ToObject<StickerObjectDataModel>();
            //文本的id是随时新生成的,应以主属性ID为准
            clipContent = ApiClient.GetClipContentById(newValue.MainId) as AddClipContent;
            if (clipContent == null) return;

            var oldHtml = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
            var newHtml = _stickerHtmlService.UpdateHtmlContent(oldHtml, newValue);

            oldProperties = new TextEditPropertiesModel(oldHtml, oldHtml);
            oldProperties.BubbleMaterial = clipContent.BubbleMaterial;
            oldProperties.ResizeModel = ElementHelper.GetProperty(clipContent);

            newProperties = new TextEditPropertiesModel(newHtml, newHtml);
            // A bubble picked through ChangeTextSticker replaces the old one; otherwise the
            // existing bubble is kept.
            newProperties.BubbleMaterial = _selectedBubbleMaterial != null ? _selectedBubbleMaterial : oldProperties.BubbleMaterial;
            // The resize model starts from the clip's properties and then takes scale, offset and
            // rotation from the page. Flips therefore stay as they were.
            newProperties.ResizeModel = ElementHelper.GetProperty(clipContent);
            newProperties.ResizeModel.Scale_X = newValue.ScaleX;
            newProperties.ResizeModel.Scale_Y = newValue.ScaleY;
            newProperties.ResizeModel.Transform_X = newValue.TransformX;
            newProperties.ResizeModel.Transform_Y = newValue.TransformY;
            newProperties.ResizeModel.Rotate = newValue.Rotation;

            ApiClient.SavePropertyEdit(clipContent, oldProperties, newProperties, 0);

            // Cleared after saving, so a later save does not reuse the picked bubble.
            _selectedBubbleMaterial = null;
        }

        /// <summary>
        /// 转换html文字为贴纸
        /// </summary>
        /// <param name="jData"></param>
        private void SaveTextToStickerText(JObject jData)
        {
            TextEditPropertiesModel oldProperties = null;
            TextEditPropertiesModel newProperties = null;

            AddClipContent clipContent = null;
            // Handles the textToSticker message. The clip's text HTML is converted into sticker
            // HTML using the sticker values from the page.
            var newValue = jData["newValue"].ToObject<StickerObjectDataModel>();
            clipContent = ApiClient.GetClipContentById(newValue.MainId) as AddClipContent;
            if (clipContent == null) return;

            var oldHtml = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
            var newHtml = _stickerHtmlService.ConvertToStickerHtml(oldHtml, newValue);

            oldProperties = new TextEditPropertiesModel(oldHtml, oldHtml);
            oldProperties.BubbleMaterial = clipContent.BubbleMaterial;
            oldProperties.ResizeModel = ElementHelper.GetProperty(clipContent);

            newProperties = new TextEditPropertiesModel(newHtml, newHtml);
            // Takes the bubble that ChangeTextSticker stored before calling ConvertTextToSticker.
            // Unlike SaveHtmlStickerTextEdit, there is no fallback to the old bubble.
            newProperties.BubbleMaterial = _selectedBubbleMaterial;
            newProperties.ResizeModel = ElementHelper.GetProperty(clipContent);
            newProperties.ResizeModel.Scale_X = newValue.ScaleX;
            newProperties.ResizeModel.Scale_Y = newValue.ScaleY;
            newProperties.ResizeModel.Transform_X = newValue.TransformX;
            newProperties.ResizeModel.Transform_Y = newValue.TransformY;
            newProperties.ResizeModel.Rotate = newValue.Rotation;

            ApiClient.SavePropertyEdit(clipContent, oldProperties, newProperties, 0);

            _selectedBubbleMaterial = null;
        }

        /// <summary>
        /// 转换贴纸为HTML文字
        /// </summary>
        /// <param name="jData"></param>
        private void SaveStickerTextToText(JObject jData)
        {
            TextEditPropertiesModel oldProperties = null;
            TextEditPropertiesModel newProperties = null;
            AddClipContent clipContent = null;

            // Reads both the raw JSON and the typed model, because mainId is taken straight from
            // the JSON. When mainId is absent, the model's Id is used instead.
            var newValue = jData["newValue"];
            var newModel = newValue.ToObject<TextObjectDataModel>();
            //文本的id是随时新生成的,应以主属性ID为准
            var mainId = newValue["mainId"]?.ToString();
            clipContent = ApiClient.GetClipContentById(mainId ?? newModel.Id) as AddClipContent;
            if (clipContent == null) return;

            var oldHtml = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
            var newHtml = _textHtmlService.ConvertStickerToTextHtml(oldHtml, newModel);

            oldProperties = new TextEditPropertiesModel(oldHtml, oldHtml);
            oldProperties.BubbleMaterial = clipContent.BubbleMaterial;
            oldProperties.ResizeModel = ElementHelper.GetProperty(clipContent);

            newProperties = new TextEditPropertiesModel(newHtml, newHtml);
            // When the conversion came through ChangeTextSticker with no bubble,
            // _selectedBubbleMaterial holds null, so the new properties carry no bubble.
            newProperties.BubbleMaterial = _selectedBubbleMaterial;
            // The new resize model is the same instance as the old one, so position and scale
            // carry over unchanged.
            newProperties.ResizeModel = oldProperties.ResizeModel;

            ApiClient.SavePropertyEdit(clipContent, oldProperties, newProperties, 0);
        }

        /// <summary>
        /// 保存HTML自定义对象的属性
        /// </summary>
        /// <param name="jData"></param>
        private void SaveHtmlSvgEdit(JObject jData)
        {
            TextEditPropertiesModel oldProperties = null;
            TextEditPropertiesModel newProperties = null;

            AddClipContent clipContent = null;
            // Accepts the same two shapes as SaveHtmlTextEdit. A single object is wrapped in a
            // one-item list, so UpdateSvgContent always receives a list.
            if (jData["oldValue"] is JObject)
            {
                var oldValue = jData["oldValue"].ToObject<SvgObjectDataModel>();
                var newValue = jData["newValue"].ToObject<SvgObjectDataModel>();
                //文本的id是随时新生成的,应以主属性ID为准
                clipContent = ApiClient.GetClipContentById(oldValue.MainId) as AddClipContent;
                if (clipContent == null) return;

                var oldHtml = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
                var newHtml = _textHtmlService.UpdateSvgContent(oldHtml, new List<SvgObjectDataModel>() { newValue });

                oldProperties = new TextEditPropertiesModel(oldHtml, oldHtml);
                newProperties = new TextEditPropertiesModel(newHtml, newHtml);
            }
            else if (jData["oldValue"] is JArray)
            {
                var oldValue = jData["oldValue"].ToObject<List<SvgObjectDataModel>>();
                var newValue = jData["newValue"].ToObject<List<SvgObjectDataModel>>();
                //文本的id是随时新生成的,应以主属性ID为准
                clipContent = ApiClient.GetClipContentById(oldValue.First().MainId) as AddClipContent;
                if (clipContent == null) return;

                var oldHtml = File.ReadAllText(clipContent.Resource, Encoding.UTF8);
                var newHtml = _textHtmlService.UpdateSvgContent(oldHtml, newValue);

                oldProperties = new TextEditPropertiesModel(oldHtml, oldHtml);
                newProperties = new TextEditPropertiesModel(newHtml, newHtml);
            }

            if (oldProperties != null && newProperties != null)
            {
                ApiClient.SavePropertyEdit(clipContent, oldProperties, newProperties, 0);
            }
        }



        // ============ 创建HTML对象参数构建方法 ============

        /// <summary>
        /// 创建html图片编辑需要的参数
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private HtmlObjectParsedData CreateHtmlMediaElement(AddClipContent clipContent, string imagePath)
        {
            // Builds the page's image object from the clip's resize properties. zIndex is the
            // track ID times ten, so track 3 gets 30, which leaves steps below and above for the
            // SVG and text objects other builders place around a base.
            var property = ElementHelper.GetProperty(clipContent);

            var data = new ImageObjectDataModel()
            {
                Id = clipContent.ID,
                Type = SelneTro.PropertyEditModulePT.Models.ObjectType.Image,
                OffsetXPercent = property.Transform_X,
                OffsetYPercent = property.Transform_Y,
                ScaleX = property.Scale_X,
                ScaleY = property.Scale_Y,
                Rotation = property.Rotate,
                FlipX = property.Flip_H,
                FlipY = property.Flip_V,
                OriginalImageWidth = clipContent.RawModel.Width,
                OriginalImageHeight = clipContent.RawModel.Height,
                zIndex = clipContent.GetTrackID() * 10
            };

            //修复裁剪信息
            data.FixCrop(clipContent);

            // The screenshot is embedded only when the path is non-empty and the file exists;
            // otherwise Src keeps the model's default.
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                string src = ImageToHtmlUrl(imagePath);
                data.Src = src;
            }

            return new HtmlObjectParsedData()
            {
                id = data.Id,
                type = "image",
                data = data
            };
        }

        private HtmlObjectParsedData CreateHtmlAnimationElement(AddClipContent clipContent, string imagePath)
        {
            // Reads the animation-specific properties instead of GetProperty. Otherwise it fills
            // the same fields as the image builder, with no crop step.
            var property = ElementHelper.GetAnimationProperty(clipContent);
            var resizeModel = property;

            var data = new AnimationObjectDataModel()
            {
                Id = clipContent.ID,
                Type = SelneTro.PropertyEditModulePT.Models.ObjectType.Animation,
                OffsetXPercent = resizeModel.Transform_X,
                OffsetYPercent = resizeModel.Transform_Y,
                ScaleX = resizeModel.Scale_X,
                ScaleY = resizeModel.Scale_Y,
                Rotation = resizeModel.Rotate,
                FlipX = resizeModel.Flip_H,
                FlipY = resizeModel.Flip_V,
                OriginalImageWidth = clipContent.RawModel.Width,
                OriginalImageHeight = clipContent.RawModel.Height,
                zIndex = clipContent.GetTrackID() * 10
            };

            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                string src = ImageToHtmlUrl(imagePath);
                data.Src = src;
            }

            return new HtmlObjectParsedData()
                {
                    id = data.Id,
                    type = "animation",
                    data = data
                };
        }

        private List<HtmlObjectParsedData> CreateHtmlTextElement(AddClipContent clipContent, string imagePath, bool isReset = false, bool? isVirtual = null)
        {
            // Chooses one of four builders in this order: video text, default text with a bubble
            // (sticker), template text, then plain text. For video and template text, the passed
            // image path is replaced by the frame image in the Elements cache. The sticker and
            // plain builders use no image path.
            var timelineCachePath = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            var list = new List<HtmlObjectParsedData>();

            if (clipContent.RawModel.IsVideoText())
            {
                //视频片头文字编辑
                int position = this.GetVideoPosition(_previewEditEntity.Frame, clipContent);
                imagePath = Path.Combine(timelineCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                var parsedDatas = CreateVideoHeaderHtmlObject(clipContent, imagePath, isReset, isVirtual);
                list.AddRange(parsedDatas);
            }
            else if (clipContent.RawModel.IsDefaultText && clipContent.BubbleMaterial != null)
            {
                //现在的贴纸为源文件，效果文件只作为没有贴纸的反向处理，所以不用判断贴纸的editmodel
                var parsedData = CreateHtmlStickerObject(clipContent, isReset: isReset, isVirtual: isVirtual);
                list.Add(parsedData);
            }
            else if (clipContent.RawModel.IsMediaTextTemplate())
            {
                //模板文字
                int position = this.CalcEffectImagePosition(clipContent);
                imagePath = Path.Combine(timelineCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                var parsedDatas = CreateTextTemplateHtmlObject(clipContent, imagePath, isReset, isVirtual);
                list.AddRange(parsedDatas);
            }
            else
            {
                //普通文本
                var listParsedData = CreateNormalHtmlObject(clipContent, isReset: isReset, isVirtual: isVirtual);
                list.AddRange(listParsedData);
            }

            return list;
        }

        /// <summary>
        /// 模板字体，一个是背景图片，一个文字
        /// </summary>
        private List<HtmlObjectParsedData> CreateTextTemplateHtmlObject(AddClipContent clipContent, string imagePath, bool isReset = false, bool? isVirtual = null)
        {
            var list = new List<HtmlObjectParsedData>();

            // The template background sits at the track's base z-index, and its text sits two
            // steps above. SVG panels land one step below the text, so track 2 gives background
            // 20, SVG 21 and text 22.
            var offsetZindex = 2;
            var zIndex = clipContent.GetTrackID() * 10;
            var parsedDataChidren = CreateNormalHtmlObject(clipContent, zIndex + offsetZindex, isReset: isReset, isVirtual: isVirtual);
            list.AddRange(parsedDataChidren);

            var resizeModel = ElementHelper.GetAnimationProperty(clipContent);

            var data = new TemplateTextHtmlDataModel()
            {
                Id = clipContent.ID,
                mainId = clipContent.ID,
                Type = SelneTro.PropertyEditModulePT.Models.ObjectType.TemplateText,
                OffsetXPercent = resizeModel.Transform_X,
                OffsetYPercent = resizeModel.Transform_Y,
                ScaleX = resizeModel.Scale_X,
                ScaleY = resizeModel.Scale_Y,
                Rotation = resizeModel.Rotate,
                FlipX = resizeModel.Flip_H,
                FlipY = resizeModel.Flip_V,
                OriginalImageWidth = clipContent.RawModel.Width,
                OriginalImageHeight = clipContent.RawModel.Height,
                zIndex = zIndex,
                IsVirtual = isVirtual
            };

            // A reset puts the background back to identity: no offset, scale 1, no rotation and no
            // flips.
            if (isReset)
            {
                //将图标reset
                data.OffsetXPercent = 0;
                data.OffsetYPercent = 0;
                data.ScaleX = 1;
                data.ScaleY = 1;
                data.Rotation = 0;
                data.FlipX = false;
                data.FlipY = false;
            }

            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                string src = ImageToHtmlUrl(imagePath);
                data.Src = src;
            }

            // The background entry is appended after the text entries.
            list.Add(new HtmlObjectParsedData()
            {
                id = data.Id,
                type = "templateText",
                data = data
            });

            return list;
        }

        /// <summary>
        /// 视频片头标题头部需要点击视频和视频标题(可以放在一起看做一个选择)，两个区域,一个是视频背景图,一个视频文本图
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="imagePath"></param>
        private List<HtmlObjectParsedData> CreateVideoHeaderHtmlObject(AddClipContent clipContent, string imagePath, bool isReset = false, bool? isVirtual = null)
        {
            var list = new List<HtmlObjectParsedData>();
            var resource = clipContent.RawModel.PreviewPath;
            // A clip without a preview path yields an empty list.
            if (!string.IsNullOrEmpty(resource))
            {
                //第一个html背景图片父元素
                if (clipContent.RawModel.IsVideoText())
                {
                    var property = ElementHelper.GetProperty(clipContent);
                    // The header's original size is the display size FFmpeg reports for the
                    // preview video, not the material's stored width and height.
                    var vi = _ffmpeg.GetVideoInfo(resource);
                    int trackId = clipContent.GetTrackID() * 10;

                    var data = new VideoHeaderHtmlDataModel()
                    {
                        Id = clipContent.ID,
                        mainId = clipContent.ID,
                        OffsetXPercent = property.Transform_X,
                        OffsetYPercent = property.Transform_Y,
                        ScaleX = property.Scale_X,
                        ScaleY = property.Scale_Y,
                        Rotation = property.Rotate,
                        FlipX = property.Flip_H,
                        FlipY = property.Flip_V,
                        OriginalImageWidth = vi.DispWidth,
                        OriginalImageHeight = vi.DispHeight,
                        zIndex = trackId,
                        IsVirtual = isVirtual
                    };

                    if (isReset)
                    {
                        //将图标reset
                        data.OffsetXPercent = 0;
                        data.OffsetYPercent = 0;
                        data.ScaleX = 1;
                        data.ScaleY = 1;
                        data.Rotation = 0;
                        data.FlipX = false;
                        data.FlipY = false;
                    }

                    if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                    {
                        string src = ImageToHtmlUrl(imagePath);
                        data.Src = src;
                    }

                    //视频片头中的文本
                    var children = CreateNormalHtmlObject(clipContent, zIndex: trackId + 2, isReset: isReset, isVirtual: isVirtual);
                    // Text children sit two z-index steps above the header background, and they
                    // are listed before the header entry.
                    list.AddRange(children);

                    var result = new HtmlObjectParsedData()
                    {
                        id = data.Id,
                        type = "textVideoHeader",
                        data = data
                    };
                    list.Add(result);
                }
            }

            return list;
        }

        private string GetElementImage(ContentBase clipContent, string videoResource)
        {
            // Converts the timeline frame into a frame of the source video, then extracts that
            // frame into the shared Elements cache at the material's stored size. An existing file
            // is reused as is, a failed extraction is only logged, and the path is returned either
            // way.
            int position = this.GetVideoPosition(_previewEditEntity.Frame, clipContent);
            var timelimeCachePath = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            if (!Directory.Exists(timelimeCachePath))
            {
                Directory.CreateDirectory(timelimeCachePath);
            }
            string videoResult = Path.Combine(timelimeCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
            if (!File.Exists(videoResult))
            {
                _ffmpeg.FrameToImage(videoResource, position, videoResult, clipContent.RawModel.Width, clipContent.RawModel.Height);
            }

            if (!File.Exists(videoResult))
            {
                _logger.Log(LogType.Error, "GetElementImage Screenshot fail.can not cretae background image." + clipContent.RawModel.DisplayName + "," + videoResult);
            }

            return videoResult;
        }

        private string GetEffectImage(ContentBase clipContent, string videoResource)
        {
            // Uses the same caching and logging as GetElementImage, but the frame comes from
            // CalcEffectImagePosition.
            int position = CalcEffectImagePosition(clipContent);
            var timelimeCachePath = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            if (!Directory.Exists(timelimeCachePath))
            {
                Directory.CreateDirectory(timelimeCachePath);
            }
            string videoResult = Path.Combine(timelimeCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
            if (!File.Exists(videoResult))
            {
                _ffmpeg.FrameToImage(videoResource, position, videoResult, clipContent.RawModel.Width,clipContent.RawModel.Height);
            }

            if (!File.Exists(videoResult))
            {
                _logger.Log(LogType.Error, "GetEffectImage Screenshot fail.can not cretae background image." + clipContent.RawModel.DisplayName + "," + videoResult);
            }
            return videoResult;
        }

        /// <summary>
        /// 特效的渲染图片,特效只有微件(贴图)，可以采用源文件，叠加特效（比如气泡，调色，字幕类特效），采用当前帧截图
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        private int CalcEffectImagePosition(ContentBase clipContent)
        {
            // total is the material duration in frames, and currentFrame is the playhead's offset
            // from the clip start. With total 100 and offset 250, integer division gives 250 - 2 =
            // 248, and 248 % 100 = 48.
            int total = FrameUtil.ConvertToFrame(clipContent.RawModel.Duration);
            var currentFrame = _previewEditEntity.Frame - clipContent.BeginTime;
            return (currentFrame - (currentFrame / total)) % total;
        }

        /// <summary>
        /// 计算出视频上的帧位置
        /// </summary>
        /// <param name="position"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private int GetVideoPosition(int position, ContentBase content)
        {
            try
            {
                //计算内容开始时间起始偏移
                int begin = content.BeginTime;

                //计算在时间线上相对视频的偏移
                position = position - begin + int.Parse(content.In);

                // First shifts the playhead to the clip start and adds the In point, parsed as an
                // integer. It then scales by the material's duration in frames divided by what
                // GetFPSLength returns for the clip's span. Playhead 300, begin 100 and In 50 give
                // 250; with a 500-frame material and a divisor of 250, the ratio is 2 and the
                // result 500.
                double ratio = FrameUtil.ConvertToFrame(content.RawModel.Duration) * 1.000d / TimeConverter.GetFPSLength(content.EndTime - content.BeginTime);
                position = (int)(position * ratio);

            }
            catch (Exception ex)
            {
                // On any exception, such as In failing to parse, the error is logged. position is
                // returned as far as it was computed, which may still be the raw playhead.
                _logger.Log(LogType.Exception, ex.Message, ex);
            }
            return position;
        }

        /// <summary>
        /// 创建html文本元素【文本编辑窗口专用方法】
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="zIndex"></param>
        /// <returns></returns>
        private List<HtmlObjectParsedData> CreateNormalHtmlObject(AddClipContent clipContent, int zIndex = -1, bool isReset = false, bool? isVirtual = null)
        {
            var list = new List<HtmlObjectParsedData>();

            //isReset参数当使用版本模板样式后,在界面属性栏内点击"恢复初始值"按钮,使其恢复模板样式的效果,而不是素材自身的属性数据
            var filePath = clipContent.Resource;
            // A reset reads the template HTML from the material's PlayUrl instead of the element's
            // own resource file.
            if (isReset)
            {
                filePath = clipContent.RawModel.PlayUrl;
            }
            var sourceHtml = File.ReadAllText(filePath, Encoding.UTF8);

            // 解析多个文本内容
            var textObjects = _textHtmlService.ParseHtmlMultiple(sourceHtml, clipContent.ID);
            // -1 means no z-index was passed, so the track's base z-index, track ID times ten, is
            // used.
            zIndex = zIndex == -1 ? clipContent.GetTrackID() * 10 : zIndex;
            // A non-null text list is sent even when it is empty. SVG panels are sent only when at
            // least one exists, each one z-index step below the text.
            if (textObjects != null)
            {
                textObjects.ForEach((t) =>
                {
                    t.zIndex = zIndex;
                    // A null isVirtual leaves each object's own IsVirtual value untouched.
                    if (isVirtual != null)
                    {
                        t.IsVirtual = isVirtual.Value;
                    }
                });
                list.Add(new HtmlObjectParsedData
                {
                    id = clipContent.ID,
                    type = "text",
                    data = textObjects
                });
            }

            // 解析Svg
            var svgObjects = _textHtmlService.ParseSvgPanels(sourceHtml, clipContent.ID);
            if (svgObjects != null && svgObjects.Count > 0)
            {
                svgObjects.ForEach((t) =>
                {
                    t.zIndex = zIndex - 1;
                    if (isVirtual != null)
                    {
                        t.IsVirtual = isVirtual.Value;
                    }
                });
                list.Add(new HtmlObjectParsedData
                {
                    id = clipContent.ID,
                    type = "svg",
                    data = svgObjects
                });
            }

            return list;
        }


        private HtmlObjectParsedData CreateHtmlStickerObject(AddClipContent clipContent, int zIndex = -1, bool isReset = false, bool? isVirtual = null)
        {
            //isReset参数当使用版本模板样式后,在界面属性栏内点击"恢复初始值"按钮,使其恢复模板样式的效果,而不是素材自身的属性数据
            var filePath = clipContent.Resource;
            if (isReset)
            {
                filePath = clipContent.RawModel.PlayUrl;
            }
            var sourceHtml = File.ReadAllText(filePath, Encoding.UTF8);

            // The sticker object's z-index and virtual flag are overwritten here. Unlike the text
            // builder, a null isVirtual is assigned as well.
            var stickerObject = this._stickerHtmlService.ParseHtml(sourceHtml, clipContent.ID);
            zIndex = zIndex == -1 ? clipContent.GetTrackID() * 10 : zIndex;

            stickerObject.zIndex = zIndex;
            stickerObject.IsVirtual = isVirtual;

            //调取背景的方式为获取背景素材图片
            MaterialModel material = clipContent.BubbleMaterial;
            var url = material.SourceFileAddress;
            // For a video bubble, the background is a PNG next to the source file with the same
            // base name, so a bubble.mp4 gives bubble.png in the same folder.
            if(material.IsVideoBubbleText())
            {
                url = Path.Combine(Path.GetDirectoryName(material.SourceFileAddress), Path.GetFileNameWithoutExtension(material.SourceFileAddress) + ".png");
            }

            // backgroundImagePath is set only when that file exists; otherwise it keeps what
            // ParseHtml produced.
            if (!string.IsNullOrEmpty(url) && System.IO.File.Exists(url))
            {
                stickerObject.backgroundImagePath = ImageToHtmlUrl(url);
            }

            var result = new HtmlObjectParsedData()
            {
                id = clipContent.ID,
                type = "sticker",
                data = stickerObject
            };

            return result;
        }

        /// <summary>
        ///生成特效的处理对象，针对单个镜头的特效处理
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="imagePath"></param>
        private HtmlObjectParsedData CreateEffectHtmlObject(AddFilterContent clipContent, string imagePath)
        {
            // Only resources ending in .webm, in any letter case, produce an object. Other effects
            // return null, and callers skip the null.
            if (clipContent.Property["resource"].ToString().ToLower().EndsWith(".webm"))
            {
                // The effect is shown with an identity transform at the track's base z-index.
                int trackId = clipContent.GetTrackID() * 10;
                var data = new EffectHtmlDataModel()
                {
                    Id = clipContent.ID,
                    mainId = clipContent.ID,
                    OffsetXPercent = 0d,
                    OffsetYPercent = 0d,
                    ScaleX = 1d,
                    ScaleY = 1d,
                    Rotation = 0d,
                    FlipX = false,
                    FlipY = false,
                    OriginalImageWidth = clipContent.RawModel.Width,
                    OriginalImageHeight = clipContent.RawModel.Height,
                    zIndex = trackId
                };

                int position = this.CalcEffectImagePosition(clipContent);
                var timelimeCachePath = System.IO.Path.Combine(PathUtils.TimeLineCachePath, "Elements");
                // The imagePath argument is ignored and replaced by the extracted frame in the
                // Elements cache.
                imagePath = System.IO.Path.Combine(timelimeCachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
                {
                    string src = ImageToHtmlUrl(imagePath);
                    data.Src = src;
                }

                return new HtmlObjectParsedData()
                {
                    id = clipContent.ID,
                    type = "effect",
                    data = data
                };
            }

            return null;
        }

        private async Task CreateHtmlObjectWithParsedData(List<HtmlObjectParsedData> htmlObjects, bool clear = false)
        {
            // 使用Newtonsoft.Json序列化数据
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.None
            };

            // Camel-case names match the page's property names, so OffsetXPercent is sent as
            // offsetXPercent. The JSON is inlined as a literal in the script.
            string dataJson = JsonConvert.SerializeObject(htmlObjects, serializerSettings);

            // 在WPF中执行JavaScript
            string script = $@"
            (function() {{
                if (window.previewer) {{
                    const dataModel = {dataJson};       
                    {(clear ? "window.previewer.clear(true);" : "")}
                    window.previewer.createHtmlObjectWithParsedData(dataModel);
                }} else {{
                    console.error('Previewer instance not found on window object.');
                }}
            }})();
        ";
            if (WebBrowser != null)
            {
                // EvaluateScriptAsync is awaited, so the caller continues only after the page has
                // run the script.
                await WebBrowser?.EvaluateScriptAsync(script);
            }
        }

        /// <summary>
        /// 截图转为为url,避免出现file类型的url,导致跨域问题
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string ImageToHtmlUrl(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)||!File.Exists(filePath))
            {
                _logger?.Log(LogType.Error, "Can not find edit background image:" + filePath);
                return "";
            }

            byte[] imageBytes = null;
            try
            {
                // If a read fails, for example while the file is still being written, the method
                // waits 100 ms synchronously and tries once more. Two failures are logged and
                // return an empty string.
                imageBytes = File.ReadAllBytes(filePath);
            }
            catch
            {
                //文件可能被占用，稍作延时后重新读取。
                Task.Delay(100).Wait();
            }
            if (imageBytes == null)
            {
                //再读取一次尝试
                try
                {
                    imageBytes = File.ReadAllBytes(filePath);
                }
                catch
                {
                }
            }

            if (imageBytes == null)
            {
                _logger?.Log(LogType.Error, "Failed to read the file twice. => " + filePath);
                return "";
            }

            string base64String = Convert.ToBase64String(imageBytes);
            // The MIME subtype is the extension without its dot, with jpg spelled jpeg. photo.jpg
            // gives data:image/jpeg;base64,... and frame.png gives data:image/png;base64,...
            return $"data:image/{Path.GetExtension(filePath).TrimStart('.').Replace("jpg", "jpeg")};base64,{base64String}";
        }

        private async Task SetHtmlElementBackground(List<ElementBackgroundModel> models)
        {
            //编辑html的element的，传入对象[{"id" : string, "src" : string}]
            models.ForEach(t => t.src = ImageToHtmlUrl(t.src));

            // 使用Newtonsoft.Json序列化数据
            var dataJson = JsonConvert.SerializeObject(models);
            // The src values in the caller's list have already been overwritten with data URLs.
            // The default serializer is used here, and the id and src names are already lower
            // case, so they reach the page unchanged.
            string script = $@"(function() {{
                                    if (window.previewer) {{ 
                                        const dataModel = {dataJson}; 
                                        window.previewer.setBackground(dataModel); 
                                    }}
                                 }})();";
            await WebBrowser?.EvaluateScriptAsync(script);
        }

        private async Task ClearHtmlPreviewer()
        {
            // Asks the page to clear all objects, with the same true argument that
            // CreateHtmlObjectWithParsedData passes before a rebuild.
            string script = $@"
                                (function() {{
                                            if (window.previewer) {{
                                                window.previewer.clear(true);
                                            }} else {{
                                                console.error('Previewer instance not found on window object.');
                                            }}
                                        }})();
                            ";
            await WebBrowser?.EvaluateScriptAsync(script);
        }

        private async Task DeleteAllVirtualObjects()
        {
            // Removes the objects flagged virtual, such as those GetHtmlTextObjectEdit creates to
            // look up text data.
            string script = $@"
                                (function() {{
                                            if (window.previewer) {{
                                                window.previewer.deleteAllVirtualObjects();
                                            }} else {{
                                                console.error('Previewer instance not found on window object.');
                                            }}
                                        }})();
                            ";
            await WebBrowser?.EvaluateScriptAsync(script);
        }

        /// <summary>
        /// 获得html对象的唯一数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private async Task<List<HtmlPreviewerBaseData>> GetHtmlObjectData(string id = "")
        {
            var result = new List<HtmlPreviewerBaseData>();

            // 使用window.previewer.getObjectData获取完整的编辑对象属性
            string script = "if (window.previewer) { JSON.stringify(window.previewer.getObjectData()); } else { 'null'; }";

            // Without an ID the page returns data for all objects; with one, only that object's
            // data. The script's last expression is the JSON string, which CefSharp hands back as
            // the result.
            if (!string.IsNullOrEmpty(id))
            {
                script = $"if (window.previewer) {{ JSON.stringify(window.previewer.getObjectData('{id}')); }} else {{ 'null'; }}";
            }

            var response = await WebBrowser?.EvaluateScriptAsync(script);
            if (response.Success)
            {
                // If the page has no previewer, the result is the string null, which deserializes
                // to a null list. A failed evaluation keeps the empty list.
                result = JsonConvert.DeserializeObject<List<HtmlPreviewerBaseData>>(response.Result.ToString());

            }

            return result;
        }

        /// <summary>
        /// 将编辑窗口在html的某个对象选中
        /// </summary>
        /// <param name="id"></param>
        internal async Task SelectHtmlObjectById(string id)
        {
            // The ID is placed inside single quotes in the script. UpdateEditView calls this to
            // select the first selected element after a rebuild.
            string script = $@"
                                (function() {{
                                            if (window.previewer) {{
                                                window.previewer.selectObjectById('{id}');
                                            }} else {{
                                                console.error('Previewer instance not found on window object.');
                                            }}
                                        }})();
                            ";
            await WebBrowser?.EvaluateScriptAsync(script);
        }

        /// <summary>
        /// 动态更新单个属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="prop"></param>
        /// <param name="value"></param>
        public async Task UpdateHtmlObjectProperty(string id, string prop, object value)
        {
            // Strings are JSON-escaped, so quotes inside the value survive. Booleans become
            // lowercase true or false, null becomes the JS literal null, and other values pass
            // through ToString lowered. Numbers are formatted with the invariant culture.
            var valueJson = value is string s ? JsonConvert.SerializeObject(s) : (value is bool ? value.ToString().ToLower() : (value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture).ToLower()));

            // The ID and property name become string literals, and the value becomes the literal
            // built above, for example updateObjectProperty('a1', 'opacity', 0.5).
            string script = $"if (window.previewer) window.previewer.updateObjectProperty('{id}', '{prop}', {valueJson});";

            await WebBrowser?.EvaluateScriptAsync(script);
        }

        internal void RefreshHtmlObjectProperty(ContentBase content, bool isReset = false)
        {
            var list = new List<HtmlObjectParsedData>();
            // Gets the element's screenshot, after adding cache-frame paths for template and video
            // text. It then builds this one element's objects the way CreateHtmlEdit does and
            // sends them with refreshObjectProperty. Effects are built here without the overlay
            // check.
            var edits = EditBackgroundYuv.FindEditProducers(_backgroundCachePath);
            GetOtherClipContentImagePath(edits, content);
            var edit = edits.FirstOrDefault(t => t.Id == content.ID);

            if (content.RawModel._Type == MaterialType.Text)
            {
                list.AddRange(this.CreateHtmlTextElement(content as AddClipContent, edit?.ImagePath, isReset: isReset));
            }
            else if (content.RawModel._Type == MaterialType.Media)
            {
                list.Add(this.CreateHtmlMediaElement(content as AddClipContent, edit?.ImagePath));
            }
            else if (content.RawModel._Type == MaterialType.Animation)
            {
                list.Add(this.CreateHtmlAnimationElement(content as AddClipContent, edit?.ImagePath));
            }
            else if (content.RawModel._Type == MaterialType.Effects)
            {
                var obj = this.CreateEffectHtmlObject(content as AddFilterContent, edit?.ImagePath);
                if (obj != null)
                {
                    list.Add(obj);
                }
            }

            // 使用Newtonsoft.Json序列化数据
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.None
            };
            string dataJson = JsonConvert.SerializeObject(list, serializerSettings);

            // 在WPF中执行JavaScript
            string script = $@"
            (function() {{
                if (window.previewer) {{
                    const dataModel = {dataJson};                    
                    window.previewer.refreshObjectProperty(dataModel);
                }} else {{
                    console.error('Previewer instance not found on window object.');
                }}
            }})();
        ";
            // ExecuteScriptAsync returns at once, so the page may not show the change yet when
            // this method returns.
            WebBrowser?.ExecuteScriptAsync(script);
        }


        internal async Task ResetHtmlTextObjectProperty(ContentBase content)
        {
            var edits = EditBackgroundYuv.FindEditProducers(_backgroundCachePath);
            GetOtherClipContentImagePath(edits, content);
            var edit = edits.FirstOrDefault(t => t.Id == content.ID);

            // Passing true as isReset makes the builders read the template HTML. For video headers
            // and templates, it also zeroes the background's transform before the page resets the
            // text object.
            var parsedDatas = this.CreateHtmlTextElement(content as AddClipContent, edit?.ImagePath, true);
            // 使用Newtonsoft.Json序列化数据
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.None
            };
            string dataJson = JsonConvert.SerializeObject(parsedDatas, serializerSettings);

            // 在WPF中执行JavaScript
            string script = $@"
            (function() {{
                if (window.previewer) {{
                    const dataModel = {dataJson};                    
                    window.previewer.resetHtmlTextObjectProperty(dataModel);
                }} else {{
                    console.error('Previewer instance not found on window object.');
                }}
            }})();
        ";

            await WebBrowser?.EvaluateScriptAsync(script);
        }

        internal async Task ResetHtmlStickerObject(ContentBase content)
        {
            var edits = EditBackgroundYuv.FindEditProducers(_backgroundCachePath);
            GetOtherClipContentImagePath(edits, content);
            var edit = edits.FirstOrDefault(t => t.Id == content.ID);

            // Sends the same kind of reset payload as ResetHtmlTextObjectProperty, but to the
            // page's sticker reset. For a sticker, the reset reads the template HTML from PlayUrl.
            var parsedDatas = this.CreateHtmlTextElement(content as AddClipContent, edit?.ImagePath, true);
            // 使用Newtonsoft.Json序列化数据
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.None
            };
            string dataJson = JsonConvert.SerializeObject(parsedDatas, serializerSettings);

            // 在WPF中执行JavaScript
            string script = $@"
            (function() {{
                if (window.previewer) {{
                    const dataModel = {dataJson};                    
                    window.previewer.resetHtmlStickerObject(dataModel);
                }} else {{
                    console.error('Previewer instance not found on window object.');
                }}
            }})();
        ";

            await WebBrowser?.EvaluateScriptAsync(script);
        }

        /// <summary>
        /// 已经创建的html编辑对象，返回文本anchor属性的html编辑需要的json,这里重写了老编辑界面的二次编辑方法
        /// </summary>
        /// <returns></returns>
        private async Task RefreshHtmlObjectEditProperty(ContentBase content)
        {
            if(content==null||content.RawModel._Type != MaterialType.Text)
            {
                return;
            }

            // Builds the current, non-reset text objects for a text element and sends them to the
            // page for re-editing.
            var edits = EditBackgroundYuv.FindEditProducers(_backgroundCachePath);
            GetOtherClipContentImagePath(edits, content);
            var edit = edits.FirstOrDefault(t => t.Id == content.ID);

            var parsedDatas = this.CreateHtmlTextElement(content as AddClipContent, edit?.ImagePath);
            // 使用Newtonsoft.Json序列化数据
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.None
            };
            string dataJson = JsonConvert.SerializeObject(parsedDatas, serializerSettings);

            // 在WPF中执行JavaScript
            string script = $@"
            (function() {{
                if (window.previewer) {{
                    const dataModel = {dataJson};                    
                    window.previewer.refreshHtmlObjectEditProperty(dataModel);
                }} else {{
                    console.error('Previewer instance not found on window object.');
                }}
            }})();
        ";

            await WebBrowser?.EvaluateScriptAsync(script);
        }


        /// <summary>
        /// 补充对象的截图信息，用作更新背景
        /// </summary>
        /// <param name="models"></param>
        /// <param name="clipContent"></param>
        private void GetOtherClipContentImagePath(List<EditProducers> models, ContentBase clipContent)
        {
            var cachePath = Path.Combine(PathUtils.TimeLineCachePath, "Elements");
            // Adds cache-frame entries for template text and video text, which have no player
            // screenshot in the session folder. Entries are appended, so callers using
            // FirstOrDefault still take an earlier entry with the same ID if FindEditProducers
            // returned one.
            if (clipContent.RawModel.IsMediaTextTemplate())
            {
                int position = this.CalcEffectImagePosition(clipContent);
                string src = Path.Combine(cachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                models.Add(new EditProducers()
                {
                    Id = clipContent.ID,
                    ImagePath = src
                });
            }
            else if (clipContent.RawModel.IsVideoText())
            {
                //视频片头文字编辑
                int position = GetVideoPosition(_previewEditEntity.Frame, clipContent);

                string src = Path.Combine(cachePath, string.Format("{0}_{1}.png", clipContent.RawModel.ID, position));
                models.Add(new EditProducers() { Id = clipContent.ID, ImagePath = src });
            }
        }

        /// <summary>
        /// 静默清除html对象的选中状态
        /// </summary>
        internal void ClearHtmlObjectSelection()
        {
            try
            {
                // Sent without waiting for the page. Any exception from building or sending the
                // script is swallowed.
                string script = $@"
                                (function() {{
                                            if (window.previewer) {{
                                                window.previewer.clearSelectionSilently();
                                            }} else {{
                                                console.error('Previewer instance not found on window object.');
                                            }}
                                        }})();
                            ";
                WebBrowser?.ExecuteScriptAsync(script);
            }
            //frame is disposed
            catch (Exception)
            {
            }
        }

        private async Task<JArray> GetAllHtmlTextObjectsData(string id)
        {
            // 使用window.previewer.getHtmlTextObjectData获取文本对象数据
            string script = "if (window.previewer) { JSON.stringify(window.previewer.getHtmlTextObjectData('" + id + "')); } else { 'null'; }";

            // Evaluates getHtmlTextObjectData for the given element and parses the returned JSON
            // string as an array. A failed evaluation or a parse error returns null, and parse
            // errors are logged as warnings.
            var response = await WebBrowser?.EvaluateScriptAsync(script);
            if (response.Success)
            {
                try
                {
                    return JsonConvert.DeserializeObject<JArray>(response.Result.ToString());

                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.Warning, "getHtmlTextObjectData Error.", ex);
                }
            }

            return null;
        }

        /// <summary>
        /// 选中鼠标下对象
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private async Task SetHtmlObjectSelectedOfMouse(double x, double y)
        {
            // Invariant formatting always uses a dot as the decimal separator. 0.25 is never
            // written as 0,25, which the script would read as two arguments.
            string script = $@"
            (function() {{
                if (window.previewer) {{        
                    window.previewer.setHtmlObjectSelectedOfMouse({x.ToString(CultureInfo.InvariantCulture)},{y.ToString(CultureInfo.InvariantCulture)});
                }} else {{
                    console.error('Previewer instance not found on window object.');
                }}
            }})();
        ";
            await WebBrowser?.EvaluateScriptAsync(script);
        }

        /// <summary>
        /// 转换文本成气泡
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="bubbleMaterial"></param>
        public async Task ChangeTextSticker(AddClipContent clipContent, MaterialModel bubbleMaterial)
        {
            // The picked bubble is stored before any branch, because the sticker save handlers
            // read it when their messages arrive from the page. Plain text with a bubble becomes a
            // sticker, and a sticker with a bubble gets the new bubble. A sticker with null
            // becomes text, and plain text with null does nothing.
            _selectedBubbleMaterial = bubbleMaterial;
            if (clipContent.BubbleMaterial == null)
            {
                //转换为气泡
                if (_selectedBubbleMaterial != null)
                {
                    await ConvertTextToSticker(clipContent);
                }
            }
            else
            {
                //替换气泡
                if (_selectedBubbleMaterial != null)
                {
                    //直接应用贴纸
                    await SetStickerTextBubble(clipContent);

                }//转换为文字
                else
                {
                    //不应用贴纸
                    await ConvertTextStickerToText(clipContent);
                }
            }
        }

        /// <summary>
        /// The pending bubble chosen through ChangeTextSticker. The sticker save handlers read it,
        /// and SaveHtmlStickerTextEdit and SaveTextToStickerText reset it to null after saving.
        /// </summary>
        private MaterialModel _selectedBubbleMaterial;
        /// <summary>
        /// 转换为气泡
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        private async Task ConvertTextToSticker(AddClipContent clipContent)
        {
            //获得贴纸的数据模型
            MaterialModel m = _selectedBubbleMaterial;
            // Resolves the bubble's background image, using the sibling PNG for a video bubble. A
            // missing file becomes an empty path, which ImageToHtmlUrl logs and turns into an
            // empty string.
            var url = m.SourceFileAddress;
            if (m.IsVideoBubbleText())
            {
                url = Path.Combine(Path.GetDirectoryName(m.SourceFileAddress), Path.GetFileNameWithoutExtension(m.SourceFileAddress) + ".png");
            }

            //转换为可以使用的url
            if (string.IsNullOrEmpty(url) || !File.Exists(url))
            {
                url = "";
            }
            string backgroundImagePath = ImageToHtmlUrl(url);

            //贴图的大小
            var s = new { Width = m.Width, Height = m.Height };

            // The effect's rect entry holds four comma-separated numbers, read as X, Y, Width and
            // Height with the invariant culture. Fewer than four parts make the indexer throw.
            var point = m.EffectJson["rect"].Split(',');
            var p = new
            {
                X = double.Parse(point[0], CultureInfo.InvariantCulture),
                Y = double.Parse(point[1], CultureInfo.InvariantCulture),
                Width = double.Parse(point[2], CultureInfo.InvariantCulture),
                Height = double.Parse(point[3], CultureInfo.InvariantCulture)
            };

            // Alignment defaults to center, and colour to #FFF, when the effect data lacks those
            // keys.
            var aligh = "center";
            if (m.EffectJson.ContainsKey("alignment"))
            {
                aligh = m.EffectJson["alignment"];
            }
            var color = "#FFF";
            if (m.EffectJson.ContainsKey("color"))
            {
                color = m.EffectJson["color"];
            }
            // Besides the background, size, text rectangle, alignment and colour, the payload sets
            // zero scale, transform percentages of 1 and the track's base z-index.
            var data = new
            {
                backgroundImagePath = backgroundImagePath,//作为背景图
                crop = s,//默认编辑宽高，计算缩放比例，假设默认编辑高为h,底图高为f，大小为c,则 c/scale/h == f / h ==> c/f==scale 在竖直方向缩放，scale*h为实际的应该缩放的高度
                stickerTextRect = p,
                align = aligh,
                color = color,
                scaleX = 0d,
                scaleY = 0d,
                transformXPercent = 1d,
                transformYPercent = 1d,
                zIndex = clipContent != null ? clipContent.GetTrackID() * 10 : 0
            };

            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.None
            };

            string dataJson = JsonConvert.SerializeObject(data, serializerSettings);

            string jsCode = $@"
            (function() {{
                if (window.previewer) {{
                    window.previewer.convertTextToSticker('{clipContent.ID}', {dataJson});
                }}
            }})();
            ";
            await this.WebBrowser.EvaluateScriptAsync(jsCode);
        }

        /// <summary>
        /// 设置气泡
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        private async Task SetStickerTextBubble(AddClipContent clipContent)
        {
            //获得贴纸的数据模型
            MaterialModel m = _selectedBubbleMaterial;
            // Builds the same background, size, text rectangle, alignment and colour as
            // ConvertTextToSticker, but sends no scale, transform or z-index.
            var url = m.SourceFileAddress;
            if (m.IsVideoBubbleText())
            {
                url = Path.Combine(Path.GetDirectoryName(m.SourceFileAddress), Path.GetFileNameWithoutExtension(m.SourceFileAddress) + ".png");
            }

            //转换为可以使用的url
            if (string.IsNullOrEmpty(url) || !File.Exists(url))
            {
                url = "";
            }
            string backgroundImagePath = ImageToHtmlUrl(url);
            //贴图的大小
            var s = new { Width = m.Width, Height = m.Height };

            var point = m.EffectJson["rect"].Split(',');
            var p = new
            {
                X = double.Parse(point[0], CultureInfo.InvariantCulture),
                Y = double.Parse(point[1], CultureInfo.InvariantCulture),
                Width = double.Parse(point[2], CultureInfo.InvariantCulture),
                Height = double.Parse(point[3], CultureInfo.InvariantCulture)
            };

            var aligh = "center";
            if (m.EffectJson.ContainsKey("alignment"))
            {
                aligh = m.EffectJson["alignment"];
            }
            var color = "#FFF";
            if (m.EffectJson.ContainsKey("color"))
            {
                color = m.EffectJson["color"];
            }
            var data = new
            {
                backgroundImagePath = backgroundImagePath,//作为背景图
                crop = s,//默认编辑宽高，计算缩放比例，假设默认编辑高为h,底图高为f，大小为c,则 c/scale/h == f / h ==> c/f==scale 在竖直方向缩放，scale*h为实际的应该缩放的高度
                stickerTextRect = p,
                align = aligh,
                color = color
            };

            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.None
            };

            string dataJson = JsonConvert.SerializeObject(data, serializerSettings);

            string jsCode = $@"
            (function() {{
                if (window.previewer) {{
                    window.previewer.setStickerTextBubble('{clipContent.ID}', {dataJson});
                }}
            }})();
            ";
            await this.WebBrowser.EvaluateScriptAsync(jsCode);
        }


        /// <summary>
        /// 转换为文字
        /// </summary>
        /// <param name="clipContent"></param>
        /// <returns></returns>
        private async Task ConvertTextStickerToText(AddClipContent clipContent)
        {
            // Only the element ID is sent; the page does the conversion back to text on its side.
            string jsCode = $@"
            (function() {{
                if (window.previewer) {{
                    window.previewer.convertStickerToText('{clipContent.ID}');
                }}
            }})();
            ";
            await this.WebBrowser.EvaluateScriptAsync(jsCode);
        }
    }
}
