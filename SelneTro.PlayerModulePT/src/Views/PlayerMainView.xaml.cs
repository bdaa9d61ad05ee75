/*
 * Hosts a video player inside a WPF view. A WinForms player panel, an edit canvas in an
 * ElementHost and a screenshot "shadow" PictureBox sit inside a WindowsFormsHost, and the code
 * brings one of them to the front at a time. Setting PlayerEPort hands the port to PlayerMainVM
 * and opens the movie on the panel's native handle. Size changes go through the view model's
 * CalculateBoundSize and are applied to the grid and the edit canvas. Project events, Messenger
 * messages, slider drags, keys and guide clicks all end in view model calls or in layer switches
 * driven by the shared _showEdit flag.
 */
using SelneTro.Common;
using SelneTro.Common.Utls;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.GAService.Models.App;
using SelneTro.Communication;
using SelneTro.Controls;
using SelneTro.DependencyInjection;
using SelneTro.GuideService.Controls;
using SelneTro.GuideService.Interfaces;
using SelneTro.HtmlService;
using SelneTro.LogFactory;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.PlayerModulePT.ViewModels;
using SelneTro.PropertyEditModulePT.DiagramCanvasEdit;
using SelneTro.Themes;
using SelneTro.Translation;
using SelneTro.UICommon.Helper;
using MVVMLight;
using MVVMLight.Messaging;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Drawing.Brushes;
using Control = System.Windows.Forms.Control;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Panel = System.Windows.Forms.Panel;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Graphics = System.Drawing.Graphics;

namespace SelneTro.PlayerModulePT.Views
{
    /// <summary>
    ///     PlayerMainView.xaml 的交互逻辑
    /// </summary>
    public partial class PlayerMainView : View
    {
        /// <summary>
        /// Setting EditView calls OnEditViewChanged, which installs the canvas through SetEditView.
        /// That method calls members on the new value, so the property is expected to receive a
        /// real DiagramCanvas.
        /// </summary>
        public static readonly DependencyProperty EditViewProperty = DependencyProperty.Register("EditView",
            typeof(DiagramCanvas),
            typeof(PlayerMainView),
            new PropertyMetadata(null, OnEditViewChanged));

        /// <summary>
        /// Bubbling routed event raised from the WinForms panel's MouseDown. Its source object is
        /// the click position in screen coordinates, not the panel itself.
        /// </summary>
        public static readonly RoutedEvent PlayPanel_MouseDownEvent =
            EventManager.RegisterRoutedEvent("PlayPanel_MouseDown", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(PlayerMainView));

        /// <summary>
        ///     PlayerID 模块使用的识别ID
        /// </summary>
        public static readonly DependencyProperty PlayerEPortProperty =
            DependencyProperty.Register("PlayerEPort", typeof(EPort),
                typeof(PlayerMainView),
                new PropertyMetadata(EPort.PP, OnPlayerEPortChanged));

        /// <summary>
        /// Starts false and becomes true in SetPlayerEPort. PlayPanel_SizeChanged ignores panel
        /// resizes until then.
        /// </summary>
        private bool _openMovie;
        /// <summary>
        /// Taken from DataContext in the constructor. Every playback, seek and resize request in
        /// this view goes through it.
        /// </summary>
        private readonly PlayerMainVM _viewModel;

        /// <summary>
        /// 拖拽模式
        /// </summary>
        private bool _isDragMode;

        /// <summary>
        /// 显示编辑界面
        /// </summary>
        private bool _showEdit;

        /// <summary>
        /// 新手引导服务
        /// </summary>
        private readonly IGuideService _guideService;

        /// <summary>
        /// GA服务
        /// </summary>
        private readonly IGAService _gaService;

        /// <summary>
        /// 富文本转换服务
        /// </summary>
        private readonly IHtmlToXamlConverter _htmlToXamlConverter;

        /// <summary>
        /// Loaded can fire again when the view is re-attached to the visual tree. This flag makes
        /// the one-time setup in PlayerMainView_Loaded run once.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        ///     playPanel状态
        /// </summary>
        private PlayStatus _playStatus;

        /// <summary>
        /// 播放截图id
        /// </summary>
        private readonly string _screenshotId = "PlayViewScreenshot";

