/*
 * Applies the destination duration to every picture clip on the main track and moves the clips
 * that follow. The constructor copies the track segments into SegmentCopy objects and splits them
 * by SrcTrackId into main and attached lists. It trims each picture through TrackLogic, shifts the
 * later main-track copies and hands the trim to TrimAttachRelationalSegments. It then queues begin
 * and end time commands for the copies whose new times differ from their source times. Execute and
 * UnExecute run these children in list order and append a placeholder. AfterExecuteCmd refreshes
 * the views and seeks the preview, using _firstExecute to tell the first call from later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel.Image;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    internal class MainTrackImageDurationApplyAllCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ImageBasicPropertiesModel _srcPropertiesModel;
        private ImageBasicPropertiesModel _destPropertiesModel;
        private List<BaseCommand> _lstCommand;
        /// <summary>
        /// Stays true until the end of the first AfterExecuteCmd, which decides where to seek and
        /// whether to reselect the clip.
        /// </summary>
        private bool _firstExecute = true;
        private int _seekTime;
        private int _currentFrameIndex;
        private bool _sliceRelational;

        public MainTrackImageDurationApplyAllCommand(AddClipContent clipContent, int currentFrameIndex, ImageBasicPropertiesModel srcPropertiesModel, ImageBasicPropertiesModel destPropertiesModel, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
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
            _lstCommand = new List<BaseCommand>();

            // All later changes go to the New* times of these copies, and the Src* times are kept
            // for comparison.
            var allMainTrackSegments = SegmentCopy.From(GetTrackSegments().ToList());
            var attachTrackSegments = allMainTrackSegments.Where(t => t.SrcTrackId != "Track1").ToList();
            var mainTrackSegments = allMainTrackSegments.Where(t => t.SrcTrackId == "Track1").ToList();
            // Only pictures get their duration changed; other main-track clips can only be moved.
            var mainTrackImage = mainTrackSegments.Where(t => t.Content.RawModel.Category == MediaType.Pictures).ToList();

            // Durations and positions are settled first, so the commands below are built from
            // final times.
            InitMainTrackImageDurationCommand(mainTrackImage, mainTrackSegments, attachTrackSegments, allMainTrackSegments);

            UpdateMainTrackClip(mainTrackSegments);

            // Attached segments get commands only when sliceRelational was requested.
            if (_sliceRelational)
            {
                UpdateAttachTrackSegments(attachTrackSegments);
            }
        }

        private void UpdateMainTrackClip(List<SegmentCopy> mainTrackSegments)
        {
            // Commands are created from left to right by new begin time. A clip moved from 0–100
            // to 50–150 keeps its duration, so SendToCpp is false. A clip trimmed from 100–200 to
            // 100–250 changes by 50, so SendToCpp is true.
            foreach (var segment in mainTrackSegments.Where(t => t.SrcBeginTime != t.NewBeginTime || t.SrcEndTime != t.NewEndTime).OrderBy(t => t.NewBeginTime))
            {
                var changedDurationTime = (segment.NewDuration - segment.SrcDuration);

                _lstCommand.Add(new UpdateBeginEndTimeCommand(segment.Content, segment.NewBeginTime, segment.NewEndTime, AfterExecCmd)
                {
                    SendToCpp = changedDurationTime != 0
                });
            }
        }

        private void UpdateAttachTrackSegments(List<SegmentCopy> attachTrackSegments)
        {
            foreach (var segment in attachTrackSegments.Where(t => t.SrcBeginTime != t.NewBeginTime || t.SrcEndTime != t.NewEndTime))
            {
                // The helper can return null, and such segments are skipped.
                BaseCommand positionCmd = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(segment, AfterExecCmd);

                if (positionCmd != null)
                {
                    _lstCommand.Add(positionCmd);
                }
            }
        }

        private void InitMainTrackImageDurationCommand(List<SegmentCopy> mainTrackImage, List<SegmentCopy> mainTrackSegments, List<SegmentCopy> attachTrackSegments, List<SegmentCopy> segments)
        {
            using (var tl = new TrackLogic())
            {
                foreach (var segment in mainTrackImage)
                {
                    var content = segment.Content as AddClipContent;
                    // The duration holds a delta: a destination of 150 against a current 100 gives
                    // +50, and a delta of 0 leaves the clip alone.
                    var duration = _destPropertiesModel.Duration - segment.NewDuration;

                    if (duration == 0)
                    {
                        continue;
                    }

                    // CanTrim can replace the delta through its out parameter. If it refuses,
                    // neither this clip nor the later ones move.
                    if (!tl.CanTrim(content, content.RawModel.FpsLength, 0, duration, out var clipBeginTime,
                        out duration))
                    {
                        continue;
                    }

                    // The adjusted delta and begin time returned by CanTrim are used from here on.
                    var ta = new TrimAttachRelationalSegments(segment, clipBeginTime, duration, attachTrackSegments);
                    //获取联动素材
                    ta.GetSegments();
                    //获取其他主轨素材，并修改位置
                    UpdateAfterMainClipPosition(segment, duration, mainTrackSegments);
                    
                    // The end is extended only after the later clips are shifted. With a clip at
                    // 0–100 grown by 50, the next clip at 100–200 becomes 150–250 and this one
                    // becomes 0–150.
                    segment.NewEndTime += duration;
                }
            }
        }

        private void UpdateAfterMainClipPosition(SegmentCopy segment, int changedFrames, List<SegmentCopy> mainTrackSegments)
        {
            // The strict comparison leaves the trimmed segment itself in place. Shifts add up
            // across the loop, because each pass sees the times set by earlier passes.
            foreach(var s in mainTrackSegments.Where(t => t.NewBeginTime > segment.NewBeginTime))
            {
                s.NewBeginTime += changedFrames;
                s.NewEndTime += changedFrames;
            }
        }

        private IEnumerable<ContentBase> GetTrackSegments()
        {
            using (var tl = new TrackLogic())
            {
                return tl.GetSegments("");
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// The steps are awaited in order inside an async void method, so callers cannot await
        /// completion.
        /// </summary>
        public override async void AfterExecuteCmd()
        {
            await SwitchPlayEditView(false);
            RefreshProject();

            _lstCommand.ForEach(t =>
            {
                t.AfterExecuteCmd();
            });

            // On the first call the preview seeks to the frame given at construction, and
            // afterwards to the clip's begin time.
            _seekTime = _firstExecute ? _currentFrameIndex : _clipContent.BeginTime;

            PreviewSeek(_seekTime, true);

            // Reselection happens only on later calls.
            if (!_firstExecute)
            {
                await SetSelection();
            }

            await UpdatePreviewEdit(_seekTime, _clipContent.ID, false, !_firstExecute);

            await UpdatePropertyEdit();

            _firstExecute = false;
        }

        public override CommandModel Execute()
        {
            var cmd = new CommandModel();

            _lstCommand.ForEach(t =>
            {
                cmd.Combine(t.Execute(), t.SendToCpp);
            });

            // The placeholder is appended after every child result, in both directions.
            cmd.Combine(AppendPlaceholder(), true);

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            var cmd = new CommandModel();

            _lstCommand.ForEach(t =>
            {
                cmd.Combine(t.UnExecute(), t.SendToCpp);
            });

            // The placeholder is appended again when undoing.
            cmd.Combine(AppendPlaceholder(), true);

            return cmd;
        }

        private async Task UpdatePropertyEdit()
        {
            var propertyEditEntities = new List<PropertyEditEntity> {
                new PropertyEditEntity(_clipContent)
            };

            // On later calls the flag passed here is true.
            await UpdatePropertyEdit(propertyEditEntities, !_firstExecute);
        }

        private async Task SetSelection()
        {
            // The whole selection is replaced by this one clip before the event is raised.
            Selections.Clear();
            Selections.Add(new SelectedOperEntity(_clipContent));

            await AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity()
            {
                EventType = ProfessionalTrackEventType.SetSelection,
                EventData = Selections
            });
        }
    }
}
