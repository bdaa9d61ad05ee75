/*
 * Undoable command that trims one edge of a text clip through TextLogic.TrimClip. Execute applies
 * the left and right changes and UnExecute applies their negations. GetAlignmentAndChanged reduces
 * the pair to a single edge: the left change is used when it is nonzero, and the right change only
 * when the left is zero.
 */
using System;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Text
{
    class TrimTextCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        /// <summary>
        /// Signed change for each edge. Each call applies at most one of them.
        /// </summary>
        private int _leftChanged, _rightChanged;

        public TrimTextCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd = null)
        {
            this._clipContent = clipContent;
            this._leftChanged = leftChanged;
            this._rightChanged = rightChanged;
            this._afterExecCmd = afterExecCmd;
        }
        
        public override void AfterExecuteCmd()
        {
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel stCmd = new CommandModel();
            var cmd = Trim(_leftChanged, _rightChanged);
            // A null result is skipped, which leaves an empty CommandModel.
            if(cmd!=null)
                stCmd.Combine(cmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel stCmd = new CommandModel();
            // Negating both values reverses the trim. Example: a left change of 10 becomes -10 on
            // undo.
            var cmd = Trim(-_leftChanged, -_rightChanged);
            if (cmd != null)
                stCmd.Combine(cmd);

            return stCmd;
        }

        private CommandModel Trim(int leftChanged, int rightChanged)
        {
            CommandModel stCmd;
            GetAlignmentAndChanged(leftChanged,rightChanged,out int alignment,out int changed);
            using (TextLogic logic = new TextLogic())
            {
                stCmd =  logic.TrimClip(_clipContent,alignment, changed);
            }

            return stCmd;
        }

        /// <summary>
        /// Alignment 0 is the left edge and 1 is the right. Examples: (5, 8) gives (0, 5), (0, -4)
        /// gives (1, -4), and (0, 0) gives (0, 0).
        /// </summary>
        private void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed)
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
            }
        }
    }
}
