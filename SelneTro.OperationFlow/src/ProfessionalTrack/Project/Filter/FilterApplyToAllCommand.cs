/*
 * Adds the filter material from the given entity to every normal-video segment that is not on a
 * locked video track, as one undoable command. The constructor builds one child add-filter command
 * per eligible segment up front. Execute, UnExecute, AfterExecuteCmd and AfterCPPCmd then pass the
 * call to those children in list order and merge their results into a single CommandModel. After
 * execution the preview seeks to frame 0 and the selection is cleared.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Filter;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Filter;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    public class FilterApplyToAllCommand : BaseCommand
    {
        private readonly FilterApplyToAllEntity _effectApplyToAllEntity;

        /// <summary>
        /// True when at least one segment produced a child command. With no eligible segments,
        /// executing does nothing but return an empty CommandModel.
        /// </summary>
        public bool HasCommand
        {
            get
            {
                return _addClipEffectCommands.Count > 0;
            }
        }
        private readonly IList<BaseCommand> _addClipEffectCommands = new List<BaseCommand>();

        public FilterApplyToAllCommand(FilterApplyToAllEntity effectApplyToAllEntity,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _effectApplyToAllEntity = effectApplyToAllEntity;

            InitCommand();
        }

        private void InitCommand()
        {
            IList<ContentBase> allVideoSegments;
            using (var trackLogic = new TrackLogic())
            {
                // This is a deferred query over the video tracks. The ToList below evaluates it
                // inside the using block, and Contains re-scans it for each segment.
                var lockedVideoTrackIds = trackLogic.GetAllVideoTrack().Where(s => s.IsLocked).Select(s => s.ID);
                allVideoSegments = trackLogic
                    .GetSegmentsWithoutTransition("")
                    .Where(s => s.RawModel._Type == SelneTro.Models.MaterialType.NORMAL_VIDEO && !lockedVideoTrackIds.Contains(s.TrackID)).ToList();
            }
            // If there are no unlocked normal-video segments, the child list stays empty and
            // HasCommand is false.
            if (!allVideoSegments.Any())
            {
                return;
            }

            ///添加素材到视频段中
            foreach (var addClipContent in allVideoSegments)
            {
                // AddClipFilter may return null for a segment, and such segments are skipped
                // rather than stored.
                var effectCmd = FilterOper.AddClipFilter(addClipContent.ID, addClipContent.TrackID, _effectApplyToAllEntity.Material, AfterExecCmd);
                if(effectCmd!=null)
                     _addClipEffectCommands.Add(effectCmd);
            }
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cmd = new CommandModel();
            foreach (var effectCmd in _addClipEffectCommands)
            {
                cmd.Combine(effectCmd.Execute(),true);
            }
            return cmd;
        }

        /// <summary>
        /// Undoes the children in the same order they were executed, not in reverse.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cmd = new CommandModel();
            foreach (var effectCmd in _addClipEffectCommands)
            {
                cmd.Combine(effectCmd.UnExecute(), true);
            }
            return cmd;
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The project is refreshed before the
        /// children run their own follow-up, and the selection and property panel are reset
        /// afterwards.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();   
            foreach (var effectCmd in _addClipEffectCommands)
            {
                effectCmd.AfterExecuteCmd();
            }
            PreviewSeek(0, false);
            await this.SetSelection();
            await this.UpdatePropertyEdit(null, true);
        }

        /// <summary>
        /// Passes the same message to every child command.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (var effectCmd in _addClipEffectCommands)
            {
                effectCmd.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// 选中设置
        /// </summary>
        /// <returns></returns>
        private async Task SetSelection()
        {
            // The selection is emptied and that empty collection is sent with the Selects event,
            // so nothing stays selected after applying to all.
            Selections.Clear();

            if (AfterExecCmd != null)
            {
                await AfterExecCmd(new ProfessionalTrackEventEntity()
                {
                    EventType = ProfessionalTrackEventType.Selects,
                    EventData = Selections
                });
            }
        }
    }
}
