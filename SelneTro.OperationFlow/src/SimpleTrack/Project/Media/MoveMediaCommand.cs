/*
 * Moves a clip from its current position to a target index through MediaLogic.MoveClip, and undoes
 * the move by swapping the two indexes. The source index is read from the clip once, in the
 * constructor, so redo and undo always move between the same two positions. AfterExecuteCmd sends
 * a MoveClip notification whose tuple gives the from and to indexes of the direction that ran
 * last.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class MoveMediaCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _toIndex;
        private int _srcIndex;

        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        public MoveMediaCommand(AddClipContent clipContent, int toIndex, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _toIndex = toIndex;
            // Captured at construction; a move from index 2 to 5 is undone as a move from 5 back
            // to 2.
            _srcIndex = clipContent.Index;
            _afterExecCmd = afterExecCmd;
        }

        public override void AfterExecuteCmd()
        {
            var tag = new Tuple<int, int>(_srcIndex, _toIndex);
            // After undo the tuple is swapped, so the UI gets (5, 2) in the example above.
            if (_executeType == "UnExecute")
            {
                tag = new Tuple<int, int>(_toIndex, _srcIndex);
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.MoveClip,
                ClipContent = _clipContent,
                Tag = tag
            });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cpp = new CommandModel();
            Move(_srcIndex, _toIndex, cpp);
            return cpp;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cpp = new CommandModel();
            Move(_toIndex, _srcIndex, cpp);
            return cpp;
        }

        /// <summary>
        /// Appends MediaLogic's output into the caller's CommandModel instead of returning a new
        /// one.
        /// </summary>
        private void Move(int srcIndex, int toIndex, CommandModel stCmd)
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                var cmd= mediaLogic.MoveClip(srcIndex, toIndex);
                stCmd.Combine(cmd);
            }
        }
    }
}
