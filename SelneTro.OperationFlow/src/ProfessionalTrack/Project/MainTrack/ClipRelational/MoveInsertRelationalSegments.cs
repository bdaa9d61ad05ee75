/*
 * Simulates moving a main-track clip to a new position and computes new times for the attach
 * segments. Relational segments, those starting within the clip's span, are set aside. The others
 * first close the gap at the old position and then open one at the new position. The relational
 * ones are then re-placed relative to the clip's new end. All results go through
 * ClipRelationalHelper.ClippingAttachSegments; relational clips come back as additions and the
 * rest as updates.
 */
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models.JsonModels;
using SelneTro.Infrastructure.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    //主轨素材移动插入时，联动的附轨素材随之移动
    internal class MoveInsertRelationalSegments
    {
        private AddClipContent _clipContent;
        private int _toIndex;
        /// <summary>
        /// _toBeginTime decides which segments make room, while _toEndTime anchors the relational
        /// clips.
        /// </summary>
        private int _toBeginTime;
        private int _toEndTime;

        public MoveInsertRelationalSegments(AddClipContent clipContent, int toIndex, int toBeginTime, int toEndTime)
        {
            _clipContent = clipContent;
            _toIndex = toIndex;
            _toBeginTime = toBeginTime;
            _toEndTime = toEndTime;
        }

        //生成主轨素材处理和他轨素材处理之后的时间数据
        public List<SegmentCopy> GetSegments(out List<SegmentCopy> addSegments)
        {
            var srcAllSegments = GetAllSegments();
            var mainSegments = srcAllSegments.Where(t => t.SrcTrackId == "Track1").ToList();
            var attachSegments = srcAllSegments.Where(t => t.SrcTrackId != "Track1").ToList();
            var moveRelationalClips = GetMoveRelationalClips(attachSegments);
            moveRelationalClips.ForEach(t =>
            {
                attachSegments.Remove(t);
            });
            // The delete shift must come before the insert shift, because CalcInsertMoveSegments
            // tests NewBeginTime, which then already holds the gap-closed values.
            CalcDeleteMoveSegments(mainSegments, attachSegments);
            CalcInsertMoveSegments(mainSegments, attachSegments);
            CalcInsertRelationalSegments(mainSegments, moveRelationalClips);
            List<SegmentCopy> allSegments = new List<SegmentCopy>();
            allSegments.AddRange(attachSegments);
            allSegments.AddRange(moveRelationalClips);
            // The segment objects in the sorted copy are the same ones returned, so the caller
            // sees any change clipping makes.
            ClipRelationalHelper.ClippingAttachSegments(allSegments.OrderBy(t => t.NewBeginTime).ToList());
            addSegments = moveRelationalClips;
            return attachSegments;
        }

        //联动素材按主轨素材结束位置的偏移量重新定位
        private void CalcInsertRelationalSegments(List<SegmentCopy> mainSegments, List<SegmentCopy> relationalClips)
        {
            foreach (var clip in relationalClips)
            {
                var srcDuration = clip.SrcDuration;
                // Keeps each clip's distance from the main clip's end. For example, a main clip
                // ending at 3000, a clip at 2500 and _toEndTime 8000 give 7500.
                var beginTime = clip.SrcBeginTime - _clipContent.EndTime + _toEndTime;
                var endTime = beginTime + TimeConverter.GetOut(srcDuration);
                clip.SrcBeginTime = beginTime;
                clip.SrcEndTime = endTime;
                clip.NewBeginTime = beginTime;
                clip.NewEndTime = endTime;
            }
        }

        //插入位置之后的附轨素材均后移，位移大小为主轨素材长度
        private void CalcInsertMoveSegments(List<SegmentCopy> mainSegments, List<SegmentCopy> attachSegments)
        {
            // Example: with _toBeginTime 6000 and a clip Duration of 1000, a segment whose
            // gap-closed start is 6000 moves to 7000.
            var moveSegments = attachSegments.Where(t => t.NewBeginTime >= _toBeginTime);
            var duration = _clipContent.Duration;
            foreach (var item in moveSegments)
            {
                item.NewBeginTime = item.NewBeginTime + duration;
                item.NewEndTime = item.NewEndTime + duration;
            }
        }

        //主轨素材之后的附轨素材均往前挪动，位移大小为主轨素材长度
        private void CalcDeleteMoveSegments(List<SegmentCopy> mainSegments, List<SegmentCopy> attachSegments)
        {
            // Tests the unshifted source start, strictly after the clip's end.
            var moveSegments = attachSegments.Where(t => t.SrcBeginTime > _clipContent.EndTime);
            var duration = _clipContent.Duration;
            foreach (var item in moveSegments)
            {
                item.NewBeginTime = item.NewBeginTime - duration;
                item.NewEndTime = item.NewEndTime - duration;
            }
        }

        //获取起始时间位于主轨素材范围内的附轨素材
        private List<SegmentCopy> GetMoveRelationalClips(List<SegmentCopy> attachSegments)
        {
            // Both bounds are inclusive, so a segment starting exactly at EndTime still travels
            // with the clip.
            return attachSegments.Where(t => t.SrcBeginTime >= _clipContent.BeginTime && t.SrcBeginTime <= _clipContent.EndTime).ToList();
        }

        //从screen获取主轨附轨的所有数据
        private List<SegmentCopy> GetAllSegments()
        {
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // Segments of all tracks, materialized before TrackLogic is disposed.
                return SegmentCopy.From(trackLogic.GetSegments().ToList());
            }
        }
    }
}
