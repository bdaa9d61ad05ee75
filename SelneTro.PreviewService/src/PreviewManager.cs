/*
 * Drives one engine player over the port given at construction. Each player command is built and
 * sent through the IPC container, and the text answer is read in two ways: as a success flag, and,
 * when it is a JSON object, as the engine's current frame, last frame and playing state. Commands
 * update Status and the cached frames, then push status and progress to every registered source.
 * Each sent command also fires the sources' command-completed callback, even when sending throws.
 * While Status is Play, a thread-pool timer polls the engine every 40 ms, and any other status
 * stops it. Callbacks run on the thread that issued the command, or on the timer's thread for
 * polled progress.
 */
using Newtonsoft.Json;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;

namespace SelneTro.PreviewService
{
    /// <summary>
    /// One player of the engine on one port: sends the player commands, keeps the play status and
    /// position, and reports status, progress and finished commands to the registered sources.
    /// </summary>
    public class PreviewManager : IDisposable
    {
        #region 字段
        /// <summary>progress poll while playing (ms)</summary>
        private const int ProgressInterval = 40;

        private readonly EPort _ePort;
        private readonly bool _autoPlay;
        private readonly IPCContainer _container;
        /// <summary>
        /// Callbacks are keyed by source name, and a null source is stored under the empty string.
        /// Because the dictionary is concurrent, a source can be added or removed while a poll on
        /// the timer thread is enumerating the values.
        /// </summary>
        private readonly ConcurrentDictionary<string, PreviewEvent> _events = new ConcurrentDictionary<string, PreviewEvent>();
        private readonly Timer _timer;
        /// <summary>
        /// Counts the Run calls whose Send has not returned yet. IsCommandComplete treats zero as
        /// idle.
        /// </summary>
        private int _pending;
        /// <summary>
        /// Set to 1 while a timer tick runs, so an overlapping tick returns at once instead of
        /// querying the engine a second time in parallel.
        /// </summary>
        private int _polling;
        /// <summary>
        /// These are the last frame and last-frame index taken from an engine answer. Both keep
        /// their old values whenever an answer is not a JSON object.
        /// </summary>
        private int _currentFrame;
        private int _totalFrame;
        /// <summary>
        /// Set by DragStart and cleared by Play and Stop. Every progress report carries it as
        /// IsDragStart.
        /// </summary>
        private bool _isDragStart;
        #endregion

        #region 属性
        /// <summary>
        /// 播放状态
        /// </summary>
        public PlayStatus Status { get; private set; } = PlayStatus.Stop;
        #endregion

        #region 构造
        /// <param name="ePort">the player's port</param>
        /// <param name="autoPlay">play as soon as a project is loaded</param>
        public PreviewManager(EPort ePort, bool autoPlay)
        {
            _ePort = ePort;
            _autoPlay = autoPlay;
            _container = Application.Current.GetService<IPCContainer>();
            // The single-callback Timer constructor leaves the timer stopped. Play starts it with
            // Change, and SetStatus stops it for any non-Play status.
            _timer = new Timer(s => Poll());
        }
        #endregion

        #region 窗口
        public bool OpenMovie(int wndHandle, System.Drawing.Size playSize, System.Drawing.Size fullScreenBound, string profile)
        {
            // Window commands use only the success flag of the answer. They change neither the
            // cached frames nor Status.
            return Ok(Run("OpenMovie", new { Handle = wndHandle, playSize.Width, playSize.Height, FullWidth = fullScreenBound.Width, FullHeight = fullScreenBound.Height, Profile = profile }));
        }

        public bool SetAspectRatio(int width, int height, int ratioX, int ratioY)
        {
            return Ok(Run("SetAspectRatio", new { Width = width, Height = height, RatioX = ratioX, RatioY = ratioY }));
        }

        public bool ResizeWin(int width, int height, bool forcRefresh)
        {
            return Ok(Run("ResizeWin", new { Width = width, Height = height, Refresh = forcRefresh }));
        }

        public bool SendFullScreenBound(int width, int height)
        {
            return Ok(Run("SendFullScreenBound", new { Width = width, Height = height }));
        }

