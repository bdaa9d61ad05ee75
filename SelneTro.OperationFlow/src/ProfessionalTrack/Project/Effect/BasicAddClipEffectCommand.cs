/*
 * Adds and deletes one effect on one clip through MediaLogic. It keeps the AddFilterContent
 * returned by the first add, so later redo and undo calls refer to that same content. Execute and
 * UnExecute record their direction in CurrentCmdExecuteType. AfterExecuteCmd uses that value to
 * report either an AddClipEffect or a DeleteClipEffect event carrying the filter content.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class BasicAddClipEffectCommand : BaseCommand
    {
        readonly AddClipContent _clipContent;
        readonly MaterialModel _material;
        /// <summary>
        /// Null until the first Execute; from then on it holds the effect this command created.
        /// </summary>
        AddFilterContent _filterContent;
        public BasicAddClipEffectCommand(AddClipContent clipContent, MaterialModel material, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _material = material;
        }

        public override void AfterExecuteCmd()
        {
            // The event type follows the last call. After UnExecute a DeleteClipEffect event is
            // sent with the same content that the add reported.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = CurrentCmdExecuteType == CmdExecuteType.Execute ?
                ProfessionalTrackEventType.AddClipEffect: ProfessionalTrackEventType.DeleteClipEffect,
                EventData = _filterContent
            });
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            return AddEffect();
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            return DeleteEffect();
        }

        CommandModel AddEffect()
        {
            CommandModel stCmd = new CommandModel();
            using (MediaLogic logic = new MediaLogic())
            {
                // On the first execution the filter content is created from the material and
                // stored. Each later redo calls the AddEffect overload that takes the stored
                // content instead of the material.
                if (_filterContent == null)
                {
                    var addEffect = logic.AddEffect(_clipContent, _material);
                    _filterContent = addEffect.Item1;
                    stCmd.Combine(addEffect.Item2);
                }
                else
                {
                    stCmd.Combine(logic.AddEffect(_clipContent, _filterContent));
                }
            }
            return stCmd;
        }

        CommandModel DeleteEffect()
        {
            CommandModel stCmd = new CommandModel();
            using (MediaLogic logic = new MediaLogic())
            {
                // Precondition: Execute has run at least once, because the ID to delete comes from
                // the content stored by AddEffect.
                var deleteEffect = logic.DeleteEffect(_clipContent, _filterContent.ID);
                stCmd.Combine(deleteEffect);
            }
            return stCmd;
        }
    }
}
