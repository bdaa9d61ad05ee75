/*
 * Moves one track effect to a destination time and track, applying left and right trim amounts to
 * its length. A move to another track is done as a delete plus an add of the effect's raw model; a
 * move on the same track updates its begin and end times in place. A video track is added first
 * when the destination index lies past the existing ones. Execute and UnExecute run the children
 * and then append a placeholder. AfterExecuteCmd refreshes the project, notifies the children,
 * seeks the preview to the effect's begin time, selects the effect and updates the preview and
 * property panels.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models.Ext;
using SelneTro.Infrastructure.Helpers;
using SelneTro.ProjectService.Helper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;
using SelneTro.Models.Model;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    internal class TrackEffectMoveCommand : BaseCommand
    {
        private AddFilterContent _clipContent;
        /// <summary>
        /// Destination begin time, used unchanged as the moved effect's start.
        /// </summary>
        private readonly int _destTime;
        private readonly string _desTrackId;
        private BasicTrackEffectDeleteCommand _deleteEffectCommand;
        private BasicAddTrackEffectCommand _addEffectCommand;
        private UpdateBeginEndTimeCommand _beginEndTimeCommand;
        private AddMediaTrackCommand _addTrackCommand;
        /// <summary>
        /// Track id the effect held at construction; it is compared with _desTrackId to choose
        /// between delete plus add and an in-place time update.
        /// </summary>
        private readonly string _srcTrack;
        private int _seekTime;
        private readonly int _trimLeft;
        private readonly int _trimRight;

        public TrackEffectMoveCommand(AddFilterContent clipContent, int destTime, string desTrackId,
            int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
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
        /// async void; the effect to focus is picked after the children have run, through
        /// GetCurrentClipContent.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            var clipContent = GetCurrentClipContent();
            _seekTime = clipContent.BeginTime;
            NotifyText();
            PreviewSeek(_seekTime, true, LimitUpgradeAction.OP_Move);
            await SetSelection(clipContent);
            await UpdatePreviewEdit(_seekTime, clipContent.ID, false);
            await UpdatePropertyEdit(clipContent);
        }

        private void NotifyText()
        {
            // On execute the new track is reported first, then the removal from the old track
            // before the add. On undo the order flips and the track comes last.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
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
            CommandModel cmd = new CommandModel();
            cmd.Combine(_addTrackCommand?.Execute());
            cmd.Combine(_deleteEffectCommand?.Execute());
            cmd.Combine(_addEffectCommand?.Execute());
            cmd.Combine(_beginEndTimeCommand?.Execute());
            // A placeholder is appended after the children in both directions.
            cmd.Combine(AppendPlaceholder());
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel cmd = new CommandModel();
            // Only one of the two move paths is non-null: either the delete and add pair is
            // undone, or the in-place time change is reverted, with the added track dropped in
            // between.
            cmd.Combine(_deleteEffectCommand?.UnExecute());
            cmd.Combine(_addEffectCommand?.UnExecute());
            cmd.Combine(_addTrackCommand?.UnExecute());
            cmd.Combine(_beginEndTimeCommand?.UnExecute());
            cmd.Combine(AppendPlaceholder());
            return cmd;
        }

        private void InitCommand()
        {
            InitMoveCommand();
            InitTrackCommand();
        }

        private void InitMoveCommand()
        {
            // The new length is the old duration grown by the right trim and shrunk by the left:
            // 100 + 10 - 20 gives 90.
            int duration = _clipContent.Duration + _trimRight - _trimLeft;
            if (_srcTrack != _desTrackId)
            {
                _deleteEffectCommand = new BasicTrackEffectDeleteCommand(_clipContent, AfterExecCmd);
                _addEffectCommand = new BasicAddTrackEffectCommand(_clipContent.RawModel, _desTrackId, _destTime, duration, AfterExecCmd);
            }
            else
            {
                // The end time is the destination plus the converted length, so the effect keeps
                // its trimmed duration at the new place.
                _beginEndTimeCommand = new UpdateBeginEndTimeCommand(_clipContent, _destTime, _destTime + 
                                                                                               TimeConverter.GetOut(duration),AfterExecCmd);
            }
        }

        private void InitTrackCommand()
        {
            using (var trackLogic = new TrackLogic())
            {
                int trackCount = trackLogic.GetVideoTrackCount();
                // The destination index is compared with the video track count; if it lies beyond
                // the last track, one media track is added.
                int trackId = _desTrackId.GetTrackID();
                if ((trackCount - 1) < trackId)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
                }
            }
        }

        private async Task UpdatePropertyEdit(AddFilterContent clipContent)
        {
            List<PropertyEditEntity> entityList = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(clipContent)
            };
            await UpdatePropertyEdit(entityList, true);
        }

        private AddFilterContent GetCurrentClipContent()
        {
            // After a cross-track execute, the live effect is the new one made by the add command.
            // After undo, or for a same-track move, it is the original content.
            if (_addEffectCommand != null && CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                return _addEffectCommand.FilterContent;
            }
            return _clipContent;
        }

        private async Task SetSelection(AddFilterContent filterContent)
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(filterContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.TrackChanged,
                EventData = Selections
            });
        }
    }
}
