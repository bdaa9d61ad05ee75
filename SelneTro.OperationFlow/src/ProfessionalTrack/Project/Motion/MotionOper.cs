/*
 * Factory for motion-effect commands. Each method looks up or checks its target and returns null
 * when the operation is refused. Otherwise it returns a new command for the caller to execute.
 * Lookups use a MediaLogic or MotionLogic that is disposed straight away. Checking and adjusting
 * times, durations and tracks is left to Unitity helpers, whose out values replace the caller's
 * inputs before the command is built. Callers must therefore handle a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Motion
{
    public class MotionOper
    {
        /// <summary>
        /// 拖拽添加轨道特效
        /// </summary>
        /// <param name="material"></param>
        /// <param name="trackId"></param>
        /// <param name="beginTime"></param>
        /// <param name="duration"></param>
        /// <param name="dragAdd"></param>
        /// <param name="selectedIds"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static AddTrackMotionCommand AddTrackMotion(
            MaterialModel material,
            string trackId, 
            int beginTime, 
            int duration, 
            bool dragAdd, 
            string[] selectedIds,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // The checks run left to right. A null material is rejected before the helper is
            // called. The helper may overwrite trackId and duration. A NoneEffect material is then
            // refused for track effects, even though the helper has already run.
            if (material== null || !Unitity.CalcAttachClipAddDuration(
                beginTime,
                duration,
                trackId,
                dragAdd, 
                selectedIds,
                out trackId,
                out duration) || material.NoneEffect)
            {
                return null;
            }
            return new AddTrackMotionCommand(material, trackId, beginTime, duration, afterExecCmd);
        }

        /// <summary>
        /// 轨道特效复制粘贴
        /// </summary>
        /// <param name="pasteContents"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand MotionCopyPaste(List<CopyPasteMotion> pasteContents,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // A null or empty list returns null here, so First() below always has an item.
            if (pasteContents == null || pasteContents.Count <= 0)
            {
                return null;
            }

            var first = pasteContents.First();
            var begin = first.PasteBeginTime;
            var duration = first.Duration;
            string trackId;
            // This passes an empty track id, no drag and no selected ids, so the track used comes
            // from the helper's out value.
            if(!Unitity.CalcAttachClipAddDuration(
                   begin,
                   duration,
                   "",
                   false,
                   new string[0],
                   out trackId,
                   out duration))
            {
                return null;
            }

            // Only the first paste item receives the computed track id and duration.
            first.PasteTrackId = trackId;
            first.Duration = duration;
            return new MotionCopyPasteCommand(pasteContents, afterExecCmd);
        }

        /// <summary>
        /// 拖拽添加素材上的素材
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="material"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand AddClipMotion(string id,
            string trackId,
            MaterialModel material,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent clipContent = null;
            using (var logic = new MediaLogic())
            {
                clipContent = logic.FindClip(id, trackId);
            }

            if (clipContent == null)
            {
                return null;
            }

            // A material already on the clip, matched by ID, returns null, so the same effect is
            // never added twice.
            var isExit = clipContent.EffectIds.Exists(s => s.RawModel.ID == material.ID);
            if (isExit)
            {
                return null;
            }
            
            //素材无特效时的删除特效命令，通过添加特效command特殊传入一个“无”特效实现
            if (material.NoneEffect)
            {
                return new AddClipNoneMotionCommand(clipContent, afterExecCmd);
            }
            return new AddClipMotionCommand(clipContent, material, afterExecCmd);
        }

        /// <summary>
        /// 素材内部特效修剪
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="leftChanged"></param>
        /// <param name="rightChanged"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static TrackMotionTrimCommand TrimTrackMotion(string id,
            string trackId,
            int leftChanged,
            int rightChanged,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddFilterContent filterContent = null;
            using (var logic = new MotionLogic())
            {
                filterContent = logic.FindClip(id, trackId);
            }

            // The trim goes ahead only if the effect exists and the check allows the changes; it
            // gives back the left and right changes to apply.
            if (filterContent != null && Unitity.AttachElementCanTrim(filterContent,
                leftChanged,
                rightChanged,
                out var newLeftChanged,
                out var newRightChanged))
            {
                return new TrackMotionTrimCommand(filterContent, newLeftChanged, newRightChanged, afterExecCmd);
            }
            return null;
        }

        /// <summary>
        /// 素材内部特效移动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="destTime"></param>
        /// <param name="desTrackId"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MoveTrackMotion(string id,
            string trackId,
            int destTime,
            string desTrackId,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddFilterContent filterContent = null;
            using (var moLogic = new MotionLogic())
            {
                filterContent = moLogic.FindClip(id, trackId);
            }

            // The move check may change the destination track and returns the new position and
            // the left and right trims.
            if(filterContent == null || !Unitity.CalcAttachClipMove(
                filterContent,
                destTime,
                desTrackId,
                out var newPos,
                out desTrackId,
                out var trimLeft,
                out var trimRight,false))
            {
                return null;
            }
            // desTrackId now holds the track chosen by the move check, not the one the caller
            // asked for.
            return new TrackMotionMoveCommand(filterContent,
                newPos,
                desTrackId,
                trimLeft,
                trimRight,
                afterExecCmd);
        }

        /// <summary>
        /// 分割素材内部的特效
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="splitTime"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static SplitTrackMotionCommand TrackMotionSplit(string id, string trackId,
            int splitTime,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddFilterContent split = null;
            using (var logic = new MotionLogic())
            {
                split = logic.FindClip(id, trackId);
            }

            // An effect that cannot be found, or cannot be split at splitTime, gives null.
            if (split == null || !Unitity.CheckClipCanSplit(split, splitTime, ""))
            {
                return null;
            }

            return new SplitTrackMotionCommand(split, splitTime, afterExecCmd);
        }
    }
}
