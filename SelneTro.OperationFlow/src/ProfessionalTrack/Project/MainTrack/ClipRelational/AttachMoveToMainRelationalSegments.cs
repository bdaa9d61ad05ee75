/*
 * Works out where the attached-track segments land after a main-track clip is moved to a given
 * time. GetSegments loads every segment through TrackLogic and drops those on "Track1" and the
 * moved clip's own segment. It shifts the rest that start at or after the start time by the
 * duration, then passes the list to ClipRelationalHelper.ClippingAttachSegments before returning
 * it.
 */
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    /// <summary>
    /// 主轨文本拖动到指定时间点，关联片段
    /// </summary>
    class AttachMoveToMainRelationalSegments
    {
        AddClipContent _clipContent;
        int _startTime;
        int _duration;

        public AttachMoveToMainRelationalSegments(AddClipContent clipContent, int startTime, int duration)
        {
            _clipContent = clipContent;
            _startTime = startTime;
            _duration = duration;
        }

        public List<SegmentCopy> GetSegments()
        {
            // A segment is excluded if its source track id is "Track1" or its id equals the moved
            // clip's ID, so neither is shifted or clipped below.
            List<SegmentCopy> attachSegments = GetAllSegments().Where(t => t.SrcTrackId != "Track1" && t.Id!= _clipContent.ID).ToList();
            CalcAfterAddAttachSegments(attachSegments);
            ClipRelationalHelper.ClippingAttachSegments(attachSegments);
            return attachSegments;
        }
        /// <summary>
        /// 添加后，需要调整片段位置的segments
        /// </summary>
        private void CalcAfterAddAttachSegments(List<SegmentCopy>attachSegments)
        {
            // The test uses the source begin time, and the shift changes only the New times. For
            // example, with _startTime 100 and _duration 40, a segment at 100..160 gets new times
            // 140..200, while one starting at 99 stays put.
            var changeSegments = attachSegments.Where(t => t.SrcBeginTime >= _startTime);

            foreach (var segment in changeSegments)
            {
                segment.NewBeginTime += _duration;
                segment.NewEndTime += _duration;
            }
        }

        /// <summary>
        /// 原关联轨道，附轨道所有SegmentCopy信息
        /// </summary>
        private List<SegmentCopy> GetAllSegments()
        {
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // ToList materialises the result before the using block disposes TrackLogic.
                var allContents = trackLogic.GetSegments(string.Empty).ToList();
                return SegmentCopy.From(allContents);
            }
        }
    }
}
