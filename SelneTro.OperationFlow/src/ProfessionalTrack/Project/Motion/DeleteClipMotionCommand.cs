/*
 * Deletes several motion effects from one clip as a single undoable step. The constructor builds
 * one BasicClipMotionDeleteCommand per filter content, and every call is then forwarded to all of
 * them in list order. Each child shares the clip content and the callback given here, so each
 * child reports its own delete or add event. Execute and UnExecute merge the children's command
 * models into one result. The children are built once in the constructor, so items added to or
 * removed from the passed list afterwards do not change which motions are deleted.
 */
using System;
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion {
    internal class DeleteClipMotionCommand : BaseCommand {
        #region const & variable

        private readonly AddClipContent _clipContent;
        private readonly IList<AddFilterContent> _deletedMotions;
        private List<BasicClipMotionDeleteCommand> _clipMotionDeleteCommands;

        #endregion

        #region function

        /// <summary>
        ///     事件命令
        /// </summary>
        /// <param name="clipContent">所属素材</param>
        /// <param name="deleteMotions">删除的片段动态效果标识集合</param>
        /// <param name="afterExecCmd">命令执行后的回调</param>
        public DeleteClipMotionCommand(AddClipContent clipContent, IList<AddFilterContent> deleteMotions, Func<ProfessionalTrackEventEntity, Task> afterExecCmd = null)
            : base(afterExecCmd) {
            _clipContent = clipContent;
            _deletedMotions = deleteMotions;
            InitCommand();
        }

        private void InitCommand() {
            _clipMotionDeleteCommands = new List<BasicClipMotionDeleteCommand>();
            // A null list throws here; an empty list gives a command whose Execute and UnExecute
            // return a new, empty CommandModel.
            foreach (var deletedMotion in _deletedMotions) {
                var delMotionCommand = new BasicClipMotionDeleteCommand(_clipContent, deletedMotion, AfterExecCmd);
                _clipMotionDeleteCommands.Add(delMotionCommand);
            }
        }

        public override void AfterExecuteCmd() {
            foreach (var clipMotionDeleteCommand in _clipMotionDeleteCommands) {
                clipMotionDeleteCommand.AfterExecuteCmd();

            }
        }

        public override void AfterCPPCmd(string msg) {
            foreach (var clipMotionDeleteCommand in _clipMotionDeleteCommands) {
                clipMotionDeleteCommand.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute() {
            CommandModel result = new CommandModel();
            // Select is lazy, so each child's Execute runs only when the loop reaches it, and its
            // result is merged before the next child runs.
            foreach (var commandModel in _clipMotionDeleteCommands.Select((clipMotionDeleteCommand) => clipMotionDeleteCommand.Execute())) {
                result.Combine(commandModel);
            }
            return result;
        }

        public override CommandModel UnExecute() {
            CommandModel result = new CommandModel();
            // Undo runs the children in the same order as Execute, not in reverse.
            foreach (var commandModel in _clipMotionDeleteCommands.Select((clipMotionDeleteCommand) => clipMotionDeleteCommand.UnExecute())) {
                result.Combine(commandModel);
            }
            return result;
        }

        #endregion
    }
}
