using System.Collections.Generic;
using SelneTro.Models.JsonModels;

namespace SelneTro.Models.OperationFlow.ProfessionalEntity.Common
{
    /// <summary>
    /// What adding an element on an attach track runs into: the segment to trim (and by how
    /// much), or the segment to delete, and the transitions of that segment to delete.
    /// </summary>
    public class SegmentsByAddClipContentEntity
    {
        public ContentBase TrimSegment { get; set; }
        public int TrimLeft { get; set; }
        public int TrimRight { get; set; }
        public ContentBase DeleteSegment { get; set; }
        public List<ContentBase> DeleteTransitions { get; set; }
    }
}
