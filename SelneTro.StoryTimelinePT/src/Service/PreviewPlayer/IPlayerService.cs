using System;
using SelneTro.Models.Model.EnumType;
using SelneTro.StoryTimelinePT.Dtos.PreviewPlayer;

namespace SelneTro.StoryTimelinePT.Service.PreviewPlayer
{
    /// <summary>
    /// Preview player contract; frame indexes passed to and returned from it are timeline frames,
    /// and Seek and SetCurrentFrameIndex both move the shown frame.
    /// </summary>
    public interface IPlayerService
    {
        /// <summary>
        /// 获取播放源id
        /// </summary>
        /// <returns></returns>
        String GetSourceId();

        /// <summary>
        /// 获取播放状态
        /// </summary>
        /// <returns></returns>
        PlayStatus GetPlayerStatus();

        /// <summary>
        /// 拖拽start
        /// </summary>
        void DragStart();

        /// <summary>
        /// 播放
        /// </summary>
        void Play();

        /// <summary>
        /// 跳转到播放时刻
        /// </summary>
        /// <param name="seekPlayerDto">播放时刻信息</param>
        void Seek(SeekPlayerDto seekPlayerDto);
        
        /// <summary>
        /// 暂停
        /// </summary>
        void Pause();

        /// <summary>
        /// 停止
        /// </summary>
        void Stop();

        /// <summary>
        /// 获取当前播放器第几帧显示
        /// </summary>
        /// <returns></returns>
        int GetCurrentFrameIndex();

        /// <summary>
        /// 设置当前播放器第几帧显示
        /// </summary>
        /// <param name="frameIndex"></param>
        void SetCurrentFrameIndex(int frameIndex);
    }
}
