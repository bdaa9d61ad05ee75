/*
 * Moves one clip to a new track index and time span, and undo moves it back. The constructor
 * records the clip's index, begin time and end time at that moment, so UnExecute restores those
 * values. Execute and UnExecute both go through Move with different targets. AfterExecuteCmd tells
 * the UI the clip's begin and end times after either direction.
 */
using SelneTro.Communication;
using SelneTro.Models;
using System;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class BasicMediaMoveCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _srcIndex;
        private int _toIndex;
        private int _srcBeginTime;
        private int _srcEndTime;
        private int _toBeginTime;
        private int _toEndTime;
        public BasicMediaMoveCommand(AddClipContent clipContent,int toIndex,int toBeginTime,int toEndTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            // The source position is read at construction, so undo restores the clip to where it
            // was when the command was built.
            _srcIndex = _clipContent.Index;
            _toIndex = toIndex;
            _srcBeginTime = clipContent.BeginTime;
            _toBeginTime = toBeginTime;
            _srcEndTime = clipContent.EndTime;
            _toEndTime = toEndTime;
            // The clip is registered for selection and property editing only here; execute and
            // undo never clear or refill these lists.
            PropertyEdits.Add(new PropertyEditEntity(clipContent));
            Selections.Add(new SelectedOperEntity(clipContent));
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            NotifyUiBeginEndTime(_clipContent, TimeLineItemType.Clip);
        }

        public override CommandModel Execute()
        {
            return Move(_toIndex,_toBeginTime,_toEndTime);
        }

        public override CommandModel UnExecute()
        {
            return Move(_srcIndex, _srcBeginTime, _srcEndTime);
        }

        private CommandModel Move(int index,int beginTime,int endTime)
        {
            // Each move opens its own MediaLogic and disposes it as soon as the command model is
            // returned.
            using (var mediaLogic = new MediaLogic())
            {
                return mediaLogic.Move(_clipContent, index, beginTime, endTime);
            }
        }
    }
}
