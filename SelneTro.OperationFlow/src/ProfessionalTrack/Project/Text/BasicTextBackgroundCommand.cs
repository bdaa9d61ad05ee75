/*
 * Changes a text clip's location and scale through TextLogic.EditLocationScale, and reverts them.
 * Execute goes from the source resize model to the destination model and UnExecute goes the other
 * way, both through EditProperty. Every call builds a new CommandModel, uses a TextLogic that is
 * disposed afterwards, and merges that logic's command into the result. AfterExecuteCmd only
 * refreshes the project.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using SelneTro.Models.OperationFlow;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Text
{
    class BasicTextBackgroundCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ResizeEditPropertiesModel _srcEditProperties;
        /// <summary>
        /// Fixed after construction, so every Execute lands on the same destination values and
        /// every UnExecute on the same source values.
        /// </summary>
        private ResizeEditPropertiesModel _desEditProperties;


        #region method

        public BasicTextBackgroundCommand(AddClipContent clipContent, ResizeEditPropertiesModel srcEditProperties, ResizeEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;

        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var result = new CommandModel();
            EditProperty(_srcEditProperties, _desEditProperties, result);
            return result;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var result = new CommandModel();
            EditProperty(_desEditProperties, _srcEditProperties, result);
            return result;
        }

        /// <summary>
        /// The first model is the state being left and the second the state being reached. Swapping
        /// the arguments is all the undo path does.
        /// </summary>
        private void EditProperty(ResizeEditPropertiesModel srcResizeModel, ResizeEditPropertiesModel destResizeModel, CommandModel stCmd)
        {
            using (var tLog = new TextLogic())
            {
                // One command comes back from the logic; it is merged into the caller's stCmd
                // rather than returned.
                var locationScaleCmd = tLog.EditLocationScale(_clipContent, srcResizeModel, destResizeModel);

                stCmd.Combine(locationScaleCmd, true);
            }
        }

      
        #endregion
    }
}
