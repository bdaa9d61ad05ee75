/*
 * Deletes several filters from one clip as a single undoable step by building one
 * BasicClipFilterDeleteCommand per filter and running them in list order. Execute and UnExecute
 * merge the children's results into one CommandModel. The callbacks are forwarded to each child,
 * which reports its own add or delete event through the shared callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    /// <summary>
    /// 剪辑特效 删除命令
    /// </summary>
    class DeleteClipFilterCommand : BaseCommand
    {

        private readonly AddClipContent _clipContent;

        public IList<AddFilterContent> DeleteEffects { get { return this._deleteEffects; } }
        /// <summary>
        /// The list is read once in the constructor; adding to it later creates no further child
        /// commands.
        /// </summary>
        private readonly IList<AddFilterContent> _deleteEffects;

        private List<BasicClipFilterDeleteCommand> _clipEffectDeleteCommands;

        public DeleteClipFilterCommand(AddClipContent clipContent, IList<AddFilterContent> deleteEffects, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd = null) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _deleteEffects = deleteEffects;
            // Runs after the base constructor, so this.AfterExecCmd already holds the callback
            // that is handed to the children.
            InitCommand();
        }

        private void InitCommand()
        {
            _clipEffectDeleteCommands = new List<BasicClipFilterDeleteCommand>();
            foreach (var effect in _deleteEffects)
            {
                var deleteCommand = new BasicClipFilterDeleteCommand(_clipContent, effect, this.AfterExecCmd);
                _clipEffectDeleteCommands.Add(deleteCommand);
            }
        }

        /// <summary>
        /// Each child reports according to its own last action, so one event is sent per filter; an
        /// empty list sends none.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            foreach (var effectDeleteCommand in this._clipEffectDeleteCommands)
            {
                effectDeleteCommand.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {

            foreach (var effectDeleteCommand in this._clipEffectDeleteCommands)
            {
                effectDeleteCommand.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            var commandModel = new CommandModel();
            // Select is lazy, so the children run one by one only as the loop below enumerates
            // them; the loop is what performs the deletions.
            var results = _clipEffectDeleteCommands.Select(clipMotionDeleteCommand => clipMotionDeleteCommand.Execute());
            foreach (var result in results)
            {
                commandModel.Combine(result);
            }
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            var commandModel = new CommandModel();
            // Undo runs the children in the same order as Execute, not reversed.
            var results = _clipEffectDeleteCommands.Select(clipMotionDeleteCommand => clipMotionDeleteCommand.UnExecute());
            foreach (var result in results)
            {
                commandModel.Combine(result);
            }
            return commandModel;
        }
    }
}
