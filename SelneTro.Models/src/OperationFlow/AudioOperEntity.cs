using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// An audio operation and the clip it changes.
    /// </summary>
    public class AudioOperEntity
    {
        public AudioOperAction Action { get; set; }
        public dynamic ClipContent { get; set; }
        public int Change { get; set; }
        public int BeginTime { get; set; }
        public int EndTime { get; set; }
    }
}
