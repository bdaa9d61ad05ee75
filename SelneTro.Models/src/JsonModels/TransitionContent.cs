/*
 * Describes a transition as a ContentBase, inheriting frame timing, ID, TrackID and RawModel, and
 * adds the clips it joins by ID, index and track id.
 */
using System.Collections.Generic;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// A transition between clip A and clip B of a track.
    /// </summary>
    public class TransitionContent : ContentBase
    {
        public string ClipAID { get; set; }
        public string ClipBID { get; set; }
        public TransitionType TransitionType { get; set; }
        /// <summary>
        /// A double kept apart from the inherited integer frame times and Duration.
        /// </summary>
        public double TranTime { get; set; }
        public string Title { get; set; }
        public int Index_A { get; set; }
        public int Index_B { get; set; }
        public string TrackID_A { get; set; }
        public string TrackID_B { get; set; }
        public string TrackType { get; set; }
        public Dictionary<object, object> Property { get; set; }
    }
}
