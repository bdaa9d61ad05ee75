/*
 * Rebuilds a track project from a saved ProfessionalTrackModel by turning it into child commands
 * that run as one command. The constructor reads the model once and fills four lists in a fixed
 * order: tracks, segments, custom key frames and transitions. Execute runs those lists in the same
 * order, merges each child's CommandModel with Combine and appends a placeholder. AfterExecuteCmd
 * then resets the UI and calls the follow-up hooks of the track, segment and transition children.
 * UnExecute returns an empty CommandModel.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.Models.Model.PropertyEditModel.KeyFrameModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.CommandFactory;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.KeyFame;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack
{
    /// <summary>
    /// Every child command receives this command's AfterExecCmd delegate, so all UI events reach
    /// the same handler.
    /// </summary>
    internal class RestoreProjectCommand : BaseCommand
    {
        // 工程管理
        private IProjectManager _projectManager;

        // 工程模型
        private ProfessionalTrackModel _projectModel;

        /// <summary>
        /// Holds one add-track command per media track, followed by one per audio track.
        /// </summary>
        private List<BaseCommand> _trackCommands;

        /// <summary>
        /// Ordered per track by BeginTime, with all media tracks before any audio track.
        /// </summary>
        private List<BaseCommand> _segmentCommands;

        private List<BaseCommand> _animationKeyFrameCommands;

        private List<BaseCommand> _transitionCommands;

        private int _currentFrameIndex;

        /// <summary>
        /// All child commands are built here, so Execute replays only what the model held at
        /// construction time.
        /// </summary>
        public RestoreProjectCommand(IProjectManager projectManager, ProfessionalTrackModel projectModel, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            this._projectManager = projectManager;
            this._projectModel = projectModel;
            // Besides building the lists, InitCommand writes Index on the model's clip contents.
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public async override void AfterExecuteCmd()
        {
            // Initialize and SetAspectRatio are fired without awaiting. The second reads
            // CurrentProject.AspectRatio, so a current project must be open when this runs.
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.Initialize });
            AfterExecCmd?.Invoke(new ProfessionalTrackEventEntity() { EventType = ProfessionalTrackEventType.SetAspectRatio, EventData = CurrentProject.AspectRatio });
            // 更新预览编辑
            await UpdatePreviewEdit(0);
            // 更新属性编辑 设置为空
            await UpdatePropertyEdit(new List<PropertyEditEntity>());
            // Because updateTotalTime is true, this sends a SetTotalTimeAndSeek event to frame 0,
            // tagged with LimitUpgradeAction.RestoreProject.
            PreviewSeek(0, true, LimitUpgradeAction.RestoreProject);
            // Child follow-ups run in the order tracks, then segments, then transitions, which
            // matches their order in Execute.
            _trackCommands.ForEach(t => t.AfterExecuteCmd());
            _segmentCommands.ForEach(t => t.AfterExecuteCmd());
            _transitionCommands.ForEach(t => t.AfterExecuteCmd());
            // The cover screenshot at position 0 is requested last, after every child follow-up
            // has been started.
            await TakePlayViewScreenshot(0);
        }

        public override CommandModel Execute()
        {
            // A single accumulator collects every child's output through Combine.
            CommandModel command = new CommandModel();
            _trackCommands.ForEach(t => command.Combine(t.Execute()));
            _segmentCommands.ForEach(t => command.Combine(t.Execute()));
            // Key-frame commands run after all segments, and transition commands after the key
            // frames.
            _animationKeyFrameCommands.ForEach(t => command.Combine(t.Execute()));
            _transitionCommands.ForEach(t => command.Combine(t.Execute()));
            // The base AppendPlaceholder also starts a total-frames notification.
            command.Combine(AppendPlaceholder());
            return command;
        }

        public override CommandModel UnExecute()
        {
            // Undoing a restore produces an empty CommandModel with no reverse steps.
            return new CommandModel();
        }

        /// <summary>
        /// 初始化子命执行器
        /// </summary>
        private void InitCommand()
        {
            // With a null model, an empty shell is restored instead. The track step then falls
            // back to its defaults and no segments, key frames or transitions are added.
            if (_projectModel == null)
            {
                // 工程为空，创建模型空壳结构
                _projectModel = new ProfessionalTrackModel();
            }
            //轨道命令
            RestoreTrack(_projectModel);
            //轨道片段
            RestoreSegments(_projectModel);
            //关键帧
            RestoreCustomAnimationKeyFrame(_projectModel);
            //转场
            RestoreTransition(_projectModel);
        }

        /// <summary>
        /// 还原轨道操作命令
        /// </summary>
        /// <param name="trackModel"></param>
        private void RestoreTrack(ProfessionalTrackModel trackModel)
        {
            _trackCommands = new List<BaseCommand>();
            // When the model has no media tracks, two unlocked media tracks are created instead,
            // built by the loop further down.
            if (trackModel.Tracks != null && trackModel.Tracks.Count > 0)
            {
                // Tracks are ordered by Level ascending, so levels 3, 1, 2 produce commands for 1,
                // 2, 3. Only each track's IsLocked value is carried over; its segments are
                // restored separately.
                var tracks = trackModel.Tracks.OrderBy(t => t.Level).ToList();
                if (tracks.Count > 0)
                {
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        var track = tracks[i];
                        // Each track command is flagged IsBatchUpdate, the same as the default
                        // tracks created below.
                        var command = new AddMediaTrackCommand(AfterExecCmd, track.IsLocked) { IsBatchUpdate = true };
                        _trackCommands.Add(command);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 2; i++)
                {
                    var command = new AddMediaTrackCommand(AfterExecCmd, false) { IsBatchUpdate = true };
                    _trackCommands.Add(command);
                }
            }
            // Audio tracks follow the same Level ordering as media tracks, and their commands are
            // appended after the media track commands.
            if (trackModel.AudioTracks != null && trackModel.AudioTracks.Count > 0)
            {
                var tracks = trackModel.AudioTracks.OrderBy(t => t.Level).ToList();
                if (tracks.Count > 0)
                {
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        var track = tracks[i];
                        var command = new AddAudioTrackCommand(AfterExecCmd, track.IsLocked) { IsBatchUpdate = true };
                        _trackCommands.Add(command);
                    }
                }
            }
            else
            {
                // With no saved audio tracks, exactly one unlocked audio track is created.
                var command = new AddAudioTrackCommand(AfterExecCmd, false) { IsBatchUpdate = true };
                _trackCommands.Add(command);
            }
        }
        /// <summary>
        /// 还原轨道片段
        /// </summary>
        /// <param name="trackModel"></param>
        private void RestoreSegments(ProfessionalTrackModel trackModel)
        {
            this._segmentCommands = new List<BaseCommand>();
            // 媒体轨道
            if (trackModel.Tracks != null && trackModel.Tracks.Count > 0)
            {
                // Media tracks are visited in stored order, not by Level as in RestoreTrack. Only
                // the segments within each track are sorted, by BeginTime.
                foreach (var track in trackModel.Tracks)
                {
                    var segments = track.Segments.OrderBy(t => t.BeginTime).ToList();
                    // clipIndex restarts at 0 on each track and counts only video, animation and
                    // text segments that have clip content. For example, video, filter, text at
                    // times 0, 10, 20 give the video Index 0 and the text Index 1.
                    int clipIndex = 0;
                    for (int i = 0; i < segments.Count(); i++)
                    {
                        var segment = segments[i];
                        // 媒体片段
                        if (segment.Type == MaterialType.Video)
                        {
                            // A video segment whose content is not AddClipContent is skipped and
                            // takes no index.
                            var content = segment.Content as AddClipContent;
                            if (content != null)
                            {
                                content.Index = clipIndex;// 当前片段位于轨道的第几个
                                clipIndex++;
                                _segmentCommands.Add(new BasicMediaAddCommand(content, AfterExecCmd));
                            }
                        }
                        // 滤镜片段
                        else if (segment.Type == MaterialType.Filter)
                        {
                            var content = segment.Content as AddFilterContent;
                            // Filter, effect and motion segments are read as AddFilterContent and
                            // do not advance clipIndex. Segments of any other type, including
                            // transitions, are not added here; transitions are handled by
                            // RestoreTransition.
                            _segmentCommands.Add(new BasicAddTrackFilterCommand(content.RawModel, content.TrackID, content.BeginTime, content.Duration, AfterExecCmd));
                        }
                        // 特效片段
                        else if (segment.Type == MaterialType.TrackEffect)
                        {
                            var content = segment.Content as AddFilterContent;
                            _segmentCommands.Add(new BasicAddTrackEffectCommand(content.RawModel, content.TrackID, content.BeginTime, content.Duration, AfterExecCmd));
                        }
                        // 动态效果
                        else if (segment.Type == MaterialType.Motion)
                        {
                            var content = segment.Content as AddFilterContent;
                            _segmentCommands.Add(new BasicAddTrackMotionCommand(content.RawModel, content.TrackID, content.BeginTime, content.Duration, AfterExecCmd));
                        }
                        // 动画
                        else if (segment.Type == MaterialType.Animation)
                        {
                            var content = segment.Content as AddClipContent;
                            if (content != null)
                            {
                                content.Index = clipIndex;// 当前片段位于轨道的第几个
                                clipIndex++;
                                _segmentCommands.Add(new BasicAddAnimationCommand(content, AfterExecCmd));
                            }
                        }
                        // 文字模板
                        else if (segment.Type == MaterialType.Text)
                        {
                            var content = segment.Content as AddClipContent;
                            if (content != null)
                            {
                                content.Index = clipIndex;// 当前片段位于轨道的第几个
                                clipIndex++;
                                _segmentCommands.Add(new BasicAddTextCommand(content, AfterExecCmd));
                            }
                        }
                    }
                }
            }
            // 音频轨道
            if (trackModel.AudioTracks != null && trackModel.AudioTracks.Count > 0)
            {
                // Each audio track numbers its clips from 0, in BeginTime order.
                foreach (var track in trackModel.AudioTracks)
                {
                    int clipIndex = 0;
                    var segments = track.Segments.OrderBy(t => t.BeginTime).ToList();
                    for (int i = 0; i < segments.Count(); i++)
                    {
                        var segment = segments[i];
                        // Any segment with AddClipContent is added whatever its Type, and the
                        // content's EffectIds are passed along with it.
                        if (segment.Content is AddClipContent content)
                        {
                            content.Index = clipIndex;// 当前片段位于轨道的第几个
                            clipIndex++;
                            _segmentCommands.Add(new BasicAddAudioCommand(content, content.EffectIds, AfterExecCmd));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 还原关键帧
        /// </summary>
        /// <param name="trackModel"></param>
        private void RestoreCustomAnimationKeyFrame(ProfessionalTrackModel trackModel)
        {
            _animationKeyFrameCommands = new List<BaseCommand>();
            if (trackModel.Tracks != null && trackModel.Tracks.Count > 0)
            {
                // Segments are flattened across all media tracks in stored order, unsorted.
                // RestoreSegments has already run, so each clip's Index is set.
                var segments = trackModel.Tracks.SelectMany(track => track.Segments);
                foreach (var segment in segments)
                {
                    // 视频片段
                    if (segment.Type == MaterialType.Video)
                    {
                        var content = segment.Content as AddClipContent;
                        if (content != null)
                        {
                            // The old model is built from the content and then cleared, so the
                            // "before" state has no custom key frames.
                            var oldModel = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(content);
                            oldModel.CustomAnimationKeyFrameEntities.Clear();
                            // The new model, built from the same content, keeps the saved key
                            // frames. The command therefore applies them as a change from an empty
                            // state.
                            var newModel = ClipCustomAnimationKeyFramePropertyModel.CreateClipCustomAnimationKeyFramePropertyModel(content);
                            var cmd = CommonCommandFactory.CreateEditClipCustomAnimationKeyFrameCommand(_currentFrameIndex, content, oldModel, newModel, AfterExecCmd);
                            _animationKeyFrameCommands.Add(cmd);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 还原自定义转场
        /// </summary>
        /// <param name="trackModel"></param>
        private void RestoreTransition(ProfessionalTrackModel trackModel)
        {
            _transitionCommands = new List<BaseCommand>();
            // 媒体轨道
            if (trackModel.Tracks != null && trackModel.Tracks.Count > 0)
            {
                foreach (var track in trackModel.Tracks)
                {
                    foreach (var segment in track.Segments)
                    {
                        // Only Transition segments are used. The clip A and clip B ids, the track
                        // id, the raw model, the type and the duration all come from the segment's
                        // TransitionContent.
                        if (segment.Type == MaterialType.Transition)
                        {
                            var content = segment.Content as TransitionContent;
                            // Transitions are restored from media tracks only; audio tracks are
                            // not scanned.
                            _transitionCommands.Add(new BasicAddTransitionCommand(content.ClipAID, content.ClipBID, content.TrackID, content.RawModel, content.TransitionType, content.TranTime, AfterExecCmd, false));
                        }
                    }
                }
            }
        }
    }
}
