/*
 * Singleton entry point for thumbnail requests. Both methods forward to
 * VideoThumbImageTaskManager, and the Synchronized attribute lets only one call at a time run on
 * this instance.
 */
using SelneTro.Common.Base;
using SelneTro.StoryTimelinePT.Models.Enum;
using SelneTro.StoryTimelinePT.Models.TrackItem;
using System;
using System.Runtime.CompilerServices;

namespace SelneTro.StoryTimelinePT.Cache.Video
{
    public class VideoThumbImageCache : SingletonBase<VideoThumbImageCache>
    {
        private VideoThumbImageCache()
        {
         
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void QueryThumbImage(VideoTrackItemModel videoTrackItemModel, Action<VideoThumbImage> callbackAction)
        {
            SingletonBase<VideoThumbImageTaskManager>.Instance.PushThumbImageTask(videoTrackItemModel, callbackAction);
        }

        /// <summary>
        /// Removes the queued job for this cache id; the manager builds the same key that was used
        /// when queuing.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DisposeThumbImage(string thumbCacheId)
        {
            SingletonBase<VideoThumbImageTaskManager>.Instance.DisposeThumbImageTask(thumbCacheId);
        }
    }
}
