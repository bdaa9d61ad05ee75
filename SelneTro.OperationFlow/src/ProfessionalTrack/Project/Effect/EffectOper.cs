/*
 * Holds static entry points that check an effect request against the current project and return a
 * command for it, or null when the request cannot go ahead. Each one looks up the needed state
 * through EffectLogic or MediaLogic. It then lets Unitity validate or adjust the times, lengths
 * and tracks. The adjusted values, not the requested ones, go into the new command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Effect;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.Bll.UndoRedo;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Effect
{
    public class EffectOper
    {
        /// <summary>
        /// A null material yields no command. The length is the material's default for a track
        /// effect, and snapping may change it.
        /// </summary>
        public static BaseCommand AddTrackEffect(MaterialModel material, string trackId, int beginTime, bool dragAdd, string[] selectedIds, Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            if (material == null)
            {
                return null;
            }

            //计算默认添加的片段时长
            int duration = 0;
            using (EffectLogic mediaLogic = new EffectLogic())
            {
                duration = mediaLogic.CalcTrackEffectDefaultDuration(material);
            }
            
            //计算可吸附的位置
            if (!Unitity.CalcAttachClipAddDuration(beginTime, duration, trackId, dragAdd, selectedIds, out trackId, out duration))
            {
                return null;
            }
            return new AddTrackEffectCommand(material, trackId, beginTime, duration, afterExecCmd);
        }

        public static BaseCommand EffectCopyPaste(List<CopyPasteEffect> pasteContents, Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            // A null or empty list gives no command.
            if (pasteContents == null || pasteContents.Count <= 0)
            {
                return null;
            }
            // Only the first item's placement is checked and adjusted here; the other items keep
            // their own values.
            var first = pasteContents.First();
            var beginTime = first.PasteBeginTime;
            var duration = first.Duration;
            var trackId = string.Empty;

            // The check starts with an empty track ID, no drag and no selected IDs, so the track
            // comes back through the out argument.
            if (!Unitity.CalcAttachClipAddDuration(beginTime, duration, trackId, false, new string[]{}, out trackId, out duration))
            {
                return null;
            }

            // The adjusted length and track are written into the first item, which the paste
            // command then receives.
            first.Duration = duration;
            first.PasteTrackId = trackId;
            
            return new EffectCopyPasteCommand(pasteContents, afterExecCmd);
        }

        public static BaseCommand AddClipEffect(string id, string trackId, MaterialModel material, Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent clip = null;
            using (MediaLogic logic = new MediaLogic())
            {
                //查询出片段信息
                clip = logic.FindClip(id, trackId);
                if (clip == null)
                {
                    return null;
                }
            }

            // If an effect with the same material ID is already on the clip, no command is made,
            // so one effect is not added twice.
            if (clip.EffectIds.Exists(s => s.RawModel.ID == material.ID))
            {
                return null;
            }
            return new AddClipEffectCommand(clip, material, afterExecCmd);
        }

        public static TrackEffectTrimCommand TrimTrackEffect(string id, string trackId, int leftChanged, int rightChanged, Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddFilterContent clip = null;
            using (EffectLogic logic = new EffectLogic())
            {
                //查询出片段信息
                clip = logic.FindClip(id, trackId);
            }

            // The trim is only allowed if the edge check passes; the check may also shrink both
            // changes to fit between the neighbouring items.
            if (clip == null || !Unitity.AttachElementCanTrim(clip, leftChanged, rightChanged, out int newLeftChanged, out int newRightChanged)) return null;
            // The command gets the changes as the check returned them, which can be smaller than
            // the requested ones.
            return new TrackEffectTrimCommand(clip, newLeftChanged, newRightChanged, afterExecCmd);
        }

        public static IExecuteCommand MoveTrackEffect(string id, string trackId, int destTime, string desTrackId, Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddFilterContent clip;
            using (EffectLogic logic = new EffectLogic())
            {
                //查询出片段信息
                clip = logic.FindClip(id, trackId);
            }

            if (clip == null) return null;
            // A move can return a new begin time, a different track, and left and right trim
            // amounts; all of these go to the move command.
            var canMove = Unitity.CalcAttachClipMove(clip, destTime, desTrackId, out var beginTime, out desTrackId, out var trimLeft, out var trimRight);
            if (!canMove) return null;
            return new TrackEffectMoveCommand(clip, beginTime, desTrackId, trimLeft, trimRight, afterExecCmd);
        }

        public static SplitTrackEffectCommand TrackEffectSplit(string id, string trackId, int splitTime, Func<SelneTro.Models.OperationFlow.ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddFilterContent clip = null;
            using (EffectLogic logic = new EffectLogic())
            {
                //查询出片段信息
                clip = logic.FindClip(id, trackId);
            }

            // No command is made if the clip is missing or the split check fails.
            if (clip == null || !Unitity.CheckClipCanSplit(clip, splitTime, "")) return null;
            return new SplitTrackEffectCommand(clip, splitTime, afterExecCmd);
        }
    }
}
