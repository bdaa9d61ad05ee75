/*
 * Undoable trim of a text clip by moving one edge. Execute passes the stored offsets to
 * TextLogic.TrimClip and UnExecute passes their negations, so undo relies on a trim being reversed
 * exactly by the opposite amount. The clip is registered as both selection and property edit once,
 * in the constructor. After each run, the UI is told the clip's new begin and end times.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    internal class BasicTrimTextCommand : BaseCommand
    {
        private AddClipContent _clipContent;

        /// <summary>
        /// Only one edge is applied per run: a non-zero left offset wins, and the right offset is
        /// then ignored.
        /// </summary>
        private int _leftChanged;
        private int _rightChanged;

        public BasicTrimTextCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            // These lists are filled once here and never cleared, so every Execute and UnExecute
            // reports the same clip.
            PropertyEdits.Add(new PropertyEditEntity(_clipContent));
            Selections.Add(new SelectedOperEntity(_clipContent));
        }


        public override void AfterExecuteCmd()
        {
            NotifyUiBeginEndTime(_clipContent,TimeLineItemType.Clip);
        }

        public override void AfterCPPCmd(string msg)
        {
            
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            CommandModel stTrim = Trim(_leftChanged, _rightChanged);
            // TrimClip may return null, in which case an empty CommandModel is returned instead.
            if (stTrim != null)
            {
                stCmd.Combine(stTrim);
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            // Negating both offsets keeps the same edge choice as Execute, because a non-zero
            // value stays non-zero.
            CommandModel stTrim = Trim(-_leftChanged, -_rightChanged);
            if (stTrim != null)
            {
                stCmd.Combine(stTrim);
            }
            return stCmd;
        }

        private CommandModel Trim(int leftChanged, int rightChanged)
        {
            int alignment;
            int changed;
            GetAlignmentAndChanged(leftChanged, rightChanged, out alignment, out changed);
            CommandModel stCmd;
            using (var textLogic = new TextLogic())
            {
                stCmd = textLogic.TrimClip(_clipContent, alignment, changed);
            }
            return stCmd;
        }
        /// <summary>
        /// Maps the two offsets to TextLogic's alignment code and amount: a left change gives
        /// alignment 0 and a right change gives 1. Example: left 0 and right 15 yield alignment 1
        /// with changed 15, and undo passes -15. If both are zero, the result is alignment 0 with
        /// changed 0.
        /// </summary>
        private void GetAlignmentAndChanged(int left,int right,out int alignment,out int changed)
        {
            alignment = 0;
            changed = 0;
            if (left != 0)
            {
                alignment = 0;
                changed = left;
                return;
            }
            if (right != 0)
            {
                alignment = 1;
                changed = right;
                return;
            }
        }
    }
 
}
