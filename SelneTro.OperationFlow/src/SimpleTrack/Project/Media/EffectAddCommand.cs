/*
 * Sets a clip's effect material as an undoable command, replacing whatever effect of that type the
 * clip had. The constructor records the clip's first existing effect material as the undo state.
 * Execute removes all effects of that type and then adds the new material, unless it is marked
 * NoneEffect; in that case the command is a plain removal. UnExecute removes them again and
 * re-adds the recorded material if there was one. AfterExecuteCmd reports through the Tag whether
 * the clip ended up with an effect.
 */
using SelneTro.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.OperationFlow;
using System;
using System.Linq;
using SelneTro.ProjectService.TrackOper.Logic.Effect;

namespace SelneTro.OperationFlow.SimpleTrack.Project.Media
{
    class EffectAddCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        private MaterialModel _stMaterial;
        /// <summary>
        /// The effect present before this command. It is null when the clip had none, and undo then
        /// leaves the clip without an effect.
        /// </summary>
        private MaterialModel _stSrcMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private MaterialType _materialType = MaterialType.MaterialType_EFFECT;
        private string _executeType;

        public AddClipContent Selection;

        public EffectAddCommand(AddClipContent stClipContent, MaterialModel stMaterial, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            // Only the first match is kept, so undo restores a single effect even if several of
            // this type were attached.
            var selectMaterial = _stClipContent.EffectIds.Where(n => n.RawModel._Type == _materialType).Select(n => n.RawModel).ToList();
            if (selectMaterial != null && selectMaterial.Count > 0)
            {
                _stSrcMaterial = selectMaterial[0];
            }
        }

        public override void AfterExecuteCmd()
        {
            bool isComplete = false;
            // Tag is true after Execute with a real effect, or after UnExecute when an original
            // effect was restored. For example, undoing an add on a clip that had no effect
            // reports false.
            if (_executeType == "Execute")
            {
                if (!_stMaterial.NoneEffect)
                {
                    isComplete = true;
                }
            }
            else
            {
                if (_stSrcMaterial != null)
                {
                    isComplete = true;
                }
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.EFFECT_ADD_COMPLETE, ClipContent = _stClipContent, Tag = isComplete });
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = AddEffect();
            Selection = _stClipContent;
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = DeleteEffect();
            Selection = _stClipContent;
            return stCmd;
        }

        private CommandModel AddEffect()
        {
            CommandModel stCmd = new CommandModel();
            using (var logic = new EffectLogic())
            {
                // The existing effect is deleted before any add, so with NoneEffect the command
                // only removes.
                var stCmdDeleteEffect = logic.DeleteEffect(_stClipContent, _materialType);
                stCmd.Combine(stCmdDeleteEffect);

                if (!_stMaterial.NoneEffect)
                {
                    var stFilterModelAndCmd = logic.AddByMaterial(_stClipContent, _stMaterial);
                    stCmd.Combine(stFilterModelAndCmd.Item2);
                }
            }
            return stCmd;
        }

        private CommandModel DeleteEffect()
        {
            CommandModel stCmd = new CommandModel();
            using (var logic = new EffectLogic())
            {
                var stCmdDeleteEffect = logic.DeleteEffect(_stClipContent, _materialType);
                stCmd.Combine(stCmdDeleteEffect);

                if (_stSrcMaterial != null)
                {
                    var stFilterModelAndCmd = logic.AddByMaterial(_stClipContent, _stSrcMaterial);
                    stCmd.Combine(stFilterModelAndCmd.Item2);
                }
            }
            return stCmd;
        }
    }
}
