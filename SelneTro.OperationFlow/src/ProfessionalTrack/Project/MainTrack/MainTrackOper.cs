/*
 * Static factories for main-track edits: add materials, paste, speed/reverse, trim and move. Each
 * checks the request first and returns null when it is rejected, so callers must handle null. The
 * speed, trim and move factories look up the clip through MediaLogic and pass it to a Unitity
 * check before building a command. They read the slice-relational flag from
 * Unitity.GetSliceRelational at call time, while the add and paste factories take it as a
 * parameter.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack
{
    public class MainTrackOper
    {
        public static MainTrackBatchAddCommand MedisAddFromMaterial(List<MaterialModel> lstMaterial,
            string trackId, int beginTime, bool dragAdd, bool sliceRelational, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            // Keeps only media and video-text materials; every other type is dropped before the
            // command is built.
            var matHandle = lstMaterial.FindAll(t => t._Type == MaterialType.Media ||
                //视频字幕
                (t._Type == MaterialType.Text && t.IsVideoText()));
            // A negative begin time, or no usable material after filtering, yields null.
            if (beginTime < 0 || matHandle.Count == 0)
            {
                return null;
            }
            return new MainTrackBatchAddCommand(matHandle, trackId, beginTime, dragAdd, sliceRelational, afterExecCmd);
        }

        /// <summary>
        /// 主轨道粘贴
        /// </summary>
        /// <param name="pasteContents"></param>
        /// <param name="sliceRelational"></param>
        /// <returns></returns>
        public static BaseCommand MainTrackCopyPaste(List<CopyPasteMedia> pasteContents, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // A null or empty paste list yields null.
            if (pasteContents == null || pasteContents.Count <= 0)
            {
                return null;
            }
            return new MainTrackCopyPasteCommand(pasteContents, sliceRelational, afterExecCmd);
        }

        public static IExecuteCommand SetMediaSpeedReverse(string id, string trackId, double speed, bool reverse, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            Models.JsonModels.AddClipContent clipContent = null;
            using (var mediaLogic = new MediaLogic())
            {
                clipContent = mediaLogic.FindClip(id, trackId);
            }
            if (clipContent == null)
            {
                return null;
            }

            // The left model holds the clip's current speed and reverse state, and the right model
            // holds the requested values. MediaCheckCanSetSpeed compares the two before the
            // command is built.
            double leftSpeed = ClipHelper.GetSpeed(clipContent.Resource);
            bool leftReverse = ClipHelper.GetIsReverse(clipContent.Resource);
            var leftModel = new SpeedEditPropertiesModel(leftSpeed, leftReverse);
            var rightModel = new SpeedEditPropertiesModel(speed, reverse);
            if (!Unitity.MediaCheckCanSetSpeed(clipContent, leftModel, rightModel, speed, reverse))
            {
                return null;
            }

            return new MainTrackMediaSpeedCommand(clipContent, speed, reverse, Unitity.GetSliceRelational(), afterExecCmd);
        }

        public static IExecuteCommand SetMediaSpeed(string id, string trackId, double speed, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            Models.JsonModels.AddClipContent clipContent = null;
            using (var mediaLogic = new MediaLogic())
            {
                clipContent = mediaLogic.FindClip(id, trackId);
            }
            if (clipContent == null)
            {
                return null;
            }
            double leftSpeed = ClipHelper.GetSpeed(clipContent.Resource);
            bool leftReverse = ClipHelper.GetIsReverse(clipContent.Resource);
            var leftModel = new SpeedEditPropertiesModel(leftSpeed, leftReverse);
            // The target model keeps the clip's current reverse state, but the check and the
            // command both receive false for reverse.
            var rightModel = new SpeedEditPropertiesModel(speed, leftReverse);
            if (!Unitity.MediaCheckCanSetSpeed(clipContent, leftModel, rightModel, speed, false))
            {
                return null;
            }
            return new MainTrackMediaSpeedCommand(clipContent, speed, false, Unitity.GetSliceRelational(), afterExecCmd);
        }

        public static IExecuteCommand SetMediaReverse(string id, string trackId, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            Models.JsonModels.AddClipContent clipContent = null;
            using (var mediaLogic = new MediaLogic())
            {
                clipContent = mediaLogic.FindClip(id, trackId);
            }
            if (clipContent == null)
            {
                return null;
            }
            double speed = ClipHelper.GetSpeed(clipContent.Resource);
            bool  reverse = ClipHelper.GetIsReverse(clipContent.Resource);
            var leftModel = new SpeedEditPropertiesModel(speed, reverse);
            // Toggles reverse while keeping the current speed. Example: a clip at speed 2 that is
            // not reversed is checked against speed 2 reversed. The check and the command receive
            // true for reverse.
            var rightModel = new SpeedEditPropertiesModel(speed, !reverse);
            if (!Unitity.MediaCheckCanSetSpeed(clipContent, leftModel, rightModel, speed, true))
            {
                return null;
            }
            return new MainTrackMediaSpeedCommand(clipContent, speed, true, Unitity.GetSliceRelational(), afterExecCmd);
        }

        public static IExecuteCommand TrimMainTrackMedia(string id, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clipContent = null;
            using (var bll = new MediaLogic())
            {
                clipContent = bll.FindMainTrackClip(id);
                // Returning here still disposes the MediaLogic, because the return is inside the
                // using block.
                if (clipContent == null)
                {
                    return null;
                }
            }
            //剪切要知道不容许的剪切范围
            //计算要剪切之后的值
            int leftResult, rightResult;
            // The command is built from the adjusted leftResult and rightResult, not from the raw
            // trim requests.
            if (!Unitity.CanTrimMainMedia(clipContent, trimLeft, trimRight, out leftResult, out rightResult))
            {
                return null;
            }
            return new MainTrackTrimMediaCommand(clipContent, leftResult, rightResult, Unitity.GetSliceRelational(), afterExecCmd);
        }

        /// <summary>
        /// 素材跨轨到主轨 或 主轨内部移动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time"></param>
        /// <param name="desTrackId"></param>
        /// <returns></returns>
        public static IExecuteCommand MoveMedia(string id, int time, string desTrackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent clipContent = null;
            using (var bll = new MediaLogic())
            {
                clipContent = bll.FindMainTrackClip(id);
                if (clipContent == null)
                {
                    return null;
                }
            }
            // Target "Track1" is a move within the main track.
            if (desTrackId == "Track1")
            {
                // Dropping inside the clip's own span, ends included, does nothing. Example: for a
                // clip at 100–200, time 150 yields null and time 250 yields a move command.
                if (time >= clipContent.BeginTime && time <= clipContent.EndTime)
                {
                    return null;
                }
                return new MainTrackMoveMediaCommand(clipContent, time, Unitity.GetSliceRelational(), afterExecCmd);
            }

            //跨跳至关联轨道
            //需要计算加进关联轨道的起始时间
            //在计算关联轨道中删除的主轨道段的其实时间
            var sliceRelational = Unitity.GetSliceRelational();
            // This overwrites desTrackId with the resolved attached track and also returns the
            // left and right trims of the moved clip.
            if (!Unitity.CalcAttachClipMove(clipContent, time, desTrackId, out int beginTime, out desTrackId, out int trimLeft, out int trimRight, sliceRelational))
                return null;

            // Passes the already computed beginTime and desTrackId, so CalcAttachClipMove runs
            // again on its own results.
            if (!CheckMainTrackCanMoveToAttachTrack(clipContent, beginTime, desTrackId, sliceRelational))
                return null;

            return new MainTrackMediaToAttachTrackCommand(clipContent, beginTime, desTrackId, trimLeft, trimRight, sliceRelational, afterExecCmd);
        }

        /// <summary>
        /// With slice relational off, any move is allowed. Otherwise the method reruns
        /// CalcAttachClipMove, overwriting the incoming beginTime and desTrackId. It builds the
        /// relational segments and returns only whether GetSegments succeeds, discarding the
        /// segment lists and the change in duration.
        /// </summary>
        public static bool CheckMainTrackCanMoveToAttachTrack(AddClipContent clipContent, int beginTime, string desTrackId,bool sliceRelational)
        {
            if (!sliceRelational)
            {
                return true;
            }

            if (!Unitity.CalcAttachClipMove(clipContent, beginTime, desTrackId, out beginTime, out desTrackId, out int trimLeft, out int trimRight, sliceRelational))
                return false;

            var segments = new ClipRelational.MainMoveToAttachRelationalSegments(clipContent, desTrackId, beginTime, trimLeft, trimRight);
            return segments.GetSegments(out List<ClipRelational.SegmentCopy> segmentCopys, out List<ClipRelational.SegmentCopy> segmentCutCanpys, out int changeDuration);
        }
    }
}
