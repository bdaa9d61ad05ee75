/*
 * Adds a text clip from a material at a start time on a track as one undoable step, built from
 * sub-commands chosen at construction: an optional new-track command, the basic add-text command,
 * and trim and transition delete commands found for the covered range. Execute runs them in the
 * order track, trims, text, transitions and merges their command models into one. UnExecute undoes
 * the text first, then the track, trims and transitions. AfterExecuteCmd replays the sub-commands'
 * notifications and swaps the track and text order by direction. Selections and property edits
 * point at the added text only after Execute.
 */
using SelneTro.Communication;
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

    public class TextAddCommand : BaseCommand
    {
        private BasicAddTextCommand _addTextCommand;
        private AddMediaTrackCommand _addTrackCommand;
        /// <summary>
        /// Both delete lists are filled by Unitity through out parameters and either may be null,
        /// which is why every use goes through ?.
        /// </summary>
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;
        private int _startTime;
        private MaterialModel _stMaterial;
        private int _duration;
        private string _trackId;

        public TextAddCommand(MaterialModel stMaterial, int startTime, int duration, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _stMaterial = stMaterial;
            _startTime = startTime;
            _duration = duration;
            _trackId = trackId;
            InitCommand();
        }


        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // On execute the track exists before the text, so its notification goes first; on undo
            // the text is removed before the track, so the order is reversed.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addTextCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTextCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            _trimDeleteCommands?.ForEach(t => { t.AfterExecuteCmd(); });
            _deleteTransCommands?.ForEach(t => { t.AfterExecuteCmd(); });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            // _addTrackCommand is null when the target track already exists, in which case ?.
            // hands null to Combine.
            stCmd.Combine(_addTrackCommand?.Execute());
            _trimDeleteCommands?.ForEach(t =>
            {
                stCmd.Combine(t.Execute());
            });
            if (_addTextCommand != null)
            {
                stCmd.Combine(_addTextCommand.Execute());
                // The add-text command's SeekFrame is copied after it runs, so the outer command
                // reports the same frame.
                SeekFrame = _addTextCommand.SeekFrame;
            }
            _deleteTransCommands?.ForEach(t =>
            {
                stCmd.Combine(t.Execute());
            });
            SetSelections();
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            // No SetSelections call follows in this direction, so after undo Selections and
            // PropertyEdits stay cleared.
            CommandModel stCmd = new CommandModel();
            if (_addTextCommand != null)
            {
                stCmd.Combine(_addTextCommand.UnExecute());
                SeekFrame = _addTextCommand.SeekFrame;
            }
            stCmd.Combine(_addTrackCommand?.UnExecute());
            _trimDeleteCommands?.ForEach(t => { stCmd.Combine(t.UnExecute()); });
            _deleteTransCommands?.ForEach(t => { stCmd.Combine(t.UnExecute()); });
            return stCmd;
        }

        private void InitCommand()
        {
            // The track command is decided first, then the text add gets the same trackId, and
            // then the trim and transition deletes are looked up for that start time and track.
            InitTrackCommand();
            _addTextCommand = new BasicAddTextCommand(_stMaterial, _startTime, _duration,
                _trackId, AfterExecCmd);
            InitTrimDeleteCommand();
        }

        private void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                var videoTrackCount = logic.GetVideoTrackCount();
                var trackIndex = _trackId.GetTrackID();
                // Example: with 3 video tracks, videoTrackCount - 1 is 2, so a track index of 3
                // needs a new track while an index of 2 does not.
                if (videoTrackCount - 1 < trackIndex)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd, false);
                }
            }
        }

        private void InitTrimDeleteCommand()
        {
            Unitity.FindTrimDeleteByAddAttachMaterial(
                _startTime,
                _trackId,
                AfterExecCmd,
                out _trimDeleteCommands,
                out _deleteTransCommands);
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // Reads _addTextCommand.Text, so this only gives the added clip after the add-text
            // command has executed.
            Selections.Add(new SelectedOperEntity(_addTextCommand.Text));
            PropertyEdits.Add(new PropertyEditEntity(_addTextCommand.Text));
        }
    }
}
