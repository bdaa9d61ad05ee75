/*
 * Trims the left and right edges of one track effect by delegating to a
 * BasicTrimTrackEffectCommand built in the constructor, and appends a placeholder after each
 * execute or undo. After a run it refreshes the project and forwards the child's notification. It
 * then seeks the preview, switches the play/edit view, selects the effect and updates the preview
 * and property panels for it.
 */
using SelneTro.Communication;
using SelneTro.Models.OperationFlow;
using System;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;
using System.Threading.Tasks;
using SelneTro.Models.JsonModels;
using System.Collections.Generic;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class TrackEffectTrimCommand : BaseCommand
    {
        private AddFilterContent _filterContent;
        /// <summary>
        /// Change amounts for the left and right edges; a non-zero right change moves the seek
        /// point from the begin time to the end time.
        /// </summary>
        private readonly int _leftChanged;
        private readonly int _rightChanged;
        private BasicTrimTrackEffectCommand _trimTrackEffectCommand;

        public TrackEffectTrimCommand(AddFilterContent filterContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _filterContent = filterContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            InitCommand();
        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _trimTrackEffectCommand?.AfterExecuteCmd();
            int seekTime = _filterContent.BeginTime;
            // The seek lands on the end time whenever the right edge changed, even if the left
            // edge changed too; otherwise it stays on the begin time.
            if(_rightChanged != 0)
            {
                seekTime = _filterContent.EndTime;
            }
            PreviewSeek(seekTime, true, LimitUpgradeAction.OP_Edit);
            await SwitchPlayEditView(false);
            await SetSelection();
            await UpdatePreviewEdit(seekTime, _filterContent.ID, false);
            List<PropertyEditEntity> entityList = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(_filterContent)
            };
            await UpdatePropertyEdit(entityList, true);
        }

        public override void AfterCPPCmd(string msg)
        {
            
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();
            if(_trimTrackEffectCommand != null)
            {
                cmd.Combine(_trimTrackEffectCommand.Execute());
                // The placeholder is appended only when a trim command exists, and only after its
                // change.
                cmd.Combine(AppendPlaceholder());
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            if (_trimTrackEffectCommand != null)
            {
                cmd.Combine(_trimTrackEffectCommand.UnExecute());
                cmd.Combine(AppendPlaceholder());
            }
            return cmd;
        }

        private void InitCommand()
        {
            // Built once and reused for every execute and undo of this command.
            _trimTrackEffectCommand = new BasicTrimTrackEffectCommand(_filterContent, _leftChanged, _rightChanged, AfterExecCmd);
        }

        private async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_filterContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.TrackChanged,
                EventData = Selections
            });
        }
    }

}
