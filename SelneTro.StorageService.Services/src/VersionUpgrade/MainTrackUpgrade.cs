using SelneTro.Models.Model.ProfessionalTrack.Enum;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;
using SelneTro.StorageService.Services.VersionUpgrade.TrackItem;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace SelneTro.StorageService.Services.VersionUpgrade
{
    /// <summary>
    ///     主轨迁移
    /// </summary>
    internal class MainTrackUpgrade
    {
        /// <summary>
        /// Entry point; the material list is only read by the pre-8.0.0 revision, while the main
        /// track is built from operationLog._videos.
        /// </summary>
        public static void Upgrade(List<MaterialModel> materialModelList, OperationLog operationLog,
            ProfessionalTrackModel professionalTrack, Version projectVersion)
        {
            ConvertMainTrack(materialModelList, operationLog, professionalTrack, projectVersion);
        }

        private static void ConvertMainTrack(List<MaterialModel> materialModelList,
            OperationLog operationLog,
            ProfessionalTrackModel professionalTrack,
            Version projectVersion
        )
        {
            // A single main track with key "Track1" at level 1 receives every converted main-track
            // clip.
            var trackContent = new TrackContent(trackType: TrackType.Main, trackKey: "Track1", isMet: false)
            {
                Level = 1
            };
            // The track is registered before any clip is converted, so a converter that throws
            // leaves an empty or partly filled main track in professionalTrack.
            professionalTrack.Tracks.Add(trackContent);

            //2023年11月27日 21:04:17 修复主轨上剪辑的的信息，如duration无效问题
            FixSimpleTrackMaterialFrame(materialModelList, operationLog, projectVersion);

            // Clips are converted in Index order, each at its own BeginTime, which the revision
            // below may just have recomputed; placeholder clips produce no track item.
            foreach (var clipContent in operationLog._videos.OrderBy(t => t.Index).ToList())
                if (!clipContent.PlaceholderMedia)
                {
                    var materialModel = clipContent.RawModel;
                    // Only Video and Text material types are valid on the main track; any other
                    // _Type aborts the whole upgrade with an exception.
                    if (materialModel._Type == MaterialType.Video)
                        ConvertMediaClipContent(trackContent, clipContent, clipContent.BeginTime, projectVersion);
                    else if (materialModel._Type == MaterialType.Text)
                        MainTrackTextItem.Upgrade(trackContent, operationLog, clipContent,
                            clipContent.BeginTime);
                    else
                        throw new Exception(
                            $"ConvertMainTrack fail.Can`t find ClipContent material _Type:[{materialModel._Type}]");
                }
        }

        /// <summary>
        /// Lays the clips end to end from frame 0 in list order, so the caller must pass them
        /// already sorted by Index.
        /// </summary>
        private static void RecoveryMainTrackBeginEndTime(List<AddClipContent> videos)
        {
            var itemBeginTime = 0;
            foreach (var item in videos)
            {
                item.BeginTime = itemBeginTime;
                // EndTime covers Out minus In frames; for example, In "10" and Out "59" at
                // BeginTime 0 give EndTime 49.
                item.EndTime = item.BeginTime + int.Parse(item.Out) - int.Parse(item.In);
                // The next clip starts after this clip's Duration, not after EndTime, so the
                // running start is driven by the Duration property.
                itemBeginTime += item.Duration;
            }
        }

        /// <summary>
        ///     转换主轨：视频图片素材
        /// </summary>
        /// <param name="trackContent"></param>
        /// <param name="clipContent"></param>
        private static void ConvertMediaClipContent(TrackContent trackContent, AddClipContent clipContent, int beginTime,
            Version projectVersion)
        {
            var materialModel = clipContent.RawModel;
            // Video-type materials split by Category into video or picture items; any other
            // category throws.
            if (materialModel.Category == MediaType.Videos)
                VideoTrackItem.Upgrade(trackContent, clipContent, beginTime, projectVersion);
            else if (materialModel.Category == MediaType.Pictures)
                ImageTrackItem.Upgrade(trackContent, clipContent, beginTime, projectVersion);
            else
                throw new Exception("ConvertMediaClipContent fail.Can`t find material Category:[" +
                                    materialModel.Category + "]");
        }

        /// <summary>
        ///     2023年11月27日 21:04:17 修复简易模式下8.0.0版本前，trackItem的RawModel.Durarion错误
        /// </summary>
        /// <param name="materialModelList"></param>
        /// <param name="operationLog"></param>
        /// <param name="projectVersion"></param>
        private static void FixSimpleTrackMaterialFrame(List<MaterialModel> materialModelList,
            OperationLog operationLog, Version projectVersion)
        {
            if (projectVersion < new Version(8, 0, 0, 0))
            {
                // The cached MediaData.dat is deleted so that media data is built again from the
                // source files.
                if (File.Exists(Path.Combine(PathUtils.MaterialCachePath, @"MediaData.dat")))
                    File.Delete(Path.Combine(PathUtils.MaterialCachePath, @"MediaData.dat"));

                //2023年09月18日 15:22:34 重新检查工程文件，并修复错误的字段
                ReviseProject(materialModelList, operationLog);
            }
        }

        /// <summary>
        /// 修订工程问题
        /// </summary>
        /// <param name="materialModelList"></param>
        /// <param name="operationLog"></param>
        private static void ReviseProject(List<MaterialModel> materialModelList,
            OperationLog operationLog)
        {
            // The sorted list is what both layout passes use, so positions follow Index and not
            // the stored order of _videos.
            var videos = operationLog._videos.OrderBy(s => s.Index).ToList();
            //恢复主轨起始时间
            RecoveryMainTrackBeginEndTime(videos);

            // IDs are recomputed first, then material lengths are re-probed, then clip Out points
            // and dependent audio are corrected. The layout pass runs again afterwards because
            // ReviseClips can shorten Out values.
            ReviseMaterialId(materialModelList, operationLog);
            ReviseMaterialFpsAndDuration(materialModelList);
            ReviseClips(operationLog);
            // 恢复主轨起始时间
            RecoveryMainTrackBeginEndTime(videos);
        }

        /// <summary>
        /// 修订材料ID，重新计算
        /// </summary>
        /// <param name="materialModelList"></param>
        /// <param name="operationLog"></param>
        private static void ReviseMaterialId(List<MaterialModel> materialModelList,
            OperationLog operationLog)
        {
            // With a null or empty material list this returns before the operation log is touched,
            // so clip IDs in the log also stay as they were.
            if (materialModelList == null || materialModelList.Count == 0)
                return;
            //更新材料的MD5
            foreach (var materialModel in materialModelList.Where(materialModel =>
                     materialModel._Type == MaterialType.Video || materialModel._Type == MaterialType.Audio))
                materialModel.ID = MD5Utl.GetMD5String(materialModel.SourceFileAddress);

            // Audio clips are hashed only when their download URL is empty and their source path
            // lies outside Configs\Templates\Music; main-track clips only when they are
            // non-placeholder video.
            if (operationLog == null)
                return;
            //更新音频MD5
            foreach (var audio in operationLog._Audios)
                if (audio.ClipData.RawModel.MaterialDownLoadUrl == "" &&
                    !audio.ClipData.RawModel.SourceFileAddress.Contains(@"Configs\Templates\Music"))
                    audio.ClipData.RawModel.ID = MD5Utl.GetMD5String(audio.ClipData.RawModel.SourceFileAddress);

            //更新视频MD5
            foreach (var clipContent in operationLog._videos)
                if (!clipContent.PlaceholderMedia && clipContent.RawModel._Type == MaterialType.Video)
                    clipContent.RawModel.ID = MD5Utl.GetMD5String(clipContent.RawModel.SourceFileAddress);
        }

        /// <summary>
        /// 修复素材fps和duration
        /// </summary>
        /// <param name="materialModelList"></param>
        private static void ReviseMaterialFpsAndDuration(List<MaterialModel> materialModelList)
        {
            // Skipped entirely for a null or empty list.
            if (materialModelList == null || materialModelList.Count == 0)
                return;

            // The file-operation service supplies the video and audio extension lists and the
            // ffmpeg probe used below.
            var fileOpration = ApplicationServiceExtensions.GetService<IFileOpration>(Application.Current);
            foreach (var materialModel in materialModelList)
            {
                var preFileInfo = new FileInfo(materialModel.PreviewPath);
                // Only video-category videos, audio and form materials are probed, and only when
                // the preview file exists and its extension, dot included, appears in either
                // extension list.
                if ((materialModel._Type == MaterialType.Video && materialModel.Category == MediaType.Videos) ||
                    materialModel._Type == MaterialType.Audio || materialModel._Type == MaterialType.Form)
                    if (File.Exists(materialModel.PreviewPath) &&
                        (fileOpration.VideoTypeList.Contains(preFileInfo.Extension) ||
                         fileOpration.AudioTypeList.Contains(preFileInfo.Extension)))
                    {
                        //获取视频素材的fps和duration
                        materialModel.FpsLength = GetVideoAudioLength(materialModel.PreviewPath, 1,
                            materialModel._Type);
                        // Duration is always rewritten from the newly probed frame count, so the
                        // two fields stay consistent.
                        materialModel.Duration = FrameUtil.ConvertToFrameTimeString(materialModel.FpsLength);
                    }
            }
        }

        private static void ReviseClips(OperationLog operationLog)
        {
            if (operationLog == null)
                return;
            // The main track runs first because it can shift, shorten, remove and re-sort audio
            // clips before the second pass goes over _Audios.
            ReviseSimpleMainTackAudioClips(operationLog);
            ReviseSimpleTackAudioClips(operationLog);
        }

        /// <summary>
        /// 修订主轨上带音频的视频片段情况
        /// </summary>
        /// <param name="operationLog"></param>
        private static void ReviseSimpleMainTackAudioClips(OperationLog operationLog)
        {
            //获取文件夹文件
            var durationDict = new Dictionary<string, int>();
            // Timeline frame at which the current main-track clip ends, accumulated from clip
            // Durations in Index order.
            var mainTrackItemEndTime = 0;
            var fileOpration = ApplicationServiceExtensions.GetService<IFileOpration>(Application.Current);
            // Each clip still advances the end point, even when it is not checked, so the
            // positions of later clips stay correct.
            foreach (var clip in operationLog._videos.OrderBy(s => s.Index))
            {
                var materialFileInfo = new FileInfo(clip.RawModel.PreviewPath);
                //2023年11月25日 15:52:31 主轨上干扰信息回复
                if (clip.RawModel.Category != MediaType.Videos || (clip.RawModel.Category == MediaType.Videos &&
                                                                   !fileOpration.VideoTypeList.Contains(materialFileInfo
                                                                       .Extension.ToLower())))
                {
                    // Non-video clips and videos whose lower-cased extension is not a known video
                    // type are only counted.
                    mainTrackItemEndTime += clip.Duration;
                    continue;
                }

                // A video whose preview file is missing cannot be probed, so it is only counted.
                if (!File.Exists(clip.RawModel.PreviewPath))
                {
                    mainTrackItemEndTime += clip.Duration;
                    continue;
                }
                //读取速度
                var speed = GetSpeed(clip.Resource);
                //读取Duration
                if (!durationDict.TryGetValue(clip.RawModel.PreviewPath, out var newDuration))
                {
                    // Each preview path is probed once and then reused from durationDict by later
                    // clips that share the same source.
                    newDuration = GetVideoAudioLength(clip.RawModel.PreviewPath, 1, clip.RawModel._Type);
                    durationDict[clip.RawModel.PreviewPath] = newDuration;
                }

                //校正duration
                var oldDuration = clip.RawModel.FpsLength;
                // The material's stored length is replaced only when the probed frame count
                // differs.
                if (newDuration != oldDuration)
                {
                    //不相同则替换duration
                    clip.RawModel.FpsLength = newDuration;
                    clip.RawModel.Duration = FrameUtil.ConvertToFrameTimeString(newDuration);
                }

                //计算带速度的总时长
                var sourceSpeedTotalFrames = (int)(newDuration / speed);
                // Frames the source yields at this clip's speed, truncated; for example, 300
                // frames at speed 2 give 150.
                clip.SourceSpeedTotalFrames = sourceSpeedTotalFrames;
                // Out is stored as a string of frames and parsed here; a non-numeric value throws.
                var oldOutFrame = int.Parse(clip.Out);
                //计算应得的Out，as：Out = 0.46 默认出点0.48 所以0.46-0.01是0.45
                var correctOutFrame = TimeConverter.GetOut(sourceSpeedTotalFrames);
                // Only an Out beyond what the source can now provide is corrected; clips with
                // enough frames just advance the end point.
                if (correctOutFrame < oldOutFrame)
                {
                    //发现预期的少于实际的，说明是素材出现了降低
                    var outOffSet = correctOutFrame - oldOutFrame;
                    var correctOut = oldOutFrame + outOffSet;
                    // outOffSet is negative, so Out ends at exactly correctOutFrame; for example,
                    // old Out 200 and correct 149 give an offset of -51 and a new Out of 149.
                    clip.Out = correctOut.ToString();

                    //主轨项目长度叠加
                    mainTrackItemEndTime += clip.Duration + outOffSet;
                    //如果有带音频的话，修正音频
                    foreach (var addTrackContent in operationLog.Tracks)
                    {
                        // In each other track, the earliest segment that starts before the main
                        // clip's new end and does not end before it spans that point, so it is
                        // trimmed by the same offset.
                        var firstClip = addTrackContent.Segments.OrderBy(s => s.BeginTime).FirstOrDefault(s =>
                            s.BeginTime < mainTrackItemEndTime && !(s.EndTime < mainTrackItemEndTime));
                        if (firstClip != null)
                        {
                            //修改前置片段的Out
                            var newOutFrame = int.Parse(firstClip.Out) + outOffSet;
                            // A trimmed segment shorter than TimeConverter.GetMinFPS() frames is
                            // dropped from its track.
                            firstClip.Out = newOutFrame.ToString();
                            firstClip.EndTime += outOffSet;

                            //如果剩余长度过小整体删除
                            if (firstClip.Duration < TimeConverter.GetMinFPS())
                                addTrackContent.Segments.Remove(firstClip);
                        }

                        //贴轨排序处理下
                        foreach (var addClipContent in addTrackContent.Segments.Where(s =>
                                     s.BeginTime >= mainTrackItemEndTime))
                        {
                            // Segments that start at or after the new end are moved earlier by the
                            // offset, in BlankLength as well as in Begin and End times.
                            var newBlankLength = int.Parse(addClipContent.BlankLength) + outOffSet;
                            addClipContent.BlankLength = newBlankLength.ToString();
                            addClipContent.BeginTime += outOffSet;
                            addClipContent.EndTime = addClipContent.EndTime + outOffSet;
                        }
                    }

                    //适配音频
                    var correctAudios =
                        operationLog._Audios.OrderBy(s => s.ClipData.BeginTime).ToList();
                    // Audio clips get the same treatment as the segments: the one spanning the new
                    // end is trimmed, later ones are shifted.
                    var firstAudio =
                        correctAudios.FirstOrDefault(s =>
                            s.ClipData.BeginTime < mainTrackItemEndTime &&
                            !(s.ClipData.EndTime < mainTrackItemEndTime));
                    if (firstAudio != null)
                    {
                        var newOutFrame = int.Parse(firstAudio.ClipData.Out) + outOffSet;
                        firstAudio.ClipData.Out = newOutFrame.ToString();
                        firstAudio.ClipData.EndTime += outOffSet;

                        // Removal is from the sorted copy, which takes effect when the copy is
                        // written back below.
                        if (firstAudio.ClipData.Duration < TimeConverter.GetMinFPS())
                            correctAudios.Remove(firstAudio);
                    }

                    // Uses the updated end point, so audio that started exactly at the old end
                    // moves along with the shortened clip.
                    foreach (var item in correctAudios.Where(s =>
                                 s.ClipData.BeginTime >= mainTrackItemEndTime))
                    {
                        var newBlankLength = int.Parse(item.ClipData.BlankLength) + outOffSet;
                        item.ClipData.BlankLength = newBlankLength.ToString();
                        item.ClipData.BeginTime += outOffSet;
                        item.ClipData.EndTime += outOffSet;
                    }

                    // _Audios is replaced by the copy, which leaves it ordered by BeginTime and
                    // without any removed clip.
                    operationLog._Audios = correctAudios;
                }
                else
                {
                    // Unchanged clips advance the end point by their full Duration.
                    mainTrackItemEndTime += clip.Duration;
                }
            }
        }

        /// <summary>
        /// 修订非主轨音频情况
        /// </summary>
        /// <param name="operationLog"></param>
        private static void ReviseSimpleTackAudioClips(OperationLog operationLog)
        {
            //获取文件夹文件
            var durationDict = new Dictionary<string, int>();
            // Running total of the negative Out corrections applied to earlier audio clips in
            // _Audios order.
            var outOffset = 0;

            var fileOpration = ApplicationServiceExtensions.GetService<IFileOpration>(Application.Current);
            // Clips whose lower-cased extension is not an audio type are skipped entirely, fade
            // rebuild included.
            foreach (var audioClipContent in operationLog._Audios)
            {
                var materialFileInfo = new FileInfo(audioClipContent.ClipData.RawModel.PreviewPath);
                if (!fileOpration.AudioTypeList.Contains(materialFileInfo.Extension.ToLower()))
                    continue;
                // A clip whose file is missing keeps its Out and BlankLength but still gets its
                // fades rebuilt below.
                if (File.Exists(audioClipContent.ClipData.RawModel.PreviewPath))
                {
                    //读取速度
                    var speed = GetSpeed(audioClipContent.ClipData.Resource);
                    //读取Duration
                    if (!durationDict.TryGetValue(audioClipContent.ClipData.RawModel.PreviewPath, out var newDuration))
                    {
                        // Probed lengths are cached per preview path, as on the main track.
                        newDuration =
                            GetVideoAudioLength(audioClipContent.ClipData.RawModel.PreviewPath, 1,
                                audioClipContent.ClipData.RawModel._Type);
                        durationDict[audioClipContent.ClipData.RawModel.PreviewPath] = newDuration;
                    }

                    //计算带速度的总时长
                    var sourceSpeedTotalFrames =
                        (int)(newDuration / speed);
                    // For example, 441 probed frames at speed 1.5 give 294 frames.
                    audioClipContent.ClipData.SourceSpeedTotalFrames = sourceSpeedTotalFrames;
                    var oldOutFrame = int.Parse(audioClipContent.ClipData.Out);
                    //计算应得的Out，as：Out = 0.46 默认出点0.48 所以0.46-0.01是0.45
                    var correctOutFrame = TimeConverter.GetOut(sourceSpeedTotalFrames);
                    // Only clips whose Out runs past the source are corrected; the material's
                    // stored length is updated only in that case.
                    if (oldOutFrame > correctOutFrame)
                    {
                        //素材出现降速的话 之后剪辑点到起始点超出素材长度的话需要减小
                        var outOffSet = correctOutFrame - oldOutFrame;
                        // This clip's offset is negative, the corrected Out minus the old Out.
                        var oldBlankLength = int.Parse(audioClipContent.ClipData.BlankLength);
                        // BlankLength moves by the offsets of earlier shortened clips, taken
                        // before this clip's own offset is added. For example, first clip −50:
                        // blank unchanged, total −50; second clip −20: blank −50, total −70.
                        var correctBlankLength = oldBlankLength + outOffset;
                        //叠加总的长度
                        outOffset += outOffSet;
                        // Equals correctOutFrame.
                        var correctOut = oldOutFrame + outOffSet;

                        //更新素材长度为真实值
                        audioClipContent.ClipData.RawModel.FpsLength = newDuration;
                        // The material length is set to the probed, speed-independent frame count.
                        audioClipContent.ClipData.RawModel.Duration = FrameUtil.ConvertToFrameTimeString(newDuration);
                        //2.素材时间起始时间位置不变
                        audioClipContent.ClipData.BlankLength = correctBlankLength.ToString();
                        audioClipContent.ClipData.Out = correctOut.ToString();
                    }
                }

                //3.Fade也需要更新
                UpdateAudioFade(audioClipContent);
            }
        }

        /// <summary>
        /// 获取音频淡入淡出
        /// </summary>
        /// <param name="audioClipContent"></param>
        /// <param name="fadeIn"></param>
        /// <param name="fadeOut"></param>
        /// <param name="volume"></param>
        private static void GetAudioEffectData(AudioClipContent audioClipContent, out int fadeIn, out int fadeOut,
            out double volume)
        {
            // Defaults of no fade and unit gain are returned when the clip has no matching
            // effects; effects with other titles are ignored, and a later effect with the same
            // title overrides an earlier one.
            fadeIn = 0;
            fadeOut = 0;
            volume = 1;
            foreach (var addFilterContent in audioClipContent.Effects)
                switch (addFilterContent.Title)
                {
                    case "volumefadein":
                        {
                            var @in = int.Parse(addFilterContent.In);
                            var @out = int.Parse(addFilterContent.Out);
                            // Fade lengths count both ends, so In 0 and Out 24 give 25 frames.
                            fadeIn = @out - @in + 1;
                            break;
                        }
                    case "volume":
                        // This expects a "gain" entry on every "volume" effect, and parses it with
                        // the invariant culture.
                        volume = double.Parse(addFilterContent.Property["gain"].ToString(), CultureInfo.InvariantCulture);
                        break;
                    case "volumefadeout":
                        {
                            var @in = int.Parse(addFilterContent.In);
                            var @out = int.Parse(addFilterContent.Out);
                            fadeOut = @out - @in + 1;
                            break;
                        }
                }

            //计算剪辑长度
            var dura = int.Parse(audioClipContent.ClipData.Out) - int.Parse(audioClipContent.ClipData.In);
            //1秒以内的不行
            if (fadeIn > dura)
            {
                //如果淡入都大于剪辑点则把淡出设置为0
                fadeIn = dura;
                // The clip length is Out minus In without the extra frame, and fades are clamped
                // into it. For example, a length of 100 with fade-in 30 and fade-out 90 gives
                // fade-out 70. A fade-in longer than the clip takes it all and leaves no fade-out.
                fadeOut = 0;
            }
            else if (fadeOut > dura - fadeIn)
            {
                // The fade-out keeps whatever length is left after the fade-in.
                fadeOut = dura - fadeIn;
            }

            //设置淡入淡出
            if (fadeIn < FrameUtil.DefaultFps)
                fadeIn = 0;
            // Any fade shorter than FrameUtil.DefaultFps frames is dropped, so only fades of at
            // least that many frames survive.
            if (fadeOut < FrameUtil.DefaultFps)
                fadeOut = 0;
        }

        /// <summary>
        /// 更新音频fade，时间长度by v6.7.0 加入边界动画
        /// </summary>
        /// <param name="audioClipContent"></param>
        private static void UpdateAudioFade(AudioClipContent audioClipContent)
        {
            //获取淡入淡出度
            GetAudioEffectData(audioClipContent, out var fadeIn,
                out var fadeOut,
                out var volume);
            // Reads the fades and volume from the current effects, then clears and rebuilds them,
            // with positions placed on the timeline through BlankLength.
            var clip = audioClipContent.ClipData;
            var blankLength = int.Parse(audioClipContent.ClipData.BlankLength);

            //清空原来特技
            audioClipContent.Effects.Clear();

            // For example, blank 100, In 0, Out 249 and both fades 50 give a fade-in over frames
            // 100 to 149 and a fade-out over frames 300 to 349.
            var fadeInStart = blankLength;
            var fadeInEnd = blankLength + Math.Max(0, fadeIn - 1);
            var inFrame = int.Parse(clip.In);
            var outFrame = int.Parse(clip.Out);
            // The fade-out ends at the clip's last timeline frame, blank plus Out minus In, and
            // starts fadeOut−1 frames earlier; with no fade-out, start and end are the same.
            var fadeOutStart = blankLength + outFrame - Math.Max(0, fadeOut - 1) - inFrame;
            var fadeOutEnd = blankLength + outFrame - inFrame;
            //淡入音频特技
            if (fadeIn != 0 && fadeInStart != fadeInEnd)
            {
                // The fade-in ramps to the clip's volume, passed as its End property.
                var keyValuePairs = new VolumeFadeInProperty
                {
                    End = volume.ToString(CultureInfo.InvariantCulture)
                }.ToDictionaryByDataMember();
                // The keys become object-typed so that the dictionary can be assigned to Property.
                var dict = keyValuePairs.ToDictionary(k => (object)k.Key, k => k.Value);
                var addFilterContent = new AddFilterContent
                {
                    In = fadeInStart.ToString(),
                    Out = fadeInEnd.ToString(),
                    Title = "volumefadein",
                    TrackID = clip.TrackID,
                    Index = -1,
                    RawModel = clip.RawModel,
                    Property = dict
                };
                audioClipContent.Effects.Add(addFilterContent);
            }

            //音量特技
            if (volume != 1)
            {
                // A constant-gain effect runs from the end of the fade-in to the start of the
                // fade-out; with no fades it spans the whole clip. It is added only when the gain
                // is not exactly 1.
                var keyValuePairs = new VolumeProperty
                {
                    Gain = volume.ToString(CultureInfo.InvariantCulture)
                }.ToDictionaryByDataMember();
                var dict = keyValuePairs.ToDictionary(k => (object)k.Key, k => k.Value);
                var addFilterContent = new AddFilterContent
                {
                    In = fadeInEnd.ToString(),
                    Out = fadeOutStart.ToString(),
                    Title = "volume",
                    TrackID = clip.TrackID,
                    Index = -1,
                    Property = dict,
                    RawModel = clip.RawModel
                };
                audioClipContent.Effects.Add(addFilterContent);
            }

            // The effects are added in the order fade-in, volume, fade-out, each with Index −1 and
            // the clip's TrackID and material.
            if (fadeOut != 0 && fadeOutStart != fadeOutEnd)
            {
                // The fade-out carries the volume as its Gain property.
                var keyValuePairs = new VolumeFadeOutProperty
                {
                    Gain = volume.ToString(CultureInfo.InvariantCulture)
                }.ToDictionaryByDataMember();
                var dict = keyValuePairs.ToDictionary(k => (object)k.Key, k => k.Value);
                var addFilterContent = new AddFilterContent
                {
                    In = fadeOutStart.ToString(),
                    Out = fadeOutEnd.ToString(),
                    Title = "volumefadeout",
                    TrackID = clip.TrackID,
                    Index = -1,
                    RawModel = clip.RawModel,
                    Property = dict
                };
                audioClipContent.Effects.Add(addFilterContent);
            }
        }

        /// <summary>
        /// 获取速度，【2.1:2:1.mp4】
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        private static double GetSpeed(string resource)
        {
            // Parses the first colon-separated field with the current culture; "2.1:2:1.mp4" gives
            // 2.1, while a plain path or non-numeric field leaves 1.
            double speed = 1;
            var fields = resource.Split(':');
            // A negative speed is used as its absolute value.
            if (fields.Length != 0 &&
                double.TryParse(fields[0], out var parseSpeed) && parseSpeed != 1)
                speed = Math.Abs(parseSpeed);
            return speed;
        }

        /// <summary>
        /// 获取素材的长度
        /// </summary>
        /// <param name="resourceFile"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        private static int GetVideoAudioLength(string resourceFile, double speed, MaterialType materialType)
        {
            var fileOpration = ApplicationServiceExtensions.GetService<IFileOpration>(Application.Current);
            // A speed other than 1 probes through a "timewarp:speed:file" resource; every caller
            // here passes 1, so the plain file is probed.
            var probeResource = $"{"timewarp"}:{speed}:{resourceFile}";
            if (speed == 1)
                probeResource = resourceFile;
            // Lengths come from the ffmpeg probe of the file-operation service.
            var properties = fileOpration.GetProperties(Communication.EPort.Ffmpeg, probeResource, "");
            // Form materials report their audio stream length, like audio.
            switch (materialType)
            {
                case MaterialType.Video:
                    return properties.Video.Length;
                case MaterialType.Audio:
                    return properties.Audio.Length;
                case MaterialType.Form:
                    return properties.Audio.Length;
                default:
                    // Any other material type throws, so callers filter types before probing.
                    throw new ArgumentOutOfRangeException(nameof(materialType), materialType, null);
            }
        }
    }
}
