using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Event of the simple-mode timeline and its data.
    /// </summary>
    public class ProjectOperEntity
    {
        public ProjectOperStatus Status { get; set; }
        public int SeekTime { get; set; }
        public AddClipContent ClipContent { get; set; }
        public SelectionEneity Selection { get; set; }
        public object Tag { get; set; }
        public AudioClipContent AudioClipContent { get; set; }
        public int? TotalTime { get; set; }
        public AddTransitionContent TransitionContent { get; set; }
        public AddTrackContent TrackContent { get; set; }
        public AspectRatioModel AspectRatio { get; set; }
        public bool ForcRefresh { get; set; }
        public object RefreshProperty { get; set; }
    }
}