        public bool SwitchFullScreen(int playHandle, int width, int height, int frame)
        {
            return Ok(Run("SwitchFullScreen", new { Handle = playHandle, Width = width, Height = height, Frame = frame }));
        }

        public bool SetVolume(double volume)
        {
            return Ok(Run("SetVolume", new { Volume = volume }));
        }
        #endregion

        #region 工程
        /// <param name="replay">the engine replays the clip effects after the clear</param>
        public bool ClearProject(bool audioTrack, int attachTrackCount, string halign, string valign, bool replay)
        {
            // Status is set to Stop and progress is reported even when the engine refused the
            // clear. The sources therefore see a stopped state and the frames from whatever answer
            // came back.
            var ok = Apply(Run("ClearProject", new { AudioTrack = audioTrack, AttachTrackCount = attachTrackCount, Halign = halign, Valign = valign, Replay = replay }));
            SetStatus(PlayStatus.Stop, true);
            Notify(null, null);
            return ok;
        }

        public void CreateEmptyTrack(bool onlyPrimaryTrack, int attachTrackCount, string halign, string valign)
        {
            Run("CreateEmptyTrack", new { OnlyPrimaryTrack = onlyPrimaryTrack, AttachTrackCount = attachTrackCount, Halign = halign, Valign = valign });
        }

        public bool PrePlay(int width, int height, int position, bool autoPlay)
        {
            var ok = Apply(Run("PrePlay", new { Width = width, Height = height, Frame = position, AutoPlay = autoPlay }));
            // Play status is claimed only when the engine accepted and autoPlay was requested.
            // Only Status changes here; the progress timer is started by Play alone.
            if (ok && autoPlay)
            {
                SetStatus(PlayStatus.Play, true);
            }
            Notify(null, null);
            return ok;
        }

        public bool PreReset()
        {
            var ok = Apply(Run("PreReset"));
            SetStatus(PlayStatus.Stop, true);
            Notify(null, null);
            return ok;
        }

        public bool LoadProject(string projectFile)
        {
            // Progress is reported first, with the length taken from the load answer. Autoplay
            // then calls Play, which sends a separate Play command and starts polling.
            var ok = Apply(Run("LoadProject", new { File = projectFile }));
            Notify(null, null);
            if (ok && _autoPlay)
            {
                Play();
            }
            return ok;
        }

        public bool SaveProject(string projectFile)
        {
            return Ok(Run("SaveProject", new { File = projectFile }));
        }

        /// <summary>
        /// Reads the length again, seeks and reports progress carrying <paramref name="tag"/>.
        /// </summary>
        public void UpdateTotalFrame(int seekFrame, object tag)
        {
            // The length is re-read through the Seek answer, because Apply takes both frame and
            // total from it. The tag travels in the progress report so a source can recognise this
            // particular report.
            Apply(Run("Seek", new { Frame = seekFrame }));
            Notify(null, tag);
        }
        #endregion

        #region 播放
        public void Play()
        {
            // The drag flag and status change only when the engine accepted Play. With a 40 ms due
            // time and period, the first poll runs 40 ms later.
            if (Apply(Run("Play")))
            {
                _isDragStart = false;
                SetStatus(PlayStatus.Play, true);
                _timer.Change(ProgressInterval, ProgressInterval);
            }
        }

        public bool Pause(bool notifyStatus, Action execFinish)
        {
            var ok = Apply(Run("Pause"));
            // The status becomes Paused even if the engine refused. With notifyStatus false, the
            // status callbacks are skipped, but progress is still reported and execFinish still
            // runs.
            SetStatus(PlayStatus.Paused, notifyStatus);
            Notify(null, null);
            execFinish?.Invoke();
            return ok;
        }

        public void DragStart()
        {
            // The drag flag is set whatever the answer. From now on, progress reports carry
            // IsDragStart true until Play or Stop clears it. DragStart itself sends no progress
            // report.
            Apply(Run("DragStart"));
            _isDragStart = true;
            SetStatus(PlayStatus.Paused, true);
        }