        public PlayerMainView()
        {
            // Named controls and DataContext are only available after this call. Every later line
            // in the constructor depends on them.
            InitializeComponent();

            // In the designer there is no view model or service container, so all wiring is
            // skipped.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // The most recently constructed view replaces any earlier one in the static Instance.
            Instance = this;
            // playPanel is a WinForms control, so its resize arrives through the WinForms
            // SizeChanged event rather than through WPF layout.
            playPanel.SizeChanged += PlayPanel_SizeChanged;
            // DataContext must already be a PlayerMainVM at this point. An "as" cast to anything
            // else yields null, and the next line dereferences it.
            _viewModel = DataContext as PlayerMainVM;
            _viewModel.View = this;
            Loaded += PlayerMainView_Loaded;

            // The PlayerEndResize message is routed to the same OnResizeEnd that
            // PlayPanel_SizeChanged calls, so both paths resize the player identically.
            Messenger.Default.Register<string>(this, MessageTokenType.PlayerEndResize, OnResizeEnd);

            Messenger.Default.Register<bool>(this, MessageTokenType.PlayMainShadow, PlayMainShadow);

            // Key-up events come through the Messenger with only their args.
            // UserControl_PreviewKeyUp therefore has no sender parameter.
            Messenger.Default.Register<KeyEventArgs>(this, MessageTokenType.ProjectInfoKeyUp, UserControl_PreviewKeyUp);

            _guideService = ApplicationServiceExtensions.GetService<IGuideService>(Application.Current);
            // The guide's play (4) and export (5) steps are shown over the player.
            UserGuidePlayButton.Follow(_guideService, 4, CalcPlayButtonLocation);
            UserGuideExportButton.Follow(_guideService, 5, CalcExportButtonLocation);
            // The GA and HTML services are resolved from the application's service container, as
            // the guide service was above.
            _gaService = ApplicationServiceExtensions.GetService<IGAService>(Application.Current);
            _htmlToXamlConverter = ApplicationServiceExtensions.GetService<IHtmlToXamlConverter>(Application.Current);

        }

        public event RoutedEventHandler PlayPanel_MouseDown
        {
            add => AddHandler(PlayPanel_MouseDownEvent, value);
            remove => RemoveHandler(PlayPanel_MouseDownEvent, value);
        }

        /// <summary>
        /// The boxed screen point becomes RoutedEventArgs.Source, so handlers read the click
        /// position from Source.
        /// </summary>
        private void RaisePlayPanel_MouseDownEvent(object source)
        {
            var args = new RoutedEventArgs(PlayPanel_MouseDownEvent, source);
            RaiseEvent(args);
        }

        /// <summary>
        ///     编辑视图
        /// </summary>
        public DiagramCanvas EditView
        {
            get => (DiagramCanvas)GetValue(EditViewProperty);

            set => SetValue(EditViewProperty, value);
        }

