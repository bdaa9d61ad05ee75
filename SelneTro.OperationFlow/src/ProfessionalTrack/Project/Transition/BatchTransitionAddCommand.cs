/*
 * Adds one transition type between several clips and the clips that directly follow them, all as a
 * single undoable command. At construction it reads video clips and video-text clips through
 * TrackLogic. For each requested clip ID it looks for a clip on the same track that begins at
 * TimeConverter.GetFPSLength of the first clip's end time. When such a clip exists and
 * TransitionLogic accepts the type at a fixed duration, a child TransitionAddCommand is created.
 * Execute and UnExecute run the children in list order and merge their CommandModels, and Execute
 * also collects the children's selections and seek frame. The clip pairs are fixed at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Transition
{
    public class BatchTransitionAddCommand : BaseCommand
    {
        MaterialModel _material;
        List<string> _clipIds;
        List<TransitionAddCommand> _transitionAddCommands;
        TransitionType _transitionType;

        public BatchTransitionAddCommand(MaterialModel stMaterial, TransitionType transitionType,
                                                List<string> clipIds,
                                                Func<ProfessionalTrackEventEntity, Task> afterExecCmd) :
                       base(afterExecCmd)
        {
            this._material = stMaterial;
            this._clipIds = clipIds;
            this._transitionType = transitionType;
            InitCommand();
        }

        private void InitCommand()
        {
            TransitionType transitionType = this._transitionType;
            // One fixed duration is used both for the CanApplyTransionType check and for every
            // child command, so the check and the applied transition always agree.
            double duration = 1.0;
            _transitionAddCommands=new List<TransitionAddCommand>();
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // Only Video clips and Text clips for which IsVideoText holds are candidates, for
                // the first clip and for its neighbour alike.
                var allClipContents = trackLogic.GetSegmentsWithoutTransition("").Where(s=>s.RawModel._Type==MaterialType.Video
                                                                                       ||
                                                                                       (s.RawModel._Type==MaterialType.Text&&s.RawModel.IsVideoText()))
                                                                                       .ToList();
                using (TransitionLogic transitionLogic = new TransitionLogic())
                {
                    // IDs with no matching clip are skipped without error. A repeated ID produces
                    // a second child command for the same pair.
                    _clipIds.ForEach(clipId =>
                    {
                        var clipA=allClipContents.FirstOrDefault(t=>t.ID==clipId);
                        if(clipA!=null)
                        {
                            // The neighbour must share clipA's track and begin exactly at the
                            // converted end time. If several clips match, FirstOrDefault takes the
                            // first one in list order.
                            var clipB=allClipContents.FirstOrDefault(t=>t.TrackID==clipA.TrackID&&t.BeginTime==TimeConverter.GetFPSLength(clipA.EndTime));
                            if (clipB!=null&&transitionLogic.CanApplyTransionType(clipA.TrackID, duration,
                         transitionType,clipA.ID, clipB.ID))
                            {
                                // Each child receives this command's AfterExecCmd callback, so
                                // children raise their own events.
                                this._transitionAddCommands.Add(new TransitionAddCommand(clipA.ID,clipB.ID,clipA.TrackID, this._material,transitionType, duration, this.AfterExecCmd));
                            }
                        }
                    });
                }
                
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // The batch raises no event of its own and forwards the notification to each child.
            foreach(var item in this._transitionAddCommands)
            {
                item.AfterExecuteCmd();
            }
        }

       

        public override CommandModel Execute()
        {
            //清空信息
            ClearSelections();
            CommandModel stCmd = new CommandModel();
            // Child results are merged in list order with Combine(..., true).
            this._transitionAddCommands.ForEach(command =>
            {
                stCmd.Combine(command.Execute(), true);

            });
            // With no children, Execute returns an empty CommandModel, leaves the selections empty
            // and does not change SeekFrame.
            if (_transitionAddCommands.Count>0)
            {
                SetSelections();
                // Seeks to the earliest child frame; for example, children with SeekFrame 120 and
                // 45 give 45.
                this.SeekFrame = _transitionAddCommands.Min(command => command.SeekFrame);

            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            //清空信息
            ClearSelections();
            CommandModel stCmd = new CommandModel();
            // Children are undone in the same order they were executed, not in reverse.
            this._transitionAddCommands.ForEach(command =>
            {
                stCmd.Combine(command.UnExecute(), true);
            });
            return stCmd;
        }
        private void ClearSelections()
        {
            // Clearing both lists first stops entries from an earlier Execute from piling up when
            // the command is redone.
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void SetSelections()
        {
            // Concatenates each child's selections and property edits in child order.
            this._transitionAddCommands.ForEach(command =>
            {
                Selections.AddRange(command.Selections);
                PropertyEdits.AddRange(command.PropertyEdits);

            });
        }
    }
}
