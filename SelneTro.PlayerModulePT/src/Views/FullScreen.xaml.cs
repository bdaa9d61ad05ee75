/*
 * Shows one player's video full screen by switching that player's output onto a hosted native
 * panel, and mirrors its state in the window's controls. The constructor stores the player id,
 * starting frame, aspect ratio and preview size, and registers status and progress callbacks under
 * a name derived from the id. The panel's first resize moves the player onto the panel handle on a
 * background task. Buttons, keys and the progress slider map to ApiClient calls keyed by the
 * player id. Close unregisters the callbacks and switches the player back to the preview size;
 * CloseFull reports volume and slider position to the subscriber.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SelneTro.Common;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Themes;
using SelneTro.Common.Utls;
using SelneTro.Models.Model.EnumType;
using SelneTro.Translation;

namespace SelneTro.PlayerModulePT.Views
{
    /// <summary>
    /// FullScreen.xaml 的交互逻辑
    /// </summary>
    public partial class FullScreen : MetroWindow
    {
        public static readonly string f_mlt_xmlfile = "TempFiles/fullscreen.mmp";
        /// <summary>
        /// Receives the volume slider value and the progress slider position, truncated to an int
        /// frame.
        /// </summary>
        public delegate void dgCloseFull(double volume, int progress);
        public event dgCloseFull CloseFull;
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern void ShowCursor(int status);

        /// <summary>
        /// Last known frame: passed to SwitchFullScreen as the start position and used to enable
        /// the step and stop buttons.
        /// </summary>
        private int f_realTime = 0;
        private SynchronizationContext f_synContext;
        public double volume;
        /// <summary>
        /// Slider value saved when muting; zero makes unmuting fall back to mainoldVolum.
        /// </summary>
        private int oldsliderVolum;
        /// <summary>
        /// Fallback volume for unmute, 10 until SyncCurrentTime replaces it.
        /// </summary>
        private int mainoldVolum = 10;
        private ILog m_logger;
        public string CurrentTimeStr
        {
            get
            {
                return tbCurrentTimeStr.Text;
            }
        }

        private SelneTro.Models.Model.EnumType.PlayStatus _status;
        /// <summary>
        /// Status captured at drag start, so DragCompleted resumes only if playback was running
        /// before the drag.
        /// </summary>
        private SelneTro.Models.Model.EnumType.PlayStatus _upStatus;
        private string _playerID;
        private AspectRatioModel _RatioModel;
        /// <summary>
        /// Preview size, used by Close to switch the player back out of full screen.
        /// </summary>
        private int _PreviewWidth;
        private int _PreviewHeight;
        /// <summary>
        /// Name under which callbacks are added and removed; AddPreviewPlayerEvent and
        /// RemovePreviewEvent must use the same value.
        /// </summary>
        private string _playerPreviewName;
        /// <summary>
        /// Makes the full-screen switch happen on the first panel resize only.
        /// </summary>
        private bool _isFrist = true;
        /// <summary>
        /// While the thumb is dragged, DragDelta does the seeking and PreviewMouseMove stands
        /// aside.
        /// </summary>
        private bool _IsDraging = false;
        public SelneTro.Models.Model.EnumType.PlayStatus PlayStatus
        {
            get
            {
                return _status;
            }
        }
        /// <summary>
        /// The setter always moves the slider, even when the frame is unchanged.
        /// </summary>
        public int RealTimePro
        {
            set
            {
                if (value != f_realTime)
                {
                    f_realTime = value;
                }
                pBarPro.Value = value;
            }
            get
            {
                return f_realTime;
            }
        }

        /// <summary>
        /// InitializeComponent must run first because OnPlayStatusChanged touches the buttons. It
        /// also sets _status here, which ResetDisplay later reads to decide whether to resume
        /// playback.
        /// </summary>
        public FullScreen(string playerID, int frame, SelneTro.Models.Model.EnumType.PlayStatus status, AspectRatioModel ratioModel, int previewWidth, int previewHeight)
        {
            InitializeComponent();

            this.Owner = Application.Current.MainWindow;
            _playerID = playerID;
            f_realTime = frame;

            _RatioModel = ratioModel;
            _PreviewWidth = previewWidth;
            _PreviewHeight = previewHeight;
            OnPlayStatusChanged(status);

            // Times only the few lines after InitializeComponent, not the component load itself.
            Stopwatch watch = Stopwatch.StartNew();
            m_logger = Application.Current.GetService<ILog>();
            f_synContext = SynchronizationContext.Current;
            this.Loaded += FullScreenForm_Load;
            long initializComponent = watch.ElapsedMilliseconds;
            m_logger.Log(SelneTro.LogFactory.LogType.Debug, $"During main interface initialization,FullScreenForm：{initializComponent}");
            ContentRendered += FullScreen_ContentRendered;
            playPanel.SizeChanged += PlayPanel_SizeChanged;
            // For example, player id "3" gives "PreviewFullScreen3".
            this._playerPreviewName = "PreviewFullScreen" + this._playerID;
            AddPreviewPlayerEvent();

            BtnPlay.ToolTip = "Common_Play"._T();
            BtnStop.ToolTip = "Common_Pause"._T();
            BtnOn.ToolTip = "FullScreen_Step_Backward_One_Frame_ToolTip"._T();
            BtnNext.ToolTip = "FullScreen_Step_Forward_One_Frame_ToolTip"._T();
            BtnRST.ToolTip = "Common_Stop"._T();
            BtnVoice.ToolTip = "FullScreen_Volume_ToolTip"._T();
            BtnShutDown.ToolTip = "Common_Restore"._T();
        }

        private void PlayPanel_SizeChanged(object sender, EventArgs e)
        {
            if (this._isFrist)
            {
                this._isFrist = false;
                // Handle and size are read on the UI thread, so the background task only receives
                // plain ints.
                int winHandle = playPanel.Handle.ToInt32();
                int plyWidth = playPanel.Width;
                int plyHeight = playPanel.Height;
                // Passing true makes ResetDisplay send the full-screen bound before switching.
                Task.Run(() => { ResetDisplay(true, winHandle, plyWidth, plyHeight, true); });
            }
        }

        private void FullScreen_ContentRendered(object sender, EventArgs e)
        {
            GdPlay.Visibility = Visibility.Visible;
            (Resources["LoadStoryboard"] as Storyboard)?.Begin();
        }

        private void FullScreenForm_Load(object sender, EventArgs e)
        {
            CalculateSizeByRatio();
        }

        /// <summary>
        /// Sizes the play area to the project aspect ratio fitted inside the current border,
        /// truncating the fitted width and height to whole units.
        /// </summary>
        private void CalculateSizeByRatio()
        {
            //预览区大小(根据当前容器获取)
            Size currentSize = new Size(playBorder.ActualWidth, playBorder.ActualHeight);
            //项目比例
            Size sourceSize = new Size(_RatioModel.RatioX, _RatioModel.RatioY);

            Size fittedSize = ApiClient.ConverterRect(currentSize, sourceSize);

            this.playAreaGrid.Width = (int)fittedSize.Width;
            this.playAreaGrid.Height = (int)fittedSize.Height;
        }

        /// <summary>
        /// 添加播放器事件
        /// </summary>
        private void AddPreviewPlayerEvent()
        {
            ApiClient.AddPreviewPlayerEvent(this._playerID, OnPlayStatusChanged, OnPlayProgressChanged, this._playerPreviewName);
        }
        /// <summary>
        /// Runs on a worker thread when entering and on the UI thread when closing. The switch
        /// passes f_realTime so playback stays at the same frame, and play is re-issued only if the
        /// switch succeeds and the last reported status was Playing.
        /// </summary>
        private void ResetDisplay(bool powerSwith, int handle, int playWidth, int playHeight, bool enterFull = false)
        {
            if (playPanel == null)
                return;
            SendFullScreenBound(powerSwith);
            var resp = ApiClient.SwitchFullScreen(this._playerID, handle, playWidth, playHeight, this.f_realTime);
            if (resp.Code == (int)SelneTro.Bridge.ResponseCode.Sucess && this._status == PlayStatus.Playing)
            {
                ApiClient.Play(_playerID);
            }

        }

        private void SendFullScreenBound(bool powerSwith)
        {
            if (powerSwith)
            {
                // Uses the largest screen bound, fitted to the project ratio, as the output size
                // sent to the player.
                System.Drawing.Size screenSize = ScreenUtil.GetScreenMaxBound(m_logger);
                var sourceSize = new Size(_RatioModel.RatioX, _RatioModel.RatioY);
                var fullScreenRect = ApiClient.ConverterResolution(new Size(screenSize.Width, screenSize.Height), sourceSize);
                ApiClient.SendFullScreenBound(this._playerID, (int)fullScreenRect.Width, (int)fullScreenRect.Height);
            }
        }
        /// <summary>
        /// 播放进度变更事件
        /// </summary>
        /// <param name="progressInfo">进度信息</param>
        private void OnPlayProgressChanged(PlayProgressInfo progressInfo)
        {
            // Maximum is set before Value so the new frame isn't clamped by a stale maximum.
            pBarPro.Maximum = progressInfo.TotalFrameNo;
            tbTotalTimeStr.Text = progressInfo.TotalTimeStr;
            tbCurrentTimeStr.Text = progressInfo.CurrentTimeStr;

            // Progress tagged "PreviewFullScreenPT" updates only the stored frame and leaves the
            // slider where it is. Any other source moves the slider through RealTimePro.
            if (progressInfo.Source != "PreviewFullScreenPT")
                this.RealTimePro = progressInfo.CurrentFrameNo;
            else
                f_realTime = progressInfo.CurrentFrameNo;
            // Back and stop need a nonzero frame. Next is disabled at the end, so with 250 total
            // frames it is off at frame 250.
            BtnRST.IsEnabled = BtnOn.IsEnabled = f_realTime != 0;
            BtnNext.IsEnabled = f_realTime < progressInfo.TotalFrameNo;
        }
        /// <summary>
        /// 播放状态变更事件
        /// </summary>
        /// <param name="status">状态值</param>
        private void OnPlayStatusChanged(PlayStatus status)
        {
            // Statuses other than these three leave the buttons as they were.
            this._status = status;

            if (_status == SelneTro.Models.Model.EnumType.PlayStatus.Playing)
            {
                BtnStop.Visibility = Visibility.Visible;
                BtnPlay.Visibility = Visibility.Hidden;
            }
            else if (_status == SelneTro.Models.Model.EnumType.PlayStatus.Pausing)
            {
                BtnStop.Visibility = Visibility.Hidden;
                BtnPlay.Visibility = Visibility.Visible;
            }
            else if (_status == SelneTro.Models.Model.EnumType.PlayStatus.Stop)
            {
                BtnStop.Visibility = Visibility.Hidden;
                BtnPlay.Visibility = Visibility.Visible;
            }
        }
        //将预览区的当前播放时间和播放条同步过来
        public void SyncCurrentTime(string currentTime, string totalTime, double volume, int mainoldVolum, Slider prgressBar)
        {
            tbCurrentTimeStr.Text = currentTime;
            tbTotalTimeStr.Text = totalTime;
            this.sliderVolum.Value = volume;
            this.mainoldVolum = mainoldVolum;
            // Maximum again comes before Value to avoid clamping.
            this.pBarPro.Maximum = prgressBar.Maximum;
            pBarPro.Value = prgressBar.Value;
            this.f_realTime = (int)prgressBar.Value;
            BtnOn.IsEnabled = BtnRST.IsEnabled = (int)prgressBar.Value > 0;
            BtnNext.IsEnabled = (int)prgressBar.Value == pBarPro.Maximum ? false : true;
            // Setting the slider already calls SetVolume when the value changes; this call also
            // pushes the volume when it is unchanged.
            SetVolume();
        }
        private void BtnShutDown_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            Play();
        }

        private void Play()
        {
            ApiClient.Play(_playerID);
        }
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            Pause();
        }

        /// <summary>
        /// notifyStatus is handed through to ApiClient.Pause unchanged.
        /// </summary>
        public void Pause(bool notifyStatus = true)
        {
            ApiClient.Pause(_playerID, notifyStatus);
        }
        private void BtnOn_Click(object sender, RoutedEventArgs e)
        {
            UpFrame();
        }
        private void UpFrame()
        {
            ApiClient.UpFrame(_playerID);
        }
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            NextFrame();
        }
        private void NextFrame()
        {
            ApiClient.NextFrame(_playerID);
        }

        private void BtnRST_Click(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void Stop()
        {
            ApiClient.Stop(_playerID);
        }

        private void BtnVoice_Click(object sender, RoutedEventArgs e)
        {
            BtnVoice.Visibility = Visibility.Hidden;
            BtnSilence.Visibility = Visibility.Visible;
            // Saved before zeroing. Setting the slider to 0 also fires ValueChanged, so the player
            // receives the volume twice.
            oldsliderVolum = (int)sliderVolum.Value;
            sliderVolum.Value = 0;
            SetVolume();
        }

        private void BtnSilence_Click(object sender, RoutedEventArgs e)
        {
            BtnVoice.Visibility = Visibility.Visible;
            BtnSilence.Visibility = Visibility.Hidden;
            // A saved value of 0 means there is nothing to restore, so the slider gets
            // mainoldVolum instead; with the default 10 the player receives 0.1.
            if (oldsliderVolum == 0)
                sliderVolum.Value = mainoldVolum;
            else
                sliderVolum.Value = oldsliderVolum;
            SetVolume();
        }

        private bool SetVolume()
        {
            // The slider value is divided by 100, so 35 becomes 0.35.
            double vol = Convert.ToDouble(sliderVolum.Value) / 100;
            bool flg = ApiClient.SetVolume(_playerID, vol);
            // The mute and unmute buttons change only when the player accepts the volume; on
            // failure they keep their current state.
            if (flg && vol == 0)
            {
                BtnVoice.Visibility = Visibility.Hidden;
                BtnSilence.Visibility = Visibility.Visible;
            }
            else if (flg && vol > 0)
            {
                BtnVoice.Visibility = Visibility.Visible;
                BtnSilence.Visibility = Visibility.Hidden;
            }
            return flg;
        }
        private void sliderVolum_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetVolume();
        }
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    break;
                case Key.Space:
                    // Any status other than Playing, including Stop, starts playback; Playing
                    // pauses.
                    BtnPlay.Focus();
                    if (_status != SelneTro.Models.Model.EnumType.PlayStatus.Playing)
                        Play();
                    else
                        Pause();
                    break;
                case Key.Left:
                    UpFrame();
                    break;
                case Key.Right:
                    NextFrame();
                    break;
                case Key.Enter:
                    Stop();
                    break;
            }
        }

        /// <summary>
        /// Callbacks are removed first so no status or progress arrives during teardown. The switch
        /// back then runs synchronously with the preview size and without sending a full-screen
        /// bound.
        /// </summary>
        private void Close()
        {
            ApiClient.RemovePreviewEvent(_playerID, _playerPreviewName);

            int handle = playPanel.Handle.ToInt32();
            ResetDisplay(false, handle, _PreviewWidth, _PreviewHeight);

            base.Close();
        }

        private void playPanel_Click(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Reports volume and frame before the window closes.
            if (CloseFull != null)
            {
                CloseFull(this.sliderVolum.Value, (int)this.pBarPro.Value);
            }
            Close();
        }

        private void playPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            if (CloseFull != null)
            {
                CloseFull(this.sliderVolum.Value, (int)this.pBarPro.Value);
            }
        }

        private void pBarPro_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Seeks to the slider value while the left button is held and moved over the bar
            // outside a thumb drag.
            if (e.LeftButton == MouseButtonState.Pressed && !_IsDraging)
            {
                int frame = (int)pBarPro.Value;
                Seek(frame);
            }
        }

        private void pBarPro_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _IsDraging = true;
            _upStatus = _status;
            // A DragStart is sent to the player only when it is playing; the status is kept for
            // DragCompleted.
            if (_status == SelneTro.Models.Model.EnumType.PlayStatus.Playing)
            {
                ApiClient.DragStart(_playerID);
            }
        }

        private void pBarPro_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            int frame = (int)pBarPro.Value;
            // Only the step-back button is refreshed during a drag.
            BtnOn.IsEnabled = frame != 0;

            Seek(frame);
        }

        private void Seek(int frame)
        {
            // Seeks are tagged with source "PreviewFullScreen".
            ApiClient.Seek(_playerID, frame, "PreviewFullScreen");
        }

        private void sldProgress_DragCompleted(object sender, RoutedEventArgs e)
        {
            _IsDraging = false;
            // Playback resumes only if it was playing when the drag started; a paused player stays
            // paused at the new frame.
            if (_upStatus == SelneTro.Models.Model.EnumType.PlayStatus.Playing)
            {
                Play();
            }
        }

        private void bor_MouseLeave(object sender, MouseEventArgs e)
        {
            (Resources["CloseStoryboard"] as Storyboard)?.Begin();

        }

        private void bor_MouseEnter(object sender, MouseEventArgs e)
        {
            (Resources["ShowStoryboard"] as Storyboard)?.Begin();
        }
    }
}
