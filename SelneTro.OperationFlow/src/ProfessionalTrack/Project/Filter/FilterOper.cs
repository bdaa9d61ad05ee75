/*
 * Static entry points that check a requested filter operation against the current project and
 * build the matching command, or return null when the operation is not possible. Most methods
 * first look up the target clip or filter through MediaLogic, FilterLogic or TrackLogic inside a
 * using block. The placement methods then ask Unitity whether the request fits; that check can
 * also adjust times, lengths or tracks, and the adjusted values go into the command. Callers
 * should treat a null result as nothing to do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Bll.UndoRedo;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Filter;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.Models.OperationFlow.ProfessionalEntity.Filter;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Filter
{
    public class FilterOper
    {

        /// <summary>
        /// Returns null for a null material, a none-effect material, or a refused placement.
        /// </summary>
        public static AddTrackFilterCommand AddTrackFilter(MaterialModel material, string trackId, int beginTime, int duration, bool dragAdd,
            string[] selectedIds, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            if (material == null) return null;
            // The out arguments overwrite trackId and duration, so the command gets the track and
            // length the check settled on rather than the requested ones.
            var addAll = Unitity.CalcAttachClipAddDuration(beginTime, duration, trackId, dragAdd, selectedIds, out trackId, out duration);

            if (!addAll || material.NoneEffect) return null;
            return new AddTrackFilterCommand(material, trackId, beginTime, duration, afterExecCmd);

        }

        /// <summary>
        /// Only the first paste entry is checked. Its track and duration are computed with an empty
        /// track ID, no drag and no selection, and are written back onto it before the whole list
        /// goes to FilterCopyPasteCommand.
        /// </summary>
        public static BaseCommand FilterCopyPaste(List<CopyPasteFilter> pasteContents, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            // Null or empty input yields no command.
            if (pasteContents == null || pasteContents.Count <= 0) return null;
            var pasteContent = pasteContents.First();
            var beginTime = pasteContent.PasteBeginTime;
            var duration = pasteContent.Duration;
            if (pasteContent == null || !Unitity.CalcAttachClipAddDuration(beginTime, duration, "", false, new string[0], out var trackId, out duration)) return null;
            pasteContent.PasteTrackId = trackId;
            pasteContent.Duration = duration;
            return new FilterCopyPasteCommand(pasteContents, afterExecCmd);
        }

        public static BaseCommand AddClipFilter(string id, string trackId, MaterialModel material, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddClipContent stClip = null;
            using (var mediaLogic = new MediaLogic())
            {
                stClip = mediaLogic.FindClip(id, trackId);
            }

            if (stClip == null) return null;
            // Refuses a material whose ID already matches one of the clip's filters, so the same
            // filter is not added to a clip twice.
            var hasSameEffect = stClip.EffectIds.Exists(s => ((s.RawModel.ID == material.ID)));
            if (hasSameEffect) return null;
            // A none-effect material gets its own command instead of being added as a filter.
            if (material.NoneEffect)
                return new AddClipNoneFilterCommand(stClip, afterExecCmd);
            return new AddClipFilterCommand(stClip, material, afterExecCmd);
        }
        /// <summary>
        /// 调整滤镜大小
        /// </summary>
        /// <param name="id"></param>
        /// <param name="trackId"></param>
        /// <param name="leftChanged"></param>
        /// <param name="rightChanged"></param>
        /// <param name="afterExecCmd"></param>
        /// <returns></returns>
        public static TrackFilterTrimCommand TrimTrackFilter(string id, string trackId, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddFilterContent stFilter = null;
            using (var filterLogic = new FilterLogic())
            {
                stFilter = filterLogic.FindClip(id, trackId);
            }

            // An ID not found on the given track yields no command.
            if (stFilter == null) return null;
            // Gives the allowed left and right changes only when the trimmed filter would still be valid.
            var canTrim = Unitity.AttachElementCanTrim(stFilter, leftChanged, rightChanged, out var newLeftChanged, out var newRightChanged);
            if (canTrim)
            {
                // Uses the adjusted changes returned by the check, not the requested ones.
                return new TrackFilterTrimCommand(stFilter, newLeftChanged, newRightChanged, afterExecCmd);
            }
            return null;
        }

        public static IExecuteCommand MoveTrackFilter(string id, string trackId, int destTime, string desTrackId, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddFilterContent contentModel = null;
            using (var filterLogic = new FilterLogic())
            {
                contentModel = filterLogic.FindClip(id, trackId);
            }
            if (contentModel == null) return null;
            // Computes the new start, the destination track and any trimming needed at each end;
            // the destination track ID passed in is overwritten by the computed one.
            var canMove = Unitity.CalcAttachClipMove(contentModel, destTime, desTrackId, out int curBeginTime,
                out desTrackId, out var trimLeft, out var trimRight, false);
            if (!canMove) return null;
            return new TrackFilterMoveCommand(contentModel, curBeginTime, desTrackId, trimLeft, trimRight, afterExecCmd);
        }

        public static SplitTrackFilterCommand TrackFilterSplit(string id, string trackId, int splitTime, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd)
        {
            AddFilterContent stClip = null;
            using (var filterLogic = new FilterLogic())
            {
                stClip = filterLogic.FindClip(id, trackId);
            }

            // Needs both a known filter and a split time that the check accepts.
            if (stClip == null || !Unitity.CheckClipCanSplit(stClip, splitTime, "")) return null;
            return new SplitTrackFilterCommand(stClip, splitTime, afterExecCmd);
        }

        /// <summary>
        /// Collects the selected clips that can take a filter: segments from
        /// GetSegmentsWithoutTransition called with an empty string, kept only if they are
        /// AddClipContent of video type and their ID is in the entity's ClipIds. Returns true if at
        /// least one qualifies; the out list is set even when it is empty.
        /// </summary>
        public static bool CanApplyToSelected(FilterApplyToSelectedEntity effectApplyToSelectedEntity,
            out List<AddClipContent> addClipContents)
        {
            using (var trackLogic = new TrackLogic())
            {
                addClipContents = trackLogic.GetSegmentsWithoutTransition("")
                    .Where(s => s is AddClipContent && s.RawModel._Type == MaterialType.MT_Video &&
                                effectApplyToSelectedEntity.ClipIds.Contains(s.ID)).Cast<AddClipContent>().ToList();
            }

            return addClipContents.Count > 0;
        }
    }
}
