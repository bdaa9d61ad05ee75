/*
 * Changes a clip's playback speed, and optionally reverses it, as one undoable step made of child
 * commands. The constructor reads the clip's current speed and logs the user action. It then
 * builds a SpeedMedisCommand, an optional AudioEditCommand for fades, and text or animation
 * commands for clips hit by the length change, all before Execute runs. Execute and UnExecute run
 * the children in the same order, add a placeholder-media update, and end by recalculating every
 * video transition. AfterCPPCmd passes the native reply to the children, and AfterExecuteCmd sends
 * the UI the speed, a preview refresh and the selection.
 */
using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Config;
using SelneTro.GAService;
using SelneTro.GAService.Models.Material;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class MedisSpeedCommand : BaseCommand
    {
        /// <summary>
        /// The clip being retimed; it is handed to every child command and sent back in each
        /// notification.
        /// </summary>
        private AddClipContent _stClipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private double _speed;
        /// <summary>
        /// Speed of the resource before this command, read in the constructor; UnExecute reports it
        /// and the source length is derived from it.
        /// </summary>
        private double _srcSpeed;
        /// <summary>
        /// The same flag is passed to every length, audio and text calculation and sent in the UI
        /// tag after both Execute and UnExecute.
        /// </summary>
        private Boolean _reverse;
        private int _speedLength;//速度变化后资源长度
        private int _srcSpeedLength;//资源的速度变化后的长度
        private SpeedMedisCommand _speedMedisCommand;
        private AudioEditCommand _medisAudioEditCommand;
        /// <summary>
        /// "Execute" or "UnExecute", set by the last run; AfterExecuteCmd reads it to choose which
        /// speed to report.
        /// </summary>
        private string _executeType;
        /// <summary>
        /// Created in the constructor and possibly empty but not null, so the loops in Execute,
        /// UnExecute and both callbacks need no null check.
        /// </summary>
        private List<BaseCommand> _lstTextAnimationCommand;
        /// <summary>
        /// Stays null until the first Execute, so an UnExecute before any Execute skips it.
        /// </summary>
        private BaseCommand _placeholderMediaCommand;
        /// <summary>
        /// One selection object reused for every notification; SetSelection clears it before
        /// filling it.
        /// </summary>
        private SelectionEneity _selectionEneity;
        /// <summary>
        /// Recomputed in each AfterExecuteCmd and sent with both the SetSpeed and preview-refresh
        /// notifications.
        /// </summary>
        private int _seekTime;
        //防止转出文字动画时连续多次新增占位素材
        private bool _onitPlaceholderMedia;

        /// <summary>
        /// Order matters: _srcSpeed must be set before RecodeUserOper compares against it and
        /// before InitCommand derives _srcSpeedLength from it.
        /// </summary>
        public MedisSpeedCommand(AddClipContent stClipContent, double speed, bool reverse, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _speed = speed;
            _reverse = reverse;
            _afterExecCmd = afterExecCmd;

            // Read before any change, so a clip at 2.0 being set to 0.5 keeps 2.0 here for undo.
            _srcSpeed = ClipHelper.GetSpeed(_stClipContent.Resource);

            RecodeUserOper();
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // The project is refreshed first, so the child callbacks and the seek and total-time
            // queries below see the state after the change.
            base.RefreshProject();

            if (_speedMedisCommand != null)
            {
                _speedMedisCommand.AfterExecuteCmd();
            }

            if (_medisAudioEditCommand!=null)
            {
                _medisAudioEditCommand.AfterExecuteCmd();
            }

            // Based on the clip as it is now, so undo and redo each point the preview at the
            // clip's current start.
            _seekTime=Unitity.CalcBeginSeekTime(_stClipContent);
            // Taken after the change, because retiming alters the clip's length and so the
            // project's maximum time.
            int totalTime = GetTotalTime();
            // After Execute the tag holds the new speed, after UnExecute the original; a change
            // from 1.0 to 2.0 reports (2.0, reverse) on redo and (1.0, reverse) on undo.
            var Tag = new Tuple<double, bool>(_executeType == "Execute" ? _speed : _srcSpeed, _reverse);
            //刷新片段属性
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SetSpeed, ClipContent=_stClipContent, Tag= Tag, SeekTime=_seekTime, TotalTime=totalTime});
            //调用sdk刷新_seekTime位置的视频轨道
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SdkRefreshCurPreview, SeekTime=_seekTime });

            // Text and animation callbacks run only after the clip's speed and preview have been
            // reported.
            foreach (var command in _lstTextAnimationCommand)
            {
                command.AfterExecuteCmd();
            }
            // Done last so the retimed clip is left selected in both directions.
            SetSelection();
        }

        /// <summary>
        /// Opens a TrackLogic just for this query and disposes it at once.
        /// </summary>
        private int GetTotalTime()
        {
            using (TrackLogic trackLogic = new TrackLogic())
            {
                return trackLogic.GetMaxTime();
            }
        }

        /// <summary>
        /// Passes the native reply to each child in the same order that Execute runs them.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            if (_speedMedisCommand != null)
            {
                _speedMedisCommand.AfterCPPCmd(msg);
            }
            
            if (_medisAudioEditCommand != null)
            {
                _medisAudioEditCommand.AfterCPPCmd(msg);
            }

            foreach (var command in _lstTextAnimationCommand)
            {
                command.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// Order: speed change, audio fades, placeholder update, text and animation changes, then a
        /// refresh of all transitions over the combined result.
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cpp = new CommandModel();

            //变速
            if (_speedMedisCommand != null)
            {
                cpp.Combine(_speedMedisCommand.Execute());
            }
            //音频处理
            if (_medisAudioEditCommand != null)
            {
                cpp.Combine(_medisAudioEditCommand.Execute());
            }


            //特殊素材新增占位素材
            InitPlaceholderMedia();
            // The placeholder command is built only on the first Execute, so a redo after an undo
            // runs the same command again instead of a new one.
            if (_placeholderMediaCommand != null)
            {
                var cmd = _placeholderMediaCommand.Execute();
                cpp.Combine(cmd);
            }

            //文字动画操作
            foreach (var command in _lstTextAnimationCommand)
            {
                cpp.Combine(command.Execute());
            }

            //更新所有转场（存在同时变速和新增转场会导致转场动态模式显示异常）
            cpp.Combine(UpdateAllVideoTransition());
            return cpp;
        }

        /// <summary>
        /// Undoes the children in the same forward order as Execute, not reversed, and still ends
        /// with a full transition refresh.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cpp = new CommandModel();

            //变速
            if (_speedMedisCommand != null)
            {
                cpp.Combine(_speedMedisCommand.UnExecute());
            }
            //音频处理
            if (_medisAudioEditCommand != null)
            {
                cpp.Combine(_medisAudioEditCommand.UnExecute());
            }

            //特殊素材新增占位素材
            if (_placeholderMediaCommand != null)
            {
                var cmd = _placeholderMediaCommand.UnExecute();
                cpp.Combine(cmd);
            }
            
            //文字动画操作
            foreach (var command in _lstTextAnimationCommand)
            {
                cpp.Combine(command.UnExecute());
            }

            //更新所有转场（存在同时变速和新增转场会导致转场动态模式显示异常）
            cpp.Combine(UpdateAllVideoTransition());

            return cpp;
        }

        /// <summary>
        /// Speed is logged only when the new speed differs from both 1 and the current speed: 1.5
        /// from 1.0 logs "fast speed", 0.5 logs "slow speed", and a return to 1 logs nothing.
        /// </summary>
        private void RecodeUserOper()
        {
            if (_reverse)
            {
                _userOperate?.GeneralOperate("reverse", "Video Reverse:" + _stClipContent.RawModel.FileName, false);
                _gAService?.RecordBehavior(new MaterialReverseModel(true));
            }

            if (_speed != 1 && _speed != _srcSpeed)
            {
                // Exactly 1 is excluded above, so any value over 1 counts as fast and any value
                // under it as slow.
                bool isSpeedUp = _speed > 1;
                _userOperate?.GeneralOperate((isSpeedUp ? "fast" : "slow") + " speed", $"Video Speed({_speed}):" + _stClipContent.RawModel.FileName, false);
                _gAService.RecordBehavior(new MaterialSpeedModel(isSpeedUp));
            }
        }

        //初始化Command
        private void InitCommand()
        {
            // Must run first, because both lengths go into the speed command and into the audio
            // and text calculations that follow.
            CalcSpeedLength();

            
            //素材变速
            _speedMedisCommand = new SpeedMedisCommand(_stClipContent, _speed, _speedLength, _srcSpeed, _srcSpeedLength, _reverse, _afterExecCmd);
            
            //音频变更处理
            InitUpdateMediaAudioPropertiesCommand();

            //设置文字动画
            InitTrimAndDeleteClipCommand();
        }

        /// <summary>
        /// Asks TrackLogic which text and animation clips the new length affects, given both
        /// lengths, the speed and the reverse flag.
        /// </summary>
        private void InitTrimAndDeleteClipCommand()
        {
            _lstTextAnimationCommand = new List<BaseCommand>();
            List<TextAnimationEntity> lstTextAnimation = new List<TextAnimationEntity>();
            using (TrackLogic trackLogic = new TrackLogic())
            {
                lstTextAnimation = trackLogic.FindTrimAndDeleteClipByMediaSpeed(_stClipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }
            InitTextAnimationCommand(lstTextAnimation);
        }

        //设置用于执行的文字动画
        private void InitTextAnimationCommand(List<TextAnimationEntity> in_lstTextAnimation)
        {
            // Each entity yields at most one command: UpdateBeginEndTime retimes the clip, and
            // DeleteClip deletes it as Text or Animation; any other action or material type adds
            // nothing.
            in_lstTextAnimation.ForEach(t =>
            {
                var lstClip = t.ClipContent;
                if (t.Action == TextAnimationAction.UpdateBeginEndTime)
                {
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(lstClip, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.DeleteClip)
                {
                    if (t.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstTextAnimationCommand.Add(new DeleteTextCommand(lstClip, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommand.Add(new DeleteAnimationCommand(lstClip, _afterExecCmd));
                    }
                }
            });
        }

        //变速后，音频不变或自多或自少
        private void InitUpdateMediaAudioPropertiesCommand()
        {
            //左右自动淡入，淡出更新
            var audioEdit = new Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel>(null, null);
            //音频算法
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The pair holds the two fade property sets passed to AudioEditCommand; a null
                // result means no audio command is created.
                audioEdit = mediaLogic.CalcAudioFadeInOutBySetSpeed(_stClipContent, _speed, _srcSpeedLength, _speedLength, _reverse);
            }

            if (audioEdit != null)
            {
                _medisAudioEditCommand = new AudioEditCommand(_stClipContent,audioEdit.Item1, audioEdit.Item2, _afterExecCmd);
            }
        }

        /// <summary>
        /// At speed 1 the raw FpsLength is used directly; any other speed goes through ClipHelper.
        /// </summary>
        private void CalcSpeedLength()
        {
            if (_speed == 1)
            {
                _speedLength = _stClipContent.RawModel.FpsLength;
            }
            else
            {
                _speedLength = GetSpeedPropertyLength(_stClipContent, _speed);
            }

            if (_srcSpeed == 1)
            {
                _srcSpeedLength = _stClipContent.RawModel.FpsLength;
            }
            else
            {
                // Called with the default speed argument of 0, not _srcSpeed, so ClipHelper works
                // from the clip itself.
                _srcSpeedLength = GetSpeedPropertyLength(_stClipContent);
            }
        }

        private int GetSpeedPropertyLength(AddClipContent addClip, double speed = 0)
        {
            return ClipHelper.GetSpeedPropertyLength(addClip, speed);
        }

        /// <summary>
        /// Guarded by _onitPlaceholderMedia, so PlaceholderMediaOper is asked only once per command
        /// instance.
        /// </summary>
        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia)
            {
                return;
            }
            _onitPlaceholderMedia = true;
            //占位素材
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        /// <summary>
        /// Replaces the selection with this clip alone and sends it through the callback.
        /// </summary>
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_stClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }

        //更新所有转场
        private CommandModel UpdateAllVideoTransition()
        {
            // Recalculates every video transition in the project, not only those next to this
            // clip, and its output is appended last in both directions.
            using (TransitionLogic transitionLogic = new TransitionLogic())
            {
                return transitionLogic.UpdateAllVideoTransition();
            }
        }
    }
}
