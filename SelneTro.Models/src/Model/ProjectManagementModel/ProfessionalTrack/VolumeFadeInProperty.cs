using System.Runtime.Serialization;

namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// Properties of the "volumefadein" audio filter: the gain it fades in to.
    /// </summary>
    [DataContract]
    public class VolumeFadeInProperty
    {
        [DataMember(Name = "end")]
        public string End { get; set; }
    }
}
