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
        /// The media and text clips of the video tracks, in time order: the template editor lists
        /// the media in its media tab and the texts in its text tab.
        /// </summary>
        public List<AddClipContent> LoadTemplateMediaTextSegments()
        {
            return VideoContents().OfType<AddClipContent>().Where(c => c.RawModel != null).ToList();
        }
    }
}
