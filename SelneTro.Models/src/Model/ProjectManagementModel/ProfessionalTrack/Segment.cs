using SelneTro.Models.JsonModels;

namespace SelneTro.Models.Model.ProjectManagementModel.ProfessionalTrack
{
    /// <summary>
    /// One element of a track: its material type and its content.
    /// </summary>
    public class Segment
    {
        public MaterialType Type { get; set; }
        public ContentBase Content { get; set; }
        /// <summary>
        /// Id of the content.
        /// </summary>
        public string ID => Content?.ID;
        /// <summary>
        /// First frame of the content.
        /// </summary>
        public int BeginTime => Content?.BeginTime ?? 0;
    }
}
