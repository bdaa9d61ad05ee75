/*
 * Undoable trim of an animation clip at one edge. Execute passes the stored left and right changes
 * to AnimationLogic.TrimClip, and UnExecute passes them negated, so undoing a trim applies the
 * opposite change at the same edge. The after-execution hooks do nothing.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Animation;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Animation
{
    /// <summary>
    /// 修剪动画
    /// </summary>
    class TrimAnimationCommand : BaseCommand
    {
        AddClipContent _clipContent = null;

        Action<ProjectOperEntity> _afterExecCmd;

        string _executeType;

        int _leftChanged;

        int _rightChanged;

        public TrimAnimationCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;

            _leftChanged = leftChanged;
            _rightChanged = rightChanged;

            _afterExecCmd = afterExecCmd;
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
            CommandModel result = new CommandModel();

            CommandModel trimCmd = Trim(_leftChanged, _rightChanged);
            // A null from TrimClip leaves the result empty.
            if (trimCmd != null)
            {
                result.Combine(trimCmd);
            }

            return result;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel result = new CommandModel();

            CommandModel trimCmd = Trim(-_leftChanged, -_rightChanged);
            if (trimCmd != null)
            {
                result.Combine(trimCmd);
            }

            return result;
        }

        CommandModel Trim(int leftChanged, int rightChanged)
        {
            GetAlignmentAndChanged(leftChanged, rightChanged, out int alignment, out int changed);

            CommandModel cmd=null;
            using (AnimationLogic tracktOper = new AnimationLogic())
            {
                cmd = tracktOper.TrimClip(_clipContent, alignment, changed);
            }
            return cmd;
        }

        /// <summary>
        /// Turns the two edge changes into one edge and one amount: alignment 0 for the left edge,
        /// 1 for the right. Left wins when both are non-zero, and both zero gives alignment 0 with
        /// no change. A split passes (0, -300), giving alignment 1 and -300; its undo gives
        /// alignment 1 and 300.
        /// </summary>
        void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed)
        {
            alignment = 0;
            changed = 0;

            if (left != 0)
            {
                alignment = 0;
                changed = left;
            }
            else if (right != 0)
            {
                alignment = 1;
                changed = right;
            }
        }
    }

}
