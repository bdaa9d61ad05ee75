/*
 * Removes a clip's effect material as an undoable command. The constructor records the first
 * effect material on the clip so that UnExecute can re-add it, and Execute only deletes effects of
 * that type. UnExecute deletes again and then re-adds the recorded material, unless it is missing
 * or marked NoneEffect. AfterExecuteCmd reuses the EFFECT_ADD_COMPLETE status and reports through
 * the Tag whether an effect is on the clip afterwards.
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
    class EffectDeleteCommand : BaseCommand
    {
        private AddClipContent _stClipContent;
        /// <summary>
        /// Null when the clip had no effect of this type, in which case undo restores nothing.
        /// </summary>
        private MaterialModel _stMaterial;
        private Action<ProjectOperEntity> _afterExecCmd;
        private MaterialType _materialType = MaterialType.MaterialType_EFFECT;
        private string _executeType;

        public EffectDeleteCommand(AddClipContent stClipContent, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stClipContent = stClipContent;
            _afterExecCmd = afterExecCmd;
            FindEffecMaterial();
        }

        private void FindEffecMaterial()
        {
            var selectMaterial = _stClipContent.EffectIds.Where(n => n.RawModel._Type == _materialType).Select(n => n.RawModel).ToList();
            if (selectMaterial != null && selectMaterial.Count > 0)
            {
                _stMaterial = selectMaterial[0];
            }
        }

        public override void AfterExecuteCmd()
        {
            bool isComplete = false;
            // True only after UnExecute restored a real effect. After Execute, or before any run,
            // the Tag is false.
            if (_executeType == "UnExecute")
            {
                if (_stMaterial != null && !_stMaterial.NoneEffect)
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
            return DeleteEffect();
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            return AddEffect();
        }

        private CommandModel AddEffect()
        {
            CommandModel stCmd = new CommandModel();
            using (var logic = new EffectLogic())
            {
                // The delete runs before the add, as in EffectAddCommand, so the restore is
                // combined after the removal in one command.
                var stCmdDeleteEffect = logic.DeleteEffect(_stClipContent, _materialType);
                stCmd.Combine(stCmdDeleteEffect);

                if (_stMaterial != null && !_stMaterial.NoneEffect)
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
                // Execute sends only this removal; no material is added back.
                var stCmdDeleteEffect = logic.DeleteEffect(_stClipContent, _materialType);
                stCmd.Combine(stCmdDeleteEffect);
            }
            return stCmd;
        }
    }
}
