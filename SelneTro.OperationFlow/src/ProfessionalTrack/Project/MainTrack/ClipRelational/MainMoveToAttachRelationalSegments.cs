/*
 * Simulates moving a clip off the main track ("Track1") onto an attach track at a given start
 * time. It works on SegmentCopy snapshots read from TrackLogic and never writes back. Attach
 * segments that start inside the clip's span travel with it to tracks offset by the target level.
 * The remaining attach segments after the clip close its gap, and the combined list goes to
 * ClipRelationalHelper.ClippingAttachSegments. GetSegments calls CanMainMoveToAttachTrack first
 * and returns empty lists when the moved tracks would exceed the material track limit.
 */
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Infrastructure.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    internal class MainMoveToAttachRelationalSegments
    {
        private AddClipContent _clipContent;
        private string _trackId;

        /// <summary>
        /// Target start and trim amounts are added directly when the moved clip's new end is
        /// computed in GetSegments.
        /// </summary>
        private int _beginTime;
        private int _trimLeft;
        private int _trimRight;

        public MainMoveToAttachRelationalSegments(AddClipContent clipContent, string trackId, int beginTime, int trimLeft, int trimRight)
        {
            _clipContent = clipContent;
            _trackId = trackId;
            _beginTime = beginTime;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
        }

        //处理模拟计算，不会真正修改时间数据
        public bool GetSegments(out List<SegmentCopy> addSegments, out List<SegmentCopy> updateSegments, out int maxTrackId)
        {
            // Fails before any segment is read here, so callers get two empty lists plus whatever
            // maxTrackId the check computed.
            if (!CanMainMoveToAttachTrack(out maxTrackId))
            {
                addSegments = new List<SegmentCopy>();
                updateSegments = new List<SegmentCopy>();
                return false;
            }
            var srcAllSegments = GetAllSegments();
            var mainSegments = srcAllSegments.Where(t => t.SrcTrackId == "Track1").ToList();
            var attachSegments = srcAllSegments.Where(t => t.SrcTrackId != "Track1").ToList();
            // Relational clips are removed from attachSegments so the gap-closing shift below
            // never moves them. They are flagged AddFromMainTrack and reported as additions
            // instead of updates.
            var moveRelationalClips = GetMoveRelationalClips(attachSegments);
            moveRelationalClips.ForEach(t =>
            {
                t.AddFromMainTrack = true;
                attachSegments.Remove(t);
            });
            // Must run before the relational clips are placed, because their collision check reads
            // the attach segments' already shifted NewBeginTime values.
            CalcDeleteMoveSegments(mainSegments, attachSegments);
            CalcInsertRelationalSegments(mainSegments, attachSegments, moveRelationalClips);
            List<SegmentCopy> allSegments = new List<SegmentCopy>();
            allSegments.AddRange(attachSegments);
            allSegments.AddRange(moveRelationalClips);

            var mainClip = SegmentCopy.From(_clipContent);
            mainClip.NewBeginTime = _beginTime;
            // Example: _beginTime 1000, GetOut of the duration 500, and trims 20 and 30 give a
            // NewEndTime of 1550.
            mainClip.NewEndTime = mainClip.NewBeginTime + TimeConverter.GetOut(mainClip.SrcDuration) + _trimLeft + _trimRight;
            mainClip.NewTrackId = _trackId;
            // The main clip joins the list only for clipping and is not returned in either out
            // list.
            allSegments.Insert(0, mainClip);

            // ClippingAttachSegments receives a sorted copy of the list, but the SegmentCopy
            // objects are shared, so any change it makes to them shows in addSegments and
            // updateSegments.
            ClipRelationalHelper.ClippingAttachSegments(allSegments.OrderBy(t => t.NewBeginTime).ToList());
            addSegments = moveRelationalClips;
            // Holds every remaining attach segment, whether or not its times changed.
            updateSegments = attachSegments;
            return true;
        }

        //查看主轨素材移动到附轨之后是否合法
        public bool CanMainMoveToAttachTrack(out int maxTrackId)
        {
            maxTrackId = 0;
            var attachSegments = GetAllSegments().Where(t => t.SrcTrackId != "Track1").ToList();
            var relationalClips = GetMoveRelationalClips(attachSegments);
            var moveMaxTrackId = 0;
            // With no relational clips, maxTrackId stays 0 and the move is allowed.
            if (relationalClips.Count > 0)
            {
                // Highest GetTrackID value plus one, added to the target's value. For example,
                // clips at 2 and 3 and a target at 1 give 4 + 1 = 5, which is rejected if above
                // TrackLogic.GetMaterialTrackMaxCount().
                moveMaxTrackId = relationalClips.Select((t) => t.SrcTrackId.GetTrackID()).Max() + 1;
                var trackId = _trackId.GetTrackID();
                maxTrackId = moveMaxTrackId + trackId;
                if (maxTrackId > TrackLogic.GetMaterialTrackMaxCount())
                    return false;
            }
            return true;
        }

        //主轨素材范围内的联动素材，插入到附轨区域
        private void CalcInsertRelationalSegments(List<SegmentCopy> mainSegments, List<SegmentCopy> attachSegments, List<SegmentCopy> relationalClips)
        {
            var srcTrapId = _trackId.GetTrackID();
            foreach (var clip in relationalClips)
            {
                // Each clip keeps its distance from the target track: its own GetTrackID value
                // plus the target's plus one, turned back into a track id by LevelToTrack.
                clip.NewTrackId = (clip.SrcTrackId.GetTrackID() + srcTrapId + 1).LevelToTrack();
                var srcDuration = clip.SrcDuration;
                // Keeps the clip's offset inside the main clip. For example, a main clip at 2000,
                // a clip at 2300 and _beginTime 5000 give 5300.
                var beginTime = clip.SrcBeginTime - _clipContent.BeginTime + _beginTime;
                var endTime = beginTime + TimeConverter.GetOut(srcDuration);
                // Takes the first attach segment, in list order, on the same new track whose start
                // lies in [beginTime, endTime]. The moved clip is cut to end one unit before that
                // segment.
                var otherClip = attachSegments.FindAll(t => t.NewTrackId == clip.NewTrackId)
                    .FirstOrDefault(t => beginTime <= t.NewBeginTime && endTime >= t.NewBeginTime);
                if (otherClip != null)
                {
                    endTime = otherClip.NewBeginTime - 1;
                }
                // Src and New times are both overwritten, so the clip reads as a segment created
                // at its new place.
                clip.SrcBeginTime = beginTime;
                clip.SrcEndTime = endTime;
                clip.NewBeginTime = beginTime;
                clip.NewEndTime = endTime;
            }
        }

        //主轨素材后面位置的素材整体往前移动
        private void CalcDeleteMoveSegments(List<SegmentCopy> mainSegments, List<SegmentCopy> attachSegments)
        {
            // Strict comparison: a segment starting exactly at the clip's end stays put.
            var moveSegments = attachSegments.Where(t => t.NewBeginTime > _clipContent.EndTime);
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
            // Both bounds are inclusive.
            return attachSegments.Where(t => t.SrcBeginTime >= _clipContent.BeginTime && t.SrcBeginTime <= _clipContent.EndTime).ToList();
        }

        private List<SegmentCopy> GetAllSegments()
        {
            using (TrackLogic trackLogic = new TrackLogic())
            {
                return SegmentCopy.From(trackLogic.GetSegments().ToList());
            }
        }
    }
}
