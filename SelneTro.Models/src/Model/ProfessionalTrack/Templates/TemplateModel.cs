using System.Collections.Generic;
using SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack;

namespace SelneTro.Models.Model.ProfessionalTrack.Templates
{
    /// <summary>
    /// A template: the tracks of a project plus the materials it needs.
    /// </summary>
    public class TemplateModel
    {
        public ProfessionalTrackModel ProjectModel { get; set; }
        /// <summary>
        /// Video, recorded audio and music materials of the template.
        /// </summary>
        public List<MaterialModel> VideoImageAudioMaterial { get; set; } = new List<MaterialModel>();
        /// <summary>
        /// Materials downloaded from the internet (http/https download url).
        /// </summary>
        public List<MaterialModel> OnlineResource { get; set; } = new List<MaterialModel>();
    }
}
