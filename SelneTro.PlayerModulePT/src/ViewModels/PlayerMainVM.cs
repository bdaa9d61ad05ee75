/*
 * Drives the state of the main preview player. It creates a preview player through ApiClient for
 * its EPort and forwards play, pause, stop, frame-step, seek, volume and aspect-ratio requests to
 * it. The player's status and progress callbacks come back as bindable properties and button
 * enable flags. SetPlayerEPort must run before any playback call, since it sets the player id
 * every ApiClient call uses. Timeline selection arrives through Messenger and is stored, so
 * UpdateSelectionEdit can send the current frame with a single selected track item id. Export and
 * template windows open as modal boxes after playback is paused.
 */
using SelneTro.Communication;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models.Project;
using SelneTro.GuideService.Interfaces;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Base;
using SelneTro.Models.Interfaces.ProfessionalTrack;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.RegistModule.ITF;
using SelneTro.TemplateModule;
using SelneTro.Translation;
using SelneTro.UICommon;
using SelneTro.UICommon.ITF;
using SelneTro.Common.Utls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SelneTro.ExportModule;
using System.Threading.Tasks;
using SelneTro.PlayerModulePT.Properties;
using MVVMLight.Messaging;
using System.Collections.Generic;
using SelneTro.PlayerModulePT.Views;
using System.Drawing;

namespace SelneTro.PlayerModulePT.ViewModels
{
    public class PlayerMainVM : TranslationViewModel
    {
        #region Property
        [Translation("PlayerMainView_Player_Header")]
        public string Player_Header { get; private set; }
        [Translation("PlayerMainView_Template")]
        public string Template_Text { get; private set; }
        [Translation("Common_Export")]
        public string Export_Text { get; private set; }
        [Translation("PlayerMainView_Full_Screen_ToolTip")]
        public string Full_Screen_ToolTip { get; private set; }
        [Translation("Common_Restore")]
        public string Restore_ToolTip { get; private set; }
        [Translation("PlayerMainView_Play_And_Preview")]
        public string Play_And_Preview { get; private set; }
        [Translation("PlayerMainView_Export_Video")]
        public string Export_Video { get; private set; }

        [Translation("Common_Play")]
        public string Play_ToolTip { get; private set; }
        [Translation("Common_Pause")]
        public string Pause_ToolTip { get; private set; }
        [Translation("FullScreen_Step_Backward_One_Frame_ToolTip")]
        public string Step_Backward_One_Frame_ToolTip { get; private set; }
        [Translation("FullScreen_Step_Forward_One_Frame_ToolTip")]
        public string Step_Forward_One_Frame_ToolTip { get; private set; }
        [Translation("Common_Stop")]
        public string Stop_ToolTip { get; private set; }
        [Translation("FullScreen_Volume_ToolTip")]
        public string Volume_ToolTip { get; private set; }

        /// <summary>
        /// Null until SetPlayerEPort has created the preview player.
        /// </summary>
        public string PlayerId => _playerId;

        /// <summary>
        /// Holds the volume to restore on unmute. VolumeCommandExecute writes it just before
        /// muting.
        /// </summary>
        public int OldsliderVolum;
        public int SoundVolume
        {
            get => _soundVolume;
            set
            {
                // SetVolume runs on every set, even when SetProperty sees no change, so assigning
                // the same level still sends it to the player.
                SetProperty(ref _soundVolume, value);
                SetVolume();
            }
        }

        public PlayStatus PlayStatus
        {
            get { return _status; }
            // Setting this only stores the value and raises no change notification.
            // OnPlayStatusChanged writes the field directly as callbacks arrive.
            set { _status = value; }
        }

        public bool PlayEnable
        {
            get { return _playEnable; }
            set { SetProperty(ref _playEnable, value); }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            private set { SetProperty(ref _isPlaying, value); }
        }

        public bool StopEnable
        {
            get { return _stopEnable; }
            set { SetProperty(ref _stopEnable, value); }
        }

