/*
 * Singleton front end for audio waveform data that hands each request to
 * AudioThumbImageTaskManager and forwards removals to it by the request's Id. Both public methods
 * are marked Synchronized, so calls on the shared instance run one at a time under a lock on that
 * instance.
 */
using SelneTro.Common.Base;

namespace SelneTro.StoryTimelinePT.Cache.Audio
{
    /// <summary>
    /// 音频图片缓存  image+audio
    /// </summary>
    public class AudioImageCache : SingletonBase<AudioImageCache>
    {
        /// <summary>
        /// Private, so code outside the class cannot create instances with new.
        /// </summary>
        private AudioImageCache()
        {
        }

        /// <summary>
        /// 开始缓存图片图片task
        /// </summary>
        /// <param name="audioThumbImageParam">缩略图参数</param>
        /// <param name="thumbImageTaskCompleted">缩略图参数完成事件</param>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void QueryThumbImage(AudioThumbImageParam audioThumbImageParam,
            System.Action<AudioThumbImageData> thumbImageTaskCompleted)
        {
            AudioThumbImageTaskManager.Instance.PushThumbImageTask(audioThumbImageParam,
                audioThumbImage =>
                {
                    // A null result means parsing the data file failed, and the caller's callback
                    // is not invoked at all, so callers get no notice of that failure.
                    if (audioThumbImage != null)
                    {
                        thumbImageTaskCompleted(audioThumbImage);
                    }
                });
        }

        /// <summary>
        /// 关闭分析音频数据task
        /// </summary>
        /// <param name="audioThumbImageParam"></param>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void DisposeThumbImage(AudioThumbImageParam audioThumbImageParam)
        {
            // Removal is keyed by Id, the same value the manager used as the queue key when the
            // task was pushed.
            AudioThumbImageTaskManager.Instance.DisposeThumbImageTask(audioThumbImageParam);
        }
    }
}
