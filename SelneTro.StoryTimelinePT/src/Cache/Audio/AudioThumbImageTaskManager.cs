using System.Windows;
using SelneTro.Common.Base;
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.AutoTaskService.Tasks;
using SelneTro.DependencyInjection;

namespace SelneTro.StoryTimelinePT.Cache.Audio
{
    /// <summary>
    /// 音频显示数据管理类
    /// </summary>
    public class AudioThumbImageTaskManager : SingletonBase<AudioThumbImageTaskManager>
    {
        /// <summary>
        /// Resolved once, when the singleton is first created.
        /// </summary>
        private readonly IAutoTaskJobService _autoTask = Application.Current.GetService<IAutoTaskJobService>();
        
        /// <summary>
        /// 推送显示数据任务队列
        /// Pushes the thumb image task.
        /// </summary>
        /// <param name="audioThumbImageParam">The thumb image parameter.</param>
        /// <param name="thumbImageTaskCompleted">The thumb image task completed.</param>
        public void PushThumbImageTask(AudioThumbImageParam audioThumbImageParam,
            System.Action<AudioThumbImageData> thumbImageTaskCompleted)
        {
            var thumbImageTask = new AudioThumbImageTask(audioThumbImageParam, thumbImageTaskCompleted);
            // Queued under the clip Id with the task's token source, so the job service can cancel
            // it by Id.
            _autoTask.AddTask(new QueueTask(thumbImageTask.Run, thumbImageTask.TrackItemModelId,
                thumbImageTask.TokenSource));
        }

        /// <summary>
        /// 移除显示数据任务
        /// </summary>
        /// <param name="audioThumbImageParam">The thumb image parameter.</param>
        public void DisposeThumbImageTask(AudioThumbImageParam audioThumbImageParam)
        {
            _autoTask.RemoveTask(audioThumbImageParam.Id);
        }
        
        public void Stop()
        {
        }
    }
}
