/*
 * Builds one undoable command that puts a transition into every join between adjacent clips on
 * unlocked video tracks. At construction it collects segments without transitions whose material
 * is video or video-type text. It pairs each one with the segment on the same track that begins
 * one unit after it ends, and checks each pair with TransitionLogic. Each accepted pair is wrapped
 * in a TransitionAddCommand with the given material, the default transition type and a time of
 * 1.0. Execute, UnExecute and the follow-up hooks fan out to those children in list order, and
 * HasCommand tells the caller whether any pair qualified.
 */
using SelneTro.Communication;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Transition;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    /// <summary>
    /// 添加所有转场
    /// </summary>
    public class TransitionApplyToAllCommand : BaseCommand
    {
        private readonly TransitionApplyToAllEntity _transitionApplyToAllEntity;
        /// <summary>
        /// Filled only during construction, with one child per accepted pair of clips.
        /// </summary>
        private readonly IList<TransitionAddCommand> _addTransitionCommands = new List<TransitionAddCommand>();

        /// <summary>
        /// False when no pair qualified, for example when no clip has a direct neighbour or every
        /// candidate sits on a locked track.
        /// </summary>
        public bool HasCommand => _addTransitionCommands.Count > 0;

        public TransitionApplyToAllCommand(TransitionApplyToAllEntity transitionApplyToAllEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _transitionApplyToAllEntity = transitionApplyToAllEntity;

            InitCommand();
        }

        private void InitCommand()
        {
            IList<ContentBase> videoOrImageContentBases;

            using (TrackLogic trackLogic = new TrackLogic())
            {
                // Clips on locked video tracks are excluded here, so no transition is added on
                // those tracks.
                IEnumerable<string> lockedVideoTrackIds = trackLogic.GetAllVideoTrack().Where(s => s.IsLocked).Select(s => s.ID);
                videoOrImageContentBases = trackLogic.GetSegmentsWithoutTransition()
                    .Where(s => (s.RawModel._Type == MaterialType.VIDEO || (s.RawModel._Type == MaterialType.TEXT && s.RawModel.IsVideoText())) && !lockedVideoTrackIds.Contains(s.TrackID)).ToList();
            }
            
            // Nothing to pair: the command stays empty and HasCommand is false.
            if (!videoOrImageContentBases.Any())
            {
                return;
            }

            foreach (ContentBase currentContentBase in videoOrImageContentBases)
            {
                // Example: a clip ending at 99 pairs with the clip on the same track beginning at
                // 100; a clip followed by a gap or by nothing is skipped.
                ContentBase nextVideoOrImageContentBase =
                    videoOrImageContentBases.FirstOrDefault(s => s.BeginTime == currentContentBase.EndTime + 1 && s.TrackID == currentContentBase.TrackID);

                if (nextVideoOrImageContentBase == null)
                {
                    continue;
                }

                const double defaultTime = 1.0;
                // default(TransitionType) is the enum's zero value; it and the 1.0 time are both
                // checked here and handed to the child.
                const TransitionType defaultTransitionType = default(TransitionType);

                using (TransitionLogic transitionLogic = new TransitionLogic())
                {
                    // 转场时长是否符合添加要求
                    if (!transitionLogic.CanApplyTransionType(currentContentBase.TrackID, defaultTime,
                        defaultTransitionType, currentContentBase.ID, nextVideoOrImageContentBase.ID)) continue;
                }

                // Each child looks up any transition already on this join when it is constructed,
                // and replaces it while keeping its type and duration.
                TransitionAddCommand transitionAddCommand = new TransitionAddCommand(
                    currentContentBase.ID,
                    nextVideoOrImageContentBase.ID,
                    currentContentBase.TrackID,
                    _transitionApplyToAllEntity.Material,
                    defaultTransitionType,
                    defaultTime,
                    AfterExecCmd);

                _addTransitionCommands.Add(transitionAddCommand);
            }
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            CommandModel allSTCmd = new CommandModel();

            foreach (TransitionAddCommand transitionAddCommand in _addTransitionCommands)
            {
                allSTCmd.Combine(transitionAddCommand.Execute());
            }

            return allSTCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;

            CommandModel allSTCmd = new CommandModel();

            foreach (TransitionAddCommand transitionAddCommand in _addTransitionCommands)
            {
                allSTCmd.Combine(transitionAddCommand.UnExecute());
            }

            return allSTCmd;
        }

        public override async void AfterExecuteCmd()
        {
            foreach (TransitionAddCommand transitionAddCommand in _addTransitionCommands)
            {
                // Each child refreshes the project and runs its inner hooks. Afterwards the
                // selection is emptied and published, and property editing is updated with no
                // entities.
                transitionAddCommand.AfterExecuteCmd();
            }
            await SetSelection();

            await UpdatePropertyEdit(null, true);
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (TransitionAddCommand transitionAddCommand in _addTransitionCommands)
            {
                transitionAddCommand.AfterCPPCmd(msg);
            }
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.SelectionUpdate, EventData = Selections });
        }
    }
}
