using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// A clip after its mute changed.
    /// </summary>
    public class AfterSetMediaMuteEntity
    {
        public AddClipContent ClipContent { get; set; }
        public bool Mute { get; set; }
    }
}