        public bool Stop(Action execFinish)
        {
            var ok = Apply(Run("Stop"));
            _isDragStart = false;
            SetStatus(PlayStatus.Stop, true);
            Notify(null, null);
            execFinish?.Invoke();
            return ok;
        }

        public void Seek(SeekModel seekModel)
        {
            // The frame the engine reports after the seek reaches the cache through Apply. The
            // report's Source is seekModel.Source, and Complete runs only after every source has
            // received it.
            Apply(Run("Seek", new { seekModel.Frame, Refresh = seekModel.ForcRefresh }));
            Notify(seekModel.Source, null);
            seekModel.Complete?.Invoke();
        }

        public bool UpFrame(Action execFinish)
        {
            return Step("UpFrame", execFinish);
        }

        public bool NextFrame(Action execFinish)
        {
            return Step("NextFrame", execFinish);
        }

        /// <summary>
        /// Last frame index of the project, as the engine reports it now.
        /// </summary>
        public int GetTotalFrame()
        {
            // The status query goes straight to the container rather than through Run. It is
            // therefore not counted in _pending and fires no command-completed callbacks. If the
            // answer cannot be parsed, the cached total is returned.
            Apply(Query());
            return _totalFrame;
        }

        /// <summary>
        /// Frame last reported to the sources.
        /// </summary>
        public int GetCurrentFrame()
        {
            return _currentFrame;
        }

        /// <summary>
        /// Frame the engine is at now.
        /// </summary>
        public int GetCppCurrentFrame()
        {
            var state = Parse(Query());
            // Falls back to the cached frame when the answer is missing or not a JSON object.
            // Unlike GetTotalFrame, this does not update the cache.
            return state?.Frame ?? _currentFrame;
        }

        public bool IsCommandComplete()
        {
            // True when no Run call is in progress on any thread. Status queries are never
            // counted.
            return Volatile.Read(ref _pending) == 0;
        }
        #endregion

        #region 截图
        public bool Screenshot(ProducersScreenshot screenshot)
        {
            return Ok(Run("Screenshot", screenshot));
        }

        public bool TakePalyerViewImage(PalyerViewScreenshot screenshot)
        {
            return Ok(Run("TakePalyerViewImage", screenshot));
        }
        #endregion

        #region 事件
        public void AddPreviewEvent(string source, Action<PlayStatus> playStatusChange, Action<PlayProgressInfo> playProgressChange, Action commandCompleted)
        {
            // Registering a source a second time replaces its earlier callbacks.
            _events[source ?? string.Empty] = new PreviewEvent(playStatusChange, playProgressChange, commandCompleted);
        }

        public void RemovePreviewEvent(string source)
        {
            _events.TryRemove(source ?? string.Empty, out _);
        }

        public void Dispose()
        {
            // Once the timer is disposed, it cannot be started again.
            _timer.Dispose();
            _events.Clear();
        }
        #endregion

        #region 私有
        /// <summary>
        /// Sends a player command; the sources learn when it has finished.
        /// </summary>
        private string Run(string action, object content = null)
        {
            // The counter goes up before the send and comes down in finally, so a Send that throws
            // still leaves it balanced. The command-completed callbacks also run in that case,
            // before the exception leaves Run.
            Interlocked.Increment(ref _pending);
            try
            {
                return _container.Send(_ePort, _container.BuildCommand(action, content, true));
            }
            finally
            {
                Interlocked.Decrement(ref _pending);
                foreach (var item in _events.Values)
                {
                    item.CommandCompleted?.Invoke();
                }
            }
        }

        private string Query()
        {
            return _container.Send(_ePort, _container.BuildCommand("GetStatus", null, true));
        }

        private bool Step(string action, Action execFinish)
        {
            var ok = Apply(Run(action));
            // Stepping during playback switches the status to Paused, which also stops the timer.
            // A status that is already Stop or Paused is left unchanged.
            if (Status == PlayStatus.Play)
            {
                SetStatus(PlayStatus.Paused, true);
            }
            Notify(null, null);
            execFinish?.Invoke();
            return ok;
        }

