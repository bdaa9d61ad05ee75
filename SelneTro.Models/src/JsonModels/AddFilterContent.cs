using System.Collections.Generic;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// A filter, effect or motion on a clip (ClipID) or on a track.
    /// </summary>
    public class AddFilterContent : ContentBase
    {
        public string ClipID { get; set; }
        public string ClipType { get; set; }
        public string Title { get; set; }
        public string FilterType { get; set; }
        public int Index { get; set; }
        public object Tag { get; set; }
        public Dictionary<object, object> Property { get; set; }
    }
}
