using System.Collections.Generic;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Adds materials to a track at a time.
    /// </summary>
    public class MaterialAddEntity
    {
        public int BeginTime { get; set; }
        public List<MaterialModel> Materials { get; set; }
        public string TrackId { get; set; }
        public string[] SelectedTrackItemsIds { get; set; }
    }
}