        public int TotalFrameNo
        {
            get { return _totalFrameNo; }
            set { SetProperty(ref _totalFrameNo, value); }
        }

        public string CurrentTimeStr
        {
            get { return _currentTimeStr; }
            set { SetProperty(ref _currentTimeStr, value); }
        }

        public string TotalTimeStr
        {
            get { return _totalTimeStr; }
            set { SetProperty(ref _totalTimeStr, value); }
        }

        public int RealTimePro
        {
            get => _realTimePro;
            set
            {
                // Only a changed value set through this property reaches the player: it leaves the
                // edit view, seeks and refreshes the selection edit. Progress callbacks,
                // UpdateTotalTime and Seek write _realTimePro directly, so they never trigger a
                // seek from here.
                if (_realTimePro != value)
                {
                    _realTimePro = value;
                    OnPropertyChanged("RealTimePro");
                    ApiClient.SwitchPreviewEditView(false);
                    Seek(_realTimePro);
                    UpdateSelectionEdit();
                }
            }
        }

        public bool IsSilence
        {
            get { return _isSilence; }
            set { SetProperty(ref _isSilence, value); }
        }
        public bool ProcessBarEnable
        {
            get { return _processBarEnable; }
            set { SetProperty(ref _processBarEnable, value); }
        }
        public bool OnEnable
        {
            get { return _onEnable; }
            set { SetProperty(ref _onEnable, value); }
        }
        public bool ReStartEnable
        {
            get { return _reStartEnable; }
            set { SetProperty(ref _reStartEnable, value); }
        }
        public bool VoiceEnable
        {
            get { return _voiceEnable; }
            set { SetProperty(ref _voiceEnable, value); }
        }
        public bool FullScreenEnable
        {
            get { return _fullScreenEnable; }
            set { SetProperty(ref _fullScreenEnable, value); }
        }
        public bool NextEnable
        {
            get { return _nextEnable; }
            set { SetProperty(ref _nextEnable, value); }
        }
        public bool AspectRatioEnable
        {
            get { return _aspectRatioEnable; }
            set { SetProperty(ref _aspectRatioEnable, value); }
        }
        public IList<AspectRatioModel> AspectRatioList => _aspectRatioList;
        /// <summary>
        /// A real change is logged, recorded and applied to the project. AspectRatioEnable stays
        /// false while ApiClient.SetAspectRatio runs, which keeps the selector disabled for that
        /// call.
        /// It reads as the AspectRatioList item of the same Name, the one the ratio box can show.
        /// </summary>
        public AspectRatioModel SelectedAspectRatio
        {
            // When no list item has the stored Name, the stored model itself is returned.
            get { return _aspectRatioList.FirstOrDefault(r => r.Name == _selectedAspectRatio.Name) ?? _selectedAspectRatio; }
            set
            {
                if (SetProperty(ref _selectedAspectRatio, value))
                {
                    _UserOperateData.GeneralOperate($"aspect ratio[{_selectedAspectRatio.Name}]", $"update project aspect ratio by play", false);
                    AspectRatioEnable = false;
                    _gAService?.RecordBehavior(new PlayerAspectRatio($"{_selectedAspectRatio.RatioX}:{_selectedAspectRatio.RatioY}"));
                    ApiClient.SetAspectRatio(value);
                    AspectRatioEnable = true;
                }
            }
        }

        public bool IsDragMode { get; set; }

        #endregion

        #region Commands
        public ICommand OpenExportCommand { get; set; }
        public ICommand PlayCommand { get; private set; }
        public ICommand PauseCommand { get; private set; }
        public ICommand OnCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand StopCommand { get; private set; }
        public ICommand VolumeCommand { get; private set; }
        public ICommand OpenTemplateCommand { get; set; }
        #endregion

        #region Field

