/*
 * Removes one effect from one clip and puts it back on undo, using MediaLogic for both steps. The
 * clip and the effect are fixed when the command is built. Execute deletes by the effect's ID, and
 * UnExecute re-adds the same effect content object. AfterExecuteCmd reports ClipDelEffect or
 * ClipAddEffect, depending on which direction ran last.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    internal class BasicClipEffectDeleteCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;

        private readonly AddFilterContent _filterContent;

        public BasicClipEffectDeleteCommand(AddClipContent clipContent, AddFilterContent filterContent,
            Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd = null) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _filterContent = filterContent;
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            using (MediaLogic logic = new MediaLogic())
            {
                // Deletion needs only the clip and the effect ID; the full content is kept so that
                // UnExecute can add the effect back.
                return logic.DeleteEffect(_clipContent, _filterContent.ID);
            }
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            using (MediaLogic logic = new MediaLogic())
            {
                return logic.AddEffect(_clipContent, _filterContent);
            }
        }

        public override void AfterExecuteCmd()
        {
            // This starting EventType is always replaced by the switch below.
            ProfessionalTrackEventEntity eventEntity = new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.ClipDelEffect,
                EventData = _filterContent
            };
            switch (CurrentCmdExecuteType)
            {
                case CmdExecuteType.Execute:
                    eventEntity.EventType = ProfessionalTrackEventType.ClipDelEffect;
                    break;
                case CmdExecuteType.UnExecute:
                    eventEntity.EventType = ProfessionalTrackEventType.ClipAddEffect;
                    break;
                default:
                    // Any value other than Execute or UnExecute throws instead of sending an
                    // event.
                    throw new ArgumentOutOfRangeException();
            }
            AfterExecCmd?.Invoke(eventEntity);
        }

        public override void AfterCPPCmd(string msg)
        {
        }
    }
}
