/*
 * Deletes several clips as one undoable step by building one BasicMediaDeleteCommand per clip and,
 * per track, one UpdateTrackTransitionCommand for the deleted clips that carry a base key frame.
 * The constructor sorts the clips by BeginTime and creates every child command up front. Execute
 * runs the deletes from the latest clip to the earliest, then the transition updates, and merges
 * each child's CommandModel into one result. UnExecute restores the clips in ascending order, then
 * reverts the transition updates, and AfterExecuteCmd forwards the notification to each child in
 * list order.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.TrackTransition;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.TrackTransition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class BatchMediaDeleteCommand : BaseCommand
    {
        /// <summary>
        /// Clips sorted ascending by BeginTime. For example, clips at 300, 100 and 200 are stored
        /// as 100, 200, 300, so deletion and restore order follow timeline position.
        /// </summary>
        private readonly List<AddClipContent> _deletedClipContents;

        private List<BasicMediaDeleteCommand> _basicMediaDeleteCommands;

        private IList<UpdateTrackTransitionCommand> _updateTrackTransitionCommands;

        public BatchMediaDeleteCommand(List<AddClipContent> lstClipContent, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            // OrderBy is a stable sort, so clips with equal BeginTime keep the order they had in
            // lstClipContent.
            _deletedClipContents = lstClipContent.OrderBy(t => t.BeginTime).ToList();
            InitCommand();
        }

        private void InitCommand()
        {
            RefreshProject();

            _basicMediaDeleteCommands = new List<BasicMediaDeleteCommand>();
            foreach (var clipContent in _deletedClipContents)
            {
                _basicMediaDeleteCommands.Add(new BasicMediaDeleteCommand(clipContent, AfterExecCmd));
            }

            _updateTrackTransitionCommands = new List<UpdateTrackTransitionCommand>();
            // Grouping by TrackID gives each track at most one transition command holding all of
            // its affected clips. For example, three clips on one track and one on another yield
            // at most two commands.
            var groupByResult = _deletedClipContents.GroupBy(s => s.TrackID);
            foreach (var group in groupByResult)
            {
                var key = group.Key;

                // deleted content that includes within transitions 
                List<UpdateTrackTransitionEntity> updateTrackTransitionEntities = group.ToList()
                    .Where(s => s.KeyFrameBaseEntities.Any(keyFrameBaseEntity => keyFrameBaseEntity.KeyFrameType == Models.Model.KeyFrameModel.KeyFrameType.BaseKeyFrame))
                    .Select(clip => new UpdateTrackTransitionEntity
                    {
                        SrcClipContent = clip.DeepCopyClipContent(),
                        DestClipContent = null
                    })
                    .ToList();

                // Only clips whose key frames include a BaseKeyFrame produce an entity, with a
                // copy as source and a null destination, which marks the clip as leaving the
                // track. A track where no clip has one gets no command, so the list can stay
                // empty.
                if (updateTrackTransitionEntities.Any())
                {
                    var updateTrackTransitionCommand = new UpdateTrackTransitionCommand(key, updateTrackTransitionEntities, AfterExecCmd);
                    _updateTrackTransitionCommands.Add(updateTrackTransitionCommand);
                }
            }
        }

        /// <summary>
        /// Notifies the delete commands first and then the transition updates, regardless of
        /// whether the last call was Execute or UnExecute.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            foreach (var basicMediaDeleteCommand in _basicMediaDeleteCommands)
            {
                basicMediaDeleteCommand.AfterExecuteCmd();
            }

            foreach (var updateTrackTransitionCommand in _updateTrackTransitionCommands)
            {
                updateTrackTransitionCommand.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        { }

        /// <summary>
        /// The delete loop uses the sorted list, so the clip with the latest BeginTime is removed
        /// first and each earlier clip is removed afterwards.
        /// </summary>
        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var stCmd = new CommandModel();

            // Cannot simply forward traverse the list to delete it, because the index of the list changes
            for (var i = _basicMediaDeleteCommands.Count - 1; i >= 0; i--)
            {
                var minusIndexDeleteCommand = _basicMediaDeleteCommands[i];
                stCmd.Combine(minusIndexDeleteCommand.Execute(), true);
            }

            // The transition updates run only after every clip has been deleted.
            foreach (var updateTrackTransitionCommand in _updateTrackTransitionCommands)
            {
                stCmd.Combine(updateTrackTransitionCommand.Execute(), true);
            }

            return stCmd;
        }

        /// <summary>
        /// Restores clips in ascending BeginTime order, the reverse of the deletion order, then
        /// reverts the transition updates.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var stCmd = new CommandModel();
            foreach (var basicMediaDeleteCommand in _basicMediaDeleteCommands)
            {
                stCmd.Combine(basicMediaDeleteCommand.UnExecute(), true);
            }

            foreach (var updateTrackTransitionCommand in _updateTrackTransitionCommands)
            {
                stCmd.Combine(updateTrackTransitionCommand.UnExecute(), true);
            }

            return stCmd;
        }
    }
}
