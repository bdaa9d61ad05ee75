/*
 * Moves an animation clip to a new index and time span, and moves it back on undo. The constructor
 * records the clip's current index, begin and end as the undo target, so the command must be
 * created before anything else changes the clip. Execute and UnExecute both go through Move with
 * the target or the recorded values. AfterExecuteCmd reports the clip's begin and end times for
 * the animation timeline item.
 */
using SelneTro.Communication;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using System;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    class BasicMoveAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;

        private int _srcIndex;
        private int _toIndex;
        private int _srcBeginTime;
        private int _srcEndTime;
        private int _toBeginTime;
        private int _toEndTime;

        public BasicMoveAnimationCommand(AddClipContent clipContent, int toIndex, int toBeginTime, int toEndTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;

            // Recorded once as the restore point. Example: a clip at index 1 spanning 100–200 that
            // is moved to index 2 at 300–400 is undone with Move(1, 100, 200).
            _srcIndex = _clipContent.Index;
            _toIndex = toIndex;
            _srcBeginTime = _clipContent.BeginTime;
            _toBeginTime = toBeginTime;
            _srcEndTime = _clipContent.EndTime;
            _toEndTime = toEndTime;
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Passes the same clip object in both directions, so the UI reads whatever times the
            // clip holds after the last Move.
            NotifyUiBeginEndTime(_clipContent, TimeLineItemType.Animation);
        }

        public override CommandModel Execute()
        {
            return Move(_toIndex, _toBeginTime, _toEndTime);
        }

        public override CommandModel UnExecute()
        {
            return Move(_srcIndex, _srcBeginTime, _srcEndTime);
        }

        private CommandModel Move(int index, int beginTime, int endTime)
        {
            using (var animationLogic = new AnimationLogic())
            {
                return animationLogic.Move(_clipContent, index, beginTime, endTime);
            }
        }
    }
}
