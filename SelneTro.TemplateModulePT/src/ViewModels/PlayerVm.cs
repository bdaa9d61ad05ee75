/*
 * Drives one preview player: transport buttons, frame slider, time labels and volume are bound
 * here and passed to the preview service of the ServiceFactory singleton. Every call is keyed by
 * _playerId, which is null until OpenMovie assigns it. The service reports back through
 * OnPlayStatusChange and OnProgressChange. These refresh the bound properties and button states.
 * The progress handler also keeps playback inside the Minimum–Maximum window and passes every
 * report on to OnProgressChangeEvent. Volume is held on a 0–100 scale and sent to the service
 * divided by 100.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.Communication;
using SelneTro.MVVM;
using SelneTro.Models.Base;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;
using SelneTro.TemplateModulePT.Service;

namespace SelneTro.TemplateModulePT.ViewModels
{
    public class PlayerVm : ViewModelBase
    {
        private int _playerHandle;
        private string _playerId;
        private EPort _ePort;
        private string _playerSource;
        private PlayStatus _playStatus = PlayStatus.Stop;
        private int _currentFrame;
        /// <summary>
        /// When true, a progress report whose frame equals TotalFrame makes OnProgressChange stop
        /// the player, but only outside drag mode and only for frames inside the allowed window.
        /// </summary>
        public bool PlayEndToFirstFrame { get; set; }
        public PlayStatus PlayStatus => _playStatus;

        private AspectRatioModel _aspectRatio;

        public AspectRatioModel AspectRatio => _aspectRatio;

        public bool IsDragMode { get; internal set; }
        public int CurrentFrame
        {
            get => _currentFrame;
            // A value from the binding is dropped when it falls outside the Minimum–Maximum
            // window. An accepted value is stored and then sent to the player as a seek, so
            // progress reports write the field directly to avoid seeking back.
            set
            {
                if (!CheckCanSetFrame(value))
                {
                    return;
                }
                SetProperty(ref _currentFrame, value);
                Seek(_currentFrame);
            }
        }

        private int _totalFrame;
        public int TotalFrame
        {
            get => _totalFrame;
            set => SetProperty(ref _totalFrame, value);
        }

        private string _currentTime;
        public string CurrentTime
        {
            get => _currentTime;
            set => SetProperty(ref _currentTime, value);
        }

        private string _totalTime;
        public string TotalTime
        {
            get => _totalTime;
            set => SetProperty(ref _totalTime, value);
        }

        private double _oldVolume = 100;
        private double _volume = 100;
        public double Volume
        {
            get => _volume;
            set
            {
                // _oldVolume follows every value set here, including 0, so dragging the volume to
                // 0 and then un-muting restores 100 rather than the earlier level.
                SetProperty(ref _volume, value);
                _oldVolume = value;
                SetVolume(_volume);
            }
        }

        private Visibility _playSliderVisibility;
        public Visibility PlaySliderVisibility
        {
            get => _playSliderVisibility;
            set => SetProperty(ref _playSliderVisibility, value);
        }

        private Visibility _playButtonVisibility;
        public Visibility PlayButtonVisibility
        {
            get => _playButtonVisibility;
            set => SetProperty(ref _playButtonVisibility, value);
        }

        /// <summary>
        /// Play starts visible, since Visible is the default Visibility value, and Pause starts
        /// hidden, which matches the initial Stop status.
        /// </summary>
        private Visibility _pauseButtonVisibility = Visibility.Hidden;
        public Visibility PauseButtonVisibility
        {
            get => _pauseButtonVisibility;
            set => SetProperty(ref _pauseButtonVisibility, value);
        }

        private bool _upFrameButtonEnabled = true;
        public bool UpFrameButtonEnabled
        {
            get => _upFrameButtonEnabled;
            set => SetProperty(ref _upFrameButtonEnabled, value);
        }

        private bool _nextFrameButtonEnabled = true;
        public bool NextFrameButtonEnabled
        {
            get => _nextFrameButtonEnabled;
            set => SetProperty(ref _nextFrameButtonEnabled, value);
        }

        private Visibility _muteButtonVisibility;
        public Visibility MuteButtonVisibility
        {
            get => _muteButtonVisibility;
            set => SetProperty(ref _muteButtonVisibility, value);
        }

        private Visibility _unMuteButtonVisibility = Visibility.Hidden;
        public Visibility UnMuteButtonVisibility
        {
            get => _unMuteButtonVisibility;
            set => SetProperty(ref _unMuteButtonVisibility, value);
        }

        /// <summary>
        /// Receives the current frame and the drag-mode flag. It is started with BeginInvoke rather
        /// than called directly, so OnProgressChange does not wait for it.
        /// </summary>
        public Action<int, bool> OnProgressChangeEvent;

        public PlayerVm()
        {
            InitButtonCommand();
        }

        private void InitButtonCommand()
        {
            PlayButtonCommand = new CommandBase(DoPlayButtonCommand);
            PauseButtonCommand = new CommandBase(DoPauseButtonCommand);
            UpFrameButtonCommand = new CommandBase(DoUpFrameButtonCommand);
            NextFrameButtonCommand = new CommandBase(DoNextFrameButtonCommand);
            MuteButtonCommand = new CommandBase(DoMuteButtonCommand);
            UnMuteButtonCommand = new CommandBase(DoUnMuteButtonCommand);
        }

        private ICommand _playButtonCommand;
        public ICommand PlayButtonCommand
        {
            get => _playButtonCommand;
            private set => SetProperty(ref _playButtonCommand, value);
        }

        private ICommand _pauseButtonCommand;
        public ICommand PauseButtonCommand
        {
            get => _pauseButtonCommand;
            private set => SetProperty(ref _pauseButtonCommand, value);
        }

        private ICommand _upFrameButtonCommand;
        public ICommand UpFrameButtonCommand
        {
            get => _upFrameButtonCommand;
            private set => SetProperty(ref _upFrameButtonCommand, value);
        }

        private ICommand _nextFrameButtonCommand;
        public ICommand NextFrameButtonCommand
        {
            get => _nextFrameButtonCommand;
            private set => SetProperty(ref _nextFrameButtonCommand, value);
        }

        private ICommand _muteButtonCommand;
        public ICommand MuteButtonCommand
        {
            get => _muteButtonCommand;
            private set => SetProperty(ref _muteButtonCommand, value);
        }

        private ICommand _unMuteButtonCommand;
        public ICommand UnMuteButtonCommand
        {
            get => _unMuteButtonCommand;
            private set => SetProperty(ref _unMuteButtonCommand, value);
        }

        /// <summary>
        /// Frame window checked by CheckCanSetFrame; a Maximum of 0 turns the check off.
        /// </summary>
        public int Maximum { get; set; }
        public int Minimum { get; set; }

        private void DoPlayButtonCommand(object obj)
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.Play(_playerId);
        }

        private void DoPauseButtonCommand(object obj)
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.Pause(_playerId);
        }

        private void DoUpFrameButtonCommand(object obj)
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.UpFrame(_playerId);
        }

        private void DoNextFrameButtonCommand(object obj)
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.NextFrame(_playerId);
        }

        /// <summary>
        /// The field is changed through SetProperty with the Volume name so the binding updates
        /// without running the Volume setter, which would overwrite the remembered volume with 0.
        /// </summary>
        private void DoMuteButtonCommand(object obj)
        {
            _oldVolume = _volume;
            SetProperty(ref _volume, 0D, nameof(Volume));
            SetVolume(_volume);
        }
        
        /// <summary>
        /// Mute at 40 and then unmute gives back 40. Muting when the volume is already 0 remembers
        /// 0, so unmute falls back to 100.
        /// </summary>
        private void DoUnMuteButtonCommand(object obj)
        {
            if (_oldVolume == 0)
            {
                _oldVolume = 100;
            }
            SetProperty(ref _volume, _oldVolume, nameof(Volume));
            SetVolume(_volume);
        }

        /// <summary>
        /// With Minimum 10 and Maximum 200, frames 5 and 201 are rejected and 10 to 200 are
        /// accepted. With Maximum 0 every frame is accepted and Minimum is ignored.
        /// </summary>
        private bool CheckCanSetFrame(int frame)
        {
            if (Maximum != 0)
            {
                if (frame < Minimum || frame > Maximum)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows only the button that applies to the new level, then sends volume / 100 to the
        /// service; for example, 75 becomes 0.75.
        /// </summary>
        private void SetVolume(double volume)
        {
            if (volume == 0)
            {
                MuteButtonVisibility = Visibility.Collapsed;
                UnMuteButtonVisibility = Visibility.Visible;
            }
            else
            {
                UnMuteButtonVisibility = Visibility.Collapsed;
                MuteButtonVisibility = Visibility.Visible;
            }
            double newVol = volume / 100;
            SingletonBase<ServiceFactory>.Instance.PreviewService.SetVolume(_playerId, newVol);
        }

        /// <summary>
        /// The preview is created first to get the player id. Status and progress handlers are
        /// attached for that id and source before the movie is opened in the given handle and
        /// sizes.
        /// </summary>
        internal void OpenMovie(int playerHandle, EPort ePort, System.Drawing.Size viewSize, System.Drawing.Size fullScreenBound, string playerSource)
        {
            _playerHandle = playerHandle;
            _ePort = ePort;
            
            _playerSource = playerSource;
            _playerId = SingletonBase<ServiceFactory>.Instance.PreviewService.CreatePreview(_ePort);
            SingletonBase<ServiceFactory>.Instance.PreviewService.AddPreviewPlayerEvent(_playerId, OnPlayStatusChange, OnProgressChange, _playerSource);
            SingletonBase<ServiceFactory>.Instance.PreviewService.OpenMovie(_playerId, _playerHandle, viewSize, fullScreenBound, EAspectVideoValue.atsc_450p_25.ToString());
        }

        /// <summary>
        /// Keeps the ratio for the AspectRatio property, applies it for this player, and then
        /// awaits a resize to the view size, with the width and height cut to whole numbers.
        /// </summary>
        internal async void SetPreviewAspectRatio(AspectRatioModel aspectRatio, System.Windows.Size viewSize)
        {
            _aspectRatio = aspectRatio;
            SingletonBase<ServiceFactory>.Instance.PreviewService.SetPreviewAspectRatio(_playerId, viewSize, aspectRatio);
            await SingletonBase<ServiceFactory>.Instance.PreviewService.ResizeWin(_playerId, (int)viewSize.Width, (int)viewSize.Height, true);
        }

        internal void ResizeWin(int width, int height)
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.ResizeWin(_playerId, width, height);
        }

        internal void DragStart()
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.DragStart(_playerId);
        }

        internal void Play()
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.Play(_playerId);
        }

        /// <summary>
        /// Seeks the player to the given frame; the player source is sent along with the frame.
        /// </summary>
        internal void Seek(int seekVal)
        {
            SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(_playerId, seekVal, _playerSource);
        }

        private void OnPlayStatusChange(PlayStatus playStatus)
        {
            // Stored before SetButtonStatus runs, because that method reads _playStatus to choose
            // between the Play and Pause buttons.
            _playStatus = playStatus;
            SetButtonStatus();
        }

        private void OnProgressChange(PlayProgressInfo progressInfo)
        {
            TotalFrame = progressInfo.TotalFrameNo;
            // Written through SetProperty with the CurrentFrame name so the binding updates
            // without the setter's range check and seek.
            SetProperty(ref _currentFrame, progressInfo.CurrentFrameNo, nameof(CurrentFrame));
            TotalTime = progressInfo.TotalTimeStr;
            CurrentTime = progressInfo.CurrentTimeStr;
            SetButtonStatus();
            if (!IsDragMode)
            {
                // Outside drag mode, a frame outside the window pauses the player and seeks to
                // Minimum. For example, with a window of 10 to 200, a report of frame 201 pauses
                // and seeks to 10.
                if (!CheckCanSetFrame(progressInfo.CurrentFrameNo))
                {
                    SingletonBase<ServiceFactory>.Instance.PreviewService.Pause(_playerId);
                    SingletonBase<ServiceFactory>.Instance.PreviewService.Seek(_playerId, Minimum, _playerSource);
                }
                else
                {
                    if (CurrentFrame == TotalFrame
                        && PlayEndToFirstFrame)
                    {
                        SingletonBase<ServiceFactory>.Instance.PreviewService.Stop(_playerId);
                    }
                }
            }
            OnProgressChangeEvent?.BeginInvoke(_currentFrame, IsDragMode, null, null);
        }

        private void SetButtonStatus()
        {
            if (_playStatus == PlayStatus.Playing)
            {
                PlayButtonVisibility = Visibility.Collapsed;
                PauseButtonVisibility = Visibility.Visible;
            }
            else
            {
                PlayButtonVisibility = Visibility.Visible;
                PauseButtonVisibility = Visibility.Collapsed;
            }

            // Previous-frame is disabled at frame 0, and next-frame is disabled once the current
            // frame reaches the total; with 0 of 0 both are disabled.
            UpFrameButtonEnabled = CurrentFrame != 0;
            NextFrameButtonEnabled = CurrentFrame != TotalFrame;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The player's events are removed before it is stopped.
            SingletonBase<ServiceFactory>.Instance.PreviewService.RemovePreviewEvent(_playerId, _playerSource);
            SingletonBase<ServiceFactory>.Instance.PreviewService.Stop(_playerId);
        }
    }
}
