/*
 * Applies one filter material to a list of clips. One child command is built per clip through
 * FilterOper.AddClipFilter, and clips for which it returns null are skipped. Execute and UnExecute
 * run the children in list order and merge their results into one CommandModel. AfterExecuteCmd
 * refreshes the project, notifies each child, seeks the preview to the earliest clip start, and
 * then publishes selection, preview-edit and property-edit updates in that order.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    /// <summary>
    /// Adds one filter to each chosen clip as a single undo step.
    /// </summary>
    public class FilterApplyToSelectedCommand : BaseCommand
    {
        private readonly List<AddClipContent> _addClipContents;
        private readonly MaterialModel _material;
        /// <summary>
        /// Holds only non-null children, so it can be shorter than _addClipContents, or empty.
        /// </summary>
        private readonly IList<BaseCommand> _addClipEffectCommands = new List<BaseCommand>();

        public FilterApplyToSelectedCommand(List<AddClipContent> addClipContents,
            MaterialModel material,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _addClipContents = addClipContents;
            _material = material;

            InitCommand();
        }

        private void InitCommand()
        {
            // The children are built once, so undo and redo always act on the same clip set.
            foreach (var addClipContent in _addClipContents)
            {
                // As with apply-to-all, a null result is filtered out here.
                var effectCmd = FilterOper.AddClipFilter(addClipContent.ID, addClipContent.TrackID, _material, AfterExecCmd);
                if (effectCmd != null)
                    _addClipEffectCommands.Add(effectCmd);
            }
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cmd = new CommandModel();
            foreach (var effectCmd in _addClipEffectCommands)
            {
                cmd.Combine(effectCmd.Execute(), true);
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cmd = new CommandModel();
            foreach (var effectCmd in _addClipEffectCommands)
            {
                // Undo also walks the children in forward order, not in reverse.
                cmd.Combine(effectCmd.UnExecute(), true);
            }
            return cmd;
        }

        /// <summary>
        /// Being async void, this cannot be awaited; the caller gets control back at the first
        /// await that does not finish at once.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            // Children are notified after the project refresh, in the same order as Execute.
            foreach (var effectCmd in _addClipEffectCommands)
            {
                effectCmd.AfterExecuteCmd();
            }
            // Min throws on an empty list, so at least one clip is required.
            var seekTime = _addClipContents.Min(t => t.BeginTime);
            PreviewSeek(seekTime, false);
            // The selection is published before the preview and property updates that follow it.
            await this.SetSelection();
            // A clip ID is passed only when exactly one clip is chosen; otherwise an empty ID is
            // sent.
            await this.UpdatePreviewEdit(seekTime, _addClipContents.Count==1 ? _addClipContents.First().ID : "", false, true);//using for playback,seek,copy
            await UpdatePropertyEdit();
        }

        public override void AfterCPPCmd(string msg)
        {
            // Every message is forwarded to every child unchanged.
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
            // One entry is added per chosen clip, including clips whose child command was skipped.
            Selections.Clear();
            foreach(var addClipContent in this._addClipContents)
            {
                Selections.Add(new SelectedOperEntity(addClipContent));
            }
            // The Selects event is raised only when a callback was supplied.
            if (AfterExecCmd != null)
            {
                await AfterExecCmd(new ProfessionalTrackEventEntity()
                {
                    EventType = ProfessionalTrackEventType.Selects,
                    EventData = Selections
                });
            }
        }

        /// <summary>
        /// 更新属性窗
        /// </summary>
        /// <returns></returns>
        private async Task UpdatePropertyEdit()
        {
            // One property entry is made per clip, so the property window covers the whole
            // selection.
            List<PropertyEditEntity> ls = new List<PropertyEditEntity>();
            foreach (var addClipContent in this._addClipContents)
            {
                ls.Add(new PropertyEditEntity(addClipContent));
            }
            await base.UpdatePropertyEdit(ls, true);
        }
    }
}
