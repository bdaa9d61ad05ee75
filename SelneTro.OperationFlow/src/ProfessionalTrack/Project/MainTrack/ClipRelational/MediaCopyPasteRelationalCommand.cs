/*
 * Composite undoable command for pasting a main-track clip together with its relational attach
 * clips. The constructor runs the MediaCopyPasteRelationalSegments simulation and turns its output
 * into sub-commands through ClipRelationalHelper: first time updates for existing attach segments,
 * then adds for the pasted clips. Execute, UnExecute and AfterExecuteCmd fan out to those
 * sub-commands in list order.
 */
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Models.OperationFlow;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.MainTrack.ClipRelational
{
    internal class MediaCopyPasteRelationalCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _pasteTime;
        private int _duration;
        private List<BaseCommand> _lstCommand;
        private List<CopyPasteContent> _relationalClips;

        public MediaCopyPasteRelationalCommand(AddClipContent clipContent, int pasteTime, int duration, List<CopyPasteContent> relationalClips, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _pasteTime = pasteTime;
            _duration = duration;
            _relationalClips = relationalClips;
            // Sub-commands are built once here, so the track state read during construction fixes
            // what Execute later applies.
            InitCommand();
        }

        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();
            var segmentGenerator = new MediaCopyPasteRelationalSegments(_clipContent, _pasteTime, _duration, _relationalClips);
            List<SegmentCopy> attachSegments;
            var addSegments = segmentGenerator.GetSegments(out attachSegments);

            // Only segments whose simulated begin or end differs from the source produce an update
            // command.
            UpdateSrcAttachSegments(attachSegments.Where(t => t.NewBeginTime != t.SrcBeginTime || t.NewEndTime != t.SrcEndTime).ToList());
            InitAddRelationalClips(addSegments);
        }

        private void UpdateSrcAttachSegments(List<SegmentCopy> updateSegments)
        {
            foreach (var updateSegment in updateSegments)
            {
                var cmd = ClipRelationalHelper.GenerateUpdateBeginEndTimeCommand(updateSegment, AfterExecCmd);
                // The helper may return null, and such segments add nothing to the batch.
                if (cmd != null)
                {
                    _lstCommand.Add(cmd);
                }
            }
        }

        private void InitAddRelationalClips(List<SegmentCopy> relationalClips)
        {
            foreach (var clip in relationalClips)
            {
                var cmd = ClipRelationalHelper.GenerateAddRelationalClipCommand(clip, AfterExecCmd);
                if (cmd != null)
                {
                    _lstCommand.Add(cmd);
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override void AfterExecuteCmd()
        {
            // Every sub-command gets its own AfterExecuteCmd call, in the order the commands were
            // built.
            _lstCommand.ForEach(t => t.AfterExecuteCmd());
        }

        public override CommandModel Execute()
        {
            CommandModel cmd = new CommandModel();
            // Each sub-command's result is merged into one CommandModel together with that
            // sub-command's SendToCpp value.
            _lstCommand.ForEach(t => cmd.Combine(t.Execute(), t.SendToCpp));
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmd = new CommandModel();
            // Undo merges each sub-command's UnExecute result the same way Execute does.
            _lstCommand.ForEach(t => cmd.Combine(t.UnExecute(), t.SendToCpp));
            return cmd;
        }
    }
}
