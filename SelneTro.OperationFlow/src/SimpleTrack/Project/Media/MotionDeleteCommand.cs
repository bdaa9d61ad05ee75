/*
 * Removes a clip's Video-type effect, used here as its motion effect, and puts back on undo the
 * first one found at construction. Execute only removes Video-type effects through EffectLogic.
 * UnExecute removes them again, then re-adds the saved material unless it is null or marked
 * NoneEffect. AfterExecuteCmd reports SetMotion as true only after an undo that had a real effect
 * to restore; after Execute it is always false.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using SelneTro.ProjectService.TrackOper.Logic.Effect;
using System;
using System.Linq;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    internal class MotionDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private MaterialModel _stMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// The one effect type this command removes and restores.
        /// </summary>
        private MaterialType _materialType = MaterialType.Video;

        public MotionDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;

            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            // Only the first matching effect is saved; with none, _stMaterial stays null and undo
            // restores nothing.
            var lstEffect = _stClipContent.EffectIds.Where(n => n.RawModel._Type == _materialType).Select(n => n.RawModel).ToList();
            if (lstEffect != null && lstEffect.Count > 0)
            {
                _stMaterial = lstEffect[0];
            }
        }

        public override void AfterExecuteCmd()
        {
            var motionStatus = false;
            // Execute always ends with no motion, so only the undo path can report true.
            if (_executeType == "UnExecute")
            {
                if (_stMaterial != null && !_stMaterial.NoneEffect)
                {
                    motionStatus = true;
                }
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetMotion,
                ClipContent = _stClipContent,
                Tag = motionStatus
            });
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            return DeleteEffect();
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            return AddEffect();
        }

        private CommandModel AddEffect()
        {
            var cpp = new CommandModel();
            using (EffectLogic effectLogic = new EffectLogic())
            {
                // Any current Video-type effect is removed before the saved one is re-added.
                var deleteCpp = effectLogic.DeleteEffect(_stClipContent, _materialType);
                cpp.Combine(deleteCpp);

                // A null material or one flagged NoneEffect leaves the clip with no motion effect
                // after undo.
                if (_stMaterial != null && !_stMaterial.NoneEffect)
                {
                    var addCpp = effectLogic.AddByMaterial(_stClipContent, _stMaterial);
                    cpp.Combine(addCpp.Item2);
                }
            }
            return cpp;
        }

        private CommandModel DeleteEffect()
        {
            var cpp = new CommandModel();
            using (EffectLogic effectLogic = new EffectLogic())
            {
                var deleteCpp = effectLogic.DeleteEffect(_stClipContent, _materialType);
                cpp.Combine(deleteCpp);
            }
            return cpp;
        }
    }
}
