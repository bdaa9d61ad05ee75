using System.Runtime.Serialization;

namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// Properties of the "volumefadeout" audio filter: the gain it fades out from.
    /// </summary>
    [DataContract]
    public class VolumeFadeOutProperty
    {
        [DataMember(Name = "gain")]
        public string Gain { get; set; }
    }
}
