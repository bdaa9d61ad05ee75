/*
 * Deletes several effects from one clip as a single undoable step. The constructor builds one
 * BasicClipEffectDeleteCommand per effect. Execute, UnExecute and both after-hooks pass through to
 * those children in list order. The command models the children return are merged into one. The
 * children share this command's callback, so each removed or restored effect raises its own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    internal class DeleteClipEffectCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;

        private readonly IList<AddFilterContent> _deleteEffects;

        private List<BasicClipEffectDeleteCommand> _clipEffectDeleteCommands;

        /// <summary>
        /// This returns the same list that was passed to the constructor.
        /// </summary>
        public IList<AddFilterContent> DeleteEffects => _deleteEffects; 

        public DeleteClipEffectCommand(AddClipContent clipContent, IList<AddFilterContent> deleteEffects,
            Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd = null) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _deleteEffects = deleteEffects;
            // The child commands are fixed here, so effects added to deleteEffects after
            // construction are not deleted.
            InitCommand();
        }

        /// <summary>
        /// 初始化多片段删除命令
        /// </summary>
        private void InitCommand()
        {
            _clipEffectDeleteCommands = new List<BasicClipEffectDeleteCommand>();
            foreach (var deleteMotion in _deleteEffects)
            {
                BasicClipEffectDeleteCommand clipEffectDeleteCommand = new BasicClipEffectDeleteCommand(_clipContent, deleteMotion, AfterExecCmd);
                _clipEffectDeleteCommands.Add(clipEffectDeleteCommand);
            }
        }

        public override void AfterExecuteCmd()
        {
            // One event is sent per effect, each with that child's own direction.
            foreach (var clipMotionDelete in _clipEffectDeleteCommands)
            {
                clipMotionDelete.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var clipMotionDelete in _clipEffectDeleteCommands)
            {
                clipMotionDelete.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();
            // Select is lazy, so each child's Execute runs only while the loop below enumerates,
            // one at a time in list order.
            var cmds = _clipEffectDeleteCommands.Select(clipMotionDeleteCommand => clipMotionDeleteCommand.Execute());
            foreach (var commandModel in cmds)
            {
                cmd.Combine(commandModel);
            }

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            // Undo re-adds the effects in the same list order, not in reverse.
            var cmds = _clipEffectDeleteCommands.Select(clipMotionDeleteCommand => clipMotionDeleteCommand.UnExecute());
            foreach (var commandModel in cmds)
            {
                cmd.Combine(commandModel);
            }

            return cmd;
        }
    }
}
