/*
 * Moves a text clip to a destination time and track, applying left and right trims to its length.
 * Across tracks the move is a delete from the source plus an add on the destination; on the same
 * track it is a single basic move command. In both cases a new-track command is added when the
 * destination index lies past the existing video tracks. Execute and UnExecute run whichever
 * sub-commands exist and append a placeholder. Afterward AfterExecuteCmd relays the sub-command
 * notifications in a direction-dependent order, seeks the preview to the current clip's begin
 * time, and updates the selection, preview edit and property panel for that clip.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    internal class TextMoveCommand : BaseCommand
    {
        /// <summary>
        /// The source clip, which is also the clip shown after an undo or a same-track move.
        /// </summary>
        private AddClipContent _clipContent;
        private int _destTime;
        private string _desTrackId;
        private BasicDeleteTextCommand _deleteTextCommand;
        private BasicAddTextCommand _addTextCommand;
        private BaseCommand _moveTextCommand;
        private AddMediaTrackCommand _addTrackCommand;
        private string _srcTrack;
        private int _trimLeft;
        private int _trimRight;

        public TextMoveCommand(AddClipContent clipContent, int destTime, string desTrackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _desTrackId = desTrackId;
            _srcTrack = _clipContent.TrackID;
            InitCommand();
        }

        /// <summary>
        /// The selection, preview edit and property edit are awaited in that order, all for the
        /// same clip object, with its BeginTime as the seek time.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            NotifyText();
            var clipContent = GetCurrentAddClipContent();
            int seekTime = clipContent.BeginTime;
            PreviewSeek(seekTime, true, LimitUpgradeAction.OperText);
            await SetSelection(clipContent);
            await UpdatePreviewEdit(seekTime, clipContent.ID);
            await UpdatePropertyEdit(clipContent);
        }

        private AddClipContent GetCurrentAddClipContent()
        {
            // After a cross-track execute the moved clip is the new one created by the add
            // command, so its BeginTime and ID are used; otherwise the source clip is current.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute && _addTextCommand != null) //新轨道执行
            {
                return _addTextCommand.Text;
            }
            return _clipContent;
        }

        private async Task UpdatePropertyEdit(AddClipContent clipContent)
        {
            var lstPropertyEdit = new List<PropertyEditEntity>() { new PropertyEditEntity(clipContent) };
            await UpdatePropertyEdit(lstPropertyEdit);
        }

        private void NotifyText()
        {
            // On execute the track comes first and the delete comes before the add; on undo the
            // order is reversed and the track comes last.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                if (_addTextCommand != null)
                {
                    _deleteTextCommand?.AfterExecuteCmd();
                    _addTextCommand.AfterExecuteCmd();
                }
                else
                {
                    _moveTextCommand?.AfterExecuteCmd();
                }
            }
            else
            {
                if (_addTextCommand != null)
                {
                    _addTextCommand.AfterExecuteCmd();
                    _deleteTextCommand?.AfterExecuteCmd();
                }
                else
                {
                    _moveTextCommand?.AfterExecuteCmd();
                }
                _addTrackCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // The destination track is created before the add-text command places the clip on it.
            if (_addTrackCommand != null)
            {
                var cmd = _addTrackCommand.Execute();
                stCmd.Combine(cmd);
            }
            if (_deleteTextCommand != null)
            {
                var deleteCmd = _deleteTextCommand.Execute();
                stCmd.Combine(deleteCmd);
            }
            if (_addTextCommand != null)
            {
                var addCmd = _addTextCommand.Execute();
                stCmd.Combine(addCmd);
            }
            if (_moveTextCommand != null)
            {
                var moveCmd = _moveTextCommand.Execute();
                stCmd.Combine(moveCmd);
            }
            // The placeholder is merged last in both directions.
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // Undo order is: delete undone, add undone, then the new track removed once the text
            // on it is gone.
            if (_deleteTextCommand != null)
            {
                var deleteCmd = _deleteTextCommand.UnExecute();
                stCmd.Combine(deleteCmd);
            }
            if (_addTextCommand != null)
            {
                var addCmd = _addTextCommand.UnExecute();
                stCmd.Combine(addCmd);
            }
            if (_addTrackCommand != null)
            {
                var cmd = _addTrackCommand.UnExecute();
                stCmd.Combine(cmd);
            }
            if (_moveTextCommand != null)
            {
                var moveCmd = _moveTextCommand.UnExecute();
                stCmd.Combine(moveCmd);
            }
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        private void InitCommand()
        {
            // InitTrackCommand only reads _desTrackId, so building the move commands first does
            // not change which track command exists.
            InitMoveCommand();
            InitTrackCommand();
        }

        private void InitMoveCommand()
        {
            // New length from the trims, e.g. Duration 100, trimRight 10 and trimLeft 30 give 100
            // + 10 - 30 = 80.
            var duration = _clipContent.Duration + _trimRight - _trimLeft;
            if (_srcTrack != _desTrackId) //移动到不同轨道
            {
                _deleteTextCommand = new BasicDeleteTextCommand(_clipContent, AfterExecCmd);
                _addTextCommand = new BasicAddTextCommand(_clipContent, _destTime, duration, _desTrackId, AfterExecCmd);
            }
            else
            {
                using (TrackLogic logic = new TrackLogic())
                {
                    // The insert index is computed from the untrimmed Duration, while the move
                    // command's end time uses the trimmed duration; both end times pass through
                    // TimeConverter.GetOut.
                    var selectIndex = logic.CalcSameTrackMoveIndex(_clipContent, _destTime, _destTime + TimeConverter.GetOut(_clipContent.Duration));
                    _moveTextCommand = new BasicMoveTextCommand(_clipContent, selectIndex,
                        _destTime, _destTime + TimeConverter.GetOut(duration), AfterExecCmd);
                }
            }
        }

        private void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                var videoTrackCount = logic.GetVideoTrackCount();
                var trackIndex = _desTrackId.GetTrackID();
                // Same rule as for adding: with 3 video tracks, an index of 3 or more needs a new
                // track.
                if (videoTrackCount - 1 < trackIndex)
                {
                    //需新建轨道，构建新建轨道命令
                    AddNewTrack();
                }
            }
        }

        private void AddNewTrack()
        {
            _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
        }

        private async Task SetSelection(AddClipContent clipContent)
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(clipContent));
            // Sends the new selection to the timeline through the callback as a
            // LoadTimelineSelectionEvent.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.LoadTimelineSelectionEvent,
                EventData = this.Selections
            });
        }
    }
}
