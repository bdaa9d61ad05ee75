using SelneTro.Models.JsonModels;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Template
{
    /// <summary>
    /// Segments of a template project.
    /// </summary>
    public class TemplateLogic : LogicBase
    {
        /// <summary>
        /// The media text template clips of the video tracks, in time order.
        /// </summary>
        public List<AddClipContent> LoadTemplateMediaTextSegments()
        {
            return VideoContents().OfType<AddClipContent>().Where(c => c.RawModel != null && c.RawModel.IsMediaTextTemplate()).ToList();
        }
    }
}
