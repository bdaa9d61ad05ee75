/*
 * Turns media-clip edit requests on the professional track into undoable command objects, and
 * defines a trim command that can carry a matching audio edit. Most MedisOper factory methods find
 * the clip through a MediaLogic that is disposed right after the lookup. They then check the
 * request through Unitity or ClipHelper helpers and return null when the clip is missing or the
 * check fails, so callers must treat null as "nothing to do". The factories do not apply edits
 * themselves. Each returned command holds the before and after state plus the afterExecCmd
 * callback, and the edit happens only when its Execute is called. BasicMediaTrimCommand applies a
 * trim through MediaLogic and undoes it by trimming with the negated amounts.
 */
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.Crop;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MediaType = SelneTro.Models.MediaType;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    /// <summary>
    /// Static factories that keep no state between calls; each returns a command or null.
    /// </summary>
    public class MedisOper
    {
        /// <summary>
        /// 设置MediaCrop参数
        /// </summary>
        /// <param name="cropEdit"></param>
        /// <param name="currentFrameIndex"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MedisCropEdit(CropEditEntity cropEdit, int currentFrameIndex, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent stClipContent;
            // The MediaLogic lives only for the lookup, and the clip it returns is used after the
            // logic is disposed.
            using (var logic = new MediaLogic())
            {
                stClipContent = logic.FindClip(cropEdit.ID, cropEdit.TrackId); ;
            }
            // An unknown ID and track pair yields no command, as in the other lookups in this
            // class.
            if (stClipContent == default(AddClipContent))
            {
                return null;
            }
            // Source crop values come from the clip's first filter whose FilterType string equals
            // the ColorCorrection enum name. When there is no such filter, every field of the
            // source model is an empty string; when there is one, it is read for left, top, right
            // and bottom entries and a Tag.
            AddFilterContent stAddFilterContent = stClipContent.EffectIds.FirstOrDefault(it => it.FilterType == FilterType.ColorCorrection.ToString());
            CropEditModel srcCropModel = new CropEditModel
            {
                Left = stAddFilterContent == null ? "" : stAddFilterContent.Property["left"].ToString(),
                Top = stAddFilterContent == null ? "" : stAddFilterContent.Property["top"].ToString(),
                Right = stAddFilterContent == null ? "" : stAddFilterContent.Property["right"].ToString(),
                Bottom = stAddFilterContent == null ? "" : stAddFilterContent.Property["bottom"].ToString(),
                RatioMode = (stAddFilterContent == null ? "" : stAddFilterContent.Tag.ToString())
            };

            // Target values are copied straight from the request, so the command holds both the
            // prior and the requested crop for undo and redo.
            CropEditModel dstCropModel = new CropEditModel
            {
                Left = cropEdit.Left,
                Top = cropEdit.Top,
                Right = cropEdit.Right,
                Bottom = cropEdit.Bottom,
                RatioMode = cropEdit.RatioMode
            };
            return new MedisCropEditCommand(stClipContent, srcCropModel, dstCropModel, currentFrameIndex, afterExecCmd);
        }

        /// <summary>
        /// Unlike the ID-based methods, this receives the clip object and only confirms that a clip
        /// with its ID and TrackID can still be found; the passed instance, not the looked-up one,
        /// goes into the command.
        /// </summary>
        public static IExecuteCommand SetClipAudioProperties(AddClipContent stClipContent, AudioEditPropertiesModel srcPropertiesModel, AudioEditPropertiesModel changePropertiesModel, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            using (var logic = new MediaLogic())
            {
                // A null clip returns before any lookup, and the using block still disposes the
                // logic.
                if (stClipContent == null)
                {
                    return null;
                }
                if (logic.FindClip(stClipContent.ID, stClipContent.TrackID) == null)
                {
                    return null;
                }
            }
            return new AudioEditCommand(stClipContent, srcPropertiesModel, changePropertiesModel, afterExecCmd);
        }

        public static IExecuteCommand SetMedisLocationScale(AddClipContent clipContent, ResizeEditPropertiesModel orginValue, ResizeEditPropertiesModel newValue, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, int currentFrameIndex)
        {
            // No lookup or check happens here: the command is built from whatever clip and values
            // are given.
            return new MediaPreviewEditCommand(clipContent, orginValue, newValue, afterExecCmd, currentFrameIndex);
        }

        /// <summary>
        /// 素材移动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="destTime"></param>
        /// <param name="desTrackId"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MediaMove(string id, string trackId, int destTime, string desTrackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent stClipContent;
            using (var logic = new MediaLogic())
            {
                stClipContent = logic.FindClip(id, trackId);
                if (stClipContent == null)
                {
                    return null;
                }
            }
            // A destination of exactly "Track1" (case-sensitive comparison) takes the main-track
            // path, which receives Unitity.GetSliceRelational() instead of going through the
            // attach-clip placement calculation below.
            if (desTrackId == "Track1")
            {
                return new MoveToMainTrackCommand(stClipContent, destTime, desTrackId, Unitity.GetSliceRelational(), afterExecCmd);
            }
            // The placement calculation may change the destination track, so desTrackId is
            // overwritten with the track it picks. It also yields the adjusted begin time and the
            // left and right trims. A false result means the move is not allowed and no command is
            // built.
            if (!Unitity.CalcAttachClipMove(stClipContent, destTime, desTrackId, out int newBeginTime, out desTrackId, out int trimLeft, out int trimRight, false))
            {
                return null;
            }
            // The command receives the adjusted begin time, track and trims, not the values the
            // caller asked for.
            return new MediaMoveCommand(stClipContent, newBeginTime, desTrackId, trimLeft, trimRight, afterExecCmd);
        }

        /// <summary>
        /// 素材分割
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="splitTime"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static SplitMediaCommand MediaSplit(AddClipContent clipContent, int splitTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Whether the split is allowed is decided from the clip, the split point and the
            // clip's resource; a rejected split returns null rather than throwing.
            if (!Unitity.CheckClipCanSplit(clipContent, splitTime, clipContent.Resource))
            {
                return null;
            }
            return new SplitMediaCommand(clipContent, splitTime, afterExecCmd);
        }

        /// <summary>
		/// 批量素材添加
		/// </summary>
		/// <param name="lstMaterial"></param>
		/// <param name="trackId"></param>
		/// <param name="beginTime">开始的时间位置</param>
		/// <param name="afterExecCmd"></param>
		/// <returns></returns>
		public static BatchMediaAddCommand BatchMediaAdd(List<MaterialModel> lstMaterial, string trackId, int beginTime, bool dragAdd, string[] selectedIds, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Room is checked for all materials as one block: their FpsLength values are summed,
            // so materials of 50, 100 and 25 frames ask for 175 frames starting at beginTime. The
            // check may choose another track, returned in destTrackId, while destTop is not used.
            if (!Unitity.CalcAttachClipAddDuration(beginTime, lstMaterial.Sum(t => t.FpsLength), trackId, dragAdd, selectedIds, out string destTrackId, out int destTop))
            {
                return null;
            }
            // The materials are passed on in list order together with the track the check chose.
            return new BatchMediaAddCommand(lstMaterial, destTrackId, beginTime, afterExecCmd);
        }

        public static BaseCommand MedisCopyPaste(List<CopyPasteMedia> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Null or empty input produces no command.
            if (pasteContents == null || pasteContents.Count == 0)
            {
                return null;
            }
            CopyPasteMedia stFirstCopyPasteClip = pasteContents.First();
            // Placement uses the first item's PasteBeginTime and the summed Duration of all items,
            // with an empty preferred track, no drag flag and no selection. For example, items of
            // 40 and 60 pasted at 200 are checked as one block of 100 starting at 200, and the
            // helper picks the track.
            if (!Unitity.CalcAttachClipAddDuration(stFirstCopyPasteClip.PasteBeginTime, pasteContents.Sum(t => t.Duration), "", false, new string[0], out string pasteTrackId, out _))
            {
                return null;
            }
            // Only the first item receives the chosen track, and its Duration is kept as copied.
            stFirstCopyPasteClip.PasteTrackId = pasteTrackId;
            return new MediaCopyPasteCommand(pasteContents, afterExecCmd);
        }


        /// <summary>
        /// 呼出速度滤镜UI设置MediaSpeed
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="speed"></param>
        /// <param name="reverse"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand SetMediaSpeedReverse(string id, string trackId, double speed, bool reverse, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            // Both speed and reverse come from the caller; the clip's current values, read from
            // its resource, form the source model so the check can compare before and after.
            AddClipContent stClipContent = null;
            using (var logic = new MediaLogic())
            {
                stClipContent = logic.FindClip(id, trackId);
            }
            if (stClipContent == null)
            {
                return null;
            }
            var srcSpeed = ClipHelper.GetSpeed(stClipContent.Resource);
            var srcReverse = ClipHelper.GetIsReverse(stClipContent.Resource);
            SpeedEditPropertiesModel srcSpeedProperties = new SpeedEditPropertiesModel(srcSpeed, srcReverse);
            SpeedEditPropertiesModel dstSpeedProperties = new SpeedEditPropertiesModel(speed, reverse);
            // A false result means the change is not allowed and no command is built.
            if (!Unitity.MediaCheckCanSetSpeed(stClipContent, srcSpeedProperties, dstSpeedProperties, speed, reverse))
            {
                return null;
            }
            // The command gets the raw speed and reverse values rather than the property models.
            return new MediaSpeedCommand(stClipContent, speed, reverse, afterExecCmd);
        }


        /// <summary>
        /// 更改素材速度
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="speed"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand SetMediaSpeed(string id, string trackId, double speed, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent stClipContent = null;
            using (var logic = new MediaLogic())
            {
                stClipContent = logic.FindClip(id, trackId);
            }
            if (stClipContent == null)
            {
                return null;
            }
            var srcSpeed = ClipHelper.GetSpeed(stClipContent.Resource);
            var srcReverse = ClipHelper.GetIsReverse(stClipContent.Resource);
            SpeedEditPropertiesModel srcSpeedProperties = new SpeedEditPropertiesModel(srcSpeed, srcReverse);
            // The target model keeps the clip's current reverse state, while false is passed as
            // the reverse argument to both the check and the command.
            SpeedEditPropertiesModel dstSpeedProperties = new SpeedEditPropertiesModel(speed, srcReverse);
            if (!Unitity.MediaCheckCanSetSpeed(stClipContent, srcSpeedProperties, dstSpeedProperties, speed, false))
            {
                return null;
            }
            return new MediaSpeedCommand(stClipContent, speed, false, afterExecCmd);
        }

        /// <summary>
        /// 设置素材为反向
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand SetMediaReverse(string id, string trackId, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent stClipContent = null;
            using (var logic = new MediaLogic())
            {
                stClipContent = logic.FindClip(id, trackId);
            }
            if (stClipContent == null)
            {
                return null;
            }
            var srcSpeed = ClipHelper.GetSpeed(stClipContent.Resource);
            var srcReverse = ClipHelper.GetIsReverse(stClipContent.Resource);
            SpeedEditPropertiesModel srcSpeedProperties = new SpeedEditPropertiesModel(srcSpeed, srcReverse);
            // Only the reverse flag flips in the target model; speed stays at the clip's current
            // value, and true is passed as the reverse argument to the check and the command.
            SpeedEditPropertiesModel dstSpeedProperties = new SpeedEditPropertiesModel(srcSpeed, !srcReverse);
            if (!Unitity.MediaCheckCanSetSpeed(stClipContent, srcSpeedProperties, dstSpeedProperties, srcSpeed, true))
            {
                return null;
            }
            return new MediaSpeedCommand(stClipContent, srcSpeed, true, afterExecCmd);
        }

        /// <summary>
        /// 添加素材时长裁剪
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="trimLeft"></param>
        /// <param name="trimRight"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand MediaTrim(string id, string trackId, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent stClipContent = null;
            using (var logic = new MediaLogic())
            {
                stClipContent = logic.FindClip(id, trackId);
            }
            if (stClipContent == null)
            {
                return null;
            }
            // The check may change the requested amounts, and the command uses the returned
            // newTrimLeft and newTrimRight rather than the caller's values.
            if (!Unitity.AttachElementCanTrim(stClipContent, trimLeft, trimRight, out int newTrimLeft, out int newTrimRight))
            {
                return null;
            }
            return new TrimMediaCommand(stClipContent, newTrimLeft, newTrimRight, afterExecCmd);
        }

        /// <summary>
        /// 设置素材是否静音
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isMute"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static IExecuteCommand SetMediaMute(string id, string trackId, bool isMute, Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
        {
            AddClipContent stClipContent = null;
            using (var logic = new MediaLogic())
            {
                stClipContent = logic.FindClip(id, trackId);
            }
            if (stClipContent == null)
            {
                return null;
            }
            // Beyond the lookup nothing is checked; isMute is not compared with the clip's current
            // state here.
            return new MuteMediaCommand(stClipContent, isMute, afterExecCmd);
        }
    }

    /// <summary>
    /// Trim command whose amounts are deltas: Execute trims by them and UnExecute trims by their
    /// negation. For a video clip it also owns an AudioEditCommand, built once in the constructor,
    /// that carries the fade changes for the new in and out points.
    /// </summary>
    internal class BasicMediaTrimCommand : BaseCommand
    {
        AddClipContent _clipContent;
        private int _trimLeft;
        private int _trimRight;
        /// <summary>
        /// Passed negated to the fade calculation, so a split trim sends false and an ordinary trim
        /// sends true.
        /// </summary>
        private bool _isSplit;
        /// <summary>
        /// Stays null when the clip is not a video or the fade calculation returns null; Execute
        /// and UnExecute then do the trim alone.
        /// </summary>
        private AudioEditCommand _medisAudioEditCommand;
        public BasicMediaTrimCommand(AddClipContent clipContent, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd, bool isSplit = false) 
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _isSplit = isSplit;
            // Runs at construction against the clip's current In and Out, so the fade change is
            // worked out from the state before the trim executes.
            UpdateMedisAudioCommand();
        }

        public override void AfterExecuteCmd()
        {
            // The audio command's callback runs first, then the UI is sent the clip's begin and
            // end times.
            _medisAudioEditCommand?.AfterExecuteCmd();
            NotifyUiBeginEndTime(_clipContent, TimeLineItemType.AttachClip);
        }
        /// <summary>
        /// C++命令执行后回调
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            // The trim result is the base model, and the audio command's result is merged into it
            // so both go back to the caller as one.
            CommandModel ret = Trim(_trimLeft, _trimRight);
            if (_medisAudioEditCommand != null)
            {
                ret.Combine(_medisAudioEditCommand.Execute());
            }
            return ret;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            // Undo applies the same deltas negated: a trim of +10 left and -20 right is undone
            // with -10 and +20. As in Execute, the trim runs before the audio change.
            CommandModel ret = Trim(-_trimLeft, -_trimRight);
            if (_medisAudioEditCommand != null)
            {
                ret.Combine(_medisAudioEditCommand.UnExecute());
            }
            return ret;
        }

        private CommandModel Trim(int trimLeft, int trimRight)
        {
            using (var logic = new MediaLogic())
            {
                return logic.TrimAttachClip(_clipContent, trimLeft, trimRight);
            }
        }

        private void UpdateMedisAudioCommand()
        {
            // In and Out are held as strings and are parsed as integers here, so a value that is
            // not a whole number makes int.Parse throw inside the constructor.
            int inTime = int.Parse(_clipContent.In);
            int outTime = int.Parse(_clipContent.Out);
            // The new points are the current ones plus the deltas: In 100 and Out 400 with trims
            // 10 and -50 give 110 and 350.
            int inNewTime = inTime + _trimLeft;
            int outNewTime = outTime + _trimRight;
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> changeProperties = null;
            // Only clips whose raw model category is Videos get a fade adjustment; all other
            // categories skip the audio command.
            if (_clipContent.RawModel.Category == MediaType.Videos)
            {
                // 更新固定带有fade的属性
                using (var logic = new MediaLogic())
                {
                    // Item1 and Item2 become the source and target properties of the audio edit.
                    changeProperties = logic.CalcAudioFadeInOutBySetTrim(_clipContent, inNewTime, outNewTime, !_isSplit);
                }
                if (changeProperties != null)
                {
                    // The audio command shares this command's AfterExecCmd callback and is created
                    // with its last flag set to true.
                    _medisAudioEditCommand = new AudioEditCommand(_clipContent, changeProperties.Item1, changeProperties.Item2, AfterExecCmd, true);
                }

            }
        }

    }
}
