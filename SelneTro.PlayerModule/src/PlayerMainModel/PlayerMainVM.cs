/*
 * Drives the main preview player's toolbar and timeline. The constructor creates a preview player
 * through ApiClient and subscribes to its status, progress and command-completed callbacks, which
 * then feed the bindable enable flags, time strings and frame position. Progress callbacks move
 * the position without seeking. A user write to RealTimePro seeks the player and, when not playing
 * or dragging, broadcasts the frame to the editor through Messenger. Init opens the movie on a
 * window handle, and the class also handles volume and mute, aspect ratio, the export and template
 * dialogs, and hiding the panel when the application switches to the edit page.
 */
using SelneTro.Common;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Base;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.OperationFlow;
using SelneTro.MVVM;
using SelneTro.RegistModule.ITF;
using SelneTro.UICommon.ITF;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SelneTro.PlayerModule.PlayerMainModel
{
    public class PlayerMainVM : ViewModelBase
    {
        private double volume = 10f;
        /// <summary>
        /// Volume saved by VolumeCommandExecute before muting so that unmuting can restore it; it
        /// is 0 until the first mute.
        /// </summary>
        public int oldsliderVolum;
        private int _Soundvolume = 100;
        private int _TotalFrameNo = 1;
        public PlayStatus PlayStatus
        {
            get { return _status; }
            set { _status = value; }
        }
        private bool _PlayEnable = true;
        private bool _OnEnable = true;
        private bool _NextEnable = true;
        private bool _ReStartEnable = true;
        private bool _VoiceEnable = true;
        private bool _FullScreenEnable = true;
        private bool _ProcessBarEnable = true;
        private bool _handStop;
        private bool _IsBtnEnable;
        private int _Width;
        private int _Height;
        private int _RealTimePro;
        private bool _StopEnable;
        private bool _IsSilence;
        private bool _IsPlaying;
        private string currentTimeStr = "00:00:00:00";
        private string totalTimeStr = "00:00:00:00";
        private bool _IsEditFont;
        private bool _IsPreviewFont = true;
        private bool _IsHiddenPlayPanel;
        private bool _AspectRatioEnable = true;

        private IList<AspectRatioModel> _AspectRatioList;
        private AspectRatioModel _SelectedAspectRatio;

        public Action ShowEditControlAction;
        public Action ShowPreviewControlAction;


        public string CurrentTimeStr
        {
            get { return currentTimeStr; }
            set { SetProperty(ref currentTimeStr, value); }
        }
        public string TotalTimeStr
        {
            get { return totalTimeStr; }
            set { SetProperty(ref totalTimeStr, value); }
        }
        public int Soundvolume
        {
            get { return _Soundvolume; }
            // Every assignment calls SetVolume, even one SetProperty finds unchanged; SetVolume
            // divides by 100, so 100 maps to full volume 1.0 and 50 to 0.5.
            set
            {
                SetProperty(ref _Soundvolume, value);
                SetVolume();
            }
        }
        public bool IsSilence
        {
            get { return _IsSilence; }
            set
            {
                SetProperty(ref _IsSilence, value);
            }
        }
        public int TotalFrameNo
        {
            get { return _TotalFrameNo; }
            set
            {
                SetProperty(ref _TotalFrameNo, value);
            }
        }

        /// <summary>
        /// 是否拖动时间滑块中，如果是播放中，在拖动开始时，将播放停下，拖动结束后，再继续播放。
        /// </summary>
        public bool IsDragMode { get; set; }

        public int RealTimePro
        {
            get { return _RealTimePro; }
            set
            {
                // Only a changed value seeks and broadcasts. Internal updates (ChangeRealTimePro,
                // UpdateTotalTime, SetPlayValue, Seek) write _RealTimePro directly and raise the
                // notification by hand, so progress coming from the player never triggers a seek
                // back to it.
                if (_RealTimePro != value)
                {
                    _RealTimePro = value;
                    OnPropertyChanged("RealTimePro");
                    Seek(_RealTimePro);
                    UpdateSelectionEdit();
                }
            }
        }
        /// <summary>
        /// 进度条的位置
        /// </summary>
        public int TimelinePosition { get; set; }
        public bool PlayEnable
        {
            get { return _PlayEnable; }
            set { SetProperty(ref _PlayEnable, value); }
        }
        public bool StopEnable
        {
            get { return _StopEnable; }
            set { SetProperty(ref _StopEnable, value); }
        }
        public bool OnEnable
        {
            get { return _OnEnable; }
            set { SetProperty(ref _OnEnable, value); }
        }
        public bool NextEnable
        {
            get { return _NextEnable; }
            set { SetProperty(ref _NextEnable, value); }
        }
        public bool ReStartEnable
        {
            get { return _ReStartEnable; }
            set { SetProperty(ref _ReStartEnable, value); }
        }
        public bool VoiceEnable
        {
            get { return _VoiceEnable; }
            set { SetProperty(ref _VoiceEnable, value); }
        }
        public bool FullScreenEnable
        {
            get { return _FullScreenEnable; }
            set { SetProperty(ref _FullScreenEnable, value); }
        }
        public bool ProcessBarEnable
        {
            get { return _ProcessBarEnable; }
            set { SetProperty(ref _ProcessBarEnable, value); }
        }
      
        public bool IsPlaying
        {
            get { return _IsPlaying; }
            private set { SetProperty(ref _IsPlaying, value); }
        }
        public bool IsEditFont
        {
            get { return _IsEditFont; }
            set { SetProperty(ref _IsEditFont, value); }
        }
        public bool IsHiddenPlayPanel
        {
            get { return _IsHiddenPlayPanel; }
            set { SetProperty(ref _IsHiddenPlayPanel, value); }
        }

        public IList<AspectRatioModel> AspectRatioList { get { return _AspectRatioList; } }

        public AspectRatioModel SelectedAspectRatio
        {
            get { return _SelectedAspectRatio; }
            set
            {
                // On a change the user operation is logged, and the selector is disabled while
                // ApiClient.SetAspectRatio runs, then re-enabled; UpdateRatioModel changes the
                // field without taking this path.
                if (SetProperty(ref _SelectedAspectRatio, value))
                {
                    _UserOperateData.GeneralOperate($"aspect ratio[{_SelectedAspectRatio.Name}]", $"update project aspect ratio by play", false);
                    AspectRatioEnable = false;
                    ApiClient.SetAspectRatio(value);
                    AspectRatioEnable = true;
                }
            }
        }

        public bool AspectRatioEnable
        {
            get { return _AspectRatioEnable; }
            set { SetProperty(ref _AspectRatioEnable, value); }
        }


        private ILog m_logger;

        private string _playerID;
        public string PlayerID { get { return _playerID; } }

        private int _playHandle;

        private ILimitRuleDialogService _limitRule;

        private IShowModalBox _showModalBox;

        private IUserOperateData _UserOperateData;

        private IGAService _gAService;

        /// <summary>
        /// The player is created first because _playerID is needed by AddPreviewPlayerEvent and by
        /// every later ApiClient call; commands and aspect ratios come next, and the module status
        /// subscription is last.
        /// </summary>
        public PlayerMainVM(ILog in_logger, ILimitRuleDialogService limitRule, IShowModalBox showModalBox, IUserOperateData userOperateData, IGAService gAService)
        {
            m_logger = in_logger;
            _limitRule = limitRule;
            _showModalBox = showModalBox;
            _UserOperateData = userOperateData;
            _gAService = gAService;
            _playerID = ApiClient.CreatePreview(EPort.previewPlayerMain);
            ApiClient.AddPreviewPlayerEvent(_playerID, OnPlayStatusChanged, OnPlayProgressChanged, CommandCompleted, "PreviewPlayerMain");
            InitiaCommand();
            InitAspectRatio();
            ApiClient.AddStatusEvent(OnModulesStatusEvent);
        }
        private void InitAspectRatio()
        {
            _AspectRatioList = ApiClient.GetAspectRatioModelList();
            // Written to the field rather than the property, so start-up neither logs a user
            // operation nor calls SetAspectRatio.
            _SelectedAspectRatio = ApiClient.GetAspectRatioModel(System.Windows.Size.Empty);
        }
        /// <summary>
        /// 外部操作可能Cut或Del，总时间要直接由外部刷新。
        /// </summary>
        /// <param name="currentTime"></param>
        /// <param name="totalTime"></param>
        bool _outsideUpdateTotal;
        /// <summary>
        /// Sets _outsideUpdateTotal so the next progress callback runs the limit check even if the
        /// frame count is unchanged. The total string shows one frame more than totalTime unless it
        /// is 0: totalTime 249 gives the string for 250, and 0 stays 0. The position goes to the
        /// backing field, so no seek is issued.
        /// </summary>
        public void UpdateTotalTime(int currentTime, int totalTime)
        {
            _outsideUpdateTotal = true;
            TotalFrameNo = totalTime;
            TotalTimeStr = FrameUtil.ConvertToFrameString(totalTime == 0 ? totalTime : totalTime + 1);

            _RealTimePro = currentTime;
            CurrentTimeStr = FrameUtil.ConvertToFrameString(currentTime);
            OnPropertyChanged("RealTimePro");
        }
        /// <summary>
        /// 限制弹窗
        /// </summary>
        private void ShowLimitRule()
        {
            // Queued on the WPF dispatcher with BeginInvoke, so the progress handler returns
            // without waiting; TotalFrameNo is read when the queued action runs, not when it is
            // queued.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _limitRule?.CheckingOperate(new CheckingOperateRequestEntity()
                {
                    TotalFrame = (long)TotalFrameNo
                });
            }));
        }
        /// <summary>
        /// Runs when the player reports a finished command; OpenExportCommand's CanExecute depends
        /// on ApiClient.IsCommandComplete, so it is re-evaluated here.
        /// </summary>
        private void CommandCompleted()
        {
            if (this.OpenExportCommand != null)
            {
                (this.OpenExportCommand as SelneTro.Models.Base.CommandBase).OnCanExecuteChanged();
            }
        }

        private void OnPlayProgressChanged(PlayProgressInfo progressInfo)
        {
            // Captured before the overwrite so that a change in total length can be detected
            // below.
            var oldTotalFrame = TotalFrameNo;
            TotalFrameNo = progressInfo.TotalFrameNo;
            TotalTimeStr = progressInfo.TotalTimeStr;

            ChangeRealTimePro(progressInfo.CurrentFrameNo);
            CurrentTimeStr = progressInfo.CurrentTimeStr;
            UpdatePlayControlStatus(progressInfo.CurrentFrameNo, progressInfo.TotalFrameNo);
            // An empty timeline forces the total to 1, not 0, and resets the position through the
            // RealTimePro setter, which seeks to frame 0 if the position was nonzero.
            if (progressInfo.TotalFrameNo <= 0)
            {
                TotalFrameNo = 1;
                RealTimePro = 0;
                TotalTimeStr = FrameUtil.ConvertToFrameString(0);
                CurrentTimeStr = FrameUtil.ConvertToFrameString(0);
            }
            // The limit check runs only when the total changed or UpdateTotalTime flagged it.
            // After the reset above TotalFrameNo is at least 1, so a project that drops from 300
            // frames to empty still runs the check, with a total of 1.
            if (_outsideUpdateTotal || oldTotalFrame != TotalFrameNo)
            {
                if (TotalFrameNo > 0)
                {
                    ShowLimitRule();
                }
            }
            PlayEndToStop(progressInfo);
            // Cleared at the end, so the outside flag affects exactly one progress callback.
            _outsideUpdateTotal = false;
        }
        /// <summary>
        /// 播放时，Viewport层判断结束播放切换为Stop状态。
        /// </summary>
        /// <param name="progressInfo"></param>
        private void PlayEndToStop(SelneTro.Models.Model.PlayProgressInfo progressInfo)
        {
            // The end of playback is ignored unless the status is Play and no drag is under way,
            // whether flagged on this view model or in the progress info, so dragging the slider
            // to the end issues no Stop.
            if (_status != PlayStatus.Play
                || IsDragMode
                || progressInfo.IsDragStart)
            {
                return;
            }

            // Stops only on an exact match: with 250 total frames, current frame 250 stops.
            if (progressInfo.CurrentFrameNo == progressInfo.TotalFrameNo)
            {
                Stop();
            }
        }
        private void UpdatePlayControlStatus(int currentFrame, int totalFrame)
        {
            // Every control is first enabled only when total > 0; the lines after that narrow
            // previous-frame and restart to current > 0 and next-frame to current < total.
            StopEnable = OnEnable = totalFrame > 0;
            PlayEnable = ProcessBarEnable = StopEnable;
            ReStartEnable = VoiceEnable = FullScreenEnable = StopEnable;
            // Example: current 0 of 250 disables previous and restart but leaves next enabled;
            // current 250 of 250 disables next.
            OnEnable = currentFrame > 0;
            ReStartEnable = currentFrame > 0;
            NextEnable = currentFrame < totalFrame && totalFrame != 0;

        }

        private void ChangeRealTimePro(int val)
        {
            _RealTimePro = val;
            OnPropertyChanged("RealTimePro");
        }

        PlayStatus _status = PlayStatus.Stop;

        private void OnPlayStatusChanged(PlayStatus status)
        {
            // Play disables Play and enables Stop; every other status reverses them.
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
                // After a Stop that the restart button did not cause, such as reaching the end,
                // the selection is broadcast here. The restart button instead passes
                // UpdateSelectionEdit as Stop's completion, so each stop broadcasts once.
                // _handStop is cleared on every non-Play status.
                if (_status == PlayStatus.Stop && !_handStop)
                {
                    UpdateSelectionEdit();
                }
                _handStop = false;
            }
        }

        internal void UpdateSelectionEdit()
        {
            // Sends RealTimePro as a string under Edit_ChangeSelectionByPlay; nothing is sent
            // while the status is Play or IsDragMode is set.
            if (_status != PlayStatus.Play && !IsDragMode)
            {
                MVVMLight.Messaging.Messenger.Default.Send($"{RealTimePro}", SelneTro.Models.Model.EnumType.MessageTokenType.Edit_ChangeSelectionByPlay);
            }
        }
        /// <summary>
        /// 在项目加载时播放头回到上次播放的位置
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="frameTxt"></param>
        /// <param name="status"></param>
        public void SetPlayValue(int frame, string frameTxt, SelneTro.Models.Model.EnumType.PlayStatus status, int soundvolume)
        {
            // Fields are written directly and notifications raised by hand, so restoring state
            // neither seeks nor calls SetVolume; silence is derived from a stored volume of 0.
            _RealTimePro = frame;
            _Soundvolume = soundvolume;
            OnPropertyChanged("Soundvolume");
            IsSilence = _Soundvolume == 0;
            CurrentTimeStr = frameTxt;
            UpdateSelectionEdit();
        }

        /// <summary>
        /// 跳帧
        /// </summary>
        /// <param name="frame"></param>
        public void Seek(int frame, string source = "PreviewPlayerMain")
        {
            // The field is written after the seek request and without a notification; when called
            // from RealTimePro's setter, that setter has already raised it.
            ApiClient.Seek(_playerID, frame, source);
            _RealTimePro = frame;
        }

        public ICommand PlayCommand { get; private set; }
        public ICommand StopCommand { get; private set; }
        public ICommand ReStartCommand { get; private set; }
        public ICommand OnCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand FullScreenCommand { get; private set; }
        public ICommand VolumeCommand { get; private set; }
        public ICommand OpenExportCommand { get; set; }
        public ICommand OpenTemplateCommand { get; set; }


        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="obj"></param>
        private void PlayCommandExecute(object obj)
        {
            Play();
        }

        internal void Play()
        {
            ApiClient.Play(_playerID);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="obj"></param>
        private void PauseCommandExecute(object obj)
        {
            // The selection broadcast runs as Pause's completion callback.
            Pause(true, UpdateSelectionEdit);
        }


        /// <summary>
        /// 暂停
        /// </summary>
        internal void Pause(bool notifyStatus = true, Action execFinish = null)
        {
            ApiClient.Pause(_playerID, notifyStatus, execFinish);
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop(Action execFinish = null)
        {
            ApiClient.Stop(_playerID, execFinish);
        }

        /// <summary>
        /// 重新开始，停在第一帧
        /// </summary>
        /// <param name="obj"></param>
        private void StopCommandExecute(object obj)
        {
            // Set before Stop so OnPlayStatusChanged skips its own broadcast; UpdateSelectionEdit
            // runs as Stop's completion instead.
            _handStop = true;
            Stop(UpdateSelectionEdit); ;
        }

        /// <summary>
        /// 上一帧
        /// </summary>
        public void UpFrame(Action execFinish = null)
        {
            // No step back from frame 0.
            if (_RealTimePro == 0)
            {
                return;
            }
            ApiClient.UpFrame(_playerID, execFinish);
        }

        /// <summary>
        /// 上一帧
        /// </summary>
        /// <param name="obj"></param>
        private void OnCommandExecute(object obj)
        {
            UpFrame(UpdateSelectionEdit);
        }

        /// <summary>
        /// 下一帧
        /// </summary>
        public void NextFrame(Action execFinish = null)
        {

            // No step past the total; the position compared is only as recent as the last progress
            // callback or seek.
            if (_RealTimePro == _TotalFrameNo)
            {
                return;
            }
            ApiClient.NextFrame(_playerID, execFinish);
        }

        /// <summary>
        /// 下一帧
        /// </summary>
        /// <param name="obj"></param>
        private void NextCommandExecute(object obj)
        {
            NextFrame(UpdateSelectionEdit);
        }

        /// <summary>
        /// 静音
        /// </summary>
        /// <param name="obj"></param>
        private void VolumeCommandExecute(object obj)
        {
            // Mute toggle: at 70 it saves 70 and sets 0; at 0 it restores the saved 70.
            if (this.Soundvolume == 0)
            {
                Soundvolume = oldsliderVolum;
                return;
            }
            oldsliderVolum = Soundvolume;
            Soundvolume = 0;
        }


        private void SetVolume()
        {
            // Maps 0–100 to 0.0–1.0, for example 35 to 0.35.
            volume = Convert.ToDouble(Soundvolume) / 100f;
            var ok = ApiClient.SetVolume(_playerID, volume);
            // IsSilence changes only when ApiClient.SetVolume returns true; otherwise it keeps its
            // earlier value.
            if (ok && volume == 0)
            {
                IsSilence = true;
                return;
            }
            if (ok && volume > 0)
            {
                IsSilence = false;
            }
        }

        /// <summary>
        /// 设置工具栏事件
        /// </summary>
        private void InitiaCommand()
        {
            try
            {
                // StopCommand is bound to the pause handler, and ReStartCommand to the stop
                // handler that returns to the start.
                PlayCommand = new CommandBase(PlayCommandExecute);
                StopCommand = new CommandBase(PauseCommandExecute);
                ReStartCommand = new CommandBase(StopCommandExecute);
                OnCommand = new CommandBase(OnCommandExecute);
                NextCommand = new CommandBase(NextCommandExecute);
                VolumeCommand = new CommandBase(VolumeCommandExecute);
                OpenExportCommand = new CommandBase(ShowModuleExecute_EventHandler, CanShowModuleExecute_EventHandler);
                OpenTemplateCommand = new CommandBase(ShowTplModuleExecute_EventHandler);
            }
            catch (Exception ex)
            {
                // An exception here is logged, and every command after the failing one stays null.
                m_logger.Log(SelneTro.LogFactory.LogType.Error, ex.StackTrace, ex);
            }
        }

        private async void ShowTplModuleExecute_EventHandler(object obj)
        {
            // The template window is created right after Pause returns; the selection broadcast
            // runs as Pause's completion.
            Pause(true, UpdateSelectionEdit);
            var view = new SelneTro.TemplateModule.TemplateMainWindow(false);
            await _showModalBox.ShowModalBoxAsync(view);
        }

        private void ShowModuleExecute_EventHandler(object obj)
        {
            // Export runs inside Pause's completion: the limit rule is checked against the frame
            // total, and the export window opens only when not limited, while the selection
            // broadcast is sent in every case.
            Pause(true, () =>
            {
                _limitRule.CheckingExport(_TotalFrameNo, limitExport =>
                {
                    if (!limitExport)
                        ShowExportWindow();
                });
                UpdateSelectionEdit();
            });
        }

        private void ShowExportWindow()
        {
            // Same guard as CanShowModuleExecute_EventHandler, checked again because this path is
            // reached from the limit callback rather than through CanExecute.
            if (!(_TotalFrameNo > 1 && ApiClient.IsCommandComplete(_playerID)))
            {
                return;
            }
            var playHandle = EPort.previewPlayerMain;
            // The consumer on the preview port is stopped while the export dialog is open and
            // restarted in its callback whatever the result; a true result first shows a prompt
            // owned by the main window with the exported file's full name.
            ApiClient.StopConsumer(playHandle);
            var view = new SelneTro.ExportModule.ExportFromWpf(playHandle, TotalTimeStr);
            _showModalBox.ShowModalBoxAsync(view, t =>
            {
                if (t)
                {
                    m_logger.Log(SelneTro.LogFactory.LogType.Debug, "export success,close export window");
                    var messagebox = new SelneTro.ExportModule.Export_promptForm(view.ViewModel.ExportFullName);
                    messagebox.Owner = System.Windows.Application.Current.MainWindow;
                    messagebox.ShowDialog();
                }
                ApiClient.StartConsumer(playHandle);
            });
        }
        private bool CanShowModuleExecute_EventHandler(object obj)
        {
            // Requires more than one frame, so an empty timeline, which OnPlayProgressChanged sets
            // to 1 frame, cannot export.
            if (!(_TotalFrameNo > 1 && ApiClient.IsCommandComplete(_playerID)))
            {
                return false;
            }
            return true;
        }
        public void Init(int Playhandle, int width, int height)
        {
            _Width = width;
            _Height = height;
            _playHandle = Playhandle;
            System.Drawing.Size maxsize = ScreenUtil.GetScreenMaxBound(m_logger);
            // Opens the movie on the given window handle with the panel size and the screen's
            // maximum bound.
            ApiClient.OpenMovie(_playerID, Playhandle, new System.Drawing.Size(_Width, _Height), maxsize, "atsc_450p_25");
            // Goes through the setter, so the player gets volume 1.0 through SetVolume.
            Soundvolume = 100;   //进度条设置了默认值
        }

        public async Task ResizePlayPanel(int width, int height, bool forcRefresh=false)
        {
            _Width = width;
            _Height = height;
            // The stored size is updated before the awaited resize; forcRefresh is passed through
            // unchanged.
            await ApiClient.ResizeWin(_playerID, _Width, _Height, forcRefresh);
        }

        private void OnModulesStatusEvent(ModulesStatusEntity statusEntity)
        {
            // Only MainPage and EditPage are handled; every other status is ignored.
            switch (statusEntity.Status)
            {
                case ModulesStatus.MainPage:
                    ShowPreviewPlayer();
                    break;
                case ModulesStatus.EditPage:
                    ShowPreviewEdit(statusEntity);
                    break;
            }
        }

        private void ShowPreviewEdit(ModulesStatusEntity statusEntity)
        {
            // The guard makes the switch fire ShowEditControlAction once per transition.
            if (IsHiddenPlayPanel) { return; }
            IsHiddenPlayPanel = true;
            ShowEditControlAction?.Invoke();
            // Pumps pending WinForms messages before returning.
            System.Windows.Forms.Application.DoEvents();
        }

        private void ShowPreviewPlayer()
        {
            if (!IsHiddenPlayPanel) { return; }
            IsHiddenPlayPanel = false;
            ShowPreviewControlAction?.Invoke();
        }

        internal System.Windows.Size CalculateBoundSize(System.Windows.Size srcSize)
        {
            // Dereferences _SelectedAspectRatio, so a null selection throws;
            // ApiClient.ConverterRect fits srcSize to the selected ratio.
            var aspectRatio = new System.Windows.Size(_SelectedAspectRatio.RatioX, _SelectedAspectRatio.RatioY);
            return ApiClient.ConverterRect(srcSize, aspectRatio);
        }

        internal void UpdateRatioModel(AspectRatioModel ratioModel)
        {
            // Changes the selection and notifies without logging or calling
            // ApiClient.SetAspectRatio.
            SetProperty(ref _SelectedAspectRatio, ratioModel);
        }

        public override void Dispose()
        {
            // Only removes the status event subscription.
            ApiClient.RemoveStatusEvent();
        }
    }
}
