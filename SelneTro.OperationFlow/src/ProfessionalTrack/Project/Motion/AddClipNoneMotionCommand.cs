/*
 * Removes the clip's Motion-type effects as one undoable step by delegating to a
 * DeleteClipMotionCommand built once in the constructor. Execute and UnExecute both empty the
 * selection and property-edit lists, run the inner command in the matching direction, then point
 * both lists back at the clip.
 */
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion
{
    public class AddClipNoneMotionCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;
        private readonly DeleteClipMotionCommand _deleteClipMotionCommand;
        public AddClipNoneMotionCommand(AddClipContent clipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            // The set of Motion effects is taken from the clip at construction time. Later undo
            // and redo runs hand the inner command this same fixed list. An empty list still
            // produces a command.
            var filters = clipContent.EffectIds.Where(s => s.RawModel._Type == MaterialType.Motion).ToList();
            _deleteClipMotionCommand = new DeleteClipMotionCommand(clipContent, filters, afterExecCmd);
            // Seeking targets the clip's begin time as it was when the command was created.
            SeekFrame = _clipContent.BeginTime;
        }
        
        public override void AfterExecuteCmd()
        {
            _deleteClipMotionCommand.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            // Clearing before each run keeps the selection and property-edit lists from growing
            // across repeated undo and redo cycles.
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cmdScript = _deleteClipMotionCommand.Execute();
            SetSelections();
            return cmdScript;
        }
        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cmdScript = _deleteClipMotionCommand.UnExecute();
            SetSelections();
            return cmdScript;
        }
        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            Selections.Add(new SelectedOperEntity(_clipContent));
            PropertyEdits.Add( new PropertyEditEntity(_clipContent));
        }
    }
}