        /// <summary>
        /// The port this view model drives. It is Player1 until SetPlayerEPort replaces it.
        /// </summary>
        private EPort _ePort = EPort.Player1;
        private ILog _logger;
        private double volume = 10.0;
        private string _playerId;
        private int _soundVolume = 100;
        private PlayStatus _status = PlayStatus.Stop;
        private bool _playEnable = true; //disable: pause; enable: play 
        private ILimitRuleDialogService _limitRule;

        private int _totalFrameNo = 1;
        private string _currentTimeStr = "00:00:00:00";
        private string _totalTimeStr = "00:00:00:00";

        private int _playHandle = 0;
        /// <summary>
        /// Set by the Stop button so the next non-play status callback skips UpdateSelectionEdit,
        /// which the stop command already passes as its completion action. The callback clears it
        /// again.
        /// </summary>
        private bool _handStop = false;
        private IShowModalBox _showModalBox;

        /// <summary>
        /// Makes the next progress callback run the limit-rule check even if the total did not
        /// change. UpdateTotalTime and a successful export set it, and the end of
        /// OnPlayProgressChanged clears it.
        /// </summary>
        private bool _outsideUpdateTotal = false;

        private bool _processBarEnable = true;
        private bool _onEnable = true;
        private bool _reStartEnable = true;
        private bool _voiceEnable = true;
        private bool _fullScreenEnable = true;
        private bool _nextEnable = true;
        private bool _aspectRatioEnable = true;
        private IUserOperateData _UserOperateData;
        private IGAService _gAService;
        private int _realTimePro;
        /// <summary>
        /// The latest list sent on the SelectedTrackItem token. It stays null until the first
        /// message arrives.
        /// </summary>
        private IList<ITrackItem> _selectedTrackItems = null;
        private int _width;
        private int _height;
        private IGuideService _guideService;//引导任务
        internal PlayerMainView View;
        private bool _isPlaying = false;
        private bool _stopEnable = false;
        private bool _isSilence;
        private IList<AspectRatioModel> _aspectRatioList;
        private AspectRatioModel _selectedAspectRatio;

        /// <summary>
        /// The name the player callbacks were registered under. It is kept so re-registration and
        /// Dispose can remove them.
        /// </summary>
        private string _previewPlayerName;

        #endregion

        #region Ctor
        /// <summary>
        /// Aspect ratios and commands are set up here, but no player exists yet. SetPlayerEPort
        /// creates one and hooks its callbacks.
        /// </summary>
        public PlayerMainVM(ILog logger, ILimitRuleDialogService limitRule, IShowModalBox showModalBox,
            IUserOperateData userOperateData, IGAService gAService, IGuideService guideService)
        {
            _logger = logger;
            _limitRule = limitRule;
            _showModalBox = showModalBox;
            _UserOperateData = userOperateData;
            _gAService = gAService;
            _guideService = guideService;
            InitAspectRatio();
            InitCommand();
        }

        #endregion

        #region Initialize

        private void InitPlayerPreview()
        {
            //播放器创建出来，因为播放器需要根据 EPort验证是否已经被创建过。
            _playerId = ApiClient.CreatePreview(_ePort);
            // On a repeat call, callbacks registered under the previous name are removed before
            // registering again, so they do not fire twice. The first call skips this because the
            // name is still null.
            if (!string.IsNullOrEmpty(_previewPlayerName))
            {
                ApiClient.RemovePreviewEvent(_playerId, _previewPlayerName);
            }
            _previewPlayerName = $"PlayerPreview{_ePort}";
            ApiClient.AddPreviewPlayerEvent(_playerId, OnPlayStatusChanged, OnPlayProgressChanged, _previewPlayerName, CommandCompleted);
        }

        private void InitAspectRatio()
        {
            _aspectRatioList = ApiClient.GetAspectRatioModelList();
            // Assigned to the field directly, so the SelectedAspectRatio setter does not run:
            // nothing is logged, recorded or applied at startup.
            _selectedAspectRatio = ApiClient.GetAspectRatioModel(System.Windows.Size.Empty);
        }

