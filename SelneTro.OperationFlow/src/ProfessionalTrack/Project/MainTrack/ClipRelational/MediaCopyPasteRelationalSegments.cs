/*
 * Works out, without changing track data, where the relational attach clips copied with a
 * main-track clip land when pasted, and how existing attach segments shift to make room. Copied
 * items are converted to ContentBase by type, placed at the same offset from the paste time as
 * they had from the source clip's start, and given new ids. Existing non-main segments starting at
 * or after the paste time move right by the pasted duration. Both sets go through
 * ClipRelationalHelper.ClippingAttachSegments together. The pasted set is returned and the
 * existing set comes back through the out parameter.
 */
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.Infrastructure.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    internal class MediaCopyPasteRelationalSegments
    {
        private AddClipContent _clipContent;
        private int _pasteTime;
        /// <summary>
        /// Shift applied to existing attach segments, separate from the source clip's own Duration.
        /// </summary>
        private int _duration;
        private List<CopyPasteContent> _relationalClips;

        public MediaCopyPasteRelationalSegments(AddClipContent clipContent, int pasteTime, int duration, List<CopyPasteContent> relationalClips)
        {
            _clipContent = clipContent;
            _pasteTime = pasteTime;
            _duration = duration;
            _relationalClips = relationalClips;
        }

        //模拟粘贴后联动轨素材的时间数据
        public List<SegmentCopy> GetSegments(out List<SegmentCopy> attachSegments)
        {
            //将被复制的联动轨clip转换为素材数据
            var pasteRelationalClips = GetPasteRelationalClips();

            //根据复制时间戳，模拟复制后，在当前时间轨展示的数据位置
            var pasteAttachSegments = SimulateAddPasteAttachSegments(pasteRelationalClips);

            //获取screen中的联动轨的数据
            attachSegments = GetAttachTrackSegments();

            //附加轨的数据依次调整
            CalcAfterAddAttachSegments(attachSegments);
            // The combined list lets ClippingAttachSegments weigh pasted and existing segments
            // against each other. It gets a copy sorted by NewBeginTime, but the segment objects
            // are the same ones handed back to the caller.
            List<SegmentCopy> allSegments = new List<SegmentCopy>();
            allSegments.AddRange(attachSegments);
            allSegments.AddRange(pasteAttachSegments);
            ClipRelationalHelper.ClippingAttachSegments(allSegments.OrderBy(t => t.NewBeginTime).ToList());
            // attachSegments also holds segments that did not move;
            // MediaCopyPasteRelationalCommand filters those out.
            return pasteAttachSegments;
        }

        //复制的数据，先调整到主轨将要复制到的位置，如果和附轨有冲突再调整
        private List<SegmentCopy> SimulateAddPasteAttachSegments(List<ContentBase> relationalClips)
        {
            var pasteAttachSegments = new List<SegmentCopy>();
            //加上复制的偏移值
            foreach (var clip in relationalClips)
            {
                var srcClip = SegmentCopy.From(clip);
                var srcDuration = srcClip.SrcDuration;
                // Offset of the copied clip from the source main clip's start. For example, source
                // at 1000, copied clip at 1200 and paste at 4000 give 4200.
                var srcBeginTime = srcClip.SrcBeginTime - _clipContent.BeginTime;
                var beginTime = _pasteTime + srcBeginTime;
                // The end comes from the duration passed through TimeConverter.GetOut, not from
                // the copied clip's own end time.
                var endTime = beginTime + TimeConverter.GetOut(srcDuration);
                srcClip.SrcBeginTime = beginTime;
                srcClip.SrcEndTime = endTime;
                srcClip.NewBeginTime = beginTime;
                srcClip.NewEndTime = endTime;
                // A fresh 32-character hex id keeps the pasted segment distinct from the one it
                // was copied from.
                srcClip.Id = System.Guid.NewGuid().ToString("n");
                pasteAttachSegments.Add(srcClip);
            }
            return pasteAttachSegments;
        }

        //粘贴位置后面的数据均右移
        private void CalcAfterAddAttachSegments(List<SegmentCopy> attachSegments)
        {
            // Inclusive test on the source start. With paste at 4000 and _duration 600, a segment
            // at 4000-4500 becomes 4600-5100. One starting at 3900 stays, even if it reaches past
            // 4000.
            var addedSegments = attachSegments.Where(t => t.SrcBeginTime >= _pasteTime);
            foreach (var item in addedSegments)
            {
                item.NewBeginTime = item.NewBeginTime + _duration;
                item.NewEndTime = item.NewEndTime + _duration;
            }
        }

        private List<SegmentCopy> GetAttachTrackSegments()
        {
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // Main track segments are excluded by their TrackID "Track1", and the list is
                // materialized before TrackLogic is disposed.
                return SegmentCopy.From(trackLogic.GetSegments().Where(t => t.TrackID != "Track1").ToList());
            }
        }

        private List<ContentBase> GetPasteRelationalClips()
        {
            var pasteClips = new List<ContentBase>();
            // Each item goes through the ConvertTo of the first type it matches. Items of none of
            // these types are dropped, and output order follows input order.
            foreach (var relationalOne in _relationalClips)
            {
                if (relationalOne is CopyPasteAnimation)
                {
                    pasteClips.Add(CopyPasteAnimation.ConvertTo(relationalOne as CopyPasteAnimation));
                    continue;
                }
                if (relationalOne is CopyPasteAudio)
                {
                    pasteClips.Add(CopyPasteAudio.ConvertTo(relationalOne as CopyPasteAudio));
                    continue;
                }
                if (relationalOne is CopyPasteEffect)
                {
                    pasteClips.Add(CopyPasteEffect.ConvertTo(relationalOne as CopyPasteEffect));
                    continue;
                }
                if (relationalOne is CopyPasteFilter)
                {
                    pasteClips.Add(CopyPasteFilter.ConvertTo(relationalOne as CopyPasteFilter));
                    continue;
                }
                if (relationalOne is CopyPasteImage)
                {
                    pasteClips.Add(CopyPasteImage.ConvertTo(relationalOne as CopyPasteImage));
                    continue;
                }
                if (relationalOne is CopyPasteMedia)
                {
                    pasteClips.Add(CopyPasteMedia.ConvertTo(relationalOne as CopyPasteMedia));
                    continue;
                }
                if (relationalOne is CopyPasteMotion)
                {
                    pasteClips.Add(CopyPasteMotion.ConvertTo(relationalOne as CopyPasteMotion));
                    continue;
                }
                if (relationalOne is CopyPasteText)
                {
                    pasteClips.Add(CopyPasteText.ConvertTo(relationalOne as CopyPasteText));
                    continue;
                }
                if (relationalOne is CopyPasteVideo)
                {
                    pasteClips.Add(CopyPasteVideo.ConvertTo(relationalOne as CopyPasteVideo));
                    continue;
                }
            }
            return pasteClips;
        }
    }
}
