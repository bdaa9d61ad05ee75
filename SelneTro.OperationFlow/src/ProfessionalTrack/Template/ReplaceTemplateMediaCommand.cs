/*
 * Replaces a template clip with new material by pairing a delete of the existing clip with an add
 * of the material. The add reuses the old clip's track, effects, attributes, keyframes, begin
 * time, type and in and out points. Both child commands are built in the constructor from the
 * clip's state at that moment. Execute deletes and then adds, UnExecute removes the addition and
 * then restores the deletion, and AfterExecuteCmd follows the direction of the last call.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.OperationFlow.ProfessionalTrack.Project.Media;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Media;
using System;

namespace SelneTro.OperationFlow.ProfessionalTrack.Template
{
    class ReplaceTemplateMediaCommand : BaseCommand
    {
        private string _clipId;
        private MaterialModel _material;
        private int _trimLeft;
        private int _trimRight;

        private BaseCommand _deleteClipCommand;
        private BaseCommand _addClipCommand;

        public ReplaceTemplateMediaCommand(string clipId, MaterialModel material, int trimLeft, int trimRight, Func<ProfessionalTrackEventEntity, System.Threading.Tasks.Task> afterExecCmd) : base(afterExecCmd)
        {
            _clipId = clipId;
            _material = material;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            // Child commands are built here, so the clip must already exist when this command is
            // constructed.
            InitCommand();
        }

        private void InitCommand()
        {
            var clip = FindClipContent();

            _deleteClipCommand = new BasicMediaDeleteCommand(clip, AfterExecCmd);
            // In and Out are stored as strings and must hold integers, or int.Parse throws.
            var inVal = int.Parse(clip.In);
            var outVal = int.Parse(clip.Out);
            _addClipCommand = new BasicMediaAddCommand(AfterExecCmd, _material, clip.TrackID, clip.EffectIds,
                clip.AttributeInfo, clip.KeyFrameBaseEntities, clip.BeginTime, 1, false, clip.Type, inVal, outVal);
        }

        private AddClipContent FindClipContent()
        {
            using (var mediaLogic = new MediaLogic())
            {
                return mediaLogic.FindClip(_clipId, "");
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override void AfterExecuteCmd()
        {
            // Hooks run in the same order as the direction that last ran: delete then add after
            // Execute, add then delete after UnExecute.
            if (CurrentCmdExecuteType == CmdExecuteType.Execute)
            {
                _deleteClipCommand?.AfterExecuteCmd();
                _addClipCommand?.AfterExecuteCmd();
            }
            else
            {
                _addClipCommand?.AfterExecuteCmd();
                _deleteClipCommand?.AfterExecuteCmd();
            }
        }

        public override CommandModel Execute()
        {
            CurrentCmdExecuteType = CmdExecuteType.Execute;
            var cp = new CommandModel();
            cp.Combine(_deleteClipCommand?.Execute());
            cp.Combine(_addClipCommand?.Execute());
            return cp;
        }

        public override CommandModel UnExecute()
        {
            CurrentCmdExecuteType = CmdExecuteType.UnExecute;
            var cp = new CommandModel();
            // Undo runs in reverse, so the new clip is taken out before the old one is put back.
            cp.Combine(_addClipCommand?.UnExecute());
            cp.Combine(_deleteClipCommand?.UnExecute());
            return cp;
        }
    }
}
