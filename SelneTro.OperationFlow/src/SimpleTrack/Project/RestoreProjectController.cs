/*
 * Rebuilds a project's timeline from a saved OperationLog by turning its video clips, media
 * transitions, tracks, text and animation segments and audio into command objects, handled in that
 * fixed order. Within each category every command's Execute result is merged into one shared
 * CommandModel, then AfterExecuteCmd runs and the command's ProjectOper is collected into a
 * RestoreProjectEntity for that category. The merged model is sent once over IPC to the preview
 * port. The constructor's callback then receives a ProjectOperEntity carrying all collected
 * entities and the total time, and the caller blocks for up to one minute for the send to finish.
 */
using SelneTro.GAService.ITF;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.SimpleTrack.Project.Animation;
using SelneTro.OperationFlow.SimpleTrack.Project.Audio;
using SelneTro.OperationFlow.SimpleTrack.Project.Media;
using SelneTro.OperationFlow.SimpleTrack.Project.PlaceholderMedia;
using SelneTro.OperationFlow.SimpleTrack.Project.Text;
using SelneTro.OperationFlow.SimpleTrack.Project.Track;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelneTro.Common.Utls;
using System.Windows;
using SelneTro.Communication.ITF;
using SelneTro.Communication;
using System.Collections.Concurrent;
using System;
using System.Threading;
using SelneTro.UpdateService.ITF;
using SelneTro.UpdateService;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Infrastructure.Helpers;
using SelneTro.ProjectService.Helper;
using Newtonsoft.Json;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    public class RestoreProjectController
    {
        private IProjectManager _projectManager;
        protected ILog _logger;
        private IPCContainer _ipcContainer;
        private IGAService _gAService;

        /// <summary>
        /// Set by RestoreProject to a new, empty log, which AttachProjectManager installs as the
        /// current project's only operation log; the log being restored is never stored here.
        /// </summary>
        private OperationLog _stProjectFile;

        /// <summary>
        /// Handed to every command built here and invoked once more at the end of
        /// RestoreStoryTimeline with the summary of the whole restore.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        Regex regResource = new Regex(@"(\+||\-)*([0-9]+||(.)*)[0-9]+:");


        /// <summary>
        /// Resolves the project manager, logger, IPC container and analytics service from the
        /// running WPF application, so a current Application must exist when this is constructed.
        /// </summary>
        public RestoreProjectController(Action<ProjectOperEntity> afterExecCmd)
        {
            _projectManager = Application.Current.GetService<IProjectManager>();
            _logger = Application.Current.GetService<ILog>();
            _ipcContainer = Application.Current.GetService<IPCContainer>();
            _gAService = Application.Current.GetService<IGAService>();
            _afterExecCmd = afterExecCmd;
        }

        /// <summary>
        /// Clearing before adding leaves the current project with exactly one log; with no current
        /// project both steps are skipped.
        /// </summary>
        private void AttachProjectManager()
        {
           _projectManager.CurrentProject?._OperationLogs.Clear();
           _projectManager.CurrentProject?._OperationLogs.Add(_stProjectFile);
        }

        /// <summary>
        /// The open-project event is recorded before the open is attempted, so it is logged whether
        /// or not the open succeeds; errMsg is dropped and the caller only sees the returned model.
        /// </summary>
        public ProjectManagementModel OpenProject(string projectPath, bool isAutoSave)
        {
            _gAService?.RecordBehavior(new GAService.Models.Project.OpenprojectModel());
            _projectManager.OpenProject(projectPath, out ProjectManagementModel projectModel, out string errMsg);
            return projectModel;
        }

        public void RestoreProject(SelneTro.Models.Model.ProjectManagementModel.OperationLog in_stProjectFile)
        {
            // Order matters: the fresh log must be attached before the timeline commands run.
            _stProjectFile = new OperationLog();
            // 添加上当前工程到工程管理器里
            AttachProjectManager();

            RestoreStoryTimeline(in_stProjectFile);
        }

        /// <summary>
        /// 恢复视频轨
        /// </summary>
        private void RestoreStoryTimeline(SelneTro.Models.Model.ProjectManagementModel.OperationLog in_stProjectFile)
        {
            // Entities are appended in the order Video, Trans, Track, Text, Audio and passed
            // together as the Tag of the final notification.
            List<RestoreProjectEntity> projectOpers = new List<RestoreProjectEntity>();
            CommandModel cmdModel = new CommandModel();
            
            RestoreProjectEntity video = new RestoreProjectEntity();
            video.Type = RestoreEnum.Video;
            projectOpers.Add(video);
            var cmdVideo = RestoreMedia(in_stProjectFile);
            // Every command in a category is executed and merged into cmdModel before any of them
            // gets AfterExecuteCmd, and each category finishes both passes before the next one is
            // built.
            foreach (var cmd in cmdVideo)
            {
                //打包命令
                cmdModel.Combine(cmd.Execute(), true);
            }
            foreach (var cmd in cmdVideo)
            {
                cmd.AfterExecuteCmd();
                // Only real media commands contribute an entry; placeholder commands execute and
                // are notified but add nothing to the video entity.
                if (cmd is MedisAddCommand)
                {
                    video.ProjectOpers.Add((cmd as MedisAddCommand).ProjectOper);
                } 
            }
            var trans = new RestoreProjectEntity();
            trans.Type = RestoreEnum.Trans;
            projectOpers.Add(trans);
            var cmdTransition = RestoreTransition(in_stProjectFile);

            foreach (var cmd in cmdTransition)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in cmdTransition)
            {
                cmd.AfterExecuteCmd();
                // RestoreTransition only creates AddTransitionCommand objects, so this cast never
                // yields null.
                trans.ProjectOpers.Add((cmd as AddTransitionCommand).ProjectOper);
            }

            var trackEnty = new RestoreProjectEntity();
            trackEnty.Type = RestoreEnum.Track;
            projectOpers.Add(trackEnty);
            var cmdTextTrack = RestoreTextTrackAnimation(in_stProjectFile);

            foreach (var cmd in cmdTextTrack)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in cmdTextTrack)
            {
                cmd.AfterExecuteCmd();
                // RestoreTextTrackAnimation only creates AddTrackCommand objects, so the cast
                // always succeeds.
                trackEnty.ProjectOpers.Add((cmd as AddTrackCommand).ProjectOper);
            }

            // 特效轨和特效片段
            var text = new RestoreProjectEntity();
            text.Type = RestoreEnum.Text;
            projectOpers.Add(text);
            var cmdText = RestoreTextAnimation(in_stProjectFile);

            foreach (var cmd in cmdText)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in cmdText)
            {
                //通知后续命令执行的命令
                cmd.AfterExecuteCmd();
                // RestoreTextAnimation only creates these two command types, so every command adds
                // exactly one entry.
                if(cmd is AddTextCommand)
                {
                    text.ProjectOpers.Add((cmd as AddTextCommand).ProjectOper);
                }else if (cmd is AddAnimationCommand)
                {
                    text.ProjectOpers.Add((cmd as AddAnimationCommand).ProjectOper);
                }
            }

            //音频轨和音频片段
            var audio = new RestoreProjectEntity();
            audio.Type = RestoreEnum.Audio;
            projectOpers.Add(audio);
            var cmdAudio = RestoreAudio(in_stProjectFile);

            foreach (var cmd in cmdAudio)
            {
                cmdModel.Combine(cmd.Execute(), true);
            }

            foreach (var cmd in cmdAudio)
            {
                cmd.AfterExecuteCmd();
                // RestoreAudio yields at most one command covering all audio clips, which is why
                // its list of operations is added as a range.
                audio.ProjectOpers.AddRange((cmd as RestoreAudioCommand).ProjectOpers);
            }
            
            // The send callback sets this event; the notification below runs while the send is in
            // flight, and Wait returns after one minute even if the callback never fires.
            using (ManualResetEventSlim manualResetEvent = new ManualResetEventSlim(false))
            {
                _ipcContainer.SendAsync(EPort.PreviewPort, cmdModel, e => {
                    manualResetEvent.Set();
                });
                // TotalTime is read here, after every category's AfterExecuteCmd, so it reflects
                // the fully restored tracks.
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.EditMedias | ProjectOperStatus.EditTransition | ProjectOperStatus.AddTrack | ProjectOperStatus.AddTextTrackAnimation | ProjectOperStatus.AddAudioFiles,
                    TotalTime = GetTotalTime(),
                    Tag = projectOpers
                }); ;
                manualResetEvent.Wait(TimeSpan.FromMinutes(1));
            }            

        }

        //获取totalTime
        private int GetTotalTime()
        {
            // A TrackLogic is created for each call and disposed as soon as the maximum time is
            // read.
            using (TrackLogic trackLogic = new TrackLogic())
            {
                return trackLogic.GetMaxTime();
            }
        }

        /// <summary>
        /// 恢复视频轨片段
        /// </summary>
        List<BaseCommand> RestoreMedia(SelneTro.Models.Model.ProjectManagementModel.OperationLog in_stProjectFile)
        {
            List<BaseCommand> baseCommands = new List<BaseCommand>();

            var videos = in_stProjectFile._videos;
            if (videos != null)
            {
                // Sorting before filtering keeps the Track0 clips in BeginTime order, so commands
                // are created in timeline order.
                List<AddClipContent> clips = videos.OrderBy(t => t.BeginTime).ToList();
                // TrackID是Track0为视频片段
                clips.RemoveAll(t => t.TrackID != "Track0");

                for (int i = 0; i < clips.Count; i++)
                {
                    var model = clips[i];
                    // A default attribute model is supplied so later steps see a non-null
                    // AttributeInfo.
                    if (model.AttributeInfo == null)
                        model.AttributeInfo = new SelneTro.Models.PropertyEffects.EffectAttributeModel();
                    // Pictures get a fixed length of 125 frames starting at 0; for other media a
                    // non-zero In is reset to 0 and the length widened to the whole source
                    // duration in frames, keeping the old length if that conversion gives 0 or
                    // less.
                    if (model.RawModel.Category.Equals("pictures", StringComparison.InvariantCultureIgnoreCase))
                    {
                        model.RawModel.In = 0;
                        model.RawModel.FpsLength = 125;
                    }
                    else
                    {
                        if (model.RawModel.In != 0)
                        {
                            int srcFpsLength = FrameUtil.ConvertToFrame(model.RawModel.Duration, model.RawModel.Fps);
                            model.RawModel.In = 0;
                            if (srcFpsLength > 0)
                            {
                                model.RawModel.FpsLength = srcFpsLength;
                            }

                        }
                    }
                    // Runs after the RawModel adjustments because CalculateSource reads
                    // RawModel.FpsLength when working out the speed.
                    CalculateSource(model);
                    BaseCommand cmd = null;
                    // A placeholder command receives only the clip duration; all other clips pass
                    // the whole clip model.
                    if (model.PlaceholderMedia)
                    {
                        cmd = new AddPlaceholderMediaCommand(model.Duration, _afterExecCmd, true);
                    }
                    else
                    {
                        cmd = new MedisAddCommand(model, _afterExecCmd);
                    }
                    cmd.IsBatchUpdate = true;
                    baseCommands.Add(cmd);
                }
            }
            
            return baseCommands;
        }

        /// <summary>
        /// 计算素材起止时间
        /// </summary>
        /// <param name="clipContent"></param>
        private void CalculateSource(AddClipContent clipContent)
        {
            //媒体本身的选中入点
            var in_media = int.Parse(clipContent.In);
            //模板本身的时间长度
            var clip_media = TimeConverter.GetFPSLength(int.Parse(clipContent.Out) - in_media);
            if (clipContent.RawModel.Category.Equals("pictures", StringComparison.InvariantCultureIgnoreCase))
            {
                clipContent.SourceStart = 0;
                clipContent.SourceDuration = 30 * 25;
            }
            else
            {
                //被选中媒体的时间速度
                var speed = SelneTro.ProjectService.Helper.ClipHelper.GetSpeed(clipContent.Resource);
                //一开始called_media的速度
                var actualSpeed = SelneTro.ProjectService.Helper.ClipHelper.CalculationActualSpeed(clipContent.RawModel.FpsLength, speed);
                //实际媒体的选中入点
                var actualIn_media = in_media * actualSpeed;
                //实际的媒体的时间长度
                var actualClip_media = clip_media * actualSpeed;

                //设置In和Duration都是按媒体本身的。计算在timeline中的真实位置
                clipContent.SourceStart = (int)actualIn_media;
                clipContent.SourceDuration = (int)Math.Round(actualClip_media, MidpointRounding.AwayFromZero);
            }
        }

        private string GetResourceRealFileName(string filename)
        {
            return regResource.Replace(filename, "");
        }

        List<BaseCommand> RestoreTransition(SelneTro.Models.Model.ProjectManagementModel.OperationLog in_stProjectFile)
        {
            // Only transitions on the media track are restored; other transition categories are
            // ignored.
            List<BaseCommand> baseCommands = new List<BaseCommand>();
            //视频轨的转场
            var mediaTransitionData = in_stProjectFile._transitions.FindAll(t => t.TrackType == Models.Model.EnumType.TransitionCategory.MeidaTransition);//视频轨的转场
            Dictionary<string, string> checkA_B = new Dictionary<string, string>();
            foreach (var item in mediaTransitionData)
            {
                //进行ClipA和ClipB片段的组合
                string MedisA_MedisB = item.ClipAID + item.ClipBID;
                if (!checkA_B.ContainsKey(MedisA_MedisB))
                {
                    checkA_B[MedisA_MedisB] = MedisA_MedisB;
                    // The position comes from the ClipA video entry; if no video has that ID, Find
                    // returns null and reading Index throws.
                    int clipIndex = in_stProjectFile._videos.Find(t => t.ID == item.ClipAID).Index;
                    var cmd = new AddTransitionCommand(item.RawModel, item.TransitionType, item.Duration, clipIndex, _afterExecCmd, true, true);
                    cmd.IsBatchUpdate = true;
                    baseCommands.Add(cmd);
                }
            }
            return baseCommands;
        }

        /// <summary>
        /// Creates one empty AddTrackCommand per saved track; no track data is passed, so only the
        /// number of tracks affects the result. No tracks yields an empty list.
        /// </summary>
        List<BaseCommand> RestoreTextTrackAnimation(SelneTro.Models.Model.ProjectManagementModel.OperationLog in_stProjectFile)
        {
           List<BaseCommand> animationCmd = new List<BaseCommand>();
            if (in_stProjectFile.Tracks == null || in_stProjectFile.Tracks.Count == 0)
            {
                return animationCmd;
            }
            List<AddTrackContent> animeTracks = in_stProjectFile.Tracks.OrderBy(t => t.Level).ToList();
            if (animeTracks != null && animeTracks.Count > 0)
            {
                for (int i = 0; i < animeTracks.Count; i++)
                {
                    var cmd = new AddTrackCommand(_afterExecCmd);
                    cmd.IsBatchUpdate = true;
                    animationCmd.Add(cmd);
                }
            }
            return animationCmd;
        }


        /// <summary>
        /// Each non-empty track's segments are re-sorted by BeginTime and written back, then each
        /// segment's timing is rebuilt in place on the input log. Only Text and Animation segments
        /// produce commands; other material types are skipped.
        /// </summary>
        List<BaseCommand> RestoreTextAnimation(SelneTro.Models.Model.ProjectManagementModel.OperationLog in_stProjectFile)
        {
            List<BaseCommand> baseCommands = new List<BaseCommand>();

            if (in_stProjectFile.Tracks == null)
            {
                return baseCommands;
            }

            foreach (var animeTrack in in_stProjectFile.Tracks)
            {
                if (animeTrack == null || animeTrack.Segments.Count == 0)
                {
                    continue;
                }
                //重新按BeginTime排序
                animeTrack.Segments = animeTrack.Segments.OrderBy(t=>t.BeginTime).ToList();
                foreach (var animeSeg in animeTrack.Segments)
                {
                    //Id要与原先xml中保持一致
                    var seg = animeSeg;
                    // BlankLength is treated as the segment's timeline start and replaces
                    // BeginTime.
                    var beginTime = int.Parse(animeSeg.BlankLength); 
                    if (seg.BeginTime != beginTime)
                    {
                        seg.BeginTime = beginTime;
                    }
                    // The trim is In minus the raw material's own In, floored at 0. Example:
                    // BlankLength 100, In 30, raw In 10, Out 80 gives a trim of 20, a duration of
                    // 60 and an EndTime of 160; with raw In 40 the trim is 0 and the duration is
                    // 80.
                    var _in = Math.Max(int.Parse(seg.In) - seg.RawModel.In, 0);
                    var duration = int.Parse(seg.Out) - _in;
                    seg.EndTime = seg.BeginTime + duration;
                    switch (seg.RawModel._Type)
                    {

                        case SelneTro.Models.MaterialType.Text:
                            var addTextCmd = new AddTextCommand(seg, _afterExecCmd);
                            addTextCmd.IsBatchUpdate = true;
                            baseCommands.Add(addTextCmd);
                            break;
                        case SelneTro.Models.MaterialType.Animation:
                            var animationCmd = new AddAnimationCommand(seg, _afterExecCmd);
                            animationCmd.IsBatchUpdate = true;
                            baseCommands.Add(animationCmd);
                            break;
                        default:
                            break;
                    }
                }
            }
            return baseCommands;
        }

        /// <summary>
        /// Returns an empty list for null data or no audio; otherwise UpdateAudioSort runs first
        /// and every audio clip is restored through one shared command.
        /// </summary>
        List<BaseCommand> RestoreAudio(OperationLog  projectData)
        {
            List<BaseCommand> baseCommands = new List<BaseCommand>();

            if (projectData != null && projectData._Audios.Any())
            {
                projectData.UpdateAudioSort();
                foreach (var item in projectData._Audios)
                {
                    // Frame rates of 1 or less fall back to 25 fps before the full length in
                    // frames is computed.
                    double fps = item.ClipData.RawModel.Fps > 1 ? item.ClipData.RawModel.Fps : 25;
                    int frameLength = FrameUtil.ConvertToFrame(item.ClipData.RawModel.Duration, fps);
                    // A clip shorter than its full source is widened to the whole source starting
                    // at frame 0, and the fallback fps is stored with it; longer or equal lengths
                    // are left unchanged.
                    if (item.ClipData.RawModel.FpsLength < frameLength)
                    {
                        item.ClipData.RawModel.In = 0;
                        item.ClipData.RawModel.Fps = fps;
                        item.ClipData.RawModel.FpsLength = frameLength;
                    }
                }

                var cmd = new RestoreAudioCommand(projectData._Audios, _afterExecCmd, true);
                baseCommands.Add(cmd);
            }

            return baseCommands;
        }
    }



}
