/*
 * Turns a video track item into a queued thumbnail job. PushThumbImageTask trims the clip's in and
 * out frames to the part of the track that is on display and fills a TrackItemThumbModel. It then
 * builds a TrackItemThumb, which lays out its slots at once, and queues its DoWork with the auto
 * task service under ThumbCacheId plus a fixed suffix. DisposeThumbImageTask removes the job by
 * that same key.
 */
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.AutoTaskService.Tasks;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.JsonModels;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Windows;

namespace SelneTro.StoryTimelinePT.Cache.Video
{
    public class VideoThumbImageTaskManager : SingletonBase<VideoThumbImageTaskManager>
    {
        private const string ExtendKey = "VideoThumbImage";
        private readonly IAutoTaskJobService _autoTask = Application.Current.GetService<IAutoTaskJobService>();
        private readonly ILog _logger = Application.Current.GetService<ILog>();

        private VideoThumbImageTaskManager()
        {

        }
        public void PushThumbImageTask(VideoTrackItemModel videoTrackItemModel, Action<VideoThumbImage> callbackAction)
        {
            try
            {
                // In and Out are strings; a bad value throws here and the request is only logged.
                var inVal = int.Parse(videoTrackItemModel.ClipContent.In);
                var outVal = int.Parse(videoTrackItemModel.ClipContent.Out);
                // Items wholly outside the display window are not queued.
                if (videoTrackItemModel.TrackEndFrameIndex < videoTrackItemModel.TrackDisplayStartFrameIndex) return;
                if (videoTrackItemModel.TrackStartFrameIndex > videoTrackItemModel.TrackDisplayEndFrameIndex) return;
                // Example: TrackStartFrameIndex 50, TrackDisplayStartFrameIndex 80 and In 100 give
                // inVal 130; TrackEndFrameIndex 300, TrackDisplayEndFrameIndex 200 and Out 349
                // give outVal 249.
                if (videoTrackItemModel.TrackStartFrameIndex < videoTrackItemModel.TrackDisplayStartFrameIndex)
                {
                    inVal += videoTrackItemModel.TrackDisplayStartFrameIndex - videoTrackItemModel.TrackStartFrameIndex;
                }
                if (videoTrackItemModel.TrackEndFrameIndex > videoTrackItemModel.TrackDisplayEndFrameIndex)
                {
                    outVal += videoTrackItemModel.TrackDisplayEndFrameIndex - videoTrackItemModel.TrackEndFrameIndex;
                }
                var model = new TrackItemThumbModel()
                {
                    IsNotFound = videoTrackItemModel.IsNotFound,
                    VideoFile = videoTrackItemModel.SourceFilePath,
                    InVal = inVal,
                    OutVal = outVal,
                    SourceTotalFrames = videoTrackItemModel.ClipContent.RawModel.FpsLength,
                    SourceSpeedTotalFrames = videoTrackItemModel.ClipContent.SourceSpeedTotalFrames,
                    Speed = videoTrackItemModel.SourceSpeed,
                    Reverse = videoTrackItemModel.IsReverse,
                    FramePerUnit = videoTrackItemModel.FramePerUnit,
                    ThumbCacheId = videoTrackItemModel.ThumbCacheId,
                    DefaultThumbImageFilePath = videoTrackItemModel.DefaultThumbImageFilePath,
                    GetThumbImageSuccessAction = callbackAction,
                };
                var thumbImageTask = new TrackItemThumb(model);
                // The job's own CancellationTokenSource is handed to the queue with it. The key
                // must match the one built in DisposeThumbImageTask.
                _autoTask.AddTask(new QueueTask(() => thumbImageTask.DoWork(), videoTrackItemModel.ThumbCacheId + ExtendKey, thumbImageTask.TokenSource));
            }
            catch (Exception e)
            {
                _logger?.Log(LogType.Error, "PushThumbImageTask error." + e.Message, e);
            }
        }

        public void DisposeThumbImageTask(string thumbCacheId)
        {
            _autoTask.RemoveTask(thumbCacheId + ExtendKey);
        }
    }
} 
