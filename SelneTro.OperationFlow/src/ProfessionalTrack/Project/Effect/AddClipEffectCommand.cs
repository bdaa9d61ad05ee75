/*
 * Lets one effect be added to a clip and undone, by wrapping a single BasicAddClipEffectCommand
 * that is built once in the constructor. Execute and UnExecute both clear the selection and
 * property-edit lists and refill them from the same AddClipContent. They then pass the call to the
 * inner command. AfterExecuteCmd likewise only forwards to that inner command.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class AddClipEffectCommand : BaseCommand
    {
        readonly AddClipContent _clipContent;
        readonly MaterialModel _material;
        BasicAddClipEffectCommand _addClipEffectCommand;

        public AddClipEffectCommand(AddClipContent clipContent, MaterialModel material, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _material = material;
            InitCommand();
        }

        void InitCommand()
        {
            // The seek position is the clip's start and is set once at construction, so redo and
            // undo both seek to the same frame.
            SeekFrame = _clipContent.BeginTime;
            _addClipEffectCommand = new BasicAddClipEffectCommand(_clipContent, _material, AfterExecCmd);
        }

        public override void AfterExecuteCmd()
        {
            _addClipEffectCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            // Clearing before adding keeps exactly one entry in each list, however many do/undo
            // cycles run.
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            SetSelections();
            return _addClipEffectCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            SetSelections();
            return _addClipEffectCommand.UnExecute();
        }

        void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        void SetSelections()
        {
            Selections.Add(new SelectedOperEntity(_clipContent));
            PropertyEdits.Add(new PropertyEditEntity(_clipContent));
        }
    }
}