        protected override void OnLanguageChanged(LanguageChangedMessage message)
        {
            base.OnLanguageChanged(message);
            View?.SetWebviewLanguage();
        }

        private void InitCommand()
        {
            this.PlayCommand = new CommandBase(PlayCommandExecute);
            this.PauseCommand = new CommandBase(PauseCommandExecute);
            this.OnCommand = new CommandBase(OnCommandExecute);
            this.NextCommand = new CommandBase(NextCommandExecute);
            this.StopCommand = new CommandBase(StopCommandExecute);
            this.VolumeCommand = new CommandBase(VolumeCommandExecute);
            // Export runs only when CanExportExecute_EventHandler agrees. CommandCompleted raises
            // CanExecuteChanged again whenever the player reports a finished command.
            this.OpenExportCommand = new CommandBase(ExportCommandExecute, CanExportExecute_EventHandler);
            this.OpenTemplateCommand = new CommandBase(TemplateCommandExecute);

            // Only messages sent with this token update _selectedTrackItems.
            Messenger.Default.Register<IList<ITrackItem>>(this, UICommon.EnumType.TimeLineTokenType.SelectedTrackItem, selectedTrackItems => {
                _selectedTrackItems = selectedTrackItems;
            });
        }

        private async void TemplateCommandExecute(object obj)
        {
            // Playback is paused before the template window is shown modally.
            Pause(true);
            TemplateMainWindow view = new TemplateMainWindow(false);
            await _showModalBox.ShowModalBoxAsync(view);
        }
        #endregion

        /// <summary>
        /// Calling again with another port creates or gets that port's player and moves the
        /// callback registration to it.
        /// </summary>
        internal void SetPlayerEPort(EPort ePort)
        {
            _ePort = ePort;
            InitPlayerPreview();
        }

        #region ButtonCommand
        private void ExportCommandExecute(object obj)
        {
            // Pauses, then hands the total frame count to the limit rule. The export window opens
            // only if the callback reports no limit. The selection edit and a forced seek to the
            // current frame run once CheckingExport returns, whatever its callback decides.
            Pause();
            _limitRule.CheckingExport(_totalFrameNo, (limitExport) =>
            {
                if (!limitExport)
                {
                    ShowExportWindow();
                }
            });
            UpdateSelectionEdit();
            Seek(_realTimePro, forcRefresh: true);
        }

        private bool CanExportExecute_EventHandler(object obj)
        {
            return _totalFrameNo > 1 && ApiClient.IsCommandComplete(_playerId);
        }

        /// <summary>
        /// 显示Export
        /// </summary>
        private void ShowExportWindow()
        {
            // Checked again here because this runs from the limit-rule callback rather than
            // through the command's CanExecute.
            bool result = _totalFrameNo > 1 && ApiClient.IsCommandComplete(_playerId);
            if (!result) return;
            ExportFromWpf view = new ExportFromWpf(_ePort, this.TotalTimeStr);
            // The port's consumer stays stopped while the export window is open and restarts in
            // the close callback whatever the result. A successful export also shows a prompt with
            // the export file name and flags _outsideUpdateTotal, so the next progress update
            // re-checks limits.
            ApiClient.StopConsumer(_ePort);
            _showModalBox.ShowModalBoxAsync(view, t =>
            {
                if (t)
                {
                    _logger.Log(LogType.INFO, "export success,close export window");
                    var exportWindow = new Export_promptForm(view.ViewModel.ExportFullName)
                    {
                        Owner = Application.Current.MainWindow
                    };
                    exportWindow.ShowDialog();

                    _outsideUpdateTotal = true;
                }
                ApiClient.StartConsumer(_ePort);
            });
        }

        private void PlayCommandExecute(object obj)
        {
            Play();
        }

        internal void Play()
        {
            // Leaves the edit view before playing, as the other manual playback controls here do.
            ApiClient.SwitchPreviewEditView(false);
            ApiClient.Play(_playerId);
        }

