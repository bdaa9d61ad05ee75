/*
 * Composite undoable command that rearranges the attach-track clips related to a main-track clip
 * moved onto an attach track. All sub-commands are planned once in the constructor from
 * MainMoveToAttachRelationalSegments. Related segments are deleted and re-added at their new
 * place, other attach segments that moved are trimmed or deleted, and missing video tracks are
 * added. Execute runs the four lists in a fixed order and UnExecute runs them in reverse,
 * combining every result into one CommandModel.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    internal class MainMoveToAttachRelationalCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private string _trackId;
        private int _beginTime;
        private int _duration;
        private int _trimLeft;
        private int _trimRight;
        private List<BaseCommand> _lstDeleteRelationalClip;
        private List<BaseCommand> _lstAddRelationalClip;
        private List<BaseCommand> _lstUpdateAttachTrackPosition;
        private List<BaseCommand> _lstAddTrackCommand;

        public MainMoveToAttachRelationalCommand(AddClipContent clipContent, string trackId,
            int beginTime, int duration, int trimLeft, int trimRight,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _trackId = trackId;
            _beginTime = beginTime;
            _duration = duration;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            // Sub-commands are planned against the track state at construction time, not when
            // Execute runs.
            InitCommand();
        }

        void InitCommand()
        {
            _lstAddTrackCommand = new List<BaseCommand>();
            _lstDeleteRelationalClip = new List<BaseCommand>();
            _lstAddRelationalClip = new List<BaseCommand>();
            _lstUpdateAttachTrackPosition = new List<BaseCommand>();

            MainMoveToAttachRelationalSegments segment =
                new MainMoveToAttachRelationalSegments(_clipContent, _trackId, _beginTime, _trimLeft,
                    _trimRight);
            List<SegmentCopy> delSegments = null;
            List<SegmentCopy> srcSegmentCopies = null;
            int addMaxTrackId = 0;
            // When GetSegments returns false, every list stays empty and the command does nothing
            // on execute or undo.
            if (segment.GetSegments(out delSegments, out srcSegmentCopies, out addMaxTrackId))
            {
                // Only attach segments whose begin or end actually changed get an update command.
                srcSegmentCopies = srcSegmentCopies.Where(t =>
                    t.NewBeginTime != t.SrcBeginTime || t.NewEndTime != t.SrcEndTime).ToList();
                //删除相关联的clip
                foreach (var segmentCopy in delSegments)
                {
                    // The same delSegments list feeds the add step later, so each related clip is
                    // removed from its old place and re-created from its New* fields.
                    var deleteCommand = ClipRelationalHelper.GenerateDeleteCommand(segmentCopy.Content, AfterExecCmd);
                    if (deleteCommand != null)
                    {
                        _lstDeleteRelationalClip.Add(deleteCommand);
                    }
                }

                //更新之前的attach片段
                UpdateSrcAttachSegments(srcSegmentCopies);

                ////添加新的相关联片段
                InitAddRelationalClipCommand(delSegments, addMaxTrackId);
            }
        }

        void InitAddRelationalClipCommand(List<SegmentCopy> addSegments, int addMaxTrackId)
        {
            InitAddTrackCommand(addMaxTrackId);
            foreach (var segmentCopy in addSegments)
            {
                // A related clip whose new span is below the minimum frame count is deleted but
                // not re-added.
                if (segmentCopy.NewDuration < TimeConverter.GetMinFPS())
                {
                    continue;
                }

                var addCommand = ClipRelationalHelper.GenerateAddRelationalClipCommand(segmentCopy, AfterExecCmd);
                if (addCommand != null)
                {
                    _lstAddRelationalClip.Add(addCommand);
                }
            }
        }

        private void InitAddTrackCommand(int addMaxTrackId)
        {
            using (TrackLogic logic = new TrackLogic())
            {
                int trackCount = logic.GetVideoTrackCount();
                // Tracks are added for each index from trackCount + 1 up to addMaxTrackId. With 3
                // tracks, a target track numbered 3 and addMaxTrackId 6, trackCount becomes 4 and
                // the loop adds tracks for indexes 5 and 6.
                if (_trackId.GetTrackID() == trackCount)
                {
                    //如果操作的是最上层轨道，也要加一个轨道
                    trackCount = trackCount + 1;
                }

                for (int i = trackCount + 1; i <= addMaxTrackId; i++)
                {
                    _lstAddTrackCommand.Add(new AddTrackCommand(AfterExecCmd, false, false));
                }
            }
        }

        private void UpdateSrcAttachSegments(List<SegmentCopy> updateSegments)
        {
            foreach (var segmentCopy in updateSegments)
            {
                var updateCommand = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(segmentCopy, AfterExecCmd);
                if (updateCommand != null)
                {
                    _lstUpdateAttachTrackPosition.Add(updateCommand);
                }
            }
        }


        public override void AfterCPPCmd(string msg)
        {
        }

        /// <summary>
        /// After-execute hooks follow the execution order: track additions come first on execute
        /// and last on undo.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _lstAddTrackCommand.ForEach(t => t.AfterExecuteCmd());
            }

            _lstAddRelationalClip.ForEach(t => t.AfterExecuteCmd());
            _lstDeleteRelationalClip.ForEach(t => t.AfterExecuteCmd());
            _lstUpdateAttachTrackPosition.ForEach(t => t.AfterExecuteCmd());

            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                _lstAddTrackCommand.ForEach(t => t.AfterExecuteCmd());
            }
        }

        /// <summary>
        /// Tracks are added before anything is placed on them, and deletes and trims run before
        /// related clips are re-added.
        /// </summary>
        public override CommandModel Execute()
        {
            CommandModel stCmd = new CommandModel();
            _lstAddTrackCommand.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            _lstDeleteRelationalClip.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            _lstUpdateAttachTrackPosition.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));
            _lstAddRelationalClip.ForEach(t => stCmd.Combine(t.Execute(), t.SendToCpp));

            return stCmd;
        }

        /// <summary>
        /// Undo reverses Execute: re-added clips are removed before deleted ones are restored, and
        /// added tracks are removed only after their clips are gone.
        /// </summary>
        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();

            _lstAddRelationalClip.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            _lstUpdateAttachTrackPosition.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));
            _lstDeleteRelationalClip.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));

            _lstAddTrackCommand.ForEach(t => stCmd.Combine(t.UnExecute(), t.SendToCpp));

            return stCmd;
        }
    }
}
