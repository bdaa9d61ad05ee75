/*
 * Pastes a copied track effect using only the first entry of the paste list. That entry supplies
 * the material, the target track, the start time and the duration. From these it builds the same
 * composite that the track-effect add uses: an optional new video track, the trim/delete and
 * transition-delete lists from Unitity.FindTrimDeleteByAddAttachMaterial, and a
 * BasicAddTrackEffectCommand. Execute runs the track, the trims, the effect and the transition
 * deletes, merging their CommandModels. UnExecute undoes the effect and the track before the trims
 * and the transition deletes. SeekFrame is fixed to the paste start at construction.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.Models.Ext;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    class EffectCopyPasteCommand : BaseCommand
    {
        MaterialModel _material;
        List<CopyPasteEffect> _pasteContents;
        int _beginTime;
        int _duration;
        string _trackId;
        BasicAddTrackEffectCommand _addTrackEffectCommand;
        AddMediaTrackCommand _addTrackCommand;
        List<BaseCommand> _trimDeleteCommands;
        List<BaseCommand> _deleteTransCommands;
        public EffectCopyPasteCommand(List<CopyPasteEffect> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Execute reports the new track before the effect on it; undo reports the effect's
            // removal before the track's.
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
        }

        public override CommandModel Execute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addTrackCommand?.Execute());
            _trimDeleteCommands?.ForEach(t=> stCmd.Combine(t.Execute()));
            stCmd.Combine(_addTrackEffectCommand?.Execute());
            _deleteTransCommands?.ForEach(t => stCmd.Combine(t.Execute()));
            // Only an execute selects the pasted effect; UnExecute leaves both lists empty.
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
            // First() throws InvalidOperationException on an empty list, so the caller must pass
            // at least one entry. Entries after the first are never read.
            var first = _pasteContents.First();
            _material = first.RawModel;
            _trackId = first.PasteTrackId;
            _beginTime = first.PasteBeginTime;
            _duration = first.Duration;
            // Fixed here and not updated from the inner command, so redo and undo seek to the
            // paste start.
            SeekFrame = _beginTime;
            // Must come after the track ID is set from the paste entry, because the check reads
            // _trackId.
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
                // Same rule as the index check: with 2 video tracks (indices 0 and 1), a paste
                // target of index 2 gives 1 < 2, so one new track is added before the effect.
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
