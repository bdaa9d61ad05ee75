using System.Collections.Generic;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// An audio clip: its clip data, its audio effects and its transition.
    /// </summary>
    public class AudioClipContent : ContentBase
    {
        public AddClipContent ClipData { get; set; }
        public List<AddFilterContent> Effects { get; set; } = new List<AddFilterContent>();
        public AddTransitionContent TranContent { get; set; }
    }
}
