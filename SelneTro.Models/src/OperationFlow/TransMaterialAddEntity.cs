using System.Collections.Generic;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// Adds a transition material between clips.
    /// </summary>
    public class TransMaterialAddEntity
    {
        public List<string> ClipIds { get; set; }
        public MaterialModel Material { get; set; }
        public string[] SelectedTrackItemsIds { get; set; }
        public TransitionType TransitionType { get; set; }
    }
}
