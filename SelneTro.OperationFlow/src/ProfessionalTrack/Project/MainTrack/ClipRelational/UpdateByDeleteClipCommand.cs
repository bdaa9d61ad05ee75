/*
 * Builds, at construction, the list of commands that shift the main track and its related segments
 * after clips on it are deleted. Execute and UnExecute later run that list in the same order and
 * merge the results into one CommandModel. InitCommand takes a snapshot of attached segments and a
 * main track end time from ClipRelationalHelper. It drops segments listed in deleteAttachIds or
 * related to the deleted clips, then asks MediaLogic for new positions of the remaining main track
 * clips. Each remaining clip gets a time update and its transition is moved; with sliceRelational
 * set, related segments follow and the changed ones get update commands.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Common;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    /// <summary>
    /// 删除影视、内容更新命令
    /// </summary>
    internal class UpdateByDeleteClipCommand:BaseCommand
    {
        private readonly List<AddClipContent> _lstDeleteClip;

        private readonly List<TransitionContent> _lstDeleteTransitionContents;

        private List<BaseCommand> _lstCommand;

        private bool _sliceRelational;

        /// <summary>
        /// Ids removed both from the snapshot and from each clip's related segments; this must not
        /// be null, since iterating it would throw.
        /// </summary>
        private List<string> _deleteAttachIds;

        public UpdateByDeleteClipCommand(List<AddClipContent> lstDeleteClip, List<TransitionContent> lstDeleteTransitionContents, bool sliceRelational, Func<ProfessionalTrackEventEntity, Task> afterExecCmd, List<string> deleteAttachIds)
            : base(afterExecCmd)
        {
            _lstDeleteClip = lstDeleteClip;
            _lstDeleteTransitionContents = lstDeleteTransitionContents;
            _sliceRelational = sliceRelational;
            _deleteAttachIds = deleteAttachIds;
            InitCommand();
        }

        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();
            // The snapshot is edited in place below, and the times written into it become the
            // segments' new positions.
            var tempAttachSegments = ClipRelationalHelper.GetAttachSegments(out int tempSrcMaxEndTime);

            RemoveBatchDeleteClip(tempAttachSegments);

            //去掉删除的（磁吸）影响的相关内容
            RemoveDeleteAttachSegments(tempAttachSegments);

            //主轨道删除的影响
            List<RelationalClip> afterTrackClips = GetDeleteAfterMainClipSegments();

            // Needed so that every related segment left on a clip also exists in the snapshot;
            // otherwise Find in UpdateAfterDeleteMainClip would return null for a removed id and
            // setting its times would throw.
            RemoveBatchDeleteClip(afterTrackClips);

            //删除主轨道以及影响的相关
            UpdateMainClipAndAttachSegments(tempAttachSegments, afterTrackClips, tempSrcMaxEndTime);
        }

        private void RemoveBatchDeleteClip(List<SegmentCopy> tempAttachSegments)
        {
            foreach (var id in _deleteAttachIds)
            {
                tempAttachSegments.RemoveAll(t => t.Id == id);
            }
        }
        /// <summary>
        /// Applies the same id removal inside each clip's list of related segments.
        /// </summary>
        private void RemoveBatchDeleteClip(List<RelationalClip> tempAttachSegments)
        {
            foreach (var id in _deleteAttachIds)
            {
                foreach (var item in tempAttachSegments)
                {
                    item.Segments.RemoveAll(t => t.Id == id);
                }
            }
        }

        /// <summary>
        /// 更新主轨道和相关内容时间
        /// </summary>
        /// <param name="attachTrackSegments"></param>
        /// <param name="afterTrackClips"></param>
        /// <param name="mainTrackMaxTime"></param>
        private void UpdateMainClipAndAttachSegments(List<SegmentCopy> attachTrackSegments, List<RelationalClip> afterTrackClips, int mainTrackMaxTime)
        {
            UpdateAfterDeleteMainClip(attachTrackSegments, afterTrackClips);

            // Without sliceRelational, only the main track clips and their transitions are
            // updated, and related segments keep their times.
            if (_sliceRelational)
            {
                CalcAfterMainTrackAttachSegments(attachTrackSegments, mainTrackMaxTime);

                ClipRelationalHelper.ClippingAttachSegments(attachTrackSegments);

                AttachSegmentsUpdateCommand(attachTrackSegments);
            }
        }

        /// <summary>
        /// 更新删除之后的主轨道位置。包括视频、转场
        /// </summary>
        /// <param name="attachTrackSegments"></param>
        /// <param name="afterTrackClips"></param>
        private void UpdateAfterDeleteMainClip(List<SegmentCopy> attachTrackSegments, List<RelationalClip> afterTrackClips)
        {
            foreach (var item in afterTrackClips)
            {
                // SendToCpp is set to false, and Execute passes this flag to Combine together with
                // the command's result.
                _lstCommand.Add(new UpdateBeginEndTimeCommand(item.ClipContent, item.NewBeginTime, item.NewEndTime, AfterExecCmd)
                {
                    SendToCpp = false
                });

                UpdateMainClipTransition(item.ClipContent, item.NewEndTime);

                if (_sliceRelational)
                {
                    foreach (var seg in item.Segments)
                    {
                        // Copies the times computed in GetDeleteAfterMainClipSegments onto the
                        // snapshot entry with the same Id.
                        SegmentCopy segCopy = attachTrackSegments.Find(t => t.Id == seg.Id);
                        segCopy.NewBeginTime = seg.NewBeginTime;
                        segCopy.NewEndTime = seg.NewEndTime;
                    }
                }
            }
        }



        /// <summary>
        /// 更新常规和吸附轨道的位置
        /// 包括视频和特效贴纸
        /// 出场之后 - 减去删除时间
        /// 出场之前 - 保持不变
        /// </summary>
        /// <param name="attachTrackSegments"></param>
        private void CalcAfterMainTrackAttachSegments(List<SegmentCopy> attachTrackSegments,int mainTrackMaxTime)
        {
            // Sum of the deleted clips' durations; for example, deleted clips of 200 and 300 move
            // a segment at 5000-5400 to 4500-4900.
            var totalClipDuration = _lstDeleteClip.Sum(t => t.Duration);
            
            // Only segments that began after the old main track end are shifted, and they are
            // computed from their source times, replacing any new times set earlier.
            foreach (SegmentCopy clip in attachTrackSegments.Where(t=>t.SrcBeginTime>mainTrackMaxTime))
            {
                clip.NewBeginTime = clip.SrcBeginTime - totalClipDuration;
                clip.NewEndTime = clip.SrcEndTime - totalClipDuration; 
            }
        }

        /// <summary>
        /// 依附的相关需要更新
        /// </summary>
        /// <param name="attachTrackSegments"></param>
        private void AttachSegmentsUpdateCommand(List<SegmentCopy> attachTrackSegments)
        {
            // Only segments whose times changed get a command; when the helper returns null, that
            // segment is skipped.
            foreach (SegmentCopy copy in attachTrackSegments.Where(t => t.SrcBeginTime != t.NewBeginTime || t.SrcEndTime != t.NewEndTime).ToList())
            {
                var cmdCore = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(copy, AfterExecCmd);

                if (cmdCore != null)
                    _lstCommand.Add(cmdCore);
            }
        }

        /// <summary>
        /// 获取删除之后的相关内容
        /// </summary>
        /// <returns></returns>
        private List<RelationalClip> GetDeleteAfterMainClipSegments()
        {
            List<RelationalClip> result = new List<RelationalClip>();

            using (var mediaLogic = new MediaLogic())
            {
                // Each returned item supplies a remaining clip together with the begin and end
                // times used as its new position.
                var lstTemp = mediaLogic.HandelMainTrackByDelete(_lstDeleteClip);

                foreach (var item in lstTemp)
                {
                    RelationalClip clip = new RelationalClip()
                    {
                        ClipContent = item.ClipContent as AddClipContent,
                        NewBeginTime = item.BeginTime,
                        NewEndTime = item.EndTime
                    };

                    // Old times are read from the clip itself, before any command built here has
                    // run.
                    clip.SrcBeginTime = clip.ClipContent.BeginTime;
                    clip.SrcEndTime = clip.ClipContent.EndTime;

                    clip.Segments = SegmentCopy.From(mediaLogic.GetMainClipRelational(clip.ClipContent));

                    foreach (var seg in clip.Segments)
                    {
                        var duration = seg.SrcDuration ;//原始结果长度

                        // Keeps the segment's offset from the clip's end: a clip end moving from
                        // 1000 to 600 takes a segment beginning at 900 to 500. The end is that
                        // begin plus the source length passed through TimeConverter.GetOut.
                        var lineBegin = seg.SrcBeginTime - clip.SrcEndTime + clip.NewEndTime;
                        var lineEnd = lineBegin + TimeConverter.GetOut(duration);


                        seg.NewBeginTime = lineBegin;
                        seg.NewEndTime = lineEnd;
                    }

                    result.Add(clip);
                }
            }
            return result;
        }

        /// <summary>
        /// 去掉已经删除的相关内容
        /// </summary>
        /// <param name="tempAttachSegments"></param>
        private void RemoveDeleteAttachSegments(List<SegmentCopy> tempAttachSegments)
        {
            // Related segments of the deleted clips are dropped from the snapshot, so they get no
            // update command.
            foreach (var seg in GetDeleteRelationalClip())
            {
                tempAttachSegments.RemoveAll(t => t.Id == seg.ID);
            }

        }

        /// <summary>
        /// 获取删除的相关轨道内容
        /// </summary>
        /// <returns></returns>

        private List<ContentBase> GetDeleteRelationalClip()
        {
            List<ContentBase> result = new List<ContentBase>();
            using (var mediaLogic = new MediaLogic())
            {
                foreach (AddClipContent clip in _lstDeleteClip)
                {
                    result.AddRange(mediaLogic.GetMainClipRelational(clip));
                }
            }
            return result;
        }

        /// <summary>
        /// 更新主轨道的转场
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="newEndTime"></param>
        private void UpdateMainClipTransition(AddClipContent clipContent, int newEndTime)
        {
            using (var transitionLogic = new TransitionLogic())
            {
                TransitionContent segCopyTransition = transitionLogic.FindTransition(clipContent.TrackID, clipContent.ID, string.Empty);

                // Skipped when no transition is found or when it is one of the transitions being
                // deleted.
                if (segCopyTransition != null && !_lstDeleteTransitionContents.Exists(t => t.ID == segCopyTransition.ID))
                {
                    var lenTemp = TimeConverter.GetFPSLength(segCopyTransition.EndTime - segCopyTransition.BeginTime);

                    // Applies the same end-anchored shift as for related segments, with the
                    // transition's length passed through GetFPSLength and then GetOut.
                    var lineBegin = segCopyTransition.BeginTime - clipContent.EndTime + newEndTime;
                    var lineEnd = lineBegin + TimeConverter.GetOut(lenTemp);


                    BaseCommand updateTransTimCmd = new UpdateBeginEndTimeCommand(segCopyTransition, lineBegin, lineEnd, AfterExecCmd)
                    {
                        SendToCpp = false
                    };

                    _lstCommand.Add(updateTransTimCmd);
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Forwards to each inner command in list order.
            _lstCommand.ForEach(t => { t.AfterExecuteCmd(); });
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();

            _lstCommand.ForEach(t => { cmd.Combine(t.Execute(), t.SendToCpp); });

            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            // Undoes the commands in the same order as Execute, combining each result with that
            // command's SendToCpp flag.
            _lstCommand.ForEach(t => { cmd.Combine(t.UnExecute(), t.SendToCpp); });

            return cmd;
        }

    }
}
