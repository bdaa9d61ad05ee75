/*
 * Moves a timeline element to new begin and end times as an undoable command. The constructor
 * saves the element's current begin and end times and maps its raw type to a TimeLineItemType.
 * Execute and UnExecute both call Change, one with the requested times and one with the saved
 * times. Change then sends the times to the logic class that matches the element type. After
 * execution, the UI is told the element's new time range.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using SelneTro.Models.Ext;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Filter;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Common
{
    internal class UpdateBeginEndTimeCommand : BaseCommand
    {
        /// <summary>
        /// The element being retimed; Change casts it to the content subtype that the chosen logic
        /// class expects.
        /// </summary>
        private readonly ContentBase _clipContent;

        private readonly int _changeBegin, _changeEnd;

        /// <summary>
        /// The times the element had when the command was built, which UnExecute restores.
        /// </summary>
        private readonly int _begin, _end;
        /// <summary>
        /// Resolved once here, so the same logic class is used for Execute and UnExecute.
        /// </summary>
        private readonly TimeLineItemType _elementType;
        public UpdateBeginEndTimeCommand(ContentBase clipContent, int changeBegin, int changeEnd, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _changeBegin = changeBegin;
            _changeEnd = changeEnd;
            // Read before any change is made, so undoing always goes back to the span from
            // construction time. For example, if a clip spans 100 to 300 and is changed to 150 to
            // 300, Execute passes 150 and 300 and UnExecute passes 100 and 300.
            _begin = _clipContent.BeginTime;
            _end = _clipContent.EndTime;
            _elementType = clipContent.RawModel._Type.ToTimeLineItemType();
        }

        public override void AfterExecuteCmd()
        {
            // Sends the element's current begin and end times and its type to the UI.
            NotifyUiBeginEndTime(_clipContent, _elementType);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            return Change(_changeBegin, _changeEnd);
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            return Change(_begin, _end);
        }
        /// <summary>
        /// Exactly one branch runs for each element type; a type not listed here adds nothing, and
        /// the returned model stays empty.
        /// </summary>
        private CommandModel Change(int beginTime, int endTime)
        {
            var model = new CommandModel();
            //修改区间
            if (_elementType == TimeLineItemType.Animation)
            {
                // Animations and text are changed through AlterClip.
                using (var animationLogic = new AnimationLogic())
                {
                    model.Combine(animationLogic.AlterClip(_clipContent as AddClipContent, beginTime, endTime));
                }
            }
            else if (_elementType == TimeLineItemType.Text)
            {

                using (var textLogic = new TextLogic())
                {
                    model.Combine(textLogic.AlterClip(_clipContent as AddClipContent, beginTime, endTime));
                }
            }
            else if (_elementType == TimeLineItemType.Filter)
            {
                using (var filterLogic = new FilterLogic())
                {
                    // Filters, effects and motions are all handled as AddFilterContent, each by
                    // its own logic class.
                    model.Combine(filterLogic.AlterTrackFilter(_clipContent as AddFilterContent, beginTime, endTime));
                }

            }
            else if (_elementType == TimeLineItemType.Effect)
            {
                using (var effectLogic = new EffectLogic())
                {
                    model.Combine(effectLogic.AlterTrackEffect(_clipContent as AddFilterContent, beginTime, endTime));
                }

            }
            else if (_elementType == TimeLineItemType.Motion)
            {
                using (var motionLogic = new MotionLogic())
                {
                    model.Combine(motionLogic.AlterTrackMotion(_clipContent as AddFilterContent, beginTime, endTime));
                }

            }
            else if (_elementType == TimeLineItemType.Media)
            {
                using (var mediaLogic = new MediaLogic())
                {
                    // Media, audio and transitions are changed through UpdateBeginEndTime.
                    model.Combine(mediaLogic.UpdateBeginEndTime(_clipContent as AddClipContent, beginTime, endTime));
                }
            }
            else if (_elementType == TimeLineItemType.Audio)
            {
                using (var audioLogic = new AudioLogic())
                {
                    model.Combine(audioLogic.UpdateBeginEndTime(_clipContent as AddClipContent, beginTime, endTime));
                }
            }
            else if(_elementType==TimeLineItemType.Transition)
            {
                using(var transitionLogic = new TransitionLogic())
                {
                    model.Combine(transitionLogic.UpdateBeginEndTime(_clipContent as TransitionContent, beginTime, endTime));
                }
            }
            return model;
        }
    }
}