        private void PauseCommandExecute(object obj)
        {
            Pause(true, UpdateSelectionEdit);
        }

        internal  void DragStart()
        {
            ApiClient.DragStart(_playerId);
        }

        private void OnCommandExecute(object obj)
        {
            ApiClient.SwitchPreviewEditView(false);
            UpFrame(UpdateSelectionEdit);
        }

        public void UpFrame(Action execFinish = null)
        {
            // At frame 0 the call returns early and execFinish is never handed to ApiClient, so
            // the completion action does not run.
            if (_realTimePro == 0) return;
            ApiClient.UpFrame(_playerId, execFinish);
        }

        private void NextCommandExecute(object obj)
        {
            ApiClient.SwitchPreviewEditView(false);
            NextFrame(UpdateSelectionEdit);
        }

        public void NextFrame(Action execFinish = null)
        {
            // With TotalFrameNo 250 and the position at 250, this returns without stepping and
            // without handing over execFinish.
            if (_realTimePro == _totalFrameNo) return;
            ApiClient.NextFrame(_playerId, execFinish);
        }

        private void StopCommandExecute(object obj)
        {
            ApiClient.SwitchPreviewEditView(false);
            _handStop = true;
            Stop(UpdateSelectionEdit);
        }

        private void VolumeCommandExecute(object obj)
        {
            // Toggles mute. At 80, 80 is saved and the volume set to 0; pressing again restores
            // 80. If OldsliderVolum was never set, unmuting restores its default of 0.
            if (SoundVolume == 0)
            {
                SoundVolume = OldsliderVolum;
                return;
            }
            OldsliderVolum = SoundVolume;
            SoundVolume = 0;
        }

        public void Stop(Action execFinish = null)
        {
            ApiClient.Stop(_playerId, execFinish);
        }

        public void UpdateTotalTime(int currentTime, int totalTime)
        {
            // Used when totals come from outside the progress callback. The flag makes the next
            // progress update run the limit check.
            _outsideUpdateTotal = true;
            TotalFrameNo = totalTime;
            // The string counts one frame more than totalTime: 249 gives the string for 250
            // frames, while 0 stays 0.
            TotalTimeStr = FrameUtil.ConvertToFrameString(totalTime == 0 ? totalTime : totalTime + 1);

            // Written to the field, not the property, so no seek happens. The notification below
            // still updates the binding.
            _realTimePro = currentTime;
            CurrentTimeStr = FrameUtil.ConvertToFrameString(currentTime);
            OnPropertyChanged("RealTimePro");
        }
        #endregion

        #region external_operate

        /// <summary>
        /// Stores the handle and panel size and opens the movie at that size, bounded by the
        /// largest screen bounds. The volume is reset to 100, which the SoundVolume setter also
        /// sends to the player.
        /// </summary>
        public void OpenMovie(int Playhandle, int width, int height)
        {
            _width = width;
            _height = height;
            _playHandle = Playhandle;
            System.Drawing.Size viewMaxSize = ScreenUtil.GetScreenMaxBound(_logger);
            ApiClient.OpenMovie(_playerId, Playhandle, new System.Drawing.Size(_width, _height), viewMaxSize, "atsc_450p_25");
            SoundVolume = 100;
        }

        public async Task ResizePlayPanel(int width, int height, bool forcRefresh = false)
        {
            _width = width;
            _height = height;
            // The new size is stored before resizing, so later calls see it even while the resize
            // is still awaited.
            await ApiClient.ResizeWin(_playerId, _width, _height, forcRefresh);
        }

        internal async Task Pause(bool notifyStatus = true, Action execFinish = null)
        {
            await ApiClient.Pause(_playerId, notifyStatus, execFinish);
        }

