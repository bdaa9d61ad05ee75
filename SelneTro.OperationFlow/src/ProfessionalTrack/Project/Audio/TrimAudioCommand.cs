/*
 * Changes an audio clip's edges and its effects as separate undoable steps. BasicTrimAudioCommand
 * trims by left and right deltas through AudioLogic.TrimAudio and undoes by trimming with the
 * negated deltas; it then reports the clip's times for the audio timeline item. TrimEffectCommand
 * saves the clip's fade-in, fade-out and volume when it is constructed, so it must be built before
 * the clip changes. Its Execute recomputes effects with the split flag, and its UnExecute writes
 * the saved values back.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Animation;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;
using System;
using System.Threading.Tasks;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    class BasicTrimAudioCommand : BaseCommand
    {
        private AddClipContent _audioClipContent;
        /// <summary>
        /// Signed deltas applied to the clip's left and right edges, for example (0, -150) to
        /// shorten the right side by 150.
        /// </summary>
        private int _leftChanged;
        private int _rightChanged;
        private string _executeType;
        public BasicTrimAudioCommand(AddClipContent audioClipContent, int leftChanged, int rightChanged, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
        }

        public override void AfterExecuteCmd()
        {
            NotifyUiBeginEndTime(_audioClipContent, TimeLineItemType.Audio);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            Trim(_leftChanged, _rightChanged, stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            // Undo is the inverse trim. Example: an Execute of (0, -150) is undone with (0, 150),
            // which returns the edge to where it was.
            Trim(-_leftChanged, -_rightChanged, stCmd);
            return stCmd;
        }
        private void Trim(int left,int right,CommandModel stCmd)
        {
            using (var audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.TrimAudio(_audioClipContent, left, right));
            }
        }
    }

    class TrimEffectCommand : BaseCommand
    {
        private AddClipContent _audioClipContent;

        private int _fadeIn;
        private int _fadeOut;
        /// <summary>
        /// Together with the fade fields, this holds the effect state captured at construction and
        /// restored by UnExecute.
        /// </summary>
        double _volumn;
        private bool _isSplit;

        public TrimEffectCommand(AddClipContent audioClipContent, bool isSplit, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _isSplit = isSplit;
            InitCommand();
        }

        /// <summary>
        /// Intentionally sends no UI notification; the paired trim command reports the clip
        /// instead.
        /// </summary>
        public override void AfterExecuteCmd()
        {
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            CommandModel stCmd = new CommandModel();
            using (var audioLogic = new AudioLogic())
            {
                // Effects are recomputed from the clip's current state, with the split flag passed
                // on to UpdateAudioEffects.
                stCmd.Combine(audioLogic.UpdateAudioEffects(_audioClipContent, _isSplit));
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            CommandModel stCmd = new CommandModel();
            using (var audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.UpdateAudioEffects(_audioClipContent, _fadeIn, _fadeOut, _volumn));
            }
            return stCmd;
        }
        private void InitCommand()
        {
            GetFaseInOut();
        }
        private void GetFaseInOut()
        {
            using (var audioLogic = new AudioLogic())
            {
                // Fills all three saved values through out parameters from the clip's effect list.
                audioLogic.GetAudioEffect(_audioClipContent.EffectIds, out _fadeIn, out _fadeOut, out _volumn);
            }
        }
    }
}
