using System.Runtime.Serialization;

namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// Properties of the "volume" audio filter.
    /// </summary>
    [DataContract]
    public class VolumeProperty
    {
        [DataMember(Name = "gain")]
        public string Gain { get; set; }
    }
}
