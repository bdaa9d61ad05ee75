/*
 * Runs a list of child commands as one undoable step, then refreshes the editor views around a
 * single clip. Execute and UnExecute run each child and merge the results into one CommandModel. A
 * null ApplyAllCommands list gives an empty model. AfterExecuteCmd passes the post-run hook on to
 * every child, seeks the preview to the clip's begin time and refreshes property editing.
 * Subclasses fill ApplyAllCommands and supply SetSelection, which is used only on runs after the
 * first.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    public abstract class ApplyAllBaseCommand<T, TS> : BaseCommand where T : ContentBase
    {
        /// <summary>
        /// Stays true until the first AfterExecuteCmd finishes. It keeps the first pass from
        /// restoring the selection or reloading the preview edit, and from asking for a
        /// property-edit reload.
        /// </summary>
        private bool _firstExecute = true;
        protected ApplyAllBaseCommand(
            int currentFrameIndex,
            T clipContent,
            TS srcProperties,
            TS destProperties,
            Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            CurrentFrameIndex = currentFrameIndex;
            ClipContent = clipContent;
            SrcProperties = srcProperties;
            DestProperties = destProperties;
        }

        public T ClipContent { get; }

        public TS SrcProperties { get; }

        public TS DestProperties { get; }

        public IList<BaseCommand> ApplyAllCommands { get; set; } = null;

        protected int CurrentFrameIndex { get; private set; }

        protected abstract System.Threading.Tasks.Task SetSelection();
        protected abstract void InitApplyAllCommand();

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cp = new CommandModel();
            if (ApplyAllCommands is null)
            {
                return cp;
            }

            // Select is lazy, so each child's Execute runs as the loop reaches it, in list order,
            // and its result is merged at once.
            foreach (var applyAllCommand in ApplyAllCommands.Select(s => s.Execute()))
            {
                cp.Combine(applyAllCommand);
            }

            return cp;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cp = new CommandModel();
            if (ApplyAllCommands is null)
            {
                return cp;
            }

            // Children are undone in the same list order used by Execute.
            foreach (var applyAllCommand in ApplyAllCommands.Select(s => s.UnExecute()))
            {
                cp.Combine(applyAllCommand);
            }

            return cp;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. Steps run in order: hide the edit
        /// view, refresh the project, run the child hooks, seek, then (after the first run) select
        /// and reload the preview edit, then refresh properties.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            await SwitchPlayEditView(false);
            RefreshProject();
            if (ApplyAllCommands != null)
                foreach (var applyAllCommand in ApplyAllCommands)
                    applyAllCommand.AfterExecuteCmd();

            var seekTime = ClipContent.BeginTime;
            PreviewSeek(seekTime);
            if (!_firstExecute)
            {
                await SetSelection();
                await UpdatePreviewEdit(seekTime, ClipContent.ID);
            }
            await UpdatePropertyEdit();
            _firstExecute = false;
        }

        private async System.Threading.Tasks.Task UpdatePropertyEdit()
        {
            var lstPropertyEdit = new List<PropertyEditEntity>
                    {
                        new PropertyEditEntity(ClipContent),
                    };
            // On the first run this passes false for the reload flag; every later run passes true.
            await UpdatePropertyEdit(lstPropertyEdit, !_firstExecute);
        }

        public override void AfterCPPCmd(string msg)
        {
            if(ApplyAllCommands is null)
            {
                return;
            }
            foreach (var applyAllCommand in ApplyAllCommands)
                applyAllCommand.AfterCPPCmd(msg);
        }
    }
}
