/*
 * Deletes a single filter from a clip as an undoable command; undo puts back the exact filter
 * content it was given, so the filter's ID survives the round trip. It sets no selections and is
 * driven by DeleteClipFilterCommand, which creates one instance per filter and relays the
 * callbacks to it.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    /// <summary>
    /// 单个剪辑特效 删除命令
    /// </summary>
    public class BasicClipFilterDeleteCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;

        private readonly AddFilterContent _filterContent;

        /// <summary>
        /// The callback is optional; with null, AfterExecuteCmd still builds the event but sends
        /// nothing.
        /// </summary>
        public BasicClipFilterDeleteCommand(AddClipContent clipContent, AddFilterContent filterContent, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd = null) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _filterContent = filterContent;
        }

        /// <summary>
        /// 删除 滤镜
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            using (var mediaLogic = new MediaLogic())
            {
                return mediaLogic.DeleteFilter(_clipContent, _filterContent.ID);
            }
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            using (var mediaLogic = new MediaLogic())
            {
                // Re-adds the same content object that was removed, rather than building a new
                // filter from a material.
                return mediaLogic.AddFilter(_clipContent, _filterContent);
            }
        }

        public override void AfterExecuteCmd()
        {
            // The initial event type is overwritten by the switch below.
            var ProfessionalTrackEvent = new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.DeleteClipFilter,
                EventData = _filterContent
            };

            // Execute reports DeleteClipFilter and UnExecute reports AddClipFilter, mirroring the
            // change on the clip; any other value throws ArgumentOutOfRangeException before the
            // callback runs.
            switch (CurrentCmdExecuteType)
            {
                case CmdExecuteType.Execute:
                    ProfessionalTrackEvent.EventType = ProfessionalTrackEventType.DeleteClipFilter;
                    break;
                case CmdExecuteType.UnExecute:
                    ProfessionalTrackEvent.EventType = ProfessionalTrackEventType.AddClipFilter;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            AfterExecCmd?.Invoke(ProfessionalTrackEvent);

        }

        public override void AfterCPPCmd(string msg)
        {
        }
    }
}
