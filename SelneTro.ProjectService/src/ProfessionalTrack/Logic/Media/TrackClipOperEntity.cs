using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Media
{
    /// <summary>
    /// What a main-track edit does to another clip.
    /// </summary>
    public enum TrackClipOperAction
    {
        Update,
        Move,
        Delete
    }

    /// <summary>
    /// A clip and its new begin/end time after an edit.
    /// </summary>
    public class TrackClipOperEntity
    {
        public ContentBase ClipContent { get; set; }

        public int BeginTime { get; set; }

        public int EndTime { get; set; }

        public TrackClipOperAction Action { get; set; }
    }

    /// <summary>
    /// Event data of a preview seek.
    /// </summary>
    public class PreviewSeekEntity
    {
        public int SeekTime { get; set; }

        public object Tag { get; set; }
    }
}
