/*
 * Audio clip edit that keeps both the properties before the change (Src) and after it (Des).
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Transition
{
    /// <summary>
    /// Edit of an audio clip.
    /// </summary>
    public class AudioEditEntity
    {
        /// <summary>
        /// The audio clip being edited.
        /// </summary>
        public AudioClipContent ClipContent { get; set; }
        public AudioEditPropertiesModel DesEditProperties { get; set; }
        public AudioEditPropertiesModel SrcEditProperties { get; set; }
    }
}
