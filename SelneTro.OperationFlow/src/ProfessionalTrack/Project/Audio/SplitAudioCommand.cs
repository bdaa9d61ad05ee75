/*
 * Splits an audio clip at a timeline time into two clips as one undoable command. InitCommand
 * trims the original on its right by the length after the split point and prepares a new clip of
 * that length placed at the split point. The new clip reads the source further in by the split
 * offset and keeps the original's effects, speed and reverse flag. Execute trims and then adds,
 * copying the added clip's selection; UnExecute removes the added clip and then restores the trim.
 * If the clip is null or either part would be under the minimum frame length, no sub-commands are
 * built and the null-conditional calls skip all work.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;




namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    public class SplitAudioCommand : BaseCommand
    {
        private AddClipContent _audioClipContent = null;
        private int _splitTime;

        private BasicAddAudioCommand _audioAddCommand = null;
        private TrimAudioAndEffectCommand _trimAudioAndEffectCommand = null;
        private AddClipContent _audio;
        public SplitAudioCommand(AddClipContent audioClipContent, int splitTime, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _splitTime = splitTime;
            InitCommand();
        }

        /// <summary>
        /// On Execute the trimmed original is reported before the new clip; on undo the removed
        /// clip is reported first, mirroring the order of the edits.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
                _audioAddCommand?.AfterExecuteCmd();
            }
            else
            {
                _audioAddCommand?.AfterExecuteCmd();
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.Execute;

            CommandModel stAllCmd = new CommandModel();
            stAllCmd.Combine(_trimAudioAndEffectCommand?.Execute());
            stAllCmd.Combine(_audioAddCommand?.Execute());

            // The selection and property panel move to the newly added right-hand part, not to the
            // trimmed original.
            if (_audioAddCommand != null)
            {
                Selections.AddRange(_audioAddCommand.Selections);
                PropertyEdits.AddRange(_audioAddCommand.PropertyEdits);
            }
            return stAllCmd;
        }

        public override CommandModel UnExecute()
        {
            ClearSelectionPropertyEdit();
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stAllCmd = new CommandModel();
            stAllCmd.Combine(_audioAddCommand?.UnExecute());
            stAllCmd.Combine(_trimAudioAndEffectCommand?.UnExecute());
            _audio = _audioClipContent;
            return stAllCmd;
        }

        private void InitCommand()
        {
            var srcAudio = _audioClipContent;
            if (srcAudio == null)
            {
                return;
            }

            // BlankLength, In and Out are numeric strings, and int.Parse throws FormatException if
            // any of them is not one. BlankLength works here as the clip's timeline start, and
            // only the Out − In span is converted with GetFPSLength.
            int blank = int.Parse(srcAudio.BlankLength);
            int srcAudioInFps = int.Parse(srcAudio.In);
            int audioLenth = (int.Parse(srcAudio.Out) - srcAudioInFps).GetFPSLength();
            // Example: BlankLength 100, a converted length of 300 and a split time of 250 give
            // splitLength 150 and positionLength 150. The new clip then starts at 250, its source
            // In moves forward by 150, and the original loses 150 on its right.
            int splitLength = _splitTime - blank;
            int positionLength = audioLenth - splitLength;

            // Both halves must reach the minimum frame length. Otherwise the command stays empty
            // rather than producing a sliver clip.
            if (splitLength < TimeConverter.GetMinFPS() || positionLength < TimeConverter.GetMinFPS())
            {
                return;
            }

            int audioInFps = srcAudioInFps + splitLength;
            int positionFps = blank + splitLength;

            // Only the right edge moves, by the negative remaining length. The true flag tells the
            // effect step that this is a split.
            _trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(srcAudio, 0, -positionLength, true, this.AfterExecCmd);

            var audioFilters = new List<AddFilterContent>();
            // The new clip gets its own list holding the same filter entries as the original.
            if (srcAudio.EffectIds.Any())
            {
                audioFilters.AddRange(srcAudio.EffectIds);
            }

            double audioSpeedValue = 1.0;
            bool isReverse = false;
            // Speed and reverse are read from the source resource, so the right-hand part plays
            // back like the left.
            using (var animationLogic = new AudioLogic())
            {
                isReverse = animationLogic.GetIsReverse(srcAudio.Resource);
                audioSpeedValue = animationLogic.GetSpeedValue(srcAudio.Resource);
            }

            _audioAddCommand = new BasicAddAudioCommand(srcAudio.TrackID, srcAudio.RawModel, positionFps, audioInFps, positionLength, audioSpeedValue, isReverse, audioFilters, true, this.AfterExecCmd);
        }
        private void ClearSelectionPropertyEdit()
        {
            Selections.Clear();
            PropertyEdits.Clear();
        }
    }

    /// <summary>
    /// Combines an edge trim and an effect update on one audio clip, and tracks which edge to seek
    /// to. Both sub-commands are built in the constructor, so the effect values saved for undo are
    /// the ones from before any trim.
    /// </summary>
    class TrimAudioAndEffectCommand : BaseCommand
    {
        private AddClipContent _audioClipContent;
        private int _leftChanged;
        private int _rightChanged;
        private bool _isSplit;

        private BasicTrimAudioCommand _trimAudioCommand;
        private TrimEffectCommand _trimAudioEffectCommand;
        private int _seekFrame;
        public int SeekFrame => _seekFrame;
        public TrimAudioAndEffectCommand(AddClipContent audioClipContent, int leftChanged, int rightChanged, bool isSplit, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _isSplit = isSplit;
            InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            // Only the trim reports to the UI; the effect sub-command's AfterExecuteCmd does
            // nothing.
            _trimAudioCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stAllCmd = new CommandModel();
            if (_trimAudioCommand != null)
            {
                stAllCmd.Combine(_trimAudioCommand.Execute());
            }
            if (_trimAudioEffectCommand != null)
            {
                stAllCmd.Combine(_trimAudioEffectCommand.Execute());
            }
            _seekFrame = _audioClipContent.BeginTime;
            // The seek frame lands on the edge that moved. It is the clip's end when the right
            // side changed and its begin otherwise, read after the trim has been applied.
            if (_rightChanged != 0)
            {
                _seekFrame = _audioClipContent.EndTime;
            }
            return stAllCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stAllCmd = new CommandModel();
            // Undo runs the trim before the effects, the same order as Execute.
            if (_trimAudioCommand != null)
            {
                stAllCmd.Combine(_trimAudioCommand.UnExecute());
            }

            if (_trimAudioEffectCommand != null)
            {
                stAllCmd.Combine(_trimAudioEffectCommand.UnExecute());
            }
            _seekFrame = _audioClipContent.BeginTime;
            if (_rightChanged != 0)
            {
                _seekFrame = _audioClipContent.EndTime;
            }
            return stAllCmd;
        }
        private void InitCommand()
        {
            _trimAudioCommand = new BasicTrimAudioCommand(_audioClipContent, _leftChanged, _rightChanged, AfterExecCmd);
            _trimAudioEffectCommand = new TrimEffectCommand(_audioClipContent, _isSplit, AfterExecCmd);
        }

    }
}
