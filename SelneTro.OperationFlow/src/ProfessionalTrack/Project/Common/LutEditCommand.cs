/*
 * Switches the LUT applied to a clip between two labelled values. Execute applies the destination
 * value and UnExecute applies the source value. Both return an empty CommandModel when the two
 * values are equal, and neither needs any follow-up work.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Common
{
    public class LutEditCommand : EditBaseCommand<AddClipContent, LabelledValue<string>>
    {
        /// <summary>
        /// 修改LUT3D属性
        /// </summary>
        /// <param name="currentFrameIndex">当前时间点</param>
        /// <param name="clipContent">元素</param>
        /// <param name="srcValue">属性修改前</param>
        /// <param name="destValue">属性修改后</param>
        /// <param name="afterExecCmd">回调</param>
        public LutEditCommand(int currentFrameIndex, AddClipContent clipContent, LabelledValue<string> srcValue, LabelledValue<string> destValue, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(currentFrameIndex, clipContent, srcValue, destValue, afterExecCmd)
        {
        }

        public override CommandModel Execute()
        {
            var commandModel = new CommandModel();
            // Compares only Value, so two items that differ in Label alone count as no change.
            if (DestProperties.Value == SrcProperties.Value)
            {
                return commandModel;
            }
            var editColorPropertyModel = ChangeLutEffect(DestProperties);
            commandModel.Combine(editColorPropertyModel);

            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            var commandModel = new CommandModel();
            if (SrcProperties.Value == DestProperties.Value)
            {
                return commandModel;
            }
            // Undo sends the source item's label and value back through the same MediaLogic call
            // that Execute uses.
            var editColorPropertyModel = ChangeLutEffect(SrcProperties);
            commandModel.Combine(editColorPropertyModel);
            return commandModel;
        }

        public override void AfterExecuteCmd()
        {

        }

        public override void AfterCPPCmd(string msg)
        {

        }
        /// <summary>
        /// Passes both the label and the value of the chosen item to MediaLogic.ChangeLutEffect for
        /// this clip.
        /// </summary>
        private CommandModel ChangeLutEffect(LabelledValue<string> labelValue)
        {
            using(var mediaLogic=new MediaLogic())
            {
                return mediaLogic.ChangeLutEffect(ClipContent, labelValue.Label, labelValue.Value);
            }
        }
    }
}
