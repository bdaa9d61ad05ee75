/*
 * Trims either the start or the end of one track filter. TrackFilterTrimCommand wraps a
 * BasicTrimTrackFilterCommand built in the constructor. After each run it refreshes the project
 * and seeks the preview to the filter's begin time, or to its end time when the right edge
 * changed. It then switches the view and pushes selection, preview-edit and property-edit updates.
 * BasicTrimTrackFilterCommand turns the two deltas into one alignment and one amount for
 * FilterLogic.TrimClip, and undoes a trim by repeating it with both deltas negated.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Filter;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    public class TrackFilterTrimCommand : BaseCommand
    {
        AddFilterContent _filterContent;
        int _leftChanged;
        int _rightChanged;
        BasicTrimTrackFilterCommand _trimTrackEffectCommand;

        public TrackFilterTrimCommand(AddFilterContent filterContent,int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _filterContent = filterContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            InitCommand();
        }

        /// <summary>
        /// Being async void, its steps after the first await finish later, and exceptions from them
        /// do not reach the caller. Both the notification and the seek read _filterContent, the
        /// same object that the trim passes to FilterLogic.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            RefreshProject();
            _trimTrackEffectCommand?.AfterExecuteCmd();
            var seekTime = _filterContent.BeginTime;
            // Example: left 0, right 15 seeks to EndTime; left -10, right 0 seeks to BeginTime.
            // Any nonzero right delta picks the end, even when left is also nonzero.
            if (_rightChanged != 0)
            {
                seekTime = _filterContent.EndTime;
            }
            PreviewSeek(seekTime, true, LimitUpgradeAction.Trim);
            await SwitchPlayEditView();
            await SetSelection();
            await UpdatePreviewEdit(seekTime, _filterContent.ID);
            var propertyEditEntities = new List<PropertyEditEntity>() { new PropertyEditEntity(_filterContent) };
            await UpdatePropertyEdit(propertyEditEntities);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            if (_trimTrackEffectCommand != null)
            {
                var TrimTrackEffectCmd = _trimTrackEffectCommand.Execute();
                stCmd.Combine(TrimTrackEffectCmd);
                // The placeholder is merged only when the inner trim ran, in both directions.
                stCmd.Combine(AppendPlaceholder());
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            if (_trimTrackEffectCommand != null)
            {
                var TrimTrackEffectCmd = _trimTrackEffectCommand.UnExecute();
                stCmd.Combine(TrimTrackEffectCmd);
                stCmd.Combine(AppendPlaceholder());
            }
            return stCmd;
        }

        void InitCommand()
        {
            _trimTrackEffectCommand = new BasicTrimTrackFilterCommand(_filterContent, _leftChanged, _rightChanged, AfterExecCmd);
        }

        async Task SetSelection()
        {
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_filterContent));
            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.SelectedItemChanged,
                EventData = Selections
            });
        }
    }

    public class BasicTrimTrackFilterCommand : BaseCommand
    {
        AddFilterContent _filterContent;
        int _leftChanged;
        int _rightChanged;
        public BasicTrimTrackFilterCommand(AddFilterContent filterContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _filterContent = filterContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
        }

        /// <summary>
        /// The same content object is reported in both directions, so its begin and end times must
        /// already reflect the last trim.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            NotifyUiBeginEndTime(_filterContent, TimeLineItemType.TrackFilter);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            var DeltaAddTimeCmd = Trim(_leftChanged, _rightChanged);
            stCmd.Combine(DeltaAddTimeCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            // Undo is the same trim with the deltas negated. If Execute sent (alignment 0, amount
            // 10), UnExecute sends (alignment 0, amount -10).
            var DeltaAddTimeCmd = Trim(-_leftChanged, -_rightChanged);
            stCmd.Combine(DeltaAddTimeCmd);
            return stCmd;
        }

        private CommandModel Trim(int leftChanged, int rightChanged)
        {
            GetAlignmentAndChanged(leftChanged, rightChanged, out int alig, out int chg);
            CommandModel cmd;
            using (var logic = new FilterLogic())
            {
                cmd = logic.TrimClip(_filterContent, alig, chg);
            }
            return cmd;
        }

        /// <summary>
        /// Only one edge is trimmed per call, and left wins. (5, 8) gives alignment 0 and amount 5,
        /// with the right delta ignored; (0, 8) gives alignment 1 and amount 8; (0, 0) gives 0 and
        /// 0.
        /// </summary>
        private void GetAlignmentAndChanged(int left, int right, out int alignment, out int changed)
        {
            alignment = 0;
            changed = 0;
            if (left != 0)
            {
                alignment = 0;
                changed = left;
            }
            else if (right != 0)
            {
                alignment = 1;
                changed = right;
            }
        }
    }
}
