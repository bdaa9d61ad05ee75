using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Ext;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using System;
using System.Linq;
using static SelneTro.ProjectService.ProfessionalTrack.Logic.LogicBase;

namespace SelneTro.ProjectService.TrackOper.Logic.Effect
{
    /// <summary>
    /// Simple-track clip effects: one effect of each material type per clip.
    /// </summary>
    public class EffectLogic : LegacyLogicBase
    {
        /// <summary>
        /// Sets the effect of the material's type on a clip (replacing the one it had).
        /// </summary>
        public Tuple<AddFilterContent, CommandModel> AddByMaterial(AddClipContent clip, MaterialModel material)
        {
            var command = DeleteEffect(clip, material?._Type ?? MaterialType.Effect);
            var filter = ClipFilters.Create(clip, material, (material?._Type ?? MaterialType.Effect).Name());
            ClipFilters.Filters(clip).Add(filter);
            command.Combine(Cmd(EngineAction.AddFilter, filter));
            return Tuple.Create(filter, command);
        }

        public CommandModel DeleteEffect(AddClipContent clip, MaterialType materialType)
        {
            var command = new CommandModel();
            foreach (var filter in ClipFilters.Filters(clip).Where(f => f.FilterType == materialType.Name()).ToList())
            {
                ClipFilters.Filters(clip).Remove(filter);
                command.Combine(Cmd(EngineAction.DeleteFilter, filter));
            }
            return command;
        }
    }
}
