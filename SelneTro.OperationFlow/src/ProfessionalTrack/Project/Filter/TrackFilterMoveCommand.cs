/*
 * Moves a track filter to a new time and possibly to another track, with its length adjusted by
 * the given left and right trims. At construction, InitMoveCommand picks one of two paths. Across
 * tracks, the filter is deleted and a new one is added on the destination from its raw model. On
 * the same track, only its begin and end times are updated. A new video track is prepared when the
 * destination index lies past the existing tracks. After each run, AfterExecuteCmd refreshes the
 * project, sends child notifications in an order set by the direction, seeks the preview and
 * pushes selection, preview-edit and property-edit updates.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    class TrackFilterMoveCommand : BaseCommand
    {
        AddFilterContent _clipContent;
        int _destTime;
        string _desTrackId;
        BasicTrackFilterDeleteCommand _deleteEffectCommand;
        BasicAddTrackFilterCommand _addEffectCommand;
        UpdateBeginEndTimeCommand _beginEndTimeCommand;
        AddMediaTrackCommand _addTrackCommand;
        /// <summary>
        /// Captured before any child runs, so the same-track test compares against the filter's
        /// original track.
        /// </summary>
        string _srcTrack;
        int _seekTime;
        int _trimLeft, _trimRight;

        public TrackFilterMoveCommand(AddFilterContent clipContent, int destTime, string desTrackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _destTime = destTime;
            _desTrackId = desTrackId;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _srcTrack = _clipContent.TrackID;
            InitCommand();
        }

        /// <summary>
        /// Being async void, its steps after the first await run later, and any exception from them
        /// cannot be caught by whoever calls this method. The content read here is the newly added
        /// filter after a cross-track execute, otherwise the original one.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            var clipContent = GetCurrentClipContent();
            _seekTime = clipContent.BeginTime;
            NotifyText();
            PreviewSeek(_seekTime, true, LimitUpgradeAction.Move);
            await SetSelection(clipContent);
            await UpdatePreviewEdit(_seekTime, clipContent.ID);
            await UpdatePropertyEdit(clipContent);
        }

        void NotifyText()
        {
            // On execute the track comes first, then the delete before the add. On undo the add's
            // removal is reported before the original's restoration, and the track last.
            if (CurrentCmdExecuteType==CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                if (_addEffectCommand != null)
                {
                    _deleteEffectCommand?.AfterExecuteCmd();
                    _addEffectCommand.AfterExecuteCmd();
                }
                else
                {
                    _beginEndTimeCommand?.AfterExecuteCmd();
                }
            }
            else
            {
                if (_addEffectCommand != null)
                {
                   _addEffectCommand.AfterExecuteCmd();
                   _deleteEffectCommand?.AfterExecuteCmd();
                }
                else
                {
                    _beginEndTimeCommand?.AfterExecuteCmd();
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
            if(_addTrackCommand!=null)
            {
                var PushTrackCmd = _addTrackCommand.Execute();
                stCmd.Combine(PushTrackCmd);
            }
            if (_deleteEffectCommand != null)
            {
                var EraseEffectCmd = _deleteEffectCommand.Execute();
                stCmd.Combine(EraseEffectCmd);
            }
            if (_addEffectCommand != null)
            {
                var AddEffectCmd = _addEffectCommand.Execute();
                stCmd.Combine(AddEffectCmd);
            }
            if (_beginEndTimeCommand != null)
            {
                var CmdForEditClip = _beginEndTimeCommand.Execute();
                stCmd.Combine(CmdForEditClip);
            }
            // Appended after all children, in both directions.
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // Undo restores the original filter before removing the added copy, and removes the
            // added track only after both.
            if (_deleteEffectCommand != null)
            {
                var EraseEffectCmd = _deleteEffectCommand.UnExecute();
                stCmd.Combine(EraseEffectCmd);
            }
            if (_addEffectCommand != null)
            {
                var AddEffectCmd = _addEffectCommand.UnExecute();
                stCmd.Combine(AddEffectCmd);
            }
            if (_addTrackCommand != null)
            {
                var ErasrTrackCmd = _addTrackCommand.UnExecute();
                stCmd.Combine(ErasrTrackCmd);
            }
            if (_beginEndTimeCommand != null)
            {
                var CmdForEditClip = _beginEndTimeCommand.UnExecute();
                stCmd.Combine(CmdForEditClip);
            }
            stCmd.Combine(AppendPlaceholder());
            return stCmd;
        }

        void InitCommand()
        {
            InitMoveCommand();
            InitTrackCommand();
        }

        void InitMoveCommand()
        {
            // Example: Duration 100, trimRight 20, trimLeft 10 gives a length of 110. The add path
            // uses it as a duration, and the same-track path passes it through
            // TimeConverter.GetOut to get the end time.
            var length = _clipContent.Duration + _trimRight - _trimLeft;
            // Only one path is built: either the delete/add pair or the begin/end update, never
            // both. Execute and NotifyText depend on that.
            if (_srcTrack != _desTrackId)
            {
                _deleteEffectCommand = new BasicTrackFilterDeleteCommand(_clipContent, AfterExecCmd);
                _addEffectCommand = new BasicAddTrackFilterCommand(_clipContent.RawModel, _desTrackId, _destTime, length, AfterExecCmd);
            }
            else
            {
                _beginEndTimeCommand = new UpdateBeginEndTimeCommand(_clipContent, _destTime, _destTime + TimeConverter.GetOut(length), AfterExecCmd);
            }
        }

        void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                int iVideotrackCount = logic.GetVideoTrackCount();
                var trackid = _desTrackId.GetTrackID();
                // Same index rule: with 4 video tracks, a destination index of 4 gives 3 < 4, so a
                // track is added; index 3 does not.
                if (iVideotrackCount-1 < trackid)
                {
                    AddNewTrack();
                }
            }
        }

        void AddNewTrack()
        {
            _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd,false);
        }

        private async Task UpdatePropertyEdit(AddFilterContent clipContent) 
        {
            var propertyEditEntities = new List<PropertyEditEntity>() { new PropertyEditEntity(clipContent) };
            await UpdatePropertyEdit(propertyEditEntities);
        }

        private AddFilterContent GetCurrentClipContent()
        {
            // After an undo, or for a same-track move, the original content object is the one to
            // select and seek to.
            if (_addEffectCommand != null && CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                return _addEffectCommand.FilterContent;
            }
            return _clipContent;
        }

        private async Task SetSelection(AddFilterContent clipContent) 
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(clipContent));
            // Selections itself is sent as the event data, so the receiver gets the list this
            // command keeps reusing.
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.SelectedItemChanged,
                EventData = Selections
            });
        }
    }
}
