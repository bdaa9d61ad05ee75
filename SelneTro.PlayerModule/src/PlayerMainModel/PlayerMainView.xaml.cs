/*
 * Hosts the native preview player inside WPF. A WinForms play panel, whose window handle the
 * player draws into, sits next to an edit-overlay host, and the view switches between them by
 * showing a captured bitmap of one in the other. The play area is sized from the playBorder size,
 * fitted by the view model's CalculateBoundSize, and ratio changes also send a DPI-scaled size to
 * the player. The first size change of the panel, once the WinForms host is visible, starts the
 * player with the panel handle, and later size changes only resize it. Messenger messages drive
 * key shortcuts, the shadow overlay, resize ends, ratio changes and total time. Dragging the seek
 * bar stops engine playback, seeks on each move and resumes playback on release if it was playing
 * before.
 */
namespace SelneTro.PlayerModule.PlayerMainModel
{
    using SelneTro.Communication;
    using SelneTro.MVVM;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using SelneTro.Models.Model.EnumType;
    using SelneTro.Common.Utls;
    using SelneTro.Models.Model.RatioModel;
    using SelneTro.Common;
    using SelneTro.PropertyEditModule;
    using SelneTro.DependencyInjection;
    using SelneTro.GAService.ITF;
    using SelneTro.GAService.Models;
    using SelneTro.GAService.Models.Export;
    using SelneTro.Themes;
    using SelneTro.UICommon;
    using MVVMLight.Messaging;
    using Size = System.Windows.Size;
    using Control = System.Windows.Forms.Control;
    using ControlStyles = System.Windows.Forms.ControlStyles;

    /// <summary>
    /// PlayerMainView.xaml 的交互逻辑
    /// </summary>
    public partial class PlayerMainView : View
    {
        #region Fields

        /// <summary>
        /// Taken from DataContext in the constructor; it stays null in design mode, where the
        /// constructor returns early.
        /// </summary>
        private PlayerMainVM _ViewModel;

        /// <summary>
        /// Mirrored into the view model's IsDragMode at drag start and end.
        /// </summary>
        private bool _IsDragMode;

        /// <summary>
        /// False until the first qualifying size change of the play panel has started the player;
        /// after that, size changes only resize it.
        /// </summary>
        private bool _OPEN_MOVIE;

        /// <summary>
        /// Edit-surface service that supplies the two overlay elements and receives the preview
        /// bounds and mouse selections.
        /// </summary>
        private IPreviewEditOperate _PreviewEdit;

        /// <summary>
        /// Analytics service; it is only used through ?. calls, so a missing registration just
        /// skips recording.
        /// </summary>
        private IGAService _gAService;

        /// <summary>
        /// Play status captured when a seek-bar drag begins, so EndDrag knows whether to resume
        /// playback.
        /// </summary>
        private PlayStatus _playStatus;

        #endregion

        /// <summary>
        /// Reports PlayerMainVM as the view model type to the View base class.
        /// </summary>
        protected override Type VMType
        {
            get { return typeof(PlayerMainVM); }
        }

        #region Ctor

        public PlayerMainView()
        {
            InitializeComponent();

            // In the designer nothing is wired up: no messenger registrations, services or overlay
            // content.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            _ViewModel = this.DataContext as PlayerMainVM;

            this.Loaded += PlayerMainView_Loaded;
            this.playPanel.SizeChanged += PlayPanel_SizeChanged;

            // Each registration uses this view as recipient, and each token maps one kind of
            // message to a handler below.
            Messenger.Default.Register<System.Windows.Input.KeyEventArgs>(this, MessageTokenType.PlayWindowSelectKey, this.UserControl_PreviewKeyUp);
            Messenger.Default.Register<bool>(this, MessageTokenType.PlayMainShadow, this.PlayMainShadow);

            Messenger.Default.Register<string>(this, MessageTokenType.ResizeEnd, this.OnResizeEnd);
            Messenger.Default.Register<AspectRatioModel>(this, MessageTokenType.AfterChangeAspectRatio, this.OnAfterChangeAspectRatio);

            Messenger.Default.Register<Tuple<int, int>>(this, MessageTokenType.PreviewPlayerTotalTime, this.UpdatePlayViewTotalTime);

            this._PreviewEdit = Application.Current.GetService<IPreviewEditOperate>();
            this._gAService = Application.Current.GetService<IGAService>();

            // The edit service's elements are placed into the hosts here, so both must exist
            // before the view is built.
            this.diagramCanvas.Content = this._PreviewEdit.PreviewEditElement;
            this.virualEditlayout.Content = this._PreviewEdit.VirualEditElement;
        }

