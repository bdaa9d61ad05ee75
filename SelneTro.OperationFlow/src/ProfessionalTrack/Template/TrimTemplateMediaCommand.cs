/*
 * Retrims one template clip to a new start and length by wrapping a media trim command. That
 * command is built once, at construction, from the difference between the clip's current bounds
 * and the requested ones. Execute, UnExecute and AfterExecuteCmd forward to it. If the clip is not
 * found there is no inner command: Execute and UnExecute pass null to Combine, and AfterExecuteCmd
 * skips the seek.
 */
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Template
{
    internal class TrimTemplateMediaCommand : BaseCommand
    {
        private readonly string _clipId;
        private readonly string _trackId;
        private readonly int _inVal;
        private readonly int _duration;
        private AddClipContent _clipContent;
        private BaseCommand _trimMediaCommand;

        public TrimTemplateMediaCommand(string clipId, string trackId, int inVal, int duration, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            this._clipId = clipId;
            this._trackId = trackId;
            this._duration = duration;
            this._inVal = inVal;
            this._duration = duration;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            this._trimMediaCommand?.AfterExecuteCmd();
            if (_clipContent != null)
            {
                // After the trim, the preview seeks to BeginTime of the clip object found at
                // construction.
                PreviewSeek(this._clipContent.BeginTime, false);
            }
        }

        private void InitCommand()
        {
            using (var logic = new TrackLogic())
            {
                _clipContent = logic.FindClip(this._clipId, this._trackId) as AddClipContent;
                if (_clipContent == null)
                {
                    return;
                }
            }
            // In and Out are stored as strings and must parse as integers, otherwise construction
            // throws FormatException.
            var inVal = int.Parse(this._clipContent.In);
            var outVal = int.Parse(this._clipContent.Out);

            // With In 100, Out 400, _inVal 150 and GetOut(_duration) returning 200, newOut is 350,
            // so inSpan is 50 and outSpan is -50.
            var newIn = _inVal;
            var newOut = _inVal + TimeConverter.GetOut(_duration);

            var inSpan = newIn - inVal;
            var outSpan = newOut - outVal;

            this._trimMediaCommand = new Project.Media.BasicMediaTrimCommand(this._clipContent, inSpan, outSpan, base.AfterExecCmd, false);
        }

        public override CommandModel Execute()
        {
            var cmd = new CommandModel();
            cmd.Combine(this._trimMediaCommand?.Execute());
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            var cmd = new CommandModel();
            cmd.Combine(this._trimMediaCommand?.UnExecute());
            return cmd;
        }
    }
}
