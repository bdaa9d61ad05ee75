/*
 * Static checks and lookups used by timeline commands before they change a project. Nearly every
 * method opens one logic object (track, media, text, animation, audio, transition or aspect ratio)
 * in a using block, asks it one question and disposes it before returning, so calls share no
 * state. Some methods also adjust the answer: trim checks reject results where nothing would
 * change, the media move check picks a fallback index, and the seek-time helpers pull clip bounds
 * inward by the transition overlap.
 */
using SelneTro.DataCache;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using SelneTro.RatioService;
using SelneTro.UpdateService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace SelneTro.OperationFlow.SimpleTrack.Project
{
    class Unitity
    {
        /// <summary>
        /// True when TrackLogic reports a maximum time above zero, so an empty timeline gives
        /// false.
        /// </summary>
        public static bool HasMainClip()
        {
            using (TrackLogic logic_track = new TrackLogic())
            {
                return logic_track.GetMaxTime() > 0;
            }
        }
        #region 判断某素材可否变速

        /// <summary>
        /// Both lengths start from the clip's raw frame length and are recomputed through
        /// ClipHelper only when the matching model's speed differs from 1. The speed argument, not
        /// destModel.MediaSpeed, is the speed that MediaLogic is asked to check.
        /// </summary>
        public static bool MediaCheckCanSetSpeed(AddClipContent stClipContent, SpeedEditPropertiesModel srcModel,
                                                 SpeedEditPropertiesModel destModel, double speed, bool reverse)
        {
            using (MediaLogic logic_media = new MediaLogic())
            {
                int srcSpeedLength = stClipContent.RawModel.FpsLength;
                int destSpeedLength = srcSpeedLength;

                if (destModel.MediaSpeed != 1)
                {
                    destSpeedLength = ClipHelper.GetSpeedPropertyLength(stClipContent, destModel.MediaSpeed, false);
                }
                if (srcModel.MediaSpeed != 1)
                {
                    srcSpeedLength = ClipHelper.GetSpeedPropertyLength(stClipContent, srcModel.MediaSpeed, false);
                }
                return logic_media.CheckCanSetSpeed(stClipContent, speed, srcSpeedLength, destSpeedLength, reverse);
            }
        }

        #endregion

        #region 判断媒体素材可否裁剪

        /// <summary>
        /// Both outputs are zeroed first, and MediaLogic may then overwrite them by ref even when
        /// it refuses the trim; the return value is only its verdict.
        /// </summary>
        public static bool MediaCanTrim(AddClipContent clipContent, int trimLeft, int trimRight, out int leftChange, out int rightChange)
        {
            leftChange = 0;
            rightChange = 0;
            using (MediaLogic logic_media = new MediaLogic())
            {
                if (!logic_media.CanTrim(clipContent.Index, trimLeft, trimRight, ref leftChange, ref rightChange))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 判断媒体素材可否移动

        /// <summary>
        /// When no clip sits at toIndex, the move falls back to the index before it. Example: with
        /// clips at 0 to 4, moving clip 2 to index 5 finds nothing at 5 but a clip at 4, so
        /// realIndex becomes 4. Moving clip 4 to index 5 fails, because the fallback is its own
        /// place. If neither index holds a clip, the move is refused.
        /// </summary>
        public static bool MediaCanMove(AddClipContent clipContent, int toIndex, out int realIndex)
        {
            int curIndex = clipContent.Index;
            realIndex = toIndex;
            using (MediaLogic logic_media = new MediaLogic())
            {
                if (logic_media.FindByIndex(toIndex) == null)
                {
                    int tempIndex = toIndex - 1;
                    if (logic_media.FindByIndex(tempIndex) == null)
                    {
                        return false;
                    }
                    if (curIndex == tempIndex)
                    {
                        return false;
                    }
                    realIndex = tempIndex;
                }
            }
            return true;
        }

        #endregion

        #region 判断文字（字幕、贴纸）或动画素材可否裁剪

        /// <summary>
        /// Fails when TrackLogic refuses the trim, and also when TrackLogic allows it but reduces
        /// both changes to zero, so a trim that changes nothing counts as impossible.
        /// </summary>
        public static bool TextAnimationCanTrim(AddClipContent stClipContent, int iLeftChange, int iRightChange, out int leftChange, out int rightChange)
        {
            using (TrackLogic logic_track = new TrackLogic())
            {
                if (!logic_track.CanTrimOfTextAndElement(stClipContent, iLeftChange, iRightChange, out leftChange, out rightChange))
                {
                    return false;
                }
            }
            if (leftChange == 0 && rightChange == 0)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 判断文字（字幕、贴纸）或动画素材可否新增

        /// <summary>
        /// changeDuration comes straight from TrackLogic; note that the arguments go to it in a
        /// different order, duration before trackLevel.
        /// </summary>
        public static bool TextAnimationCanAdd(int startTime, int trackLevel, int duration, out int changeDuration)
        {
            using (TrackLogic logic_track = new TrackLogic())
            {
                return logic_track.CanAddTextAnimation(startTime, duration, trackLevel, out changeDuration);
            }
        }

        #endregion

        #region 判断文字（字幕、贴纸）或动画素材可否移动

        /// <summary>
        /// The move is allowed only when MediaLogic finds a clip at destTime, placeholder media
        /// included, whose type is not Text.
        /// </summary>
        public static bool TextAnimationCanMove(AddClipContent clipContent, int destTime, string desTrackId)
        {
            using (MediaLogic logic_media = new MediaLogic())
            {
                AddClipContent stDestClipCon = logic_media.FindByTimeContainPlaceholderMedia(destTime);
                if (stDestClipCon != null && stDestClipCon.RawModel._Type != MaterialType.Text)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region 文字轨道获取默认文字素材时长

        /// <summary>
        /// A constant, so every new text clip starts with this same duration.
        /// </summary>
        public static int GetDefaultTextTime()
        {
            return 100;
        }
        #endregion




        #region 查找指定媒体素材的前后两个媒体素材，如果其中一个为空，则再展示字幕素材

        /// <summary>
        /// A thin pass-through; the tuple comes from MediaLogic unchanged.
        /// </summary>
        public static Tuple<AddClipContent, AddClipContent> FinTranThisNextMediaClip(int medisClipIndex)
        {
            using (MediaLogic logic_media = new MediaLogic())
            {
                return logic_media.FindThisAndNextMedia(medisClipIndex);
            }
        }
        #endregion

        #region 判断转场是否存在

        /// <summary>
        /// Opens TransitionLogic for this one lookup and disposes it before the answer is returned.
        /// </summary>
        public static bool TransitionsExist(MaterialModel stMaterial, string clipAID)
        {
            using (TransitionLogic logic_transition = new TransitionLogic())
            {
                return logic_transition.TransitionsExist(stMaterial, clipAID);
            }
        }
        #endregion

        #region 判断转场已应用的转场类型和时长是否可以变更，若时长未改变，则只改接缝处的转场类型

        public static bool CanApplyTransionType(MaterialModel stMaterial, double duration, TransitionType transitionType, int iIndex)
        {
            using (TransitionLogic logic_transition = new TransitionLogic())
            {
                return logic_transition.CanApplyTransionType(stMaterial, duration, transitionType, iIndex);
            }
        }
        #endregion

        #region 判断音频素材可否在该位置新增

        /// <summary>
        /// duration is passed by ref so AudioLogic can write back a different value, which the
        /// caller sees after the call.
        /// </summary>
        public static bool AudioCanAdd(int beginTime, ref int duration)
        {
            using (AudioLogic logic_audio = new AudioLogic())
            {
                return logic_audio.CanAdd(beginTime, ref duration);
            }
        }

        public static int GetAudioAddStartTime(int beginTime)
        {
            using (AudioLogic logic_audio = new AudioLogic())
            {
                return logic_audio.GetAudioAddStartTime(beginTime);
            }
        }

        #endregion

        #region 判断音频素材可否裁剪

        /// <summary>
        /// Follows the same pattern as TextAnimationCanTrim: the outputs start at zero, AudioLogic
        /// may rewrite them, and a result where both changes are zero is refused even if AudioLogic
        /// allowed it.
        /// </summary>
        public static bool AudioCanTrim(AudioClipContent audioClipContent, int leftChanged,
                                        int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            newLeftChanged = 0;
            newRightChanged = 0;
            using (AudioLogic logic_audio = new AudioLogic())
            {
                if (
                    !logic_audio.CanTrim(audioClipContent.ClipData, leftChanged,
                                         rightChanged, ref newLeftChanged, ref newRightChanged))
                {
                    return false;
                }
            }
            if (newLeftChanged == 0 && newRightChanged == 0)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region 转场 判断能否移动

        public static bool TransitionCanMove(AddTransitionContent transitionContent, int toIndex)
        {

            using (TransitionLogic logic_transition = new TransitionLogic())
            {
                if (!logic_transition.CanMoveTransition(transitionContent, toIndex))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region 当前所选的转场是否可以应用到全局转场

        /// <summary>
        /// A null or empty list means every clip in the project. The answer becomes true as soon as
        /// one listed clip has a clip at the next index, which is a seam a transition could sit on.
        /// Example: a project with a single clip gives false, while clips at 0 and 1 give true.
        /// </summary>
        public static bool TransitionCanApplyAll(List<AddClipContent> lstMedia)
        {
            bool bCan = false;
            using (MediaLogic logic_media = new MediaLogic())
            {
                if (lstMedia == null || lstMedia.Count == 0)
                {
                    lstMedia = logic_media.GetAllClip();
                }
                foreach (AddClipContent stTemp in lstMedia)
                {
                    int iTempIndex = stTemp.Index;
                    AddClipContent stNext = logic_media.FindByIndex(iTempIndex + 1);
                    if (stTemp != null && stNext != null)
                    {
                        bCan = true;
                        break;
                    }
                }
            }
            return bCan;
        }

        #endregion

        #region 当前所选的媒体素材效果是否可以应用到全局媒体

        /// <summary>
        /// True when the given list, or the project's full clip list if no list was given, holds at
        /// least one clip.
        /// </summary>
        public static bool MediaEffectCanApplyAll(List<AddClipContent> lstMedia)
        {
            using (MediaLogic logic_media = new MediaLogic())
            {
                if (lstMedia == null || lstMedia.Count == 0)
                {
                    lstMedia = logic_media.GetAllClip();
                }
                return lstMedia.Count > 0;
            }
        }
        #endregion

        #region 判断音频素材可否变速
        /// <summary>
        /// 判断音频素材是否可以在该位置变速
        /// </summary>
        /// <param name="speed">拉伸百分比需要除以100</param>
        public static bool CanAudioSpeed(AudioClipContent audioClipContent, double speed,
                                         out double srcSpeed, out double srcRealSpeedValue,
                                         out int srcSpeedLength, out int speedLength,
                                         out double realSpeedValue)
        {
            //获取源速度
            srcSpeed = ClipHelper.GetSpeed(audioClipContent.ClipData.Resource);
            //获取源显示值
            if (srcSpeed == 0 || srcSpeed == 1)
            {
                // A stored speed of 0 or 1 is treated as unchanged speed, so the displayed source
                // value is 1.
                srcRealSpeedValue = 1;
            }
            else
            {
                int tempLength = ClipHelper.GetSpeedPropertyLength(audioClipContent.ClipData, srcSpeed, true);
                // The display value is the raw frame length divided by the stretched length.
                // Example: 300 raw frames stretched to 150 give 2.0, and stretched to 450 give
                // 0.67 after rounding.
                double tempValue = (double)(audioClipContent.ClipData.RawModel.FpsLength) / tempLength;
                //保留两位小数
                srcRealSpeedValue = Math.Round(tempValue, 2);
            }

            //计算源时长
            srcSpeedLength = TimeConverter.GetFPSLength(int.Parse(audioClipContent.ClipData.Out));
            //计算拉伸后时长
            speedLength = ClipHelper.GetSpeedPropertyLength(audioClipContent.ClipData, speed, true);


            //根据拉伸后时长反算拉伸之后的显示值
            double tempSpeedValue = (double)(audioClipContent.ClipData.RawModel.FpsLength) / speedLength;
            //保留两位小数
            realSpeedValue = Math.Round(tempSpeedValue, 2);

            // AudioLogic checks the rounded display value, not the requested speed, so two speeds
            // that round to the same value get the same answer.
            using (AudioLogic logic_audio = new AudioLogic())
            {
                if (!logic_audio.CheckUseSpeed(audioClipContent, realSpeedValue))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region 判断能否新增轨道

        /// <summary>
        /// A pass-through to TrackLogic, which is disposed before the answer is returned.
        /// </summary>
        public static bool CanAddTrack()
        {
            using (TrackLogic logic_track = new TrackLogic())
            {
                return logic_track.CanAddTrack();
            }
        }

        #endregion

        #region 判断能否删除轨道（轨道素材必须为空）

        public static bool CanDeleteTrack()
        {
            using (TrackLogic logic_track = new TrackLogic())
            {
                return logic_track.CanDeleteTrack();
            }
        }

        #endregion

        #region 判断所在片段是否存在字幕素材

        /// <summary>
        /// Opens TextLogic for this one check and disposes it afterwards.
        /// </summary>
        public static bool ExistsText(AddClipContent addClip)
        {
            using (TextLogic logic_text = new TextLogic())
            {
                return logic_text.Exists(addClip);
            }
        }

        #endregion

        #region 判断所在片段是否存在动画素材

        public static bool ExistsAnimation(AddClipContent addClip)
        {
            using (AnimationLogic logic_animate = new AnimationLogic())
            {
                return logic_animate.Exists(addClip);
            }
        }

        #endregion

        #region 转场动画，把转场时间排除在外,实际时间为Time(-TranOut) ~ Time+Duration(+TranIn)

        /// <summary>
        /// Only media clips are shifted. The transition found with this clip's ID as the second
        /// argument moves the begin later by its Out amount. Example: a begin of 100 with a Left
        /// transition whose Out is "20" gives 120, while a Pin transition leaves it at 100.
        /// </summary>
        public static int CalcBeginSeekTime(AddClipContent stClipContent)
        {
            int iBeginTime = stClipContent.BeginTime;
            if (stClipContent.RawModel._Type == MaterialType.Media)
            {
                using (TransitionLogic logic_transition = new TransitionLogic())
                {
                    AddTransitionContent stTransition = logic_transition.FindTransition("", stClipContent.ID);
                    if (stTransition != null)
                    {
                        iBeginTime += CalcTranOut(stTransition);
                    }
                }
            }
            return iBeginTime;
        }

        /// <summary>
        /// Mirrors CalcBeginSeekTime: the transition found with this clip's ID as the first
        /// argument pulls the end earlier by its In amount.
        /// </summary>
        public static int CalcEndSeekTime(AddClipContent stClipContent)
        {
            int iEndTime = stClipContent.EndTime;
            if (stClipContent.RawModel._Type == MaterialType.Media)
            {
                using (TransitionLogic logic_transition = new TransitionLogic())
                {
                    AddTransitionContent stTransition = logic_transition.FindTransition(stClipContent.ID, "");
                    if (stTransition != null)
                    {
                        iEndTime -= CalcTranIn(stTransition);
                    }
                }
            }
            return iEndTime;
        }

        /// <summary>
        /// Only Left and Right add their Out value; Pin and every other type add 0. int.Parse
        /// throws a FormatException if Out is not a whole number.
        /// </summary>
        private static int CalcTranOut(AddTransitionContent transition)
        {
            int iChanged = 0;
            switch (transition.TransitionType)
            {
                case TransitionType.Pin:
                    break;
                case TransitionType.Left:
                case TransitionType.Right:
                    iChanged = int.Parse(transition.Out);
                    break;
            }
            return iChanged;
        }

        /// <summary>
        /// Uses the same rule as CalcTranOut, but reads the In value.
        /// </summary>
        private static int CalcTranIn(AddTransitionContent transition)
        {
            int iChanged = 0;
            switch (transition.TransitionType)
            {
                case TransitionType.Pin:
                    break;
                case TransitionType.Left:
                case TransitionType.Right:
                    iChanged = int.Parse(transition.In);
                    break;
            }
            return iChanged;
        }
        #endregion

        #region Size转换

        /// <summary>
        /// src的Size按照ratioRect的比例转换
        /// 例如：src是1920,1080，ratioRect是9:16，则转换成（1080,1920）
        /// </summary>
        public static Size ConvertViewBoxSize(Size srcRect, Size ratioRect)
        {
            // Resolves the converter from the running application's services on every call, so
            // Application.Current must be set.
            return Application.Current.GetService<IResolutionConverter>().ConvertSize(srcRect, ratioRect);
        }

        #endregion

        #region IsRatioEquals
        /// <summary>
        /// Opens AspectRatioLogic for this one comparison and disposes it afterwards.
        /// </summary>
        public static bool IsRatioEquals(SelneTro.Models.Model.RatioModel.AspectRatioModel destRatioModel)
        {
            using (AspectRatioLogic cameraCApplyClipData = new AspectRatioLogic())
            {
                return cameraCApplyClipData.IsRatioEquals(destRatioModel);
            }
        }
        #endregion

        #region Check

        /// <summary>
        /// The out begin and end times come straight from AudioLogic, along with its verdict.
        /// </summary>
        public static bool AudioCanMove(AudioClipContent audioClipContent, int destTime, out int beginTime, out int endTime)
        {
            using (AudioLogic audio = new AudioLogic())
            {
                return audio.AudioCanMove(audioClipContent, destTime, out beginTime, out endTime);
            }
        }

        #endregion
    }
}
