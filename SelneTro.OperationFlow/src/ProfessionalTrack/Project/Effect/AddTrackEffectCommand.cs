/*
 * Adds an effect to a track at a given start time and duration as a composite of child commands,
 * all built in the constructor. The children are: an optional new video track, the trim/delete and
 * transition-delete command lists that Unitity.FindTrimDeleteByAddAttachMaterial returns for the
 * start time and track, and a BasicAddTrackEffectCommand. Execute runs the track, the trims, the
 * effect and then the transition deletes, and merges every returned CommandModel into one.
 * UnExecute undoes the effect and the track first, then the trims and the transition deletes.
 * AfterExecuteCmd reads CurrentCmdExecuteType, so it has to follow an Execute or UnExecute call.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelneTro.Models.Ext;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class AddTrackEffectCommand : BaseCommand
    {
        MaterialModel _material;
        int _beginTime;
        int _duration;
        string _trackId;
        BasicAddTrackEffectCommand _addTrackEffectCommand;
        AddMediaTrackCommand _addTrackCommand;
        List<BaseCommand> _trimDeleteCommands;
        List<BaseCommand> _deleteTransCommands;

        public AddTrackEffectCommand(MaterialModel material, string trackId, int beginTime, int duration, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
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
            // On execute the new track is reported before the effect placed on it; on undo the
            // order is reversed, so the effect is reported as removed before its track.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addTrackEffectCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTrackEffectCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
            // Called last, after every child has sent its notification.
            SwitchPlayEditView(false);
        }


        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addTrackCommand?.Execute());
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.Execute()));
            stCmd.Combine(_addTrackEffectCommand?.Execute());
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.Execute()));
            // Read after the inner command's Execute, so a seek frame it sets there is the one
            // this command exposes.
            if (_addTrackEffectCommand != null)
            {
                SeekFrame = _addTrackEffectCommand.SeekFrame;
            }
            // Selections are filled only on execute; after UnExecute both lists stay empty because
            // they were cleared at the start.
            SetSelections();
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addTrackEffectCommand?.UnExecute());
            stCmd.Combine(_addTrackCommand?.UnExecute());
            _trimDeleteCommands?.ForEach(t => stCmd.Combine(t.UnExecute()));
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.UnExecute()));
            return stCmd;
        }

        void InitCommand()
        {
            // The track check runs at construction, so the video track count is the one at
            // creation time, not at Execute.
            InitTrackCommand();
            _addTrackEffectCommand = new BasicAddTrackEffectCommand(_material, _trackId, _beginTime, _duration, AfterExecCmd);
            InitTrimDeleteCommand();
        }

        void InitTrimDeleteCommand()
        {
            Unitity.FindTrimDeleteByAddAttachMaterial(_beginTime, _trackId, AfterExecCmd, out _trimDeleteCommands, out _deleteTransCommands);
        }

        void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                int iVideotrackCount = logic.GetVideoTrackCount();
                var trackid = _trackId.GetTrackID();
                // GetTrackID yields an index that is compared with the last existing index. With 3
                // video tracks (indices 0 to 2), index 3 gives 2 < 3 and a track command is
                // created, while index 2 does not. At most one AddMediaTrackCommand is created,
                // whatever the gap.
                if (iVideotrackCount-1 < trackid)
                {
                    _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd,false);
                }
            }
        }

        void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        void SetSelections() 
        {
            Selections.Add(new SelectedOperEntity(_addTrackEffectCommand.FilterContent));
            PropertyEdits.Add(new Models.OperationFlow.PropertyEditEntity(_addTrackEffectCommand.FilterContent));
        }
    }
}
