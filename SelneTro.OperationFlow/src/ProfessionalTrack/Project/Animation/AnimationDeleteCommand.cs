/*
 * Deletes a list of effect clips as one undoable step by wrapping each clip in its own
 * BasicDeleteAnimationCommand, all built once in the constructor. Execute and UnExecute run the
 * wrappers in list order and merge their results into one CommandModel. AfterExecuteCmd lets each
 * wrapper send its own event.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.Translation;
using System;
using System.Collections.Generic;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    /// <summary>
    ///  删除特效
    /// </summary>
    public class AnimationDeleteCommand : BaseCommand
    {
        private List<AddClipContent> _lstClipContent;

        private List<BasicDeleteAnimationCommand> _lstDeleteCommand;

        /// <summary>
        /// With an empty list, Execute and UnExecute return empty CommandModels and no events are
        /// sent.
        /// </summary>
        public AnimationDeleteCommand(List<AddClipContent> lstClipContent, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _lstClipContent = lstClipContent;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // Each wrapper chooses an add or a delete event from the direction it last ran.
            foreach (var item in _lstDeleteCommand)
            {
                item.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            foreach (var item in _lstDeleteCommand)
            {
                stCmd.Combine(item.Execute());
            }


            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            // Undo restores the clips in the same order they were deleted, not in reverse.
            foreach (var item in _lstDeleteCommand)
            {
                stCmd.Combine(item.UnExecute());
            }
            return stCmd;
        }

        private void InitCommand()
        {
            _lstDeleteCommand = new List<BasicDeleteAnimationCommand>();
            foreach (var item in _lstClipContent)
            {
                _lstDeleteCommand.Add(new BasicDeleteAnimationCommand(item, AfterExecCmd));
            }
        }
    }
}
