/*
 * Builds one undoable command that moves an audio clip to a new start time, possibly on another
 * track. Everything is decided in the constructor. InitTrackCommand may add a new-track command,
 * and InitMoveCommand then chooses between delete-and-re-add, move-with-trim or a plain time
 * update, and also handles a clip already sitting at the destination start time. Execute and
 * UnExecute join the sub-commands' CommandModel output in mirrored orders, and AfterExecuteCmd
 * notifies them the same way before seeking, selecting and refreshing properties.
 * CurrentCmdExecuteType, set by Execute and UnExecute, is shared state that decides notification
 * order and which clip object counts as current.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models.Ext;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Bll.UndoRedo;
using SelneTro.ProjectService.Helper;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    internal class AudioMoveCommand : BaseCommand
    {
        /// <summary>
        /// The clip as found before the move; its TrackID becomes the source track, and its In, Out
        /// and Duration feed the new timing.
        /// </summary>
        private AddClipContent _clipContent;
        //移动时间，或目标轨道
        private int _beginTime;
        private string _desTrackId;
        private int _trimLeft;
        private int _trimRight;
        /// <summary>
        /// Compared with _desTrackId in InitMoveCommand; if they differ, the cross-track path is
        /// taken.
        /// </summary>
        private string _srcTrack;

        /// <summary>
        /// Null unless the destination track index lies past the last existing audio track.
        /// </summary>
        private AddAudioTrackCommand _addTrackCommand;
        /// <summary>
        /// _addAudioCommand and _deleteAudioCommand are created together in the cross-track case
        /// and are otherwise both null; NotifyAudio relies on this pairing.
        /// </summary>
        private BasicAddAudioCommand _addAudioCommand;
        private BasicDeleteAudioCommand _deleteAudioCommand;
        /// <summary>
        /// Extra steps run after the main three: the same-track move or trim, plus the trim or
        /// delete of a clip overlapped at the destination.
        /// </summary>
        private List<BaseCommand> _lstCommand;

        /// <summary>
        /// Preview position taken from the current clip's BeginTime after each execute or undo.
        /// </summary>
        private int _seekTime;

        public AudioMoveCommand(
            AddClipContent clipContent,
            string trackId,
            int beginTime,
            int trimLeft,
            int trimRight,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _desTrackId = trackId;
            _beginTime = beginTime;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            // The source track is captured here, before InitCommand compares it with the
            // destination.
            _srcTrack = _clipContent.TrackID;

            // InitCommand queries the track logic now, so the sub-commands reflect the project as
            // it is when the command is built.
            InitCommand();
        }

        /// <summary>
        /// Notifies the sub-commands, then seeks preview to the clip's start and makes it the
        /// single selection and property-edit target.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            //对命令列表执行AfterExecCmd通知业务对象
            NotifyAudio();
            foreach (var item in _lstCommand)
            {
                item.AfterExecuteCmd();
            }

            // After a cross-track execute, the clip now lives in the object held by
            // _addAudioCommand; after undo, it is the original _clipContent again.
            var clipContent = GetCurrenClipContent();
            _seekTime = clipContent.BeginTime;
            PreviewSeek(_seekTime, true, LimitUpgradeAction.AudioMove);
            await SetSelection(clipContent);
            await UpdatePropertyEdit(clipContent);
        }

        /// <summary>
        /// cpp加载项目回调由子类实现;
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {

        }

        /// <summary>
        /// Notification order follows Execute (track, delete, add) or its reverse for undo (add,
        /// delete, track); only the add command is null-checked because delete always exists
        /// alongside it.
        /// </summary>
        private void NotifyAudio()
        {
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                if (_addAudioCommand != null)
                {
                    _deleteAudioCommand.AfterExecuteCmd();
                    _addAudioCommand.AfterExecuteCmd();
                }
            }
            else
            {
                if (_addAudioCommand != null)
                {
                    _addAudioCommand.AfterExecuteCmd();
                    _deleteAudioCommand.AfterExecuteCmd();
                }
                _addTrackCommand?.AfterExecuteCmd();
            }
        }

        /// <summary>
        /// The track is created before any clip is added to it, and the clip leaves the source
        /// track before it is re-added at the destination; list items and the placeholder follow.
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var jsonCommands = new CommandModel();
            jsonCommands.Combine(_addTrackCommand?.Execute());
            jsonCommands.Combine(_deleteAudioCommand?.Execute());
            jsonCommands.Combine(_addAudioCommand?.Execute());
            foreach (var item in _lstCommand)
            {
                jsonCommands.Combine(item.Execute());
            }
            jsonCommands.Combine(AppendPlaceholder());
            return jsonCommands;
        }

        /// <summary>
        /// The main three are undone in reverse order: remove the re-added clip, restore the
        /// deleted one, then remove the added track. List items run in their insertion order.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var jsonCommands = new CommandModel();
            jsonCommands.Combine(_addAudioCommand?.UnExecute());
            jsonCommands.Combine(_deleteAudioCommand?.UnExecute());

            jsonCommands.Combine(_addTrackCommand?.UnExecute());
            foreach (var item in _lstCommand)
            {
                jsonCommands.Combine(item.UnExecute());
            }
            jsonCommands.Combine(AppendPlaceholder());
            return jsonCommands;
        }

        /// <summary>
        /// The list must exist before InitMoveCommand appends to it, and the track command is set
        /// up before any move command.
        /// </summary>
        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();
            InitTrackCommand();
            InitMoveCommand();
        }

        /// <summary>
        /// Chooses one of three cases: a different track means delete and re-add, the same track
        /// with trims means a move-trim, and otherwise only begin and end times change.
        /// </summary>
        private void InitMoveCommand()
        {
            if (_srcTrack != _desTrackId)
            {
                _deleteAudioCommand = new BasicDeleteAudioCommand(_clipContent, AfterExecCmd);
                // In and Out are numeric strings that int.Parse turns into ints; it throws on
                // anything else. Example: In "100", Out "400", trimLeft 20, trimRight -30 gives
                // 120 and 370, so 250 goes to GetFPSLength.
                var in_time = int.Parse(_clipContent.In) + _trimLeft;
                var out_time = int.Parse(_clipContent.Out) + _trimRight;
                var duration = TimeConverter.GetFPSLength(out_time - in_time);
                
                _addAudioCommand = new BasicAddAudioCommand(
                    _desTrackId, 
                    _clipContent.RawModel, 
                    _beginTime, 
                    in_time, 
                    duration,
                    ClipHelper.GetSpeed(_clipContent.Resource),
                    ClipHelper.GetIsReverse(_clipContent.Resource),
                    _clipContent.EffectIds,
                    false,
                    AfterExecCmd
                );
            }
            else if(_trimLeft != 0 || _trimRight != 0)
            {
                _lstCommand.Add(new MoveTrimAudioCommand(_clipContent, _beginTime, _trimLeft, _trimRight, AfterExecCmd));
            }
            else
            {
                // The end time is the new begin plus the clip's Duration converted through
                // TimeConverter.GetOut.
                _lstCommand.Add(new UpdateBeginEndTimeCommand(_clipContent, _beginTime, _beginTime + TimeConverter.GetOut(_clipContent.Duration), AfterExecCmd));
            }

            // 效率较低
            using (var trackLogic = new TrackLogic())
            {
                // Finds a clip on the destination track at the new start time; the moving clip
                // itself is ignored.
                var overlapClip = trackLogic.GetCurrentTimeAudioClip(_beginTime, _desTrackId);
                if (overlapClip != null && overlapClip.ID != _clipContent.ID)
                {
                    var beginOut = TimeConverter.GetOut(_beginTime);
                    // This is the part of the overlapped clip that lies before the moved clip.
                    // Example: the overlapped clip starts at 100 and beginOut is 300, so
                    // remainLength is 200.
                    int remainLength = beginOut - overlapClip.BeginTime;

                    //trim发生后半部分剩余小于最小片段长度
                    if (TimeConverter.GetFPSLength(remainLength) < TimeConverter.GetMinFPS())
                    {
                        // The leftover would be shorter than the minimum clip length, so the whole
                        // overlapped clip is deleted instead of trimmed.
                        _lstCommand.Add(new BasicDeleteAudioCommand(overlapClip, AfterExecCmd));
                        return;
                    }


                    // The right change is beginOut minus the overlapped clip's EndTime, which is
                    // negative. Example: a clip spanning 100 to 500 with beginOut 300 gets -200,
                    // so it ends at 300.
                    _lstCommand.Add(new TrimAudioAndEffectCommand(overlapClip, 0, beginOut - overlapClip.EndTime, false, AfterExecCmd));
                }
            }
        }

        /// <summary>
        /// GetAudioTrackID turns the destination ID into an index. With 3 tracks (indices 0 to 2),
        /// index 3 passes the check and one track is added; only one is added however far the index
        /// lies beyond.
        /// </summary>
        private void InitTrackCommand()
        {
            using (var trackLogic = new TrackLogic())
            {
                var trackCount = trackLogic.GetAudioTrackCount();
                var targetTrackIndex = _desTrackId.GetAudioTrackID();
                if (trackCount - 1 < targetTrackIndex)
                {
                    AddNewTrack();
                }
            }
        }

        private void AddNewTrack()
        {
            _addTrackCommand = new AddAudioTrackCommand(AfterExecCmd, false);
        }

        /// <summary>
        /// Replaces the selection with just the moved clip and raises SelectionChange when a
        /// callback exists.
        /// </summary>
        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(clipContent));
            if (AfterExecCmd != null)
                await AfterExecCmd(new ProfessionalTrackEventEntity()
                {
                    EventType = ProfessionalTrackEventType.SelectionChange,
                    EventData = Selections
                });
        }

        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            var lstProperty = new List<PropertyEditEntity>
            {
                new PropertyEditEntity(clipContent)
            };
            await UpdatePropertyEdit(lstProperty, true);
        }

        /// <summary>
        /// Picks the clip object that matches the current state, following the cross-track and undo
        /// rule above.
        /// </summary>
        private AddClipContent GetCurrenClipContent()
        {
            if (_addAudioCommand != null && CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                return _addAudioCommand.Audio;
            }
            return _clipContent;
        }
    }
}
