/*
 * Adds a motion effect to a track over a time span as one undoable step. The constructor builds
 * the basic add-motion command, an add-track command only when the target index lies beyond the
 * current video tracks, and trim and delete commands for content at the start time. Execute runs
 * track, trims, motion, then transition deletes, and takes its seek frame from the motion command.
 * UnExecute removes the motion before the track, then undoes the trims and transition deletes.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.Ext;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion
{
    public class AddTrackMotionCommand : BaseCommand
    {
        private readonly MaterialModel _material;
        private readonly int _beginTime;
        private readonly int _duration;
        private string _trackId;
        private AddMediaTrackCommand _addTrackCommand;
        private BasicAddTrackMotionCommand _addMotionCommand;
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;

        public AddTrackMotionCommand(MaterialModel material, string trackId, int beginTime, int duration,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _material = material;
            _trackId = trackId;
            _beginTime = beginTime;
            _duration = duration;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Notifications follow the direction of the change. On execute the track is reported
            // before the effect placed on it; on undo the effect's removal is reported before the
            // track's.
            if (CurrentCmdExecuteType is CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addMotionCommand?.AfterExecuteCmd();
            }
            else
            {
                _addMotionCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }

            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
            // This runs after both execute and undo, once all sub-command notifications have gone
            // out.
            SwitchPlayEditView(false);
        }

        public override CommandModel Execute()
        {
            ClearSelections();
            this.CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addTrackCommand?.Execute());
            _trimDeleteCommands?.ForEach(t=>stCmd.Combine(t.Execute()));
            // _addMotionCommand is always created in InitCommand, so it is called without a null
            // check, unlike the optional track command.
            stCmd.Combine(_addMotionCommand.Execute());
            _deleteTransCommands?.ForEach(t=>stCmd.Combine(t.Execute()));
            // The seek frame is read only after the motion command has executed, so it reflects
            // that command's own setting.
            SeekFrame = _addMotionCommand.SeekFrame;
            SetSelections();
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            // Undo clears the selection and leaves it empty. Only Execute refills it with the new
            // effect.
            ClearSelections();
            this.CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addMotionCommand.UnExecute());
            stCmd.Combine(_addTrackCommand?.UnExecute());
            _trimDeleteCommands?.ForEach(t=>stCmd.Combine(t.UnExecute()));
            _deleteTransCommands?.ForEach(t=>stCmd.Combine(t.UnExecute()));
            return stCmd;
        }
        
        private void InitCommand()
        {
            _addMotionCommand = new BasicAddTrackMotionCommand(_material, _trackId, _beginTime, _duration,
                AfterExecCmd);

            InitTrackCommand();
            InitTrimDeleteCommand();
        }

        private void InitTrackCommand()
        {
            var videoTrackCount = 0;
            using (var trackLogic = new TrackLogic())
            {
                videoTrackCount = trackLogic.GetVideoTrackCount();
            }

            var addTrackId = _trackId.GetTrackID();
            // With 3 video tracks, any target index above 2 gives a true result here and creates a
            // new track command.
            if (videoTrackCount - 1 < addTrackId)
            {
                _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
            }
        }

        private void InitTrimDeleteCommand()
        {
            // Unlike the clip paste, the returned attach info is ignored here. Only the two
            // command lists are kept.
            Unitity.FindTrimDeleteByAddAttachMaterial(_beginTime, _trackId, AfterExecCmd, out _trimDeleteCommands,
                out _deleteTransCommands);
        }

        private void ClearSelections()
        {
            //新剪辑会自动选中
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // This reads FilterContent after the motion command has executed, when it holds the
            // added effect.
            this.Selections.Add(new SelectedOperEntity(_addMotionCommand.FilterContent));
            this.PropertyEdits.Add(new PropertyEditEntity(_addMotionCommand.FilterContent));
        }
    }
}
