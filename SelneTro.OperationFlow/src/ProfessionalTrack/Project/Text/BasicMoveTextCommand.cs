/*
 * Moves a text clip to another index and time span, and back. The constructor reads the source
 * index and times from the clip, so the command has to be built before the clip is moved. Execute
 * and UnExecute then call the same Move helper, one with the target values and the other with the
 * source values.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    class BasicMoveTextCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _srcIndex;
        private int _toIndex;

        private int _srcBeginTime;
        private int _srcEndTime;
        private int _toBeginTime;
        private int _toEndTime;

        #region method

        public BasicMoveTextCommand(AddClipContent clipContent, int toIndex, int toBeginTime, int toEndTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcIndex = _clipContent.Index;
            _toIndex = toIndex;

            _srcBeginTime = _clipContent.BeginTime;
            _toBeginTime = toBeginTime;
            _srcEndTime = _clipContent.EndTime;
            _toEndTime = toEndTime;


            // Records the clip in the base command's property edit and selection lists once, at
            // construction.
            PropertyEdits.Add(new PropertyEditEntity(clipContent));
            Selections.Add(new SelectedOperEntity(clipContent));
        }


        public override void AfterCPPCmd(string msg)
        {

        }

        public override void AfterExecuteCmd()
        {
            // Reports the clip's begin and end time to the UI as a Text timeline item after each
            // run.
            NotifyUiBeginEndTime(_clipContent, TimeLineItemType.Text);
        }

        /// <summary>
        /// E.g. a clip at index 2 spanning 100–250, moved to index 0 at 300–450: Execute passes (0,
        /// 300, 450) and UnExecute passes (2, 100, 250).
        /// </summary>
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
            using (var mLog = new TextLogic())
            {
                // The result comes straight from TextLogic.Move, and the logic instance is
                // disposed once it returns.
                var result = mLog.Move(_clipContent, index, beginTime, endTime);

                return result;
            }
        }

    
        #endregion
    }
}