        /// <summary>
        /// Play disables the play button and enables stop; any other status does the reverse. A
        /// stop that did not come from the Stop button refreshes the selection edit here.
        /// </summary>
        private void OnPlayStatusChanged(PlayStatus status)
        {
            _status = status;
            if (status == PlayStatus.Play)
            {
                PlayEnable = false;
                IsPlaying = true;
                StopEnable = true;
            }
            else
            {
                PlayEnable = true;
                StopEnable = false;
                IsPlaying = false;
                if (_status == PlayStatus.Stop && !_handStop)
                {
                    UpdateSelectionEdit();
                }
                _handStop = false;
            }
        }

        private void OnPlayProgressChanged(PlayProgressInfo progressInfo)
        {
            // The old total is read before it is overwritten, so a change can be detected below.
            int oldTotalFrameNo = TotalFrameNo;
            TotalFrameNo = progressInfo.TotalFrameNo;
            TotalTimeStr = progressInfo.TotalTimeStr;

            // Updates the position without seeking, since the player already reports it.
            ChangeRealTimePro(progressInfo.CurrentFrameNo);
            CurrentTimeStr = progressInfo.CurrentTimeStr;

            UpdatePlayControlStatus(progressInfo.CurrentFrameNo, progressInfo.TotalFrameNo);

            // A total of 0 or less is normalised to TotalFrameNo 1 with zeroed times. RealTimePro
            // = 0 goes through the property setter, so a non-zero position also seeks to frame 0.
            if (progressInfo.TotalFrameNo <= 0)
            {
                TotalFrameNo = 1;
                RealTimePro = 0;
                TotalTimeStr = FrameUtil.ConvertToFrameString(0);
                CurrentTimeStr = FrameUtil.ConvertToFrameString(0);
            }

            // The limit check runs only when the total changed or an outside update asked for it.
            if (_outsideUpdateTotal || (oldTotalFrameNo != TotalFrameNo))
            {
                if (TotalFrameNo > 0)
                {
                    ShowLimitRule(progressInfo.Tag);
                }
            }
            PlayEndToStop(progressInfo);
            _outsideUpdateTotal = false;
        }

        /// <summary>
        /// IsCommandComplete feeds CanExportExecute_EventHandler, so each completion lets WPF query
        /// the export button's state again.
        /// </summary>
        private void CommandCompleted()
        {
            if (OpenExportCommand != null)
            {
                ((this.OpenExportCommand as CommandBase)).OnCanExecuteChanged();
            }
        }

        #endregion

        private void SetVolume()
        {
            // SoundVolume is divided by 100, so 55 becomes 0.55. IsSilence changes only when the
            // player accepts the value.
            volume = Convert.ToDouble(this.SoundVolume) / 100;
            var result = ApiClient.SetVolume(_playerId, volume);
            if (result)
            {
                if (volume == 0) IsSilence = true;
                else if (volume > 0) IsSilence = false;
            }
        }

        /// <summary>
        /// Sets the position and notifies without the setter's seek. Used for positions reported by
        /// the player.
        /// </summary>
        private void ChangeRealTimePro(int val)
        {
            _realTimePro = val;
            OnPropertyChanged("RealTimePro");
        }

        internal void UpdateSelectionEdit()
        {
            // Skipped while playing or dragging. An id is sent only when exactly one item is
            // selected; none or several send an empty id. A DrageStop message with an empty
            // payload follows each update.
            if (this._status != PlayStatus.Play && IsDragMode != true)
            {
                string trackItemId = "";
                if (_selectedTrackItems != null && _selectedTrackItems.Count == 1)
                {
                    trackItemId = _selectedTrackItems.First().Id;
                }
                ApiClient.UpdatePreviewEdit(_realTimePro, trackItemId);
                Messenger.Default.Send<string>("", MessageTokenType.DrageStop);
            }
        }

        internal void UpdateProjectInfo()
        {
            // Clears the property editor only when not playing and nothing is selected.
            if (this._status != PlayStatus.Play)
            {
                if (_selectedTrackItems == null || _selectedTrackItems.Count == 0)
                {
                    ApiClient.UpdatePropertyEdit(null);
                }
            }
        }