        #endregion

        #region Methods

        private void OnAfterChangeAspectRatio(AspectRatioModel aspectRatio)
        {
            this._ViewModel.UpdateRatioModel(aspectRatio);

            // destSize is in device-independent units for WPF layout, while cppSize is scaled to
            // physical pixels for the native player.
            var destSize = this.GetPreviewSize();
            var cppSize = this._ViewModel.CalculateBoundSize(this.ConvertDPI(destSize));
            // The ratio is sent to the player only after Pause reports completion. The layout
            // updates are then queued with BeginInvoke, so they run after the current callback
            // returns.
            this._ViewModel.Pause(true, () =>
            {
                ApiClient.SetPreviewAspectRatio(this._ViewModel.PlayerID, cppSize, aspectRatio);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Passing true as the last argument asks for a forced refresh, unlike the
                    // plain resize paths that pass false.
                    this._ViewModel?.ResizePlayPanel((int)cppSize.Width, (int)cppSize.Height, true);
                    this.SetPreviewSize(destSize);
                    this._ViewModel.UpdateSelectionEdit();
                }));
            });
        }
        /// <summary>
        /// Item1 and Item2 are forwarded to UpdateTotalTime in that order.
        /// </summary>
        private void UpdatePlayViewTotalTime(Tuple<int,int> tup)
        {
            this._ViewModel.UpdateTotalTime(tup.Item1,tup.Item2);
        }

        /// <summary>
        /// When the WinForms host is showing, true lays a darkened snapshot of the front control
        /// over the surface and false sends that snapshot behind. When the host is not yet visible,
        /// the call only makes it visible and ignores the flag.
        /// </summary>
        private void PlayMainShadow(bool shadow)
        {
            
            Stopwatch stopWatch = Stopwatch.StartNew();
            if (this.wfHost.IsVisible)
            {
                if (shadow)
                {
                    // The capture source follows whichever control is in front: the edit overlay
                    // host when the play panel is hidden, otherwise the native play panel.
                    Control c = null;
                    if (this._ViewModel.IsHiddenPlayPanel)
                    {
                        c = this.elementHost;
                    }
                    else
                    {
                        c = this.playPanel;
                    }

                    this.ShadowControl.BackgroundImage = this.GetPlayControl(c, (graphics) =>
                    {
                        // Alpha 125 out of 255 gives black at roughly half opacity over the
                        // captured frame.
                        var borderBrush = new SolidBrush(System.Drawing.Color.FromArgb(125, System.Drawing.Color.Black));
                        graphics.FillRectangle(borderBrush, new RectangleF(0f, 0f, c.Size.Width, c.Size.Height));
                    });

                    ShadowControl.BringToFront();
                }
                else
                    ShadowControl.SendToBack();
            }
            else
                this.wfHost.Visibility = Visibility.Visible;
            stopWatch.Stop();
        }

        /// <summary>
        /// Size changes are ignored while exporting or while WindowWasResized is set; the ResizeEnd
        /// message handler performs the same resize.
        /// </summary>
        private void PlayPanel_SizeChanged(object sender, EventArgs e)
        {
            if(!SystemState.IsExporting && !Helper.ResizeEndHook.WindowWasResized)
            {
                // The host is hidden on first load, so the player is not started until
                // PlayMainShadow has made the host visible.
                if (this.wfHost.Visibility == Visibility.Visible)
                {
                    if (!this._OPEN_MOVIE)
                    {
                        // Set before calling Init so that a size change raised during Init takes
                        // the resize branch instead of initialising twice.
                        this._OPEN_MOVIE = true;
                        this._ViewModel.Init((int)this.playPanel.Handle, this.playPanel.Width, this.playPanel.Height);
                    }
                    else
                    {
                        this.OnResizeEnd();
                    }
                }
            }

        }

        /// <summary>
        /// The message text is unused; the default value lets the method also be called directly
        /// without a message.
        /// </summary>
        private void OnResizeEnd(string msg = "")
        {
            this._ViewModel?.ResizePlayPanel(this.playPanel.Width, this.playPanel.Height, false);
        }

        /// <summary>
        /// WPF can raise Loaded more than once as an element is re-added to the tree, so this keeps
        /// the setup to the first time.
        /// </summary>
        private bool isFirst = true;

        private void PlayerMainView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.isFirst)
            {
                return;
            }
            this.isFirst = false;

            // The view model may call these actions from any thread; each one runs the panel
            // switch on the UI dispatcher.
            this._ViewModel.ShowPreviewControlAction = () =>
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    this.ShowPlayControl();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.ShowPlayControl();
                    });
                }
            };
            this._ViewModel.ShowEditControlAction = () =>
            {
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    this.ShowEditControl();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.ShowEditControl();
                    });
                }
            };

            // Hides the WinForms host after setup; PlayMainShadow makes it visible again.
            this.wfHost.Visibility = Visibility.Hidden;
        }
        private bool _FirstUpdateSize = true;

        /// <summary>
        /// The full and exit buttons are swapped before the blocking fullscreen dialog opens, and
        /// any exception is logged rather than thrown.
        /// </summary>
        private void BtnFull_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BtnShutDown.Visibility = Visibility.Visible;
                BtnFull.Visibility = Visibility.Hidden;
                this.ShowFullScreen();
            }
            catch (Exception ex)
            {
                this.m_logger.Log(LogFactory.LogType.Error, ex.StackTrace, ex);
            }

        }
        /// <summary>
        /// 全屏退出时出发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnShutDown_Click(object sender, RoutedEventArgs e)
        {

            this.BtnShutDown.Visibility = Visibility.Hidden;
            this.BtnFull.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The fullscreen window is seeded with the current player ID, position, status, ratio,
        /// panel size, time text and volume.
        /// </summary>
        private void ShowFullScreen()
        {
            this._gAService?.RecordBehavior(new FullscreenBtnClick());

            FullScreen fullScreen = new FullScreen(this._ViewModel.PlayerID, this._ViewModel.RealTimePro, this._ViewModel.PlayStatus, 
            this._ViewModel.SelectedAspectRatio,this.playPanel.Width, this.playPanel.Height);
            fullScreen.SyncCurrentTime(this._ViewModel.CurrentTimeStr, this._ViewModel.TotalTimeStr,
            this._ViewModel.Soundvolume, this._ViewModel.oldsliderVolum, this.pBarPro);
            fullScreen.CloseFull += this.FullScreen_Closed;
            // ShowDialog blocks until the fullscreen window closes, then its position, status and
            // volume are copied back and the panel is resized to its current size.
            fullScreen.ShowDialog();
            this._ViewModel.SetPlayValue(fullScreen.RealTimePro, fullScreen.CurrentTimeStr, fullScreen.PlayStatus, (int)fullScreen.sliderVolum.Value);
            this._ViewModel?.ResizePlayPanel(this.playPanel.Width, this.playPanel.Height, false);
        }

        /// <summary>
        /// The volume and progress arguments are not used; closing only restores the buttons and
        /// returns focus to the play button.
        /// </summary>
        private void FullScreen_Closed(double sliderVolum, int progress)
        {
            BtnShutDown.Visibility = Visibility.Hidden;
            BtnFull.Visibility = Visibility.Visible;
            this.BtnPlay.Focus();
        }

        /// <summary>
        /// Keys are ignored when they come from a text box or slider, or while the view is hidden,
        /// so typing and slider input keep their own meaning.
        /// </summary>
        public void UserControl_PreviewKeyUp(KeyEventArgs e)
        {
            // ToolTip选择插入文本框中文本KeyDown时父容器会捕获不到信号

            if (e.OriginalSource is TextBox || e.OriginalSource is SliderEnhance || !this.IsVisible)
                return;
            switch (e.Key)
            {
                //PlayStauts切换事件
                case Key.Space:
                    {
                        // When playing is disabled, Space does nothing but is still marked
                        // handled.
                        if (_ViewModel.PlayEnable)
                        {
                            // When playback is running, Space stops it and returns without marking
                            // the key handled.
                            if (_ViewModel.IsPlaying)
                            {
                                _ViewModel.StopCommand.Execute(null);
                                return;
                            }
                            _ViewModel.PlayCommand.Execute(null);
                        }
                        e.Handled = true;
                    }
                    break;
                //滑动条快向后
                case Key.Left:
                    // Left, Right and Return are marked handled even while font editing blocks the
                    // seek, so they never move the caret or focus elsewhere.
                    if (!_ViewModel.IsEditFont)
                        _ViewModel.OnCommand.Execute(null);
                    e.Handled = true;
                    break;
                //滑动条快向前
                case Key.Right:
                    if (!_ViewModel.IsEditFont)
                        _ViewModel.NextCommand.Execute(null);
                    e.Handled = true;
                    break;
                //滑动条快置零
                case Key.Return:
                    if (!_ViewModel.IsEditFont)
                        _ViewModel.ReStartCommand.Execute(null);
                    e.Handled = true;
                    break;

            }
        }

        /// <summary>
        /// Double-click opens fullscreen only when the full button is enabled. The buttons are not
        /// swapped here, but FullScreen_Closed resets them on close.
        /// </summary>
        private void playPanel_DoubleClick(object sender, EventArgs e)
        {
            if (BtnFull.IsEnabled)
            {
                this.ShowFullScreen();
            }
        }
        private void pBarPro_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Up and Down are swallowed so that arrow keys do not move the progress slider.
        /// </summary>
        private void pBarPro_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region Styles

        /// <summary>
        /// Panel styles are reapplied only when the size really changed and the main window is
        /// active, but the preview area is refitted on every size event after load.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                if (e.WidthChanged || e.HeightChanged)
                {
                    if (Application.Current?.MainWindow?.IsActive == true)
                    {
                        this.SetControlStyle(playPanel, false);
                    }
                }

                this.UpdatePreviewPanel();
            }
        }

        #endregion

        /// <summary>
        /// Only a playing preview needs the engine told that a drag started; a paused one is left
        /// alone.
        /// </summary>
        private void BeginDrag()
        {
            _playStatus = _ViewModel.PlayStatus;
            if (_playStatus == PlayStatus.Play)
            {
                ApiClient.DragStartMainPreview();
            }
        }

        /// <summary>
        /// Playback resumes when the drag began during play; otherwise the selection overlay is
        /// refreshed for the new frame.
        /// </summary>
        private void EndDrag()
        {
            if (_playStatus == PlayStatus.Play)
            {
                _ViewModel.Play();
            }
            else
            {
                _ViewModel.UpdateSelectionEdit();
            }
        }

        private void pBarPro_DragStarted(object sender, DragStartedEventArgs e)
        {
            this._IsDragMode = true;
            this._ViewModel.IsDragMode = this._IsDragMode;
            BeginDrag();
        }

        private void pBarPro_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            this._IsDragMode = false;
            this._ViewModel.IsDragMode = this._IsDragMode;
            EndDrag();
        }

        /// <summary>
        /// Every drag step seeks to the slider value truncated to int, so 123.7 seeks to 123.
        /// </summary>
        private void pBarPro_DragDelta(object sender, DragDeltaEventArgs e)
        {
            int realTime = (int)pBarPro.Value;
     
            _ViewModel.Seek(realTime, "PreviewPlayerMain");
        }

        /// <summary>
        /// Clicks select items on the edit surface only while paused with the play panel shown; the
        /// point is converted to screen coordinates for SetSelectedOfMouse.
        /// </summary>
        private void playPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicks select items on the surface only while paused with the play panel shown. The
            // point is converted to screen coordinates for SetSelectedOfMouse.
            if(!_ViewModel.IsPlaying && !_ViewModel.IsHiddenPlayPanel)
            {
                var point = this.playPanel.PointToScreen(e.Location);
                this._PreviewEdit.SetSelectedOfMouse(point.X, point.Y);
            }
        }

        /// <summary>
        /// Captures the current video frame as the overlay host's background, so the edit overlay
        /// shows the last frame while it is in front.
        /// </summary>
        private void ShowEditControl()
        {
            this.elementHost.BackgroundImage = this.GetPlayControl(this.playPanel, null);
            this.playPanel.SuspendLayout();
            this.elementHost.BringToFront();
        }
        /// <summary>
        /// Reapplies the panel styles, then suspends the overlay host's layout and brings the
        /// native panel forward.
        /// </summary>
        private void ShowPlayControl()
        {
            this.SetControlStyle(this.playPanel, false);
            this.elementHost.SuspendLayout();
            this.playPanel.BringToFront();
        }

        #region Help
        /// <summary>
        /// The bitmap is captured from the control's window handle at its current size; the
        /// optional draw action paints over it before it is returned.
        /// </summary>
        private System.Drawing.Bitmap GetPlayControl(Control control, Action<System.Drawing.Graphics> drawAction)
        {
            System.Drawing.Bitmap bitmap = CaptureImageUtil.CaptureControl(control.Handle, control.Width, control.Height);
            if (drawAction != null)
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
                {
                    drawAction?.Invoke(graphics);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// SetStyle and UpdateStyles are protected members of the WinForms Control class, so they
        /// are reached by reflection. If a lookup finds nothing, the ?. calls skip that step.
        /// </summary>
        private void SetControlStyle(Control control, bool isUsePaint)
        {
            var setStyle = this.GetPrivateMethod(control, "SetStyle");

            setStyle?.Invoke(control, new object[] { ControlStyles.UserPaint, isUsePaint });
            setStyle?.Invoke(control, new object[] { ControlStyles.ResizeRedraw, true });
            setStyle?.Invoke(control, new object[] { ControlStyles.AllPaintingInWmPaint, true });
            setStyle?.Invoke(control, new object[] { ControlStyles.Opaque, true });
            // The styles are applied first and only take effect on the control once UpdateStyles
            // is called below.
            setStyle?.Invoke(control, new object[] { ControlStyles.OptimizedDoubleBuffer, true });

            var updateStyles = this.GetPrivateMethod(control, "UpdateStyles");
            updateStyles?.Invoke(control, null);
        }

        private MethodInfo GetPrivateMethod(object obj, string name)
        {
            // NonPublic with Instance also finds protected methods inherited from base classes
            // such as Control.
            var flag = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod;
            return obj.GetType().GetMethod(name, flag);
        }
        #endregion

        /// <summary>
        /// Removes only the module status listener registered under the fixed module name; the
        /// messenger registrations made in the constructor stay in place.
        /// </summary>
        public void Dispose()
        {
            ApiClient.RemoveStatusEvent();
        }

        #region Helper

        /// <summary>
        /// Sizes the WPF play area and the edit surface to the same fitted size, so overlay
        /// coordinates line up with the video.
        /// </summary>
        private void UpdatePreviewPanel()
        {
            var destSize = this.GetPreviewSize();
            int width = (int)destSize.Width;
            int height = (int)destSize.Height;

            this.SetFrameworkElementSize(this.playAreaGrid, width, height);
            this._PreviewEdit.SetBounds(width, height);
        }

        /// <summary>
        /// The border's actual size is truncated to whole units, and CalculateBoundSize then fits
        /// it to the current aspect ratio.
        /// </summary>
        private Size GetPreviewSize()
        {
            var width = (int)this.playBorder.ActualWidth;
            var height = (int)this.playBorder.ActualHeight;

            var destSize = new Size(width, height);
            return this._ViewModel.CalculateBoundSize(destSize);
        }

        private void SetPreviewSize(Size destSize)
        {
            int width = (int)destSize.Width;
            int height = (int)destSize.Height;
            this.SetFrameworkElementSize(this.playAreaGrid, width, height);
            this._PreviewEdit.SetBounds(width, height);
        }

        /// <summary>
        /// WPF units are 1/96 inch, so the system DPI divided by 96 converts them to physical
        /// pixels; at 192 DPI an 800 by 450 area becomes 1600 by 900, and at 96 DPI it is
        /// unchanged.
        /// </summary>
        private Size ConvertDPI(Size srcSize)
        {
            ScreenUtil.GetSystemDPI(out var horDPI, out var verDPI);

            var xRatio = horDPI / 96;
            var yRatio = verDPI / 96;
            var width = Convert.ToInt32((int)srcSize.Width * xRatio);
            var height = Convert.ToInt32((int)srcSize.Height * yRatio);

            return new Size(width, height);
        }

        private void SetFrameworkElementSize(FrameworkElement element, int width, int height)
        {
            element.Width = width;
            element.Height = height;
        }

        private void SetWinformControlSize(System.Windows.Forms.Control control, int width, int height)
        {
            control.Width = width;
            control.Height = height;
        }

        #endregion

    }
}
