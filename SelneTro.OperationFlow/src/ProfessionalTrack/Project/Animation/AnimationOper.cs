/*
 * Static factories that check a timeline effect operation against the current project and return a
 * command ready to run, or null when the operation cannot be applied. Each factory looks up or
 * validates the clip through AnimationLogic or a Unitity helper. Those helpers also turn the
 * requested times, tracks and trims into the values actually used, and these are passed to the
 * matching command's constructor. Callers must check for null before executing.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Animation
{
    public class AnimationOper
    {
        // 修改位置与缩放
        public static EditAnimationCommand SetAnimationLocationScale(AddClipContent clipContent, ResizeEditPropertiesModel orginValue, ResizeEditPropertiesModel newValue, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex)
        {
            // The clip must still be found on its track. The logic object is disposed before the
            // command is built, and the command receives the caller's clipContent, not the one
            // found.
            using (var logic = new AnimationLogic())
            {
                if (logic.FindClip(clipContent.ID, clipContent.TrackID) == null)
                {
                    return null;
                }
            }
            return new EditAnimationCommand(clipContent, orginValue, newValue, afterExecCmd, currentFrameIndex);
        }
        /// <summary>
        /// 添加特效
        /// </summary>
        /// <param name="material">素材</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="duration">时长</param>
        /// <param name="trackId">轨道ID</param>
        /// <param name="dragAdd">是否拖拽的方式添加</param>
        /// <param name="selectedIds">选中的IDs里面包含优先级的提示</param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static AnimationAddCommand AnimationAdd(MaterialModel material, int startTime, int duration, string trackId, bool dragAdd, string[] selectedIds, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Without a material there is nothing to add, so no command is returned.
            if (material == null)
            {
                return null;
            }
            // The helper writes the resolved track id and duration back into the same parameters,
            // so the command gets these adjusted values instead of the caller's; false means no
            // placement was found.
            if (!Unitity.CalcAttachClipAddDuration(startTime, duration, trackId, dragAdd, selectedIds, out trackId, out duration))
            {
                return null;
            }
            return new AnimationAddCommand(material, startTime, duration, trackId, afterExecCmd);
        }
        /// <summary>
        /// 粘贴特效
        /// </summary>
        /// <param name="pasteContents"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static BaseCommand AnimationCopyPaste(List<CopyPasteAnimation> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            if (pasteContents == null || pasteContents.Count == 0)
            {
                return null;
            }
            // Only the first pasted item is positioned. It is given an empty track id, no drag and
            // no selected ids, and the resulting track and duration are written back into that
            // item before the paste command is built; the other items keep their own values.
            CopyPasteAnimation copyPasteAnimation = pasteContents.First();
            string pasteTrackId;
            int duration;
            // A null first item also yields null, before the helper is called.
            if (copyPasteAnimation == null || !Unitity.CalcAttachClipAddDuration(copyPasteAnimation.PasteBeginTime, copyPasteAnimation.Duration, "", false, new string[] { }, out pasteTrackId, out duration))
            {
                return null;
            }
            copyPasteAnimation.PasteTrackId = pasteTrackId;
            copyPasteAnimation.Duration = duration;
            return new AnimationCopyPasteCommand(pasteContents, afterExecCmd);
        }
        /// <summary>
        /// 打断特效
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="leftChanged"></param>
        /// <param name="rightChanged"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand AnimationTrim(string id, string trackId, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent clipContent = null;
            using (var logic = new AnimationLogic())
            {

                // The clip is looked up fresh by id and track, so a clip that was already removed
                // yields no command.
                clipContent = logic.FindClip(id, trackId);
            }
            int leftTrim;
            int rightTrim;
            // AttachElementCanTrim turns the requested left and right changes into the trims
            // actually applied; a missing clip or a refused trim returns null.
            if (clipContent != null && Unitity.AttachElementCanTrim(clipContent, leftChanged, rightChanged, out leftTrim, out rightTrim))
            {
                return new AnimationTrimCommand(clipContent, leftTrim, rightTrim, afterExecCmd);
            }
            return null;
        }
        /// <summary>
        /// 分割特效
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="splitTime"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static SplitAnimationCommand AnimationSplit(AddClipContent clipContent, int splitTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // CheckClipCanSplit decides whether splitTime is a valid cut point for this clip; if
            // not, no command is built.
            if (!Unitity.CheckClipCanSplit(clipContent, splitTime))
            {
                return null;
            }
            return new SplitAnimationCommand(clipContent, splitTime, afterExecCmd);
        }
        /// <summary>
        /// 移动特效
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="destTime"></param>
        /// <param name="desTrackId"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand AnimationMove(string id, string trackId, int destTime, string desTrackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            #region Prepare
            AddClipContent clipContent = null;
            using (var logic = new AnimationLogic())
            {
                clipContent = logic.FindClip(id, trackId);
            }
            int desTime;
            int trimLeft;
            int trimRight;
            // The helper overwrites desTrackId and supplies the resolved start time plus the left
            // and right trims the move needs; a missing clip or a refused move returns null.
            if (clipContent == null || !Unitity.CalcAttachClipMove(clipContent, destTime, desTrackId, out desTime, out desTrackId, out trimLeft, out trimRight, false))
            {
                return null;
            }
            #endregion
            return new AnimationMoveCommand(clipContent, desTime, desTrackId, trimLeft, trimRight, afterExecCmd);
        }
    }
}
