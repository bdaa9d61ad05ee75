/*
 * Moves and trims an audio clip in one step, and undoes it by replaying the move with the original
 * start and the opposite trim amounts. Each direction first calls AudioLogic.MoveTrimAudio and
 * then runs the matching direction of a TrimEffectCommand on the same clip. AfterExecuteCmd pushes
 * the clip's begin and end times to the UI.
 */
using System;
using System.Threading.Tasks;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Audio;

namespace SelneTro.OperationFlow.ProfessionalTrack.Project.Audio
{
    /// <summary>
    ///     拖动修剪音频素材
    /// </summary>
    internal class MoveTrimAudioCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private int _beginTime;
        private int _srcBeginTime;
        private int _leftChanged;
        private int _rightChanged;
        private TrimEffectCommand _trimAudioEffectCommand;

        public MoveTrimAudioCommand(AddClipContent clipContent, int beginTime, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipContent = clipContent;
            _beginTime = beginTime;
            // The start is captured before any trim, so undo can put the clip back there.
            _srcBeginTime = _clipContent.BeginTime;
            _leftChanged = trimLeft;
            _rightChanged = trimRight;

            // This command is built at construction time, before the clip is changed.
            _trimAudioEffectCommand = new TrimEffectCommand(_clipContent, false, AfterExecCmd);
        }


        public override void AfterExecuteCmd()
        {
            NotifyUiBeginEndTime(_clipContent, Models.Model.EnumType.TimeLineItemType.Audio);
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cmd = new CommandModel();
            cmd.Combine(Trim(_beginTime, _leftChanged, _rightChanged));
            cmd.Combine(_trimAudioEffectCommand.Execute());
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cmd = new CommandModel();
            // Trim amounts are deltas, so undo negates them; e.g. left 10 and right -5 become -10
            // and 5.
            cmd.Combine(Trim(_srcBeginTime, -_leftChanged, -_rightChanged));
            cmd.Combine(_trimAudioEffectCommand.UnExecute());
            return cmd;
        }

        private CommandModel Trim(int beginTime, int left, int right)
        {
            using (var audioLogic = new AudioLogic())
            {
                return audioLogic.MoveTrimAudio(_clipContent, beginTime, left, right);
            }
        }
    }
}
