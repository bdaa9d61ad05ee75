/*
 * Splits an animation clip in two at a given time by combining two sub-commands: one trims the end
 * off the original clip, and one adds a new clip covering the part that was cut off. The sizes are
 * computed once in the constructor, and if either piece would be shorter than the minimum length,
 * no sub-commands are built. Execute runs trim then add, UnExecute undoes add then trim, and
 * AfterExecuteCmd notifies the sub-commands in that same order. BasicTrimAnimationCommand turns a
 * left or right length change into an alignment and amount for AnimationLogic.TrimClip, and undoes
 * by applying the negated changes.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    public class SplitAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _splitTime;
        private BasicAddAnimationCommand _addAnimationCommand;
        private BasicTrimAnimationCommand _trimAnimationCommand;
        private AddClipContent _animation;

        public SplitAnimationCommand(AddClipContent clipContent, int splitTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd = null)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _splitTime = splitTime;
            // InitCommand reads _clipContent, so the field must be set before this call.
            InitCommand();
            _animation = _clipContent;
        }
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Notifications follow the order in which the sub-commands just ran.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _trimAnimationCommand?.AfterExecuteCmd();
                _addAnimationCommand?.AfterExecuteCmd();
            }
            else
            {
                _addAnimationCommand?.AfterExecuteCmd();
                _trimAnimationCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            // Selections and property edits are cleared first, so repeated redo does not pile up
            // entries.
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cmd = new CommandModel();
            // When InitCommand returned early, both sub-commands are null and each call here
            // passes null to Combine.
            cmd.Combine(_trimAnimationCommand?.Execute());
            cmd.Combine(_addAnimationCommand?.Execute());
            if (_addAnimationCommand != null)
            {
                Selections.AddRange(_addAnimationCommand.Selections);
                PropertyEdits.AddRange(_addAnimationCommand.PropertyEdits);
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cmd = new CommandModel();
            cmd.Combine(_addAnimationCommand?.UnExecute());
            cmd.Combine(_trimAnimationCommand?.UnExecute());
            return cmd;
        }

        private void InitCommand()
        {
            AddClipContent animation = _clipContent;
            // BlankLength is used as the clip's start and Out as its length, converted to frames
            // by GetFPSLength; both strings must parse as integers or int.Parse throws.
            int stLength = int.Parse(animation.BlankLength);
            int originLen = TimeConverter.GetFPSLength(int.Parse(animation.Out));
            int leftLen = _splitTime - stLength;
            int rightLen = originLen - leftLen;
            // Example: start 100, length 300 and split time 220 give leftLen 120 and rightLen 180;
            // a split time outside the clip makes one side negative, which also fails this check.
            if (leftLen < TimeConverter.GetMinFPS() || rightLen < TimeConverter.GetMinFPS())
            {
                return;
            }

            int playStart = stLength + leftLen;
            // Continuing the example, the original clip is trimmed at its right end by 180, which
            // keeps 120, and a new clip of length 180 is added at 220 on the same track.
            _trimAnimationCommand = new BasicTrimAnimationCommand(animation, 0, -rightLen, AfterExecCmd);
            _addAnimationCommand = new BasicAddAnimationCommand(animation, playStart, rightLen, animation.TrackID, AfterExecCmd);
        }

        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }

    /// <summary>
    /// Trims one edge of a clip by a signed amount, and undoes this by applying the opposite
    /// amount.
    /// </summary>
    class BasicTrimAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private string _executeType;
        private int _leftChanged;
        private int _rightChanged;

        public BasicTrimAnimationCommand(AddClipContent clipContent, int leftChanged, int rightChanged,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd = null) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
        }
        public override void AfterExecuteCmd()
        {
            // Only pushes the clip's new begin and end times to the timeline UI.
            NotifyUiBeginEndTime(_clipContent, TimeLineItemType.Animation);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmd = new CommandModel();
            // A null result from Trim is not merged.
            var cmdVideo = Trim(_leftChanged, _rightChanged);
            if (cmdVideo != null)
            {
                cmd.Combine(cmdVideo);
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmd = new CommandModel();
            // Negating both changes reverses the trim, e.g. -180 on the right becomes +180.
            var cmdVideo = Trim(-_leftChanged, -_rightChanged);
            if (cmdVideo != null)
            {
                cmd.Combine(cmdVideo);
            }
            return cmd;
        }

        private CommandModel Trim(int leftChanged, int rightChanged)
        {
            CommandModel stCmd;
            GetAlignmentAndChanged(leftChanged, rightChanged, out int alignment, out int changed);
            using (var logic = new ProjectService.ProfessionalTrack.Logic.Animation.AnimationLogic())
            {
                // AnimationLogic is disposed right after TrimClip returns its command.
                stCmd = logic.TrimClip(_clipContent, alignment, changed);
            }
            return stCmd;
        }

        /// <summary>
        /// A non-zero left change wins and uses left alignment; otherwise a non-zero right change
        /// uses right alignment; if both are zero, the result is left alignment with a change of 0.
        /// </summary>
        private void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed)
        {
            alignment = (int)TrackAlignment.Left;
            changed = 0;
            if (left != 0)
            {
                alignment = (int)TrackAlignment.Left;
                changed = left;
                return;
            }

            if (right != 0)
            {
                alignment = (int)TrackAlignment.Right;
                changed = right;
                return;
            }
        }
    }
}