        private void UpdatePlayControlStatus(int currentFrame, int totalFrame)
        {
            // Later lines override earlier ones. In the end, play, stop, progress, full screen and
            // voice follow totalFrame > 0; step back and restart follow currentFrame > 0; step
            // forward needs currentFrame below a non-zero total. At 0 of 100 only step back and
            // restart are off; at 100 of 100 only step forward is off; with a total of 0 all are
            // off.
            StopEnable = OnEnable = totalFrame > 0;
            PlayEnable = ProcessBarEnable = StopEnable;
            FullScreenEnable = totalFrame > 0;
            VoiceEnable = ReStartEnable = FullScreenEnable;
            OnEnable = currentFrame > 0;
            ReStartEnable = currentFrame > 0;
            NextEnable = currentFrame < totalFrame && (totalFrame != 0 ? true : false);
        }

        public void Seek(int frame, string source = "PreviewPlayerMain", bool forcRefresh = false)
        {
            ApiClient.Seek(_playerId, frame, source, forcRefresh);
            // Recorded after the seek call, without raising the RealTimePro notification.
            _realTimePro = frame;
        }

        private void ShowLimitRule(object tag)
        {
            // Skipped entirely while a guide is running.
            if (_guideService.CheckIsGuide())
            {
                return;
            }
            // Queued on the UI dispatcher, so TotalFrameNo is read when the action runs. A tag
            // that is a LimitUpgradeAction is passed on; anything else becomes None.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                LimitUpgradeAction upgradeAction = LimitUpgradeAction.None;
                if (tag is LimitUpgradeAction)
                {
                    upgradeAction = (LimitUpgradeAction)tag;
                }
                CheckingOperateRequestEntity checkingInfo = new CheckingOperateRequestEntity()
                {
                    TotalFrame = TotalFrameNo,
                    UpgradeAction = upgradeAction
                };
                _limitRule?.CheckingOperate(checkingInfo);
            }));
        }

        private void PlayEndToStop(PlayProgressInfo progressInfo)
        {
            // Stops the player when it is not playing, no drag is active and the reported position
            // equals the total.
            if (_status != PlayStatus.Play && IsDragMode != true && progressInfo.IsDragStart != true)
            {
                if (progressInfo.CurrentFrameNo == progressInfo.TotalFrameNo)
                {
                    Stop();
                }
            }
        }

        public void SetPlayValue(int frame, string frameTxt, PlayStatus status, int soundvolume)
        {
            // Position and volume are written to the fields, so neither a seek nor SetVolume
            // reaches the player. Only the bindings are notified.
            _realTimePro = frame;
            _soundVolume = soundvolume;
            OnPropertyChanged("SoundVolume");
            if (soundvolume == 0)
            {
                IsSilence = true;
            }
            else
            {
                IsSilence = false;
            }

            CurrentTimeStr = frameTxt;
            UpdateSelectionEdit();
        }

        internal System.Windows.Size CalculateBoundSize(System.Windows.Size srcSize)
        {
            // Uses the stored model's RatioX and RatioY as the target proportion for
            // ApiClient.ConverterRect.
            System.Windows.Size outputRatio =
                new System.Windows.Size(_selectedAspectRatio.RatioX, _selectedAspectRatio.RatioY);
            return ApiClient.ConverterRect(srcSize, outputRatio);
        }

        internal void UpdateRatioModel(AspectRatioModel ratioModel)
        {
            // Changes the selection and notifies SelectedAspectRatio without its setter, so
            // nothing is logged, recorded or sent to ApiClient.SetAspectRatio.
            SetProperty(ref _selectedAspectRatio, ratioModel, "SelectedAspectRatio");
        }

        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unregisters the callbacks that InitPlayerPreview added under _previewPlayerName.
            ApiClient.RemovePreviewEvent(_playerId, _previewPlayerName);
        }
    }
}
