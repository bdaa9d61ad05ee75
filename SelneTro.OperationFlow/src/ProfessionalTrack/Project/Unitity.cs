/*
 * Static helpers for timeline track editing. Most methods open a short-lived TrackLogic,
 * MediaLogic or AudioLogic in a using block and hand it a feasibility check or a position
 * calculation. They then reduce the answer to a bool plus adjusted out values, such as a new
 * track, start time, duration or trim deltas. The other methods turn clip operation data into
 * undo/redo command objects, choosing the concrete command by the clip's material type and passing
 * the afterExecCmd callback into each command. The only shared state they read is the
 * slice-relational flag from the SystemTempConfig singleton, which GetSliceRelational returns for
 * the move checks.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Common.Base;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Animation;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Audio;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Effect;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Filter;
using SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Motion;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Text;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Transition;
using SelneTro.ProjectService;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Text;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project
{
    /// <summary>
    /// 工具类方法
    /// </summary>
    public class Unitity
    {
        #region 音频轨

        /// <summary>
        /// 计算音频轨添加音频片段的长度
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="duration"></param>
        /// <param name="trackId"></param>
        /// <param name="selectedAudioIds"></param>
        /// <param name="dragAdd"></param>
        /// <param name="newTrackId"></param>
        /// <param name="newDuration"></param>
        /// <returns></returns>
        public static bool CalcAudioClipAddDuration(int startTime,
            int duration,
            string trackId,
            string[] selectedAudioIds,
            bool dragAdd,
            out string newTrackId,
            out int newDuration)
        {
            // Seeding the out values lets the call below pass them as inputs. The int and string
            // arguments are read by value before the call, so the logic sees the caller's original
            // trackId and duration even though it writes its results back into these same
            // variables.
            newTrackId = trackId;
            newDuration = duration;
            // A non-drag add (isResult true) goes to CalcAudioPlusAdd, which also takes the
            // selected audio ids. A drag add goes to CalcAudioDragAdd, which ignores the
            // selection.
            bool isResult = !dragAdd;
            // The logic object lives only for this one calculation and is disposed as soon as it
            // returns.
            using (var logic = new TrackLogic())
            {
                // The bool and the adjusted track id and duration come straight from the chosen
                // TrackLogic method.
                return isResult ? logic.CalcAudioPlusAdd(startTime, newDuration, newTrackId, selectedAudioIds, out newTrackId, out newDuration)
                                : logic.CalcAudioDragAdd(startTime, newDuration, newTrackId, out newTrackId, out newDuration);
            }
        }

        /// <summary>
        /// 计算关联轨添加示意片段的长度
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="duration"></param>
        /// <param name="trackId"></param>
        /// <param name="dragAdd"></param>
        /// <param name="selectedIds"></param>
        /// <param name="newTrackId"></param>
        /// <param name="newDuration"></param>
        /// <returns></returns>
        public static bool CalcAttachClipAddDuration(int startTime,
            int duration,
            string trackId,
            bool dragAdd,
            string[] selectedIds,
            out string newTrackId,
            out int newDuration)
        {
            // Works the same way as the audio version above, but for attach-track clips: the out
            // values are seeded from the inputs and then overwritten by the logic call.
            newTrackId = trackId;
            newDuration = duration;
            bool isResult = !dragAdd;
            using (var logic = new TrackLogic())
            {
                // Non-drag adds use CalcAttachPlusAdd with the selected ids. Drag adds use
                // CalcAttachDragAdd without them.
                return isResult ? logic.CalcAttachPlusAdd(startTime, newDuration, newTrackId, selectedIds, out newTrackId, out newDuration)
                                : logic.CalcAttachDragAdd(startTime, newDuration, newTrackId, out newTrackId, out newDuration);
            }
        }

        /// <summary>
        /// Reports whether an attach-track clip really moves. The result is true only when
        /// TrackLogic accepts the move and the resolved start time or track differs from the clip's
        /// current ones.
        /// </summary>
        public static bool CalcAttachClipMove(ContentBase clipContent,
            int beginTime,
            string trackId,
            out int newBeginTime,
            out string newTrackId,
            out int trimLeft,
            out int trimRight,
            bool sliceRelational = false)
        {
            // The trims start at zero and the track at the requested one, so the out values are
            // set before the logic call replaces them.
            trimLeft = 0;
            trimRight = 0;
            newTrackId = trackId;
            using (var logic = new TrackLogic())
            {
                // sliceRelational is passed through to the logic; it defaults to false when the
                // caller omits it.
                if (!logic.CalcAttachClipMove(clipContent, beginTime, trackId, sliceRelational, out newBeginTime, out newTrackId, out trimLeft, out trimRight))
                    return false;
                // A move that lands back on the same start time and track counts as no move, even
                // if the logic produced nonzero trims. For example, a clip at BeginTime 100 on
                // Track2 that resolves to 100 on Track2 returns false.
                if (newBeginTime == clipContent.BeginTime && clipContent.TrackID == newTrackId)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 计算音频片段是否移动
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="beginTime"></param>
        /// <param name="trackId"></param>
        /// <returns></returns>
        public static bool CalcAudioClipMove(ContentBase clipContent,
            int beginTime,
            string srcTrackId,
            string trackId,
            out int newBeginTime,
            out string newTrackId,
            out int trimLeft,
            out int trimRight)
        {
            // The trims are set to zero first so they hold a value before the logic call; the
            // logic then writes the real ones.
            trimLeft = 0;
            trimRight = 0;
            using (var logic = new TrackLogic())
            {
                // If TrackLogic rejects the move, false is returned, with whatever out values the
                // logic left.
                if (!logic.CalcAudioClipMove(clipContent, beginTime, trackId, out newBeginTime, out newTrackId, out trimLeft, out trimRight))
                    return false;
            }
            // The track change is judged against the caller's srcTrackId, not against
            // clipContent.TrackID.
            if (srcTrackId != newTrackId)
                return true;
            // Unlike the attach version, a same-start result can still count as a change through
            // trimming. For example, a clip staying at 100 with trimLeft 0 and trimRight -5
            // returns true, while 100 with both trims 0 returns false.
            if (newBeginTime == clipContent.BeginTime)
                return trimLeft != 0 || trimRight != 0;
            else
                return true;
        }

        /// <summary>
        ///  是否可调速
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        public static bool CanSpeed(string id, string trackId, double speed)
        {
            // Stays false unless every check below passes.
            bool result = false;
            AddClipContent clip = null;
            using (var logic = new TrackLogic())
            {
                // A clip that is missing, or that is not an AddClipContent, becomes null through
                // the as cast and yields false.
                clip = logic.FindClip(id, trackId) as AddClipContent;
            }

            if (clip is null)
                return result;
            // Only VIDEO and GIF materials can change speed; every other type returns false.
            if (clip.RawModel._Type == MaterialType.VIDEO ||
                clip.RawModel._Type == MaterialType.GIF)
            {
                double srcSpeed = ClipHelper.GetSpeed(clip.Resource); //当前调速速率
                double distSpeed = speed; //调至的调速速率
                // Asking for the speed the clip already has is treated as not adjustable.
                if (distSpeed == srcSpeed)
                    return result;
                // In and Out are stored as strings. int.Parse throws if they don't hold integer
                // text.
                double srcInPoint = int.Parse(clip.In);
                double srcOutPoint = int.Parse(clip.Out);
                // The in and out points are scaled by the current speed, and the span is then
                // divided by the target speed. For example, In 0, Out 100 and srcSpeed 2 give a
                // span of 200, and a target speed of 4 gives a new length of 50.
                double speed_inpoint = srcInPoint * srcSpeed;
                double speed_outpoint = srcOutPoint * srcSpeed;
                var videoFpsLength = clip.SourceDuration;
                var newFpsLength = (speed_outpoint - speed_inpoint) / distSpeed;
                var fpsLength = TimeConverter.GetMinFPS();
                // The change is allowed only when the new length is at least the minimum frame
                // length from TimeConverter.GetMinFPS.
                if (newFpsLength >= fpsLength)
                    result = true;
            }
            return result;

        }

        /// <summary>
        /// 判断全局音频当前片段是否可以调速
        /// </summary>
        /// <param name="audioClipContent"></param>
        /// <param name="speed"></param>
        /// <returns></returns>
        internal static bool CanAudioSpeed(AddClipContent audioClipContent, double speed, out double srcSpeed, out double srcRealSpeedValue, out int srcSpeedLength, out int speedLength, out double realSpeedValue)
        {
            // Every out value is filled before AudioLogic is asked, so the caller gets them even
            // when the method returns false.
            srcSpeed = ClipHelper.GetSpeed(audioClipContent.Resource);   //原片段速率
            // A stored speed of 0 or 1 is treated as normal playback, with a real speed of 1.
            if (srcSpeed == 0 || srcSpeed == 1)
            {
                srcRealSpeedValue = 1;
            }
            else
            {
                // The real speed is the raw frame length divided by the speed-adjusted length,
                // rounded to two decimals. For example, FpsLength 300 with an adjusted length of
                // 150 gives 2.0.
                var srcSpeedPropertyLength = ClipHelper.GetSpeedPropertyLength(audioClipContent, srcSpeed, true);  //原片段调速后当前帧数
                var srcspeedRealValue = (double)audioClipContent.RawModel.FpsLength / (double)srcSpeedPropertyLength;
                srcRealSpeedValue = Math.Round(srcspeedRealValue, 2);
            }
            // The original frame count comes from the clip's Out point passed through
            // TimeConverter.GetFPSLength.
            srcSpeedLength = TimeConverter.GetFPSLength(Int32.Parse(audioClipContent.Out));  //原始帧数
            // The same ratio is then worked out for the requested speed. That rounded value is
            // what AudioLogic checks.
            speedLength = ClipHelper.GetSpeedPropertyLength(audioClipContent, speed, true);    //片段调速后当前帧数
            var speedRealValue = (double)audioClipContent.RawModel.FpsLength / (double)speedLength;
            realSpeedValue = Math.Round(speedRealValue, 2);//片段调速后的倍速
            using (var logic = new AudioLogic())
            {
                // AudioLogic.CheckUseSpeed alone decides whether the audio clip may use this real
                // speed.
                if (!logic.CheckUseSpeed(audioClipContent, realSpeedValue))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// 组织命令List
        /// </summary>
        /// <param name="lstClipOper"></param>
        /// <param name="lstCommand"></param>
        public static void ConvertTrackClipOperCommand(List<TrackClipOperEntity> lstClipOper, List<BaseCommand> lstCommand, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            //片段的更新与删除操作
            lstClipOper.FindAll(t => t.Action == TrackClipOperAction.Update).ForEach(t =>
            {
                // Update entries become commands first. Delete commands are appended after all
                // updates, and lstCommand is only added to, never cleared.
                var updateData = t;
                // Any non-video update is a plain reposition to the new begin and end times.
                if (updateData.ClipContent.RawModel._Type != MaterialType.VIDEO)
                {
                    lstCommand.Add(new UpdateBeginEndTimeCommand(updateData.ClipContent, updateData.BeginTime, updateData.EndTime, afterExecCmd));
                }
                else
                {
                    // A video update is cast to AddClipContent, so its duration and current times
                    // can be compared.
                    var textContent = updateData.ClipContent as AddClipContent;
                    // If the new span's frame length differs from the clip's duration, the change
                    // is a trim, not a move.
                    if (textContent.Duration != TimeConverter.GetFPSLength(updateData.EndTime - updateData.BeginTime))
                    {
                        // The trims are the differences between the new and old edges. For
                        // example, begin 100 to 110 and end 200 to 190 give trimLeft 10 and
                        // trimRight -10.
                        int trimLeft = updateData.BeginTime - textContent.BeginTime;
                        int trimRight = updateData.EndTime - textContent.EndTime;
                        //根据开始结束的变化值来裁切
                        lstCommand.Add(new BasicMediaTrimCommand(textContent, trimLeft, trimRight, afterExecCmd, false));
                    }
                    else
                    {
                        // A video whose length is unchanged is just moved, using the same command
                        // as other materials.
                        lstCommand.Add(new UpdateBeginEndTimeCommand(updateData.ClipContent, updateData.BeginTime, updateData.EndTime, afterExecCmd));
                    }
                }
            });
            // Deletes are grouped by material type, and each non-empty group becomes one batch
            // command. The groups are added in the order text, animation, video, filter, motion.
            // Delete entries of any other material type add no command here.
            var deleteText = lstClipOper.Where(item => item.ClipContent.RawModel._Type == MaterialType.TEXT && item.Action == TrackClipOperAction.Delete).Select(item => item.ClipContent as AddClipContent).ToList();
            if (deleteText.Count > 0)
                lstCommand.Add(new TextDeleteCommand(deleteText, afterExecCmd));
            var deleteAnimation = lstClipOper.Where(item => item.ClipContent.RawModel._Type == MaterialType.ANIMATION && item.Action == TrackClipOperAction.Delete).Select(item => item.ClipContent as AddClipContent).ToList();
            if (deleteAnimation.Count > 0)
                lstCommand.Add(new AnimationDeleteCommand(deleteAnimation, afterExecCmd));
            var deleteMedia = lstClipOper.Where(item => item.ClipContent.RawModel._Type == MaterialType.VIDEO && item.Action == TrackClipOperAction.Delete).Select(item => item.ClipContent as AddClipContent).ToList();
            if (deleteMedia.Count > 0)
                lstCommand.Add(new BatchMediaDeleteCommand(deleteMedia, afterExecCmd));

            // Filter and motion deletes are cast to AddFilterContent rather than AddClipContent.
            var deleteTrackFilter = lstClipOper.Where(item => item.ClipContent.RawModel._Type == MaterialType.FILTER && item.Action == TrackClipOperAction.Delete).Select(item => item.ClipContent as AddFilterContent).ToList();
            if (deleteTrackFilter.Count > 0)
                lstCommand.Add(new DeleteTrackFilterCommand(deleteTrackFilter, afterExecCmd));

            var deleteTrackMotion = lstClipOper.Where(item => item.ClipContent.RawModel._Type == MaterialType.MOTION && item.Action == TrackClipOperAction.Delete).Select(item => item.ClipContent as AddFilterContent).ToList();
            if (deleteTrackMotion.Count > 0)
                lstCommand.Add(new DeleteTrackMotionCommand(deleteTrackMotion, afterExecCmd));
        }

        /// <summary>
        /// 判断当前片段是否可分割
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="splitTime">片段的绝对位置</param>
        /// <returns></returns>
        public static bool CheckClipCanSplit(ContentBase clipContent, int splitTime, string resource = "")
        {
            // A null clip cannot be split.
            if (clipContent == null)
            {
                return false;
            }
            using (var logic = new TrackLogic())
            {
                // splitTime is the absolute timeline position, and TrackLogic decides against the
                // clip's range.
                return logic.CheckCanSplit(splitTime, clipContent);
            }
        }

        /// <summary>
        /// 轨道片段是否可以调速
        /// </summary>
        /// <param name="stClipContent"></param>
        /// <returns></returns>
        public static bool MediaCheckCanSetSpeed(AddClipContent stClipContent, SpeedEditPropertiesModel srcModel,
            SpeedEditPropertiesModel destModel, double speed, bool reverse)
        {
            // Both lengths start at the raw frame length. Each is replaced by a speed-adjusted
            // length only when its model's speed is not 1.
            using (var logic = new MediaLogic())
            {
                var srcSpeedPropertyLength = stClipContent.RawModel.FpsLength;  //原片段调速后的方向距离
                var srcSpeedLength = stClipContent.RawModel.FpsLength;    //原始jsvalue的方向距离
                if (destModel.MediaSpeed != 1)
                {
                    // srcSpeedLength is derived from destModel's speed.
                    srcSpeedLength = ClipHelper.GetSpeedPropertyLength(stClipContent, destModel.MediaSpeed, false);    //片段调速后的方向距离
                }
                if (srcModel.MediaSpeed != 1)
                {
                    // srcSpeedPropertyLength is derived from srcModel's speed. With srcModel at
                    // speed 1 it stays at the raw FpsLength.
                    srcSpeedPropertyLength = ClipHelper.GetSpeedPropertyLength(stClipContent, srcModel.MediaSpeed, false);  //原片段调速后的方向距离
                }
                // MediaLogic makes the final decision using the requested speed, the two lengths
                // and the reverse flag.
                return logic.CheckCanSetSpeed(stClipContent, speed, srcSpeedPropertyLength, srcSpeedLength, reverse);
            }
        }
        /// <summary>
        /// 示意片段可否伸缩
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="leftChange"></param>
        /// <param name="rightChange"></param>
        /// <param name="newLeftChange"></param>
        /// <param name="newRightChange"></param>
        /// <returns></returns>
        public static bool AttachElementCanTrim(ContentBase clipContent, int leftChange, int rightChange, out int newLeftChange, out int newRightChange)
        {
            // The out values are seeded with the requested changes, and TrackLogic then sets the
            // adjusted ones.
            newLeftChange = leftChange;
            newRightChange = rightChange;
            using (var logic = new TrackLogic())
            {
                return logic.AttachElementCanTrim(clipContent, leftChange, rightChange, out newLeftChange, out newRightChange);
            }
        }
        /// <summary>
        /// 判断主轨片段是否可以伸缩
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="trimLeft"></param>
        /// <param name="trimRight"></param>
        /// <param name="leftChange"></param>
        /// <param name="rightChange"></param>
        /// <returns></returns>
        public static bool CanTrimMainMedia(AddClipContent clipContent, int trimLeft, int trimRight, out int leftChange, out int rightChange)
        {
            // Zero changes are the out values if MediaLogic assigns nothing; in practice its out
            // parameters overwrite them.
            leftChange = 0;
            rightChange = 0;
            using (var logic = new MediaLogic())
            {
                // The result and the adjusted changes for the main track come straight from
                // MediaLogic.
                if (!logic.CanTrimMainMedia(clipContent, trimLeft, trimRight, out leftChange, out rightChange))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 验证轨道是否可以继续添加
        /// </summary>
        /// <returns></returns>
        public static bool CanAddTrack()
        {
            // Whether another track may be created is decided by TrackLogic.
            using (var logic = new TrackLogic())
            {
                return logic.CanAddTrack();
            }
        }
        /// <summary>
        /// 素材复制列表处理
        /// </summary>
        /// <returns></returns>
        public static IExecuteCommand MaterialAddFromMaterial(MaterialsAddEntity materials, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // The command is built immediately. Callers get null instead of an empty command when
            // it holds nothing to run, so they must check for null.
            var cmd = new BatchMaterialAddCommand(materials, afterExecCmd);
            if (!cmd.HasCommand)
                return null;
            return cmd;
        }
        /// <summary>
        /// 批量裁切
        /// </summary>
        /// <param name="splitClip"></param>
        /// <returns></returns>
        public static IExecuteCommand BatchSplit(BatchSplitClipEntity splitClip, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Returns null when the split data produced no sub-commands.
            var cmd = new BatchSplitCommand(splitClip, afterExecCmd);
            if (!cmd.HasCommand)
                return null;
            return cmd;
        }
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="lstClip"></param>
        /// <param name="currentFrameIndex"></param>
        /// <returns></returns>
        public static IExecuteCommand BatchDelete(List<DeleteClipEntity> lstClip, int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Returns null when nothing in lstClip produced a delete command; currentFrameIndex is
            // handed to the command.
            var cmd = new BatchDeleteCommand(lstClip, currentFrameIndex, afterExecCmd);
            if (!cmd.HasCommand)
                return null;
            return cmd;
        }

        /// <summary>
        /// 音频是否可以裁切
        /// </summary>
        /// <param name="audioClipContent"></param>
        /// <param name="leftChanged"></param>
        /// <param name="rightChanged"></param>
        /// <param name="newLeftChanged"></param>
        /// <param name="newRightChanged"></param>
        /// <returns></returns>
        public static bool AudioCanTrim(AddClipContent audioClipContent, int leftChanged, int rightChanged, out int newLeftChanged, out int newRightChanged)
        {
            // The trims default to zero and are then overwritten by AudioLogic.
            newLeftChanged = 0;
            newRightChanged = 0;
            using (var logic = new AudioLogic())
            {
                // If AudioLogic rejects the trim, the method returns false at once.
                if (!logic.CanTrim(audioClipContent, leftChanged, rightChanged, out newLeftChanged, out newRightChanged))
                {
                    return false;
                }
            }

            // An accepted trim still returns false when both adjusted changes are zero. For
            // example, (0, 0) gives false, while (0, 12) or (-3, 0) give true.
            if (newLeftChanged == 0)
            {
                return newRightChanged != 0;
            }
            return true;
        }

        /// <summary>
        /// Whether the split control may show at a timeline position is decided by TrackLogic.
        /// </summary>
        public static bool CanShowSplit(int splitTime)
        {
            using (var logic = new TrackLogic())
            {
                return logic.CanShowSplit(splitTime);
            }
        }
        /// <summary>
        /// The clip is looked up only on the track with id "Track1". If it is not found there, the
        /// result is false.
        /// </summary>
        public static bool CheckMainTrackCanMoveToAttachTrack(string clipId,int beginTime,string desTrackId)
        {
            using (var mediaLogic=new MediaLogic())
            {
                // The slice-relational setting is read before the lookup and passed into the
                // main-track move check.
                var sliceRelational = GetSliceRelational();
                var clipContent = mediaLogic.FindClip(clipId, "Track1");
                if (clipContent != null)
                    return MainTrackOper.CheckMainTrackCanMoveToAttachTrack(clipContent, beginTime, desTrackId, sliceRelational);
            }
            return false;
        }

        /// <summary>
        /// Works out which existing content must give way when attach material is added at
        /// startTime on trackId. Both output lists are always new instances, so callers never get
        /// null.
        /// </summary>
        public static SegmentsByAddClipContentEntity FindTrimDeleteByAddAttachMaterial(int startTime, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, out List<BaseCommand> trimDeleteCommands, out List<BaseCommand> deleteTransCommands)
        {
            trimDeleteCommands = new List<BaseCommand>();
            deleteTransCommands = new List<BaseCommand>();
            using (var logic = new TrackLogic())
            {
                // At most one kind of command is built: a trim of one segment first, otherwise a
                // delete of one segment, otherwise transition deletes. Only transition deletes go
                // into deleteTransCommands.
                var findData = logic.FindTrimDeleteSegmentsByAddClipContent(startTime, trackId);
                if (findData.TrimSegment != null)
                {
                    CreateTrimCommand(findData.TrimSegment, findData.TrimLeft, findData.TrimRight,trimDeleteCommands, afterExecCmd);
                }
                else if (findData.DeleteSegment != null)
                {
                    CreateDeleteCommand(findData.DeleteSegment, trimDeleteCommands, afterExecCmd);
                }
                else if (findData.DeleteTransitions != null)
                {
                    CreateDeleteTransitionCommand(findData.DeleteTransitions, deleteTransCommands, afterExecCmd);
                }
                // The lookup result is returned to the caller even when none of its segments were
                // set.
                return findData;
            }
        }

        /// <summary>
        /// Chooses a trim command by material type and appends it. Unsupported types add nothing.
        /// </summary>
        static void CreateTrimCommand(ContentBase segment, int trimLeft, int trimRight, List<BaseCommand> trimDeleteCommands, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // For an AddClipContent every case returns, so the filter branch below runs only for
            // segments that are not AddClipContent.
            var speedContent = segment as AddClipContent;
            if (speedContent != null)
            {
                switch (speedContent.RawModel._Type)
                {
                    case MaterialType.VIDEO:
                        trimDeleteCommands.Add(new BasicMediaTrimCommand(speedContent, trimLeft, trimRight, afterExecCmd,false));
                        return;
                    case MaterialType.ANIMATION:
                        trimDeleteCommands.Add(new BasicTrimAnimationCommand(speedContent, trimLeft, trimRight, afterExecCmd));
                        return;
                    case MaterialType.TEXT:
                        trimDeleteCommands.Add(new BasicTrimTextCommand(speedContent, trimLeft, trimRight, afterExecCmd));
                        return;
                    default:
                        return;
                }
            }

            // Filter, motion and effect segments are trimmed through their own track commands.
            var filterContent = segment as AddFilterContent;
            if (filterContent != null)
            {
                switch (filterContent.RawModel._Type)
                {
                    case MaterialType.FILTER:
                        trimDeleteCommands.Add(new BasicTrimTrackFilterCommand(filterContent, trimLeft, trimRight, afterExecCmd));
                        break;
                    case MaterialType.MOTION:
                        trimDeleteCommands.Add(new BasicTrimTrackMotionCommand(filterContent, trimLeft, trimRight, afterExecCmd));
                        break;
                    case MaterialType.EFFECT:
                        trimDeleteCommands.Add(new BasicTrimTrackEffectCommand(filterContent, trimLeft, trimRight, afterExecCmd));
                        break;
                    default:
                        return;
                }
            }
        }
         
        /// <summary>
        /// Chooses a delete command by material type in the same way as CreateTrimCommand;
        /// unsupported types add nothing.
        /// </summary>
        static void CreateDeleteCommand(ContentBase segment, List<BaseCommand> trimDeleteCommands, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            var speedContent = segment as AddClipContent;
            if (speedContent != null)
            {
                switch (speedContent.RawModel._Type)
                {
                    case MaterialType.VIDEO:
                        trimDeleteCommands.Add(new BasicMediaDeleteCommand(speedContent, afterExecCmd));
                        return;
                    case MaterialType.ANIMATION:
                        trimDeleteCommands.Add(new BasicDeleteAnimationCommand(speedContent, afterExecCmd));
                        return;
                    case MaterialType.TEXT:
                        trimDeleteCommands.Add(new BasicDeleteTextCommand(speedContent, afterExecCmd));
                        return;
                    default:
                        return;
                }
            }
            // This is reached only when the segment was not an AddClipContent.
            var filterContent = segment as AddFilterContent;
            if (filterContent != null)
            {
                switch (filterContent.RawModel._Type)
                {
                    case MaterialType.FILTER:
                        trimDeleteCommands.Add(new BasicTrackFilterDeleteCommand(filterContent, afterExecCmd));
                        break;
                    case MaterialType.MOTION:
                        trimDeleteCommands.Add(new BasicTrackMotionDeleteCommand(filterContent, afterExecCmd));
                        break;
                    case MaterialType.EFFECT:
                        trimDeleteCommands.Add(new BasicTrackEffectDeleteCommand(filterContent, afterExecCmd));
                        break;
                    default:
                        return;
                }
            }
        }
         
        /// <summary>
        /// Builds one delete command per transition. Entries that are not TransitionContent are
        /// skipped.
        /// </summary>
        static void CreateDeleteTransitionCommand(List<ContentBase> segments, List<BaseCommand> deleteTransCommands, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            foreach (var item in segments)
            {
                var transitionContent = item as TransitionContent;
                if (transitionContent != null)
                {
                    deleteTransCommands.Add(new BasicDeleteTransitionCommand(transitionContent, afterExecCmd));
                }
            }
        }

        /// <summary>
        /// Returns the global slice-relational flag from the SystemTempConfig singleton, which is
        /// used by the main-track-to-attach-track move check.
        /// </summary>
        public static bool GetSliceRelational()
        {
            return SingletonBase<SystemTempConfig>.Instance.GetSliceRelational();
        }
    }
}
