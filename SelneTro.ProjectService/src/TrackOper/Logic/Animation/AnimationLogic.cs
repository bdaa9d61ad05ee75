using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using static SelneTro.ProjectService.ProfessionalTrack.Logic.LogicBase;

namespace SelneTro.ProjectService.TrackOper.Logic.Animation
{
    /// <summary>
    /// Simple-track animation (sticker) clips.
    /// </summary>
    public class AnimationLogic : LegacyAttachLogicBase
    {
        /// <summary>
        /// Position/scale of the clip on the canvas.
        /// </summary>
        public CommandModel EditProperty(AddClipContent clip, ResizeEditPropertiesModel src, ResizeEditPropertiesModel dest)
        {
            return Cmd(EngineAction.UpdateFilter, ClipFilters.SetPlacement(clip, dest, true));
        }
    }
}
