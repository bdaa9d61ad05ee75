/*
 * Pastes a list of copied clips onto one track as a single undoable step built from sub-commands.
 * The target track and start time come from the first pasted item. InitCommand builds three things
 * in order: trim and delete commands for content at the paste point; an add-track command if the
 * target index lies beyond the existing video tracks; and one add command per clip. The clips are
 * laid end to end and cut short so they do not overrun the next clip on the track. Execute runs
 * track, trims, adds, then transition deletes, and UnExecute undoes the adds first, newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.Models.Ext;
using SelneTro.ProjectService;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Motion;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Media
{
    internal class MediaCopyPasteCommand : BaseCommand
    {
        private List<CopyPasteMedia> _pasteContents;
        private List<BasicMediaAddCommand> _lstMediaCommand;
        private AddMediaTrackCommand _addTrackCommand;
        private List<BaseCommand> _trimDeleteCommands;
        private List<BaseCommand> _deleteTransCommands;
        private readonly string _trackId;
        private readonly int _beginTime;
        public MediaCopyPasteCommand(List<CopyPasteMedia> pasteContents,
            Func<ProfessionalTrackEventEntity, Task> afterExecCmd)
            : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            // First() throws on an empty list, so callers must pass at least one paste item.
            var first = _pasteContents.First();
            _trackId = first.PasteTrackId;
            _beginTime = first.PasteBeginTime;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // On execute the new track is reported before its clips. On undo it is reported after
            // the clips have been removed.
            if (CurrentCmdExecuteType is CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }
            foreach (var cmd in _lstMediaCommand)
            {
                cmd.AfterExecuteCmd();
            }

            if (CurrentCmdExecuteType is CmdExecuteType.UnExecute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }
            _trimDeleteCommands?.ForEach(t => t.AfterExecuteCmd());
            _deleteTransCommands?.ForEach(t => t.AfterExecuteCmd());
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            // Selection is rebuilt on every execute: it is cleared here and then filled with each
            // clip whose add command produced media.
            ClearSelections();
            this.CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            stCmd.Combine(_addTrackCommand?.Execute());
            _trimDeleteCommands?.ForEach(t=>stCmd.Combine(t.Execute()));

            foreach (var cmd in _lstMediaCommand)
            {
                stCmd.Combine(cmd.Execute());
                if (cmd.Media != null)
                {
                    AddSelections(cmd.Media);
                }
            }
            
            _deleteTransCommands?.ForEach(t=>stCmd.Combine(t.Execute()));
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            this.CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();

            // The adds are undone last to first, the reverse of their creation order, before the
            // added track is removed.
            for (int i = _lstMediaCommand.Count - 1; i >= 0 ; i--)
            {
                var cmd = _lstMediaCommand[i];
                stCmd.Combine(cmd.UnExecute());
            }
            stCmd.Combine(_addTrackCommand?.UnExecute());
            _trimDeleteCommands?.ForEach(t=>stCmd.Combine(t.UnExecute()));
            _deleteTransCommands?.ForEach(t=>stCmd.Combine(t.UnExecute()));
            return stCmd;
        }

        private void InitCommand()
        {
            // The view seeks to the paste start time.
            SeekFrame = _beginTime;
            // The trim step must come first because its delete segment is excluded when
            // InitMaterial looks for the next clip that limits the paste length.
            var deleteSegment = InitTrimDeleteCommand();
            InitTrackCommand();
            InitMaterial(deleteSegment);
        }

        private void InitTrackCommand()
        {
            var videoTrackCount = 0;
            using (var trackLogic = new TrackLogic())
            {
                videoTrackCount = trackLogic.GetVideoTrackCount();
            }

            var addTrackId = _trackId.GetTrackID();
            // The target track index is compared with the highest existing index. For example,
            // with 3 video tracks (indices 0 to 2), a target index of 3 gives 2 < 3, so a track is
            // added.
            if (videoTrackCount - 1 < addTrackId)
            {
                _addTrackCommand = new AddMediaTrackCommand(AfterExecCmd,false);
            }
        }

        private void InitMaterial(ContentBase deleteSegment)
        {
            // If no clip follows the paste point, lastOut stays -1 and the pasted clips are not
            // shortened.
            int lastOut = -1;
            using (var trackLogic = new TrackLogic())
            {
                string exceptId = string.Empty;
                if (deleteSegment != null)
                {
                    exceptId = deleteSegment.ID;
                }
                // The clip that the trim step will delete is skipped here, so it does not cap the
                // length of the paste.
                var lastClip = trackLogic.FirstClipAfterTime(_beginTime, _trackId, exceptId);
                if (lastClip != null)
                {
                    lastOut = TimeConverter.GetOut(lastClip.BeginTime);
                }
            }

            _lstMediaCommand = new List<BasicMediaAddCommand>();
            int pastBegin = _beginTime;
            foreach (var pasteMedia in _pasteContents)
            {
                var clipContent = CopyPasteMedia.ConvertTo<CopyPasteMedia>(pasteMedia);
                var srcOut = int.Parse(clipContent.Out);
                if (lastOut != -1)
                {
                    // The clip's end is its start plus its duration, capped at the next clip's
                    // start. That length in frames sets the source out point as In +
                    // GetOut(frames), so a clip that would overrun is trimmed from its tail.
                    var totalDuration = pastBegin + TimeConverter.GetOut(pasteMedia.Duration);
                    if (totalDuration > lastOut)
                    {
                        totalDuration = lastOut;
                    }
                    var totalFrame = TimeConverter.GetFPSLength(totalDuration - pastBegin);
                    if (totalFrame < TimeConverter.GetMinFPS())
                    {
                        // If the space left is under the minimum frame count, the loop ends. The
                        // clips already built are still pasted, and this clip and all later ones
                        // are dropped.
                        return;
                    }
                    srcOut = int.Parse(clipContent.In) + TimeConverter.GetOut(totalFrame);
                }
                var materialAddCommand = new BasicMediaAddCommand(
                    AfterExecCmd,
                    clipContent.RawModel,
                    _trackId,
                    clipContent.EffectIds,
                    clipContent.AttributeInfo,
                    pastBegin,
                    ClipHelper.GetSpeed(clipContent.Resource),
                    ClipHelper.GetIsReverse(clipContent.Resource),
                    clipContent.Type,
                    int.Parse(clipContent.In),
                    srcOut,
                    clipContent.SourceSpeedTotalFrames);
                _lstMediaCommand.Add(materialAddCommand);
                // The next clip starts where this one ends, using the add command's own Duration,
                // which may differ from the source duration after speed or trimming.
                pastBegin += materialAddCommand.Duration;
            }
        }

        private ContentBase InitTrimDeleteCommand()
        {
            var attachInfo = Unitity.FindTrimDeleteByAddAttachMaterial(_beginTime, _trackId, AfterExecCmd,
                out _trimDeleteCommands,
                out _deleteTransCommands);
            // This is null when the helper returns no attach info; then InitMaterial excludes no
            // segment.
            return attachInfo?.DeleteSegment;
        }
        
        private void ClearSelections()
        {
            //新剪辑会自动选中
            this.Selections.Clear();
            this.PropertyEdits.Clear();
        }

        private void AddSelections(AddClipContent clipContent)
        {
            this.Selections.Add(new SelectedOperEntity(clipContent));
            this.PropertyEdits.Add(new PropertyEditEntity(clipContent));
        }
    }
}
