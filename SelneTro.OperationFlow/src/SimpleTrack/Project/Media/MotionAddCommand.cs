/*
 * Replaces a clip's Video-type effect, used here as its motion effect, with a chosen material, and
 * puts back the earlier one on undo. The constructor saves the first Video-type effect already on
 * the clip as the original. Execute removes Video-type effects through EffectLogic and adds the
 * new material unless it is NoneEffect. UnExecute removes them again and re-adds the original if
 * one was saved. AfterExecuteCmd reports SetMotion with true when the last run left a motion
 * effect on the clip, and both runs set Selection to the clip for the caller.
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
    internal class MotionAddCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private MaterialModel _stMaterial;
        private MaterialModel _stSrcMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        /// <summary>
        /// The one effect type this command replaces and restores.
        /// </summary>
        private MaterialType _materialType = MaterialType.Video;

        /// <summary>
        /// Set to the clip after each Execute and UnExecute for the caller to read.
        /// </summary>
        public AddClipContent Selection;

        public MotionAddCommand(AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;

            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            // Only the first matching effect is kept; if there is none, _stSrcMaterial stays null
            // and undo just removes the effect.
            var lstEffect = _stClipContent.EffectIds.Where(n => n.RawModel._Type == _materialType).Select(n => n.RawModel).ToList();
            if (lstEffect != null && lstEffect.Count > 0)
            {
                _stSrcMaterial = lstEffect[0];
            }
        }

        public override void AfterExecuteCmd()
        {
            var motionStatus = false;
            // After Execute the status follows the new material's NoneEffect flag; after UnExecute
            // it is true only if an original effect was saved.
            if (_executeType == "Execute")
            {
                if (!_stMaterial.NoneEffect)
                {
                    motionStatus = true;
                }
            }
            else
            {
                if (_stSrcMaterial != null)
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
            var cpp = AddEffect();
            Selection = _stClipContent;
            return cpp;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cpp = DeleteEffect();
            Selection = _stClipContent;
            return cpp;
        }

        private CommandModel AddEffect()
        {
            var cpp = new CommandModel();
            using (EffectLogic effectLogic = new EffectLogic())
            {
                // Existing Video-type effects are removed before the new one is added; choosing a
                // NoneEffect material leaves only this removal.
                var deleteCpp = effectLogic.DeleteEffect(_stClipContent, _materialType);
                cpp.Combine(deleteCpp);

                if (!_stMaterial.NoneEffect)
                {
                    var addCpp = effectLogic.AddByMaterial(_stClipContent, _stMaterial);
                    // AddByMaterial returns a pair, and only its CommandModel in Item2 is
                    // combined.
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
                // Undo first removes what Execute added, then restores the saved original.
                var deleteCpp = effectLogic.DeleteEffect(_stClipContent, _materialType);
                cpp.Combine(deleteCpp);

                if (_stSrcMaterial != null)
                {
                    var addCpp = effectLogic.AddByMaterial(_stClipContent, _stSrcMaterial);
                    cpp.Combine(addCpp.Item2);
                }
            }
            return cpp;
        }
    }
}
