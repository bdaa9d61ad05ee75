/*
 * Undoable removal of a single effect clip. Execute deletes the stored clip through
 * AnimationLogic, and UnExecute adds the same clip content back. Each records its direction so
 * that AfterExecuteCmd can report a delete or an add event.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.Translation;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    /// <summary>
    /// 删除特效
    /// </summary>
    class BasicDeleteAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;

        /// <summary>
        /// Copied from the clip's begin time at construction, so later changes to the clip do not
        /// move it.
        /// </summary>
        private int _seekFrame;
        public int SeekFrame { get { return _seekFrame; } }

        public BasicDeleteAnimationCommand(AddClipContent clipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _seekFrame = clipContent.BeginTime;
        }

        public override void AfterExecuteCmd()
        {
            // After undo the clip is back, so an add event is sent; after execute, a delete event.
            // The stored clip content is the event data in both cases.
            ProfessionalTrackEventEntity pt = new ProfessionalTrackEventEntity() { EventType = CurrentCmdExecuteType == CmdExecuteType.UnExecute ? ProfessionalTrackEventType.TimeLineAnimationAdd : ProfessionalTrackEventType.TimeLineAnimationDelete, EventData = _clipContent };
            AfterExecCmd?.Invoke(pt);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            Delete(stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            Recovery(stCmd);
            return stCmd;
        }

        private void Recovery(CommandModel stCmd)
        {
            using (var logic = new AnimationLogic())
            {
                // Restores from the clip content captured at construction, so the state brought
                // back is the one the command was built with.
                CommandModelExtension.Combine(stCmd, logic.AddClip(_clipContent));
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (var logic = new AnimationLogic())
            {
                // Each run opens and disposes its own AnimationLogic and merges the resulting
                // command data into stCmd.
                CommandModelExtension.Combine(stCmd, logic.DeleteClip(_clipContent));
            }
        }
    }
}