        /// <summary>
        /// While playing: reports progress, and pauses when the engine reached the end.
        /// </summary>
        private void Poll()
        {
            // Exchange returns the old flag. A tick that reads 1 is overlapping a running tick, so
            // it leaves without touching the flag.
            if (Interlocked.Exchange(ref _polling, 1) == 1)
            {
                return;
            }
            try
            {
                var state = Parse(Query());
                // A tick reports nothing when the answer is unreadable or the status is no longer
                // Play. The Status check also covers a tick that had already started before the
                // timer was stopped.
                if (state == null || Status != PlayStatus.Play)
                {
                    return;
                }
                Take(state);
                // When the answer says the engine is not playing, the status becomes Paused and
                // the timer stops. The position read in this tick is still reported below.
                if (!state.Playing)
                {
                    SetStatus(PlayStatus.Paused, true);
                }
                Notify(null, null);
            }
            finally
            {
                Volatile.Write(ref _polling, 0);
            }
        }

        private static bool Ok(string answer)
        {
            // Success means any non-empty answer other than the literal text false. A JSON status
            // answer therefore counts as success.
            return !string.IsNullOrEmpty(answer) && answer != "false";
        }

        /// <summary>
        /// Takes the position and length of a status answer; false when the engine failed.
        /// </summary>
        private bool Apply(string answer)
        {
            // An answer that is successful but not JSON leaves the cached frames as they were.
            var state = Parse(answer);
            if (state != null)
            {
                Take(state);
            }
            return Ok(answer);
        }

        private void Take(EngineState state)
        {
            _currentFrame = state.Frame;
            _totalFrame = state.Total;
        }

        private static EngineState Parse(string answer)
        {
            // Only answers beginning with an opening brace are deserialised. Malformed JSON yields
            // null instead of an exception.
            if (string.IsNullOrEmpty(answer) || !answer.StartsWith("{"))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<EngineState>(answer);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private void SetStatus(PlayStatus status, bool notify)
        {
            // Any status other than Play stops the timer here. Setting Play does not start it;
            // only Play() does.
            if (status != PlayStatus.Play)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            Status = status;
            if (notify)
            {
                foreach (var item in _events.Values)
                {
                    item.StatusChange?.Invoke(status);
                }
            }
        }

        private void Notify(string source, object tag)
        {
            // Adding 1 turns the last-frame index into a frame count. For example, a total of 249
            // produces the time string for 250 frames, while 0 stays 0 instead of becoming 1.
            var info = new PlayProgressInfo
            {
                CurrentFrameNo = _currentFrame,
                TotalFrameNo = _totalFrame,
                CurrentTimeStr = FrameUtil.ConvertToFrameString(_currentFrame),
                TotalTimeStr = FrameUtil.ConvertToFrameString(_totalFrame == 0 ? 0 : _totalFrame + 1),
                Source = source,
                IsDragStart = _isDragStart,
                Tag = tag
            };
            // Every source receives the same info instance, including the Source of a seek.
            foreach (var item in _events.Values)
            {
                item.ProgressChange?.Invoke(info);
            }
        }
        #endregion

        #region 类型
        /// <summary>
        /// Status answer of the engine.
        /// </summary>
        private class EngineState
        {
            /// <summary>
            /// Keys in the answer map to these properties. A missing playing key deserialises as
            /// false, so a polling player would switch to Paused.
            /// </summary>
            [JsonProperty("frame")]
            public int Frame { get; set; }

            [JsonProperty("total")]
            public int Total { get; set; }

            [JsonProperty("playing")]
            public bool Playing { get; set; }
        }

        /// <summary>
        /// Callbacks of one source.
        /// </summary>
        private class PreviewEvent
        {
            public PreviewEvent(Action<PlayStatus> statusChange, Action<PlayProgressInfo> progressChange, Action commandCompleted)
            {
                StatusChange = statusChange;
                ProgressChange = progressChange;
                CommandCompleted = commandCompleted;
            }

            public Action<PlayStatus> StatusChange { get; }

            public Action<PlayProgressInfo> ProgressChange { get; }

            public Action CommandCompleted { get; }
        }
        #endregion
    }
}
