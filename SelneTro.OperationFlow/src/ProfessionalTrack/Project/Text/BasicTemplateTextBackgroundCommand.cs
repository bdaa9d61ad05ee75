/*
 * Changes the background resize settings of a template text clip through
 * TextLogic.EditTemplateTextBackground, and reverts them. Execute passes the source model and then
 * the destination model; UnExecute swaps them, so both directions share EditProperty. Each run
 * opens and disposes its own TextLogic and merges the returned command into a fresh CommandModel.
 * AfterExecuteCmd refreshes the project and does nothing else.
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
    class BasicTemplateTextBackgroundCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ResizeEditPropertiesModel _srcEditProperties;
        /// <summary>
        /// Both models are captured at construction and never reassigned, so repeated undo and redo
        /// toggle between the same two states.
        /// </summary>
        private ResizeEditPropertiesModel _desEditProperties;


        #region method

        public BasicTemplateTextBackgroundCommand(AddClipContent clipContent, ResizeEditPropertiesModel srcEditProperties, ResizeEditPropertiesModel desEditProperties, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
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
        /// srcResizeModel is the state being left and destResizeModel the state being reached. The
        /// single command from TextLogic is merged into stCmd.
        /// </summary>
        private void EditProperty(ResizeEditPropertiesModel srcResizeModel, ResizeEditPropertiesModel destResizeModel, CommandModel stCmd)
        {
            using (var tLog = new TextLogic())
            {
                // Receives the clip and both the old and new resize models, which gives the logic
                // the change rather than only the end state.
                var locationScaleCmd = tLog.EditTemplateTextBackground(_clipContent, srcResizeModel, destResizeModel);

                stCmd.Combine(locationScaleCmd, true);
            }
        }

        #endregion

    }
}
