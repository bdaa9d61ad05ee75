/*
 * Computes new begin and end times for segments on tracks other than "Track1" after a clip is
 * trimmed, and returns every such segment with its updated times. GetSegments reads the track
 * segments, loading them from TrackLogic when none were passed in. It splits them by whether they
 * begin after the latest end time on "Track1". Three update passes then each write copies into
 * _updateSegments, replacing any earlier copy with the same Id. Only after all passes are the
 * stored times copied back onto the returned segments, so every pass reads the original times.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    /// <summary>
    /// 裁剪主轨道影响的相关
    /// </summary>
    internal class TrimAttachRelationalSegments
    {
        private SegmentCopy _clipContent;
        private int _trimLeft;
        private int _trimRight;
        /// <summary>
        /// Trim right minus trim left is the signed shift applied to moved segments; for example,
        /// trimLeft 0 and trimRight -40 give -40.
        /// </summary>
        private int _changeDuration;

        private List<SegmentCopy> _trackSegments;

        /// <summary>
        /// Each pass removes any entry with the same Id before adding its own, so for a segment
        /// touched by two passes the last pass's times are the ones kept.
        /// </summary>
        private List<SegmentCopy> _updateSegments;


        public TrimAttachRelationalSegments(SegmentCopy clipContent,int trimLeft, int trimRight,List<SegmentCopy> trackSegments=null)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            // May be null; GetAttachSegments then loads the segments, and
            // UpdateTrimAfterRelationalClip relies on that load having happened first.
            _trackSegments = trackSegments;
            _changeDuration = _trimRight - _trimLeft;

            _updateSegments=new List<SegmentCopy>();


        }

        public List<SegmentCopy> GetSegments()
        {
            // Must run first: it fills _trackSegments when it is null, and the later passes read
            // that list.
            var allAttachSegments=GetAttachSegments(out int mainTrackMaxTime);//主轨道最终位置

            // Segments beginning after the end of the main track are only shifted; those at or
            // before it go through the trim passes instead.
            var temAfterAttachClips = allAttachSegments.Where(t => t.NewBeginTime > mainTrackMaxTime).ToList();

            var tempBeforeAttachClips = allAttachSegments.Where(t => t.NewBeginTime <= mainTrackMaxTime).ToList();

            UpdateTrimRelationalSegments(tempBeforeAttachClips);

            UpdateTrimAfterRelationalClip(tempBeforeAttachClips);

            // 裁剪之后以主轨道为基础加上裁剪部分计算正确的位置
            CalcAfterMainTrackAttachSegments(temAfterAttachClips, mainTrackMaxTime);

            // Writes the pending copies back; Find always succeeds here because every copy was
            // made from a segment in this list.
            _updateSegments.ForEach(x =>
            {
                SegmentCopy copy = allAttachSegments.Find(t => t.Id == x.Id);
                copy.NewBeginTime = x.NewBeginTime;
                copy.NewEndTime = x.NewEndTime;
            });


            ClipRelationalHelper.ClippingAttachSegments(allAttachSegments);

            return allAttachSegments;
        }

        /// <summary>
        /// Shifts both begin and end of each given segment by _changeDuration; for example,
        /// 5000-5400 with a change of -40 becomes 4960-5360.
        /// </summary>
        private void CalcAfterMainTrackAttachSegments(List<SegmentCopy> attachSegments,int mainTrackMaxTime)
        {
            foreach (SegmentCopy clip in attachSegments)
            {
                SegmentCopy copy = clip.Copy();
                copy.NewBeginTime = clip.NewBeginTime + _changeDuration;
                copy.NewEndTime = clip.NewEndTime + _changeDuration;

                _updateSegments.RemoveAll(t => t.Id == copy.Id);
                _updateSegments.Add(copy);
            }
        }

        private void UpdateTrimAfterRelationalClip(List<SegmentCopy> attachSegments)
        {
            using (var mediaLogic = new MediaLogic())
            {
                // Main track clips that begin after the trimmed clip, with transitions excluded;
                // the segments that begin inside each of them move by _changeDuration along with
                // it.
                foreach (SegmentCopy trackSegment in _trackSegments.Where(t => t.SrcTrackId == "Track1" && 
                t.Content.RawModel._Type != MaterialType.Transition && //检测转场
                t.NewBeginTime>_clipContent.NewBeginTime))
                {
                    var mainClipRelational = GetMainClipRelational(attachSegments, trackSegment.NewBeginTime, trackSegment.NewEndTime);

                    foreach (SegmentCopy segmentCopy in mainClipRelational)
                    {
                        int newBeginTime = segmentCopy.NewBeginTime + _changeDuration;
                        int newEndTime = segmentCopy.NewEndTime + _changeDuration;

                        SegmentCopy copy = segmentCopy.Copy();
                        copy.NewBeginTime = newBeginTime;
                        copy.NewEndTime = newEndTime;

                        _updateSegments.RemoveAll(t => t.Id == copy.Id);
                        _updateSegments.Add(copy);
                    }
                }
            }
        }

        /// <summary>
        /// Only one side is handled: a non-zero left trim wins, and the right trim is then not
        /// looked at.
        /// </summary>
        private void UpdateTrimRelationalSegments(List<SegmentCopy> attachSegments)
        {
            var clipRelations = GetMainClipRelational(attachSegments, _clipContent.NewBeginTime, _clipContent.NewEndTime);

            if (_trimLeft!=0)
            {
                HandelLeftTrimRelationalClip(clipRelations, attachSegments);
            }

           else if (_trimRight!=0)
            {
                HandelRightTrimRelationalClip(clipRelations, attachSegments);
            }
        }

        /// <summary>
        /// Moves each segment that begins within the trimmed clip by _changeDuration and clamps the
        /// begin to the clip's begin. Example: clip begins at 1000, change -30, so segment
        /// 1010-1100 becomes 1000-1070.
        /// </summary>
        private void HandelLeftTrimRelationalClip(List<SegmentCopy> relationalClips, List<SegmentCopy> attachSegments)
        {
            foreach (SegmentCopy segmentCopy in relationalClips)
            {
                int newBeginTime = segmentCopy.NewBeginTime+_changeDuration;
                int newEndTime = segmentCopy.NewEndTime + _changeDuration;

                int beginTime = _clipContent.NewBeginTime;
                if (newBeginTime < beginTime)
                    newBeginTime = beginTime;

                SegmentCopy copy = segmentCopy.Copy();
                copy.NewBeginTime = newBeginTime;
                copy.NewEndTime = newEndTime;

                _updateSegments.RemoveAll(t => t.Id == copy.Id);
                _updateSegments.Add(copy);
            }
        }

        private void HandelRightTrimRelationalClip(List<SegmentCopy> relationalClips, List<SegmentCopy> attachSegments)
        {
            // Only a shortening, where the change is negative, is handled; a zero or positive
            // change records nothing here.
            if (_changeDuration < 0)
            {
                foreach (SegmentCopy segmentCopy in relationalClips)
                {
                    int newBeginTime = segmentCopy.NewBeginTime;
                    int newEndTime = segmentCopy.NewEndTime;


                    // With clip end 1000 and change -200 the new end is 800: a segment end of 1100
                    // becomes 900, an end of 950 is cut to 800, and an end of 800 or less stays as
                    // it is.
                    int endTime = _clipContent.NewEndTime;


                    if (newEndTime > endTime)
                    {
                        newEndTime += _changeDuration;
                    }
                    else if(newEndTime > endTime + _changeDuration)
                    {
                        newEndTime = endTime + _changeDuration;
                    }

                    SegmentCopy copy = segmentCopy.Copy();

                    // A segment that begins after the new clip end is recorded with begin and end
                    // both set to 0.
                    if (newBeginTime > endTime + _changeDuration)
                    {
                        newBeginTime = 0;
                        newEndTime = 0;
                    }

                    copy.NewBeginTime = newBeginTime;
                    copy.NewEndTime = newEndTime;

                    _updateSegments.RemoveAll(t => t.Id == copy.Id);
                    _updateSegments.Add(copy);
                }
            }
        }
        /// <summary>
        /// Selects segments not on "Track1" whose begin lies in [beginTime, endTime] with both
        /// bounds inclusive, so a segment on a shared boundary matches two adjacent clips.
        /// </summary>
        private List<SegmentCopy> GetMainClipRelational(List<SegmentCopy> attachSegments, int beginTime, int endTime)
        {
            return attachSegments.Where(t => t.SrcTrackId != "Track1"
                              && t.NewBeginTime >= beginTime
                              && t.NewBeginTime <= endTime).ToList();
        }

        private List<SegmentCopy> GetAttachSegments(out int mainTrackMaxTime)
        {
            mainTrackMaxTime = 0;

            List<SegmentCopy> attachSegments = new List<SegmentCopy>();

            if (_trackSegments==null)
            {
                using (var trackLogic = new TrackLogic())
                {
                    _trackSegments =  SegmentCopy.From(trackLogic.GetSegments(string.Empty).ToList());
                }
            }

            // Max throws on an empty sequence, so at least one "Track1" segment must exist.
            mainTrackMaxTime = _trackSegments.Where(t => t.SrcTrackId == "Track1").Max(t => t.NewEndTime);
            attachSegments = _trackSegments.Where(t => t.SrcTrackId != "Track1").ToList();

            return attachSegments;
        }

    }
}
