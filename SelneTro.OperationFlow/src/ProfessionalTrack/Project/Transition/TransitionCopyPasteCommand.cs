/*
 * Pastes a copied transition onto the joins after a set of clips. Only the first entry of the
 * paste list is read, and its material, clip ids, type and duration are reused for every target.
 * For each clip id found among segments without transitions whose material is video or text, the
 * partner is the clip on the same track that begins at TimeConverter.GetFPSLength of the first
 * clip's end time. If TransitionLogic accepts the pair, a TransitionAddCommand is created. Execute
 * runs the children, then gathers the selections and property edits each child set during its own
 * Execute, and seeks to the earliest child seek frame.
 */
using SelneTro.Communication;
using System.Collections.Generic;
using SelneTro.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using System;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using Newtonsoft.Json;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    internal class TransitionCopyPasteCommand : BaseCommand
    {
        private List<CopyPasteTransition> _pasteContents;
        private MaterialModel _material;
        private List<string> _clipIds;
        private List<TransitionAddCommand> _transitionAddCommands;
        private TransitionType _transitionType;

        public TransitionCopyPasteCommand(List<CopyPasteTransition> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            InitCommand();
        }

        private void InitCommand()
        {
            // First() throws on an empty list, so the caller must pass at least one entry; entries
            // after the first are ignored.
            CopyPasteTransition copyPasteTransition = _pasteContents.First();
            _material = copyPasteTransition.RawModel;
            _clipIds = copyPasteTransition.ClipIds;
            _transitionType = copyPasteTransition.TransitionType;
            TransitionType transitionType = _transitionType;
            double tranTime = copyPasteTransition.TranTime;
            _transitionAddCommands = new List<TransitionAddCommand>();

            using (TrackLogic trackLogic = new TrackLogic())
            {
                List<ContentBase> allContentBases = trackLogic
                    .GetSegmentsWithoutTransition().Where(s => s.RawModel._Type == MaterialType.VIDEO || s.RawModel._Type == MaterialType.TEXT).ToList();

                using (TransitionLogic transitionLogic = new TransitionLogic())
                {
                    foreach (string clipId in _clipIds)
                    {
                        ContentBase clipA = allContentBases.FirstOrDefault(t => t.ID == clipId);

                        if (clipA == null)
                        {
                            continue;
                        }

                        // The partner must start exactly at the value GetFPSLength returns for
                        // clip A's end. A clip without such a partner, or a pair the check
                        // rejects, gets no transition.
                        ContentBase clipB = allContentBases.FirstOrDefault(t => t.TrackID == clipA.TrackID && t.BeginTime == TimeConverter.GetFPSLength(clipA.EndTime));

                        if (clipB != null && transitionLogic.CanApplyTransionType(clipA.TrackID, tranTime, transitionType, clipA.ID, clipB.ID))
                        {
                            // The copied type and duration are passed as the request, but each
                            // child keeps an existing transition's type and duration if the pair
                            // is already joined.
                            _transitionAddCommands.Add(new TransitionAddCommand(clipA.ID, clipB.ID, clipA.TrackID, _material, transitionType, tranTime, AfterExecCmd));
                        }
                    }
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            foreach (TransitionAddCommand transitionAddCommand in _transitionAddCommands)
            {
                transitionAddCommand.AfterExecuteCmd();
            }
        }

        public override CommandModel Execute()
        {
            ClearSelections();
            CommandModel stCmd = new CommandModel();
            _transitionAddCommands.ForEach(command => stCmd.Combine(command.Execute()));
            // Selections and seek frame are set only when at least one pair qualified; otherwise
            // an empty CommandModel is returned and SeekFrame is left unchanged.
            if (_transitionAddCommands.Count > 0)
            {
                SetSelections();
                // Example: children with seek frames 500 and 120 give 120, so the playhead lands
                // on the earliest pasted transition.
                SeekFrame = _transitionAddCommands.Min(command => command.SeekFrame);
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CommandModel stCmd = new CommandModel();
            // Children are undone in the same order they were executed.
            _transitionAddCommands.ForEach(command => stCmd.Combine(command.UnExecute()));
            return stCmd;
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // This must run after the children have executed, because each child fills its own
            // Selections and PropertyEdits in its Execute.
            _transitionAddCommands.ForEach(command =>
             {
                 Selections.AddRange(command.Selections);
                 PropertyEdits.AddRange(command.PropertyEdits);
             });
        }
    }
}
