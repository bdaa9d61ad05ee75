/*
 * Pastes a list of copied audio clips onto one audio track at one start time, as a single undoable
 * command. The constructor reads the target track and start time from the first paste item and
 * builds the child commands up front. These are an add-track command when that track does not
 * exist yet, a delete or right trim of the clip already under the paste point, and one add command
 * per pasted clip, laid end to end. Execute runs the children in that order and selects the added
 * clips. UnExecute runs them in reverse, and AfterExecuteCmd notifies in the matching order for
 * each direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.Models.OperationFlow.ProfessionalEntity.CopyAndPaste;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Track;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;


namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    /// 音频粘贴命令
    /// </summary>
    internal class AudioCopyPasteCommand : BaseCommand
    {
        private AddAudioTrackCommand _addTrackCommand;
        /// <summary>
        /// Holds an add command for each paste item up to the first one that does not fit before
        /// the next existing clip, so it can be shorter than _pasteContents.
        /// </summary>
        private readonly IList<BasicAddAudioCommand> _addAudioCommands = new List<BasicAddAudioCommand>();
        private readonly List<CopyPasteAudio> _pasteContents;
        private BasicDeleteAudioCommand _deleteAudioCommand;
        private TrimAudioAndEffectCommand _trimAudioCommand;
        private readonly string _trackId;
        private readonly int _beginTime;

        public AudioCopyPasteCommand(List<CopyPasteAudio> pasteContents, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _pasteContents = pasteContents;
            // First throws on an empty list, so at least one paste item is required. The first
            // item's track and begin time decide which existing clip is deleted or trimmed, which
            // clip bounds the paste, and where the chain of clips starts.
            CopyPasteAudio firstAudio = _pasteContents.First();
            _trackId = firstAudio.PasteTrackId;
            _beginTime = firstAudio.PasteBeginTime;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // On execute the new track is reported before the clip changes; on undo it is reported
            // last, after the clips on it are gone.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }
            _deleteAudioCommand?.AfterExecuteCmd();
            _trimAudioCommand?.AfterExecuteCmd();
            foreach (var addAudioCommand in _addAudioCommands)
            {
                addAudioCommand?.AfterExecuteCmd();
            }
            if (CurrentCmdExecuteType == CmdExecuteType.UnExecute)
            {
                _addTrackCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            
        }

        public override CommandModel Execute()
        {
            // Selections are cleared first, so after execute they hold only the clips this paste
            // added.
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel cmd = new CommandModel();
            cmd.Combine(_addTrackCommand?.Execute());
            cmd.Combine(_deleteAudioCommand?.Execute());
            cmd.Combine(_trimAudioCommand?.Execute());
            foreach (var addAudioCommand in _addAudioCommands)
            {
                cmd.Combine(addAudioCommand.Execute());
                // Audio is null when the add produced no clip, and then nothing is selected for
                // it.
                if (addAudioCommand.Audio != null)
                {
                    AddSelections(addAudioCommand.Audio);
                }
            }
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelections();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel cmd = new CommandModel();
            // Undo reverses the execute order: pasted clips are removed first, then the deleted
            // clip is restored and the trim is reverted. The added track goes last because the
            // clips sat on it.
            foreach (var addAudioCommand in _addAudioCommands)
            {
                cmd.Combine(addAudioCommand.UnExecute());
            }
            cmd.Combine(_deleteAudioCommand?.UnExecute());
            cmd.Combine(_trimAudioCommand?.UnExecute());
            cmd.Combine(_addTrackCommand?.UnExecute());
            return cmd;
        }

        private void InitCommand()
        {
            InitTrackCommand();
            InitMaterialAddCommand();
        }

        private void InitMaterialAddCommand()
        {
            // -1 means no clip follows the paste time on the track; in that case pasted lengths
            // are not capped.
            int nextAudioClipTime = -1;
            using (var trackLogic = new TrackLogic())
            {
                AddClipContent addClipContent = trackLogic.GetCurrentTimeAudioClip(_beginTime, _trackId);
                if (addClipContent != null)
                {
                    // A clip that starts exactly at the paste time is removed whole. One that
                    // starts earlier and covers the paste time is kept and trimmed on its right
                    // only (left change 0), by the difference between the converted paste time and
                    // its end.
                    if (addClipContent.BeginTime == _beginTime)
                    {
                        _deleteAudioCommand = new BasicDeleteAudioCommand(addClipContent, AfterExecCmd);
                    }
                    else
                    {
                        int trimRight = _beginTime.GetOut() - addClipContent.EndTime;
                        _trimAudioCommand = new TrimAudioAndEffectCommand(addClipContent, 0, trimRight, false, AfterExecCmd);
                    }
                }
                // The begin time of the first clip after the paste time is a fixed limit that
                // every pasted clip must fit before.
                ContentBase nextAudioClip = trackLogic.FirstAudioClipAfterTime(_beginTime, _trackId);
                if (nextAudioClip != null)
                {
                    nextAudioClipTime = nextAudioClip.BeginTime.GetOut();
                }
            }

            var nextBeginTime = _beginTime;
            foreach (var pasteContent in _pasteContents)
            {
                AddClipContent audio = CopyPasteAudio.ConvertTo(pasteContent);
                var realClipIn = int.Parse(audio.In);
                int realClipOut = realClipIn + pasteContent.Duration.GetOut();
                if (nextAudioClipTime != -1)
                {
                    // Caps the clip so it ends no later than the next existing clip. For example,
                    // with nextBeginTime 40, a Duration.GetOut() of 110 and nextAudioClipTime 100,
                    // compareEndTime 150 is cut to 100, and 60 is passed to GetFPSLength.
                    var compareEndTime = nextBeginTime + pasteContent.Duration.GetOut();
                    if (compareEndTime > nextAudioClipTime)
                    {
                        compareEndTime = nextAudioClipTime;
                    }
                    var compareDuration = TimeConverter.GetFPSLength(compareEndTime - nextBeginTime);
                    if (compareDuration < TimeConverter.GetMinFPS())
                    {
                        // When the remaining room is below the minimum length the method returns:
                        // this item and all later ones are not pasted, while the earlier ones stay
                        // and SeekFrame is left unset.
                        return;
                    }
                    else
                    {
                        realClipOut = realClipIn + compareDuration.GetOut();
                    }
                }
                int realDuration = TimeConverter.GetFPSLength(realClipOut - realClipIn);
                BasicAddAudioCommand addAudioCommand = new BasicAddAudioCommand(
                    pasteContent.PasteTrackId, 
                    audio.RawModel, 
                    nextBeginTime, 
                    int.Parse(audio.In), 
                    realDuration, 
                    audio.Resource.GetSpeed(),
                    audio.Resource.GetIsReverse(),
                    audio.EffectIds, 
                    false, 
                    AfterExecCmd);
                _addAudioCommands.Add(addAudioCommand);
                // The next pasted clip starts where this one ends, so the clips sit back to back
                // with no gaps.
                nextBeginTime += realDuration;
            }
            SeekFrame = _beginTime;
        }

        private void InitTrackCommand()
        {
            using (var trackLogic = new TrackLogic())
            {
                int trackCount = trackLogic.GetAudioTrackCount();
                int trackId = _trackId.GetAudioTrackID();
                // The audio track index from the id is compared with the last existing index; if
                // it lies beyond, exactly one audio track is added on execute.
                if ((trackCount - 1) < trackId)
                {
                    _addTrackCommand = new AddAudioTrackCommand(AfterExecCmd, false);
                }
            }
        }

        private void ClearSelections()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }

        private void AddSelections(AddClipContent clipContent)
        {
            Selections.Add(new SelectedOperEntity(clipContent));
            PropertyEdits.Add(new PropertyEditEntity(clipContent));
        }
    }
}
