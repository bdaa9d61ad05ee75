/*
 * Builds a snapshot of a track item's source file, speed, direction and visible frame range, which
 * AudioThumbImageTask reads once in its constructor. The two factory overloads run the same steps:
 * they copy the source fields, then map the visible part of the item on the track into source
 * frame indexes by clamping the display window to the item's track bounds and offsetting by
 * SourceStartFrameIndex.
 */
using System;
using System.Linq;
using SelneTro.Common.Base;
using SelneTro.StoryTimelinePT.Models.TrackItem;

namespace SelneTro.StoryTimelinePT.Cache.Audio
{
    /// <summary>
    ///音频数据显示参数
    /// </summary>
    public class AudioThumbImageParam
    {
        /// <summary>
        /// Becomes the task's TrackItemModelId, which is the key for queueing and for removal.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// The task spaces its samples at 1 / FramePerUnit canvas units, so several frames can
        /// share one canvas column.
        /// </summary>
        public double FramePerUnit { get; set; }
        public bool IsReverse { get; set; }
        public string SourceFilePath { get; set; }
        /// <summary>
        /// Multiplies each frame index to pick the line of the audio data file, so 2 reads every
        /// second line.
        /// </summary>
        public double SourceSpeed { get; set; }
        /// <summary>
        /// Visible range expressed in source frames, not in track frames.
        /// </summary>
        public int DisplayStartFrameIndex { get; set; }
        public int DisplayEndFrameIndex { get; set; }
        public int SourceEndFrameIndex { get; set; }
        public int SourceStartFrameIndex { get; set; }

        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="audioTrackItemModel"></param>
        /// <returns></returns>
        public static AudioThumbImageParam CreateAudioThumbImageParamDto(AudioTrackItemModel audioTrackItemModel)
        {
            var param = new AudioThumbImageParam
            {
                Id = audioTrackItemModel.Id,
                FramePerUnit = audioTrackItemModel.FramePerUnit,
                IsReverse = audioTrackItemModel.IsReverse,
                SourceFilePath = audioTrackItemModel.SourceFilePath,
                SourceSpeed = audioTrackItemModel.SourceSpeed,
                SourceEndFrameIndex = audioTrackItemModel.SourceEndFrameIndex,
                SourceStartFrameIndex = audioTrackItemModel.SourceStartFrameIndex,
                DisplayStartFrameIndex = audioTrackItemModel.SourceStartFrameIndex +
                                         (audioTrackItemModel.TrackDisplayStartFrameIndex -
                                          audioTrackItemModel.TrackStartFrameIndex)
            };
            var startFrameIndex = Math.Max(audioTrackItemModel.TrackDisplayStartFrameIndex,
                audioTrackItemModel.TrackStartFrameIndex);
            // The start is clamped to the item's own track start, so with SourceStart 100,
            // TrackStart 50 and TrackDisplayStart 30 the result is 100 + (50 - 50) = 100; this
            // replaces the value set in the initializer.
            param.DisplayStartFrameIndex = audioTrackItemModel.SourceStartFrameIndex +
                                           (startFrameIndex - audioTrackItemModel.TrackStartFrameIndex);
            // The end is clamped to the item's track end, so with TrackDisplayEnd 200, TrackEnd
            // 150, TrackStart 50 and SourceStart 100 the result is 100 + (150 - 50) = 200.
            var endFrameIndex = Math.Min(audioTrackItemModel.TrackDisplayEndFrameIndex,
                audioTrackItemModel.TrackEndFrameIndex);
            param.DisplayEndFrameIndex = param.SourceStartFrameIndex +
                                         (endFrameIndex - audioTrackItemModel.TrackStartFrameIndex);
            // A zero end falls back to Ceiling(4000 / FramePerUnit), for example 2000 when
            // FramePerUnit is 2.
            if (param.DisplayEndFrameIndex == 0)
                param.DisplayEndFrameIndex = (int) Math.Ceiling(4000 / param.FramePerUnit);
            return param;
        }

        /// <summary>
        /// 创建参数
        /// </summary>
        /// <param name="videoTrackItemModel">The video track item model.</param>
        /// <returns></returns>
        public static AudioThumbImageParam CreateAudioThumbImageParamDto(VideoTrackItemModel videoTrackItemModel)
        {
            var param = new AudioThumbImageParam
            {
                Id = videoTrackItemModel.Id,
                FramePerUnit = videoTrackItemModel.FramePerUnit,
                IsReverse = videoTrackItemModel.IsReverse,
                SourceFilePath = videoTrackItemModel.SourceFilePath,
                SourceSpeed = videoTrackItemModel.SourceSpeed,
                SourceEndFrameIndex = videoTrackItemModel.SourceEndFrameIndex,
                SourceStartFrameIndex = videoTrackItemModel.SourceStartFrameIndex,
                DisplayStartFrameIndex = videoTrackItemModel.SourceStartFrameIndex +
                                         (videoTrackItemModel.TrackDisplayStartFrameIndex -
                                          videoTrackItemModel.TrackStartFrameIndex)
            };
            // Same clamping as the audio overload: the visible start never goes before the item's
            // track start.
            var startFrameIndex = Math.Max(videoTrackItemModel.TrackDisplayStartFrameIndex,
                videoTrackItemModel.TrackStartFrameIndex);
            param.DisplayStartFrameIndex = videoTrackItemModel.SourceStartFrameIndex +
                                           (startFrameIndex - videoTrackItemModel.TrackStartFrameIndex);
            var endFrameIndex = Math.Min(videoTrackItemModel.TrackDisplayEndFrameIndex,
                videoTrackItemModel.TrackEndFrameIndex);
            param.DisplayEndFrameIndex = param.SourceStartFrameIndex +
                                         (endFrameIndex - videoTrackItemModel.TrackStartFrameIndex);
            // Same zero-end fallback as the audio overload.
            if (param.DisplayEndFrameIndex == 0)
                param.DisplayEndFrameIndex = (int) Math.Ceiling(4000 / param.FramePerUnit);
            return param;
        }
    }
}