        /// <summary>
        /// 属性绑定方法
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnEditViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PlayerMainView playerView)
            {
                // Any value that is not a DiagramCanvas, including null, reaches SetEditView as
                // null.
                playerView.SetEditView(e.NewValue as DiagramCanvas);
            }
        }

        /// <summary>
        ///     设置EditView
        /// </summary>
        /// <param name="view"></param>
        internal void SetEditView(DiagramCanvas view)
        {
            // Order matters: the canvas is hosted first, then told which panel it plays on, and
            // only then asked for its virtual canvas.
            elementHost.Child = view;

            view.SetPlayControl(playPanel);
            virualEditlayout.Content = view.GetVirualDiagramCanvas();
        }

        /// <summary>
        ///     playerID 属性赋值
        /// </summary>
        public EPort PlayerEPort
        {
            get => (EPort)GetValue(PlayerEPortProperty);

            set => SetValue(PlayerEPortProperty, value);
        }

        /// <summary>
        /// 属性值设置方法
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPlayerEPortChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is PlayerMainView playerView)
            {
                // The new value is unboxed straight to EPort. This callback only runs when the
                // value differs from the default set in metadata.
                playerView.SetPlayerEPort((EPort)e.NewValue);
            }
        }

        /// <summary>
        /// 设置PlayerEPort 属性
        /// </summary>
        /// <param name="ePort"></param>
        internal void SetPlayerEPort(EPort ePort)
        {
            // The port is set on the view model before OpenMovie, so the movie opens for the new
            // port. _openMovie is raised first, so panel resizes from here on are forwarded.
            _viewModel.SetPlayerEPort(ePort);
            _openMovie = true;
            OpenMovie();
        }

        /// <summary>
        ///     类实例
        /// </summary>
        public static PlayerMainView Instance { get; private set; }

        /// <summary>
        /// 播放器控件
        /// </summary>
        public System.Windows.Forms.PictureBox PlayerPictureBox => playPanel;

        /// <summary>
        /// 视图模型类型
        /// </summary>
        protected override Type VMType => typeof(PlayerMainVM);

        /// <summary>
        /// 加载动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayerMainView_Loaded(object sender, RoutedEventArgs e)
        {

            // Guard for repeated Loaded events; see _isLoaded.
            if (_isLoaded)
            {
                return;
            }
            // The guide overlays are not in the view's DataContext inheritance chain, so they get
            // the same view model explicitly.
            UserGuidePlayButton.DataContext = DataContext;
            UserGuideExportButton.DataContext = DataContext;
            _isLoaded = true;
            // The WinForms host starts collapsed. The first PlayMainShadow message only makes it
            // visible (see PlayMainShadow).
            wfHost.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// 大小变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //初始化后加载预览窗体
            if (IsLoaded)
            {
                // Before the view is loaded, ActualWidth and ActualHeight are still zero, so
                // GetPreviewSize would return an unusable size.
                UpdatePreviewPanel();
            }
        }

        /// <summary>
        /// 按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // e.Location is relative to the panel's client area. Converting to screen coordinates
            // gives WPF handlers a position that does not depend on the host layout.
            var screenCoord = playPanel.PointToScreen(e.Location);
            RaisePlayPanel_MouseDownEvent(screenCoord);
        }

    

    /// <summary>
    ///     打开视频
    /// </summary>
    private void OpenMovie()
    {
        // The view model receives the panel's native window handle, narrowed to int, together with
        // the panel's pixel width and height.
        _viewModel.OpenMovie((int)playPanel.Handle, playPanel.Width, playPanel.Height);
    }

    /// <summary>
    /// 设置预览大小
    /// </summary>
    /// <param name="destSize"></param>
    private void SetPreviewSize(Size destSize)
    {
        // Fractional device-independent sizes are truncated, for example 640.7 becomes 640, so the
        // grid and the canvas get the same whole-number size.
        var destWidth = (int)destSize.Width;
        var destHeight = (int)destSize.Height;
        SetFrameworkElementSize(playAreaGrid, destWidth, destHeight);
        // The edit canvas gets exactly the grid's size, so its overlay lines up with the play
        // area.
        EditView.SetBounds(destWidth, destHeight);
    }

    private void SetFrameworkElementSize(FrameworkElement element, int width, int height)
    {
        element.Width = width;
        element.Height = height;
    }

    /// <summary>
    ///     组件大小发生变化
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PlayPanel_SizeChanged(object sender, EventArgs e)
    {
        // Resizes that happen before a movie is opened are dropped.
        if (_openMovie)
        {
            // Forwarding is skipped while exporting, while ResizeEndHook reports a window resize
            // (that case arrives as the PlayerEndResize message) and while the WinForms host is
            // not visible.
            if (!SystemState.IsExporting && !ResizeEndHook.WindowWasResized && wfHost.Visibility == System.Windows.Visibility.Visible)
            {
                OnResizeEnd();
            }
        }
    }

    /// <summary>
    ///     窗体大小调整结束事件
    /// </summary>
    /// <param name="msg"></param>
    private void OnResizeEnd(string msg = "")
    {
        //以下代码用于处理面板变化较大的情况
        _viewModel?.ResizePlayPanel(playPanel.Width, playPanel.Height);
    }

    /// <summary>
    ///     设置预览窗体比例
    /// </summary>
    /// <param name="aspectRatio"></param>
    private Size SetSetPreviewSize(AspectRatioModel aspectRatio)
    {
        // srcSize is in WPF device-independent units and is used to size the grid. The
        // pixel-scaled size is fitted again by the view model and returned for the native player.
        // For example, 640x360 at 144 DPI becomes 960x540 before fitting.
        Size srcSize = GetPreviewSize();
        Size destSize = ConvertDPI(srcSize);
        Size aspectSize = _viewModel.CalculateBoundSize(destSize);
        // The grid is sized in WPF units, while the returned aspectSize is in pixels. Callers must
        // not mix the two.
        SetPreviewSize(srcSize);
        return aspectSize;
    }

    /// <summary>
    ///     更新预览窗体显示范围
    /// </summary>
    private void UpdatePreviewPanel()
    {
        // Same sizing as SetPreviewSize. EditView is null-checked here because size changes can
        // arrive before the canvas is bound.
        var size = GetPreviewSize();
        var destWidth = (int)size.Width;
        var destHeight = (int)size.Height;

        SetFrameworkElementSize(playAreaGrid, destWidth, destHeight);
        EditView?.SetBounds(destWidth, destHeight);

    }

    internal void SetWebviewLanguage()
    {
        // Does nothing while no edit canvas is bound.
        EditView?.SetWebviewLanguage();
    }

    /// <summary>
    ///     获取预览窗体大小
    /// </summary>
    /// <returns></returns>
    private Size GetPreviewSize()
    {
        // The border's actual rendered size, truncated to whole units, is the space available. The
        // view model fits the preview inside it.
        var playerBorderWidth = (int)playBorder.ActualWidth;
        var playerBorderHeight = (int)playBorder.ActualHeight;
        var srcSize = new Size(playerBorderWidth, playerBorderHeight);
        return _viewModel.CalculateBoundSize(srcSize);
    }

    /// <summary>
    ///     转换DPI
    /// </summary>
    /// <param name="srcSize"></param>
    /// <returns></returns>
    private Size ConvertDPI(Size srcSize)
    {
        // 96 DPI is the baseline for WPF device-independent units, so the ratio scales units to
        // physical pixels. At 120 DPI the ratio is 1.25, and a width of 1000 becomes 1250.
        ScreenUtil.GetSystemDPI(out var dpiX, out var dpiY);
        var xRatio = dpiX / 96F;
        var yRatio = dpiY / 96F;
        // Width is truncated to int before scaling. Convert.ToInt32 then rounds the float result
        // to the nearest integer, with halves rounding to even.
        var destWidth = Convert.ToInt32((int)srcSize.Width * xRatio);
        var destHeight = Convert.ToInt32((int)srcSize.Height * yRatio);
        return new Size(destWidth, destHeight);
    }

    /// <summary>
    /// 处理主窗口 EditView 自身独立的播放
    /// </summary>
    /// <param name="operEntity"></param>
    /// <returns></returns>
    public async Task OnProjectOperEvent(ProfessionalTrackEventEntity operEntity)
    {
        // Only the six event types below are handled; any other type returns without effect. The
        // aspect-ratio handler is async void, so this method can finish before the resize
        // completes.
        if (operEntity.EventType == ProfessionalTrackEventType.AspectRatioChanged)
        {
            OnAfterChangeAspectRatio(operEntity);
        }
        else if (operEntity.EventType == ProfessionalTrackEventType.PreviewEditChanged)
        {
            SwitchPlayEditView(operEntity);
        }
        else if (operEntity.EventType == ProfessionalTrackEventType.EditUpdate)
        {
            // EventData is cast with "as", so a payload of another type reaches UpdateEditView as
            // null.
            var previewEdit = operEntity.EventData as PreviewEditEntity;
            await EditContainer.Instance.UpdateEditView(previewEdit);
        }
        else if (operEntity.EventType == ProfessionalTrackEventType.PlayMainShadow)
        {
            // EventData must be a boxed bool here; any other payload throws on the cast.
            ShadowControlBringToFront((bool)operEntity.EventData);
        }
        else if (operEntity.EventType == ProfessionalTrackEventType.PlayScreenShot)
        {
            // A null payload gives a null position. Otherwise the payload must be a boxed int to
            // unbox.
            int? position;
            if (operEntity.EventData == null)
            {
                position = null;
            }
            else
            {
                position = (int)operEntity.EventData;
            }
            CachePlayViewScreenshot(position);
        }
        else if (operEntity.EventType == ProfessionalTrackEventType.PreviewEditUpdate)
        {
            var previewEdit = operEntity.EventData as PreviewEditEntity;
            // The whole update and the delayed switch run inside UpdateAndSwitchPreviewEditView.
            await UpdateAndSwitchPreviewEditView(previewEdit);
        }
    }

    /// <summary>
    /// 更新编辑界面后 切换播放预览窗口
    /// </summary>
    /// <param name="previewEdit"></param>
    private async Task UpdateAndSwitchPreviewEditView(PreviewEditEntity previewEdit)
    {
        // The current frame is captured into ShadowControl and raised to the front first. The edit
        // view can then change underneath without visible flicker.
        CachePlayViewScreenshot(previewEdit.Frame);
        ShadowControl.BringToFront();

        await EditContainer.Instance.UpdateEditView(previewEdit);

        // When the edit view is being hidden, the shadow is lowered right after the update.
        // Otherwise it stays up until the delayed switch below.
        if (previewEdit.ShowEditView == false)
        {
            ShadowControl.SendToBack();
        }

        // 延迟以让 WebEditContainer 渲染编辑框
        // 先覆盖阴影挡住 先切换显示样式后在隐藏阴影
        await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
        {
            // BeginInvoke with an async lambda completes at the lambda's first await. This method
            // therefore returns before the 150 ms delay and the view switch have run.
            await Task.Delay(150);
            ApiClient.SwitchPreviewEditView(previewEdit.ShowEditView);
            ShadowControl.SendToBack();
        }));
    }

    /// <summary>
    /// 修改屏幕比例
    /// </summary>
    /// <param name="aspectRatio"></param>
    private async void OnAfterChangeAspectRatio(ProfessionalTrackEventEntity operEntity)
    {
        // The payload is cast with "as", so an unexpected type passes null to UpdateRatioModel.
        var aspectRatio = operEntity.EventData as AspectRatioModel;
        _viewModel.UpdateRatioModel(aspectRatio);
        // Playback is paused and awaited before resizing. The player then is not rendering while
        // its bounds change.
        await _viewModel.Pause(true);
        // Returns the pixel size. The grid has already been sized in WPF units inside
        // SetSetPreviewSize.
        var destSize = SetSetPreviewSize(aspectRatio);
        // The native side receives the player id, the pixel size and the new ratio together.
        ApiClient.SetPreviewAspectRatio(_viewModel.PlayerId, destSize, aspectRatio);

        // 下面代码用于处理面板变化较大的情况
        _viewModel?.ResizePlayPanel((int)destSize.Width, (int)destSize.Height, forcRefresh: true);
        // Selection edits and project info are refreshed after the resize, so they reflect the new
        // bounds.
        _viewModel?.UpdateSelectionEdit();
        _viewModel?.UpdateProjectInfo();
    }

    /// <summary>
    /// 切换播放预览编辑界面
    /// </summary>
    /// <param name="operEntity"></param>
    private void SwitchPlayEditView(ProfessionalTrackEventEntity operEntity)
    {
        // EventData must be a boxed bool here; any other payload throws on the cast.
        var showEdit = (bool)operEntity.EventData;
        SwitchPlayEditView(showEdit);
    }

    /// <summary>
    /// 调整遮罩层上下层
    /// </summary>
    /// <param name="show"></param>
    internal void ShadowControlBringToFront(bool show)
    {
        // true raises the screenshot shadow above the player layers; false lowers it behind them.
        if (show)
        {
            ShadowControl.BringToFront();

        }
        else
        {
            ShadowControl.SendToBack();
        }
    }
    /// <summary>
    /// 切换播放预览编辑界面
    /// </summary>
    /// <param name="showEdit"></param>
    private void SwitchPlayEditView(bool showEdit)
    {
        // Repeating the current state does nothing, so layout is not suspended again on each call.
        if (_showEdit == showEdit)
        {
            return;
        }

        _showEdit = showEdit;
        if (showEdit)
        {
            // The edit host covers the panel, and the panel stops laying out while hidden.
            elementHost.BringToFront();
            playPanel.SuspendLayout();
        }
        else
        {
            // UserPaint is turned off on the panel before it is raised again. The remaining style
            // flags are set in SetControlStyle.
            SetControlStyle(playPanel, false);
            elementHost.SuspendLayout();
            playPanel.BringToFront();
        }
    }

    /// <summary>
    /// SetControlStyle
    /// </summary>
    /// <param name="control"></param>
    /// <param name="isUsePaint"></param>
    private void SetControlStyle(Control control, bool isUsePaint)
    {
        // SetStyle and UpdateStyles are protected members of WinForms Control, so they are reached
        // by reflection. If either lookup returns null, that step is skipped.
        var setStyleMethod = GetPrivateMethod(control, "SetStyle");

        // With UserPaint off, Opaque and AllPaintingInWmPaint on, WinForms skips background
        // erasing and painting for the panel. This leaves its surface to whatever draws into the
        // handle.
        setStyleMethod?.Invoke(control, new object[] { System.Windows.Forms.ControlStyles.UserPaint, isUsePaint });
        setStyleMethod?.Invoke(control, new object[] { System.Windows.Forms.ControlStyles.ResizeRedraw, true });
        setStyleMethod?.Invoke(control, new object[] { System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true });
        setStyleMethod?.Invoke(control, new object[] { System.Windows.Forms.ControlStyles.Opaque, true });
        setStyleMethod?.Invoke(control, new object[] { System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, true });

        var updateStylesMethod = GetPrivateMethod(control, "UpdateStyles");
        // Style changes take effect only after UpdateStyles is called.
        updateStylesMethod?.Invoke(control, null);
    }

    /// <summary>
    /// 获取私有方法
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private System.Reflection.MethodInfo GetPrivateMethod(object obj, string name)
    {
        // Covers both instance and static non-public members. A public method with this name would
        // not be found.
        var flag = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance |
                   System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.InvokeMethod;
        return obj.GetType().GetMethod(name, flag);
    }

    /// <summary>
    /// 开始拖拽
    /// </summary>
    private void BeginDrag()
    {
        // The status at drag start is stored so EndDrag can restore it. Only a playing video is
        // switched into drag handling.
        _playStatus = _viewModel.PlayStatus;
        if (_playStatus == PlayStatus.Playing)
        {
            _viewModel.DragStart();
        }
    }

    /// <summary>
    /// 结束拖动
    /// </summary>
    private void EndDrag()
    {
        if (_playStatus == PlayStatus.Playing)
        {
            // Playback resumes only if it was playing when the drag began. A paused video stays
            // paused after seeking.
            _viewModel.Play();
        }

        // The selection edit is refreshed once at the end of the drag, not at every seek step.
        _viewModel.UpdateSelectionEdit();
    }

    /// <summary>
    /// 拖动到事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void pBarPro_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
    {
        // The view model is told a drag is in progress before BeginDrag reads the play status.
        _isDragMode = true;
        _viewModel.IsDragMode = _isDragMode;
        BeginDrag();
    }

    /// <summary>
    /// 拖动结束事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void pBarPro_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        _isDragMode = false;
        _viewModel.IsDragMode = _isDragMode;
        EndDrag();
    }

    /// <summary>
    /// 拖动事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void pBarPro_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
    {
        // Every drag step seeks to the slider value truncated to a whole frame. For example, 120.8
        // seeks to frame 120.
        var frame = (int)pBarPro.Value;
        _viewModel.Seek(frame, "PreviewPlayerMain");
    }

    /// <summary>
    /// 获取RealTimePro属性
    /// </summary>
    public int Frame => _viewModel.RealTimePro;

    /// <summary>
    /// 获取PlayStatus
    /// </summary>
    public PlayStatus PlayStatus => _viewModel.PlayStatus;

    /// <summary>
    /// 获取TotalFrameNo属性
    /// </summary>
    public int TotalFrame => _viewModel.TotalFrameNo;

    /// <summary>
    /// 全屏事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnFull_Click(object sender, RoutedEventArgs e)
    {
        // Failures opening full screen are logged and not rethrown. By then the buttons may
        // already have been swapped.
        try
        {
            BtnShutDown.Visibility = Visibility.Visible;
            BtnFull.Visibility = Visibility.Collapsed;
            ShowFullScreen();
            _gaService.RecordBehavior(new FullScreenGaModel());
        }
        catch (Exception ex)
        {
            m_logger.Log(LogType.Error, ex.StackTrace, ex);
        }
    }
    /// <summary>
    /// 全屏处理项
    /// </summary>
    private void ShowFullScreen()
    {
        // The full-screen window starts from the current frame, play status, ratio and panel size.
        var fullWindow = new FullScreen(_viewModel.PlayerId, _viewModel.RealTimePro, _viewModel.PlayStatus,
            _viewModel.SelectedAspectRatio, playPanel.Width, playPanel.Height);
        fullWindow.SyncCurrentTime(_viewModel.CurrentTimeStr, _viewModel.TotalTimeStr, _viewModel.SoundVolume,
            _viewModel.OldsliderVolum, pBarPro);
        fullWindow.CloseFull += FullScreen_Closed;
        // ShowDialog blocks until the window closes. The lines after it read the final state back
        // into the view model.
        fullWindow.ShowDialog();
        _viewModel.SetPlayValue(fullWindow.RealTimePro, fullWindow.CurrentTimeStr, fullWindow.PlayStatus,
            (int)fullWindow.sliderVolum.Value);
        // The panel size is re-sent after full screen, since the player was rendering elsewhere
        // meanwhile.
        _viewModel?.ResizePlayPanel(playPanel.Width, playPanel.Height);

        if (_viewModel.PlayStatus == PlayStatus.Playing)
        {
            // 全屏后由D3D渲染，因此要隐藏预览界面
            SwitchPlayEditView(false);
        }
    }

    /// <summary>
    /// 关闭全屏事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FullScreen_Closed(double sliderVolum, int progress)
    {
        // Runs through the CloseFull event and restores the button pair swapped in BtnFull_Click.
        BtnShutDown.Visibility = Visibility.Collapsed;
        BtnFull.Visibility = Visibility.Visible;
        BtnPlay.Focus();
    }

    /// <summary>
    /// 获取控件缓存
    /// </summary>
    /// <param name="control"></param>
    /// <param name="drawAction"></param>
    /// <returns></returns>
    private Bitmap GetPlayControl(Control control, Action<Graphics> drawAction)
    {
        // The control is captured by its native handle at its current size. drawAction can then
        // paint over the bitmap. Any exception gives null instead of throwing.
        try
        {
            var bitmap = CaptureImageUtil.CaptureControl(control.Handle, control.Width, control.Height);
            if (drawAction != null)
            {
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    drawAction(graphics);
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
    /// 关闭时播放过流阴影控制
    /// </summary>
    /// <param name="shadow"></param>
    private void PlayMainShadow(bool shadow)
    {
        // While the WinForms host is hidden, a message only makes it visible; the requested shadow
        // state is not applied on that call.
        if (wfHost.IsVisible)
        {
            if (shadow)
            {
                // The layer currently in front, edit host or player panel, is the one captured.
                Control control = null;
                if (_showEdit)
                {
                    control = elementHost;
                }
                else
                {
                    control = playPanel;
                }
                var bitmap = GetPlayControl(control, delegate (Graphics graphics)
                   {
                       // A black fill at alpha 125 of 255 darkens the captured frame by roughly
                       // half.
                       var brush = new SolidBrush(System.Drawing.Color.FromArgb(125, System.Drawing.Color.Black));
                       graphics.FillRectangle(brush,
                           new System.Drawing.RectangleF(0, 0, control.Size.Width,
                               control.Size.Height));
                   });
                // The dimmed capture replaces any earlier shadow image and is raised over the
                // player.
                ShadowControl.Image = bitmap;
                ShadowControl.BringToFront();
            }
            else
            {
                ShadowControl.SendToBack();
            }
        }
        else
        {
            wfHost.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// 缓存播放画面截图
    /// </summary>
    /// <returns></returns>
    private void CachePlayViewScreenshot(int? position)
    {
        //use capcontrol
        SetPictureBoxControlImage(ShadowControl, position);
    }
    private void ViewScreenshotUseCPP(System.Windows.Forms.PictureBox shadowControl, int position)
    {
        // The screenshot is written to a fixed folder and name under the timeline cache path.
        var outpath = Path.Combine(PathUtils.TimeLineCachePath, "EditBackgroundCache");
        var bmpPath = Path.Combine(outpath, _screenshotId + ".bmp");
        if (File.Exists(bmpPath))
        {
            // The old file is deleted first, so the existence check after Screenshot only succeeds
            // for a newly written image.
            File.Delete(bmpPath);
        }

        var viewScreenshot = new PalyerViewScreenshot
        {
            Position = position,
            OutPath = outpath,
            OutName = _screenshotId
        };


        ApiClient.Screenshot(viewScreenshot);

        // When no file appears, the shadow image is left unchanged and only a log entry is
        // written.
        if (File.Exists(bmpPath))
        {
            //加载进外壳的picturebox
            shadowControl.Image = ImageSourceUtil.ToBitmapFromFile(bmpPath);
        }
        else
        {
            m_logger.Log(LogType.File, "SetPictureBoxControlImage Screenshot Image notfound.");
        }
    }
    /// <summary>
    /// 使用Control
    /// </summary>
    /// <param name="shadowControl"></param>
    private void ViewScreenshotUseControl(System.Windows.Forms.PictureBox shadowControl)
    {
        // The same front-layer choice as in PlayMainShadow.
        Control control = null;
        if (_showEdit)
        {
            control = elementHost;
        }
        else
        {
            control = playPanel;
        }

        // A Transparent fill leaves the capture as it is. Unlike PlayMainShadow, the cached frame
        // is not darkened.
        var bitmap = GetPlayControl(control, delegate (Graphics graphics)
        {
            graphics.FillRectangle(Brushes.Transparent, new System.Drawing.RectangleF(0, 0,
                control.Size.Width, control.Size.Height));
        });

        // If the capture failed, GetPlayControl returned null, and the shadow image is cleared.
        shadowControl.Image = bitmap;
    }
    /// <summary>
    /// setpictureboximage
    /// </summary>
    /// <param name="shadowControl"></param>
    /// <param name="position"></param>
    private void SetPictureBoxControlImage(System.Windows.Forms.PictureBox shadowControl, int? position)
    {
        // The capture is timed and logged. An exception is logged and does not reach the event
        // dispatch.
        Stopwatch watch = Stopwatch.StartNew();
        try
        {
            ViewScreenshotUseControl(shadowControl);

            watch.Stop();
            m_logger.Log(LogType.File, $"SetPictureBoxControlImage   use time:{watch.ElapsedMilliseconds}ms");
        }
        catch (Exception e)
        {
            m_logger.Log(LogType.Error, "UpdatePreviewEdit CachePlayViewScreenshot Error.", e);
        }
        finally
        {
            watch.Stop();
            watch = null;
        }
    }

    /// <summary>
    /// 页面 KeyUp 事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void UserControl_PreviewKeyUp(KeyEventArgs e)
    {
        //TextBox Slider ToggleButton 的输入需要及时响应
        if (e.OriginalSource is TextBox || e.OriginalSource is SliderEnhance || e.OriginalSource is System.Windows.Controls.Primitives.ToggleButton)
        {
            // These controls need the arrow, space and enter keys themselves, so the player does
            // not act on them.
            return;
        }

        // A hidden player ignores keys, since the messages are broadcast.
        if (!IsVisible)
        {
            return;
        }

        //处理新手引导功能
        if (_guideService.IsShowGuide())
        {
            // While the new-user guide is showing, keys do not control playback.
            return;
        }
        switch (e.Key)
        {
            case Key.Space:
                // Space toggles play and pause only when playing is enabled. The key is marked
                // handled even when it is not.
                if (_viewModel.PlayEnable)
                {
                    if (_viewModel.IsPlaying)
                    {
                        _viewModel.PauseCommand.Execute(null);
                        // Pausing returns here, so e.Handled stays unset on this path.
                        return;
                    }

                    _viewModel.PlayCommand.Execute(null);
                }

                e.Handled = true;
                break;
            case Key.Left:
                // Left steps back only in play view. The key is marked handled in both views.
                if (!_showEdit)
                {
                    //避免输入框修改时光标左右移动被误导致步进动作
                    _viewModel.OnCommand.Execute(null);
                }
                e.Handled = true;
                break;
            case Key.Right:
                // Right steps forward only in play view. The key is marked handled in both views.
                if (!_showEdit)
                {
                    //避免输入框修改时光标左右移动被误导致步进动作
                    _viewModel.NextCommand.Execute(null);
                }
                e.Handled = true;
                break;
            case Key.Enter:
                if (!_showEdit)
                {
                    // Enter stops playback only in play view.
                    _viewModel.StopCommand.Execute(null);
                }
                e.Handled = true;
                break;
        }
    }

    /// <summary>
    /// 计算播放按扭位置，并记录，新手用户指南组件使用
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    private Point CalcPlayButtonLocation(Window parent, FrameworkElement element)
    {
        Point originalPoint = new Point(0, 0);
        // The play button's top-left corner is converted into the guide window's coordinates.
        originalPoint = BtnPlay.TranslatePoint(originalPoint, parent);
        //处理子Rect X,Y偏移值
        UserGuidePlayButton.MouseElements.Add(new MouseRectInfo
        {
            MouseElement = GuidPlayBorder
        });
        //处理子Rect 半径
        UserGuidePlayButton.MouseElements.Add(new MouseRectInfo
        {
            MouseElement = BtnCloseUserGuid4,
            RectType = MouseRectType.Ellipse
        });
        // Each call appends both rectangles to MouseElements again.
        return originalPoint;
    }

    /// <summary>
    /// 计算导出按扭位置，并记录，新手用户指南组件使用
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    private Point CalcExportButtonLocation(Window parent, FrameworkElement element)
    {
        Point originalPoint = new Point(0, 0);
        // The export button's top-left corner is converted into the guide window's coordinates.
        originalPoint = btnExport.TranslatePoint(originalPoint, parent);

        //处理子Rect X,Y偏移值
        UserGuideExportButton.MouseElements.Add(new MouseRectInfo()
        {
            MouseElement = GuidExportBorder
        });
        //处理子Rect 半径
        UserGuideExportButton.MouseElements.Add(new MouseRectInfo()
        {
            MouseElement = BtnCloseUserGuid5,
            RectType = MouseRectType.Ellipse
        });
        // After 50 ms, the export button's first Grid child is snapshotted into the guide icon.
        // ContinueWith runs off the UI thread, so Dispatcher.Invoke is needed.
        _ = Task.Delay(50).ContinueWith(a =>
          {
              Application.Current.Dispatcher.Invoke(() =>
               {
                   guideExportIcon.Source = btnExport.GetChild<Grid>(0).CreateImage();
               });
          });
        return originalPoint;
    }

    /// <summary>
    /// 销毁动作
    /// </summary>
    public override void Dispose()
    {
        // The view model is disposed first, then the base view.
        _viewModel?.Dispose();

        base.Dispose();
    }
    /// <summary>
    /// The close cross of a guide tip ends the guide.
    /// </summary>
    private void CloseUseGuide_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _guideService.Close();
    }
    /// <summary>
    /// btnExport_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnExport_Click(object sender, RoutedEventArgs e)
    {
        // Clicking export while the guide shows moves the guide to its next step.
        if (_guideService.IsShowGuide())
        {
            _guideService?.Next();
        }
    }
    /// <summary>
    /// BtnPlay_Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void BtnPlay_Click(object sender, RoutedEventArgs e)
    {
        // Clicking play while the guide shows moves the guide to its next step.
        if (_guideService.IsShowGuide())
        {
            _guideService?.Next();
        }
    }
}
}
