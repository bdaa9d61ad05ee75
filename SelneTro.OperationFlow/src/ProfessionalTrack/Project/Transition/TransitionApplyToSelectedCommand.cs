/*
 * Adds transitions after the clips the user selected, as one undoable command. ClipIds hold either
 * a set of selected clips or the two clips on each side of a join. Each id found among segments
 * without transitions whose material is video or video-type text is recorded. If the segment that
 * begins one unit after it on the same track passes the TransitionLogic check, a
 * TransitionAddCommand is built with the given material, the default type and a time of 1.0.
 * Execute, UnExecute and the hooks fan out to those children in list order. After each run, the
 * recorded clips, not the new transitions, become the selection and property-edit targets.
 */
using SelneTro.Communication;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Transition;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    /// <summary>
    /// 选择的地方添加
    /// 1. 选择素材的时候 -- 选中片段集合
    /// 2. 选择转场中间的时候 -- 选中2个
    /// </summary>
    public class TransitionApplyToSelectedCommand : BaseCommand
    {
        private readonly TransitionApplyToSelectedEntity _transitionApplyToSelectedEntity;

        /// <summary>
        /// Holds every selected clip that was found, whether or not a transition was created after
        /// it; these become the selection after each run.
        /// </summary>
        private List<AddClipContent> _addClipContents;
        private readonly IList<TransitionAddCommand> _addTransitionCommands = new List<TransitionAddCommand>();

        public TransitionApplyToSelectedCommand(
            TransitionApplyToSelectedEntity transitionApplyToSelectedEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _transitionApplyToSelectedEntity = transitionApplyToSelectedEntity;

            InitCommand();
        }

        private void InitCommand()
        {
            List<string> clipIds = _transitionApplyToSelectedEntity.ClipIds; // 选择两个的时候会有两个素材进行处理，选择一个的话会有一个素材进行处理
            _addClipContents = new List<AddClipContent>();

            IList<ContentBase> videoOrImageContentBases;
            using (TrackLogic trackLogic = new TrackLogic())
            {
                videoOrImageContentBases = trackLogic.GetSegmentsWithoutTransition().Where(s => s.RawModel._Type == MaterialType.VIDEO || (s.RawModel._Type == MaterialType.TEXT && s.RawModel.IsVideoText())).ToList();
            }

            // With no candidate segments at all, the constructor returns without throwing and
            // leaves the command empty.
            if (!videoOrImageContentBases.Any())
            {
                return;
            }

            foreach (string targetClipId in clipIds)
            {
                // Ids that are not among the candidates, such as clips of other material types,
                // are skipped.
                ContentBase currentClip = videoOrImageContentBases.FirstOrDefault(s => s.ID == targetClipId);
                if (currentClip == null)
                {
                    continue; // 应该不会出现此情况
                }

                // Recorded before the neighbour check, so a selected clip with no following clip
                // is still reselected even though it gets no transition.
                _addClipContents.Add(currentClip as AddClipContent);

                // Example: selecting A ending at 99 and B starting at 100 creates a transition for
                // A to B, plus one after B only if some clip starts right after B ends.
                ContentBase nextVideoOrImageContentBase =
                    videoOrImageContentBases.FirstOrDefault(s =>
                        s.TrackID == currentClip.TrackID && s.BeginTime == currentClip.EndTime + 1);

                if (nextVideoOrImageContentBase == null)
                {
                    continue;
                }

                const double defaultTime = 1.0;
                const TransitionType defaultTransitionType = default(TransitionType);

                using (TransitionLogic transitionLogic = new TransitionLogic())
                {
                    // 转场时长是否符合添加要求
                    if (!transitionLogic.CanApplyTransionType(currentClip.TrackID, defaultTime,
                        defaultTransitionType, currentClip.ID, nextVideoOrImageContentBase.ID)) continue;
                }

                TransitionAddCommand transitionAddCommand = new TransitionAddCommand(
                    currentClip.ID,
                    nextVideoOrImageContentBase.ID,
                    currentClip.TrackID,
                    _transitionApplyToSelectedEntity.Material,
                    defaultTransitionType,
                    defaultTime,
                    AfterExecCmd);

                _addTransitionCommands.Add(transitionAddCommand);
            }

            // If candidates existed but no selected clip produced a transition, construction fails
            // with an exception, so callers must be ready to catch it.
            if (_addTransitionCommands.Count == 0)
            {
                throw new Exception($"can't find any match {nameof(AddClipContent)}.");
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
                // The children's hooks run first, then the selection update and the property edit
                // for the recorded clips.
                transitionAddCommand.AfterExecuteCmd();
            }

            await SetSelection();
            await NotifyPropertyEdit();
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
            // Clips are reselected only when at least one transition was planned; otherwise an
            // empty selection is published.
            if (_addTransitionCommands.Any())
            {
                foreach (AddClipContent addClipContent in _addClipContents)
                {
                    Selections.Add(new SelectedOperEntity(addClipContent));
                }
            }
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity { EventType = ProfessionalTrackEventType.SelectionUpdate, EventData = Selections });
        }

        private async Task NotifyPropertyEdit()
        {
            List<PropertyEditEntity> propertyEdits = new List<PropertyEditEntity>();
            if (_addTransitionCommands.Any())
            {
                foreach (AddClipContent addClipContent in _addClipContents)
                {
                    propertyEdits.Add(new PropertyEditEntity(addClipContent));
                }
            }
            // UpdatePropertyEdit is not called at all when there is nothing to edit.
            if (propertyEdits.Any())
            {
                await UpdatePropertyEdit(propertyEdits, true);
            }
        }
    }
}
