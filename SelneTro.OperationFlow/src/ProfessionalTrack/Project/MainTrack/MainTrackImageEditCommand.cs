/*
 * Applies an image clip's basic property edit on the main track as one undoable step. When the
 * duration changes, it also stretches the clip, shifts later clips on the same track and can
 * retime attached relational segments. The constructor builds every sub-command once, from the
 * store's state at that moment. Execute and UnExecute replay them in the same order, basic edit
 * first, and fold the results into one CommandModel. AfterExecuteCmd forwards to each sub-command,
 * then refreshes the preview, the selection and the property panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Image;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    class MainTrackImageEditCommand : BaseCommand
    {
        private readonly AddClipContent _clipContent;

        private readonly ImageBasicPropertiesModel _srcPropertiesModel;
        private readonly ImageBasicPropertiesModel _destPropertiesModel;
        private MainTrackImageBasicEditCommand _basicEditCommand = null;

        private List<BaseCommand> _lstCommand = null;
        /// <summary>
        /// True only until the first AfterExecuteCmd finishes. It chooses the seek target and
        /// whether selection and the edit panels are refreshed as a repeat run.
        /// </summary>
        private bool _firstExecute = true;
        private int _seekTime = 0;
        /// <summary>
        /// The frame the preview returns to after the first execution. Undo and redo seek to the
        /// clip's begin time instead.
        /// </summary>
        private int _currentFrameIndex;
        /// <summary>
        /// Set only through CanTrim's out parameters in UpdateCurrentClip. Both stay 0 when the
        /// duration is unchanged or the trim is refused.
        /// </summary>
        private int _trimLeft;
        private int _trimRight;
        /// <summary>
        /// When true and the clip is stretched, segments attached to this clip are retimed along
        /// with it.
        /// </summary>
        private bool _sliceRelational;

        public MainTrackImageEditCommand(AddClipContent clipContent, int currentFrameIndex, ImageBasicPropertiesModel srcPropertiesModel, ImageBasicPropertiesModel destPropertiesModel, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _currentFrameIndex = currentFrameIndex;
            _srcPropertiesModel = srcPropertiesModel;
            _destPropertiesModel = destPropertiesModel;
            _sliceRelational = sliceRelational;
            InitCommand();
        }
        private void InitCommand()
        {
            // Order matters: UpdateCurrentClip fills the trim amounts that the two later steps
            // read. Both later steps are skipped when no length change is granted.
            _lstCommand = new List<BaseCommand>();
            // The basic edit is built in every case, so the property changes still apply when the
            // duration change is refused.
            _basicEditCommand = new MainTrackImageBasicEditCommand(_clipContent, _srcPropertiesModel, _destPropertiesModel, AfterExecCmd);

            if (UpdateCurrentClip())
            {
                UpdateAfterMainClip();

                if (_sliceRelational)
                    UpdateAttachSegments();
            }
        }

        private void UpdateAttachSegments()
        {
            // Segments are computed from a copy of the clip before any command has run. Only
            // segments whose begin or end actually moves get a command, and a null command from
            // the helper is dropped.
            var trimAttachRelationalSegments = new TrimAttachRelationalSegments(SegmentCopy.From(_clipContent), _trimLeft, _trimRight);
            foreach (var item in trimAttachRelationalSegments.GetSegments().Where(t => t.SrcBeginTime != t.NewBeginTime || t.SrcEndTime != t.NewEndTime).ToList())
            {
                var command = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(item, AfterExecCmd);

                if (command != null)
                    _lstCommand.Add(command);
            }
        }

        private bool UpdateCurrentClip()
        {
            if (_destPropertiesModel.Duration != _srcPropertiesModel.Duration)
            {
                // Positive when the image gets longer. Example: durations 100 and 150 give 50,
                // which CanTrim may grant fully, partly or not at all through its out values.
                int duration = _destPropertiesModel.Duration - _srcPropertiesModel.Duration;

                using (var track = new TrackLogic())
                {
                    if (track.CanTrim(_clipContent, _clipContent.RawModel.FpsLength, 0, duration, out _trimLeft, out _trimRight))
                    {
                        int beginTime = _clipContent.BeginTime;
                        // The begin stays put and the end absorbs both granted amounts. Example:
                        // end 200 with outs 0 and 50 becomes 250.
                        int endTime = _clipContent.EndTime + _trimLeft + _trimRight;

                        _lstCommand.Add(new UpdateBeginEndTimeCommand(_clipContent, beginTime, endTime, AfterExecCmd));
                        return true;
                    }
                }
            }
            return false;
        }
        private void UpdateAfterMainClip()
        {
            using (var track = new TrackLogic())
            {
                // Every later clip shifts by the same amount that lengthened the current clip.
                var trim = _trimLeft + _trimRight;
                // Clips found from the edited clip's begin time onward are collected, with the
                // clip itself excluded. Each one is marked SendToCpp = false, and Execute and
                // UnExecute pass that flag to Combine.
                var afterClips = track.FindAfterTimeContent(_clipContent.BeginTime, _clipContent.TrackID).Where(s => s.ID != _clipContent.ID).ToList();
                foreach (var item in afterClips)
                {
                    int beginTime = item.BeginTime + trim;
                    int endTime = item.EndTime + trim;

                    _lstCommand.Add(new UpdateBeginEndTimeCommand(item, beginTime, endTime, AfterExecCmd) { SendToCpp = false });
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override async void AfterExecuteCmd()
        {
            RefreshProject();

            _basicEditCommand.AfterExecuteCmd();
            _lstCommand.ForEach(t => { t.AfterExecuteCmd(); });

            // The first run returns to the frame the user was on. Undo and redo jump to the clip
            // start.
            _seekTime = _firstExecute ? _currentFrameIndex : _clipContent.BeginTime;
            PreviewSeek(_seekTime, true);

            // Selection is reset to this clip only on undo and redo runs.
            if (!_firstExecute)
                await SetSelection();

            await UpdatePreviewEdit(_seekTime, _clipContent.ID, false, !_firstExecute);
            await UpdatePropertyEdit();

            // Cleared last so every step above sees the first-run values during the first call.
            _firstExecute = false;
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();

            cmd.Combine(_basicEditCommand.Execute(), _basicEditCommand.SendToCpp);
            _lstCommand.ForEach(t => { cmd.Combine(t.Execute(), t.SendToCpp); });

            // A placeholder is appended after all sub-commands on every run.
            cmd.Combine(AppendPlaceholder(), true);

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();

            // Undo replays the same order as Execute, basic edit first, and does not reverse it.
            cmd.Combine(_basicEditCommand.UnExecute(), _basicEditCommand.SendToCpp);
            _lstCommand.ForEach(t => { cmd.Combine(t.UnExecute(), t.SendToCpp); });

            cmd.Combine(AppendPlaceholder(), true);

            return cmd;
        }

        private async Task UpdatePropertyEdit()
        {
            List<PropertyEditEntity> propertyEdits = new List<PropertyEditEntity>()
            {
                new PropertyEditEntity(_clipContent)
            };
            await UpdatePropertyEdit(propertyEdits, !_firstExecute);
        }

        private async Task SetSelection()
        {
            // The previous selection is replaced with this clip alone before the timeline refresh
            // event is raised.
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));

            await (AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.RefreshTimeLine,
                EventData = Selections
            }));
        }
    }
}
