/*
 * Holds a simple-mode transition as plain settable data, naming clip A and clip B by ID, index and
 * track id, with no behaviour of its own.
 */
using System.Collections.Generic;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// A transition of the simple-mode timeline between clip A and clip B.
    /// </summary>
    public class AddTransitionContent
    {
        public TransitionType TransitionType { get; set; }
        public string ID { get; set; }
        public string Out { get; set; }
        public string In { get; set; }
        public MaterialModel RawModel { get; set; }
        /// <summary>
        /// Duration is a settable double here, unlike ContentBase's computed frame count, because
        /// this class does not derive from ContentBase.
        /// </summary>
        public double Duration { get; set; }
        public Dictionary<object, object> Property { get; set; }
        public int Index_A { get; set; }
        public int Index_B { get; set; }
        public string TrackType { get; set; }
        public string Title { get; set; }
        public string TrackID_A { get; set; }
        public string TrackID_B { get; set; }
        public string ClipAID { get; set; }
        public AddClipContent VideoTransition { get; set; }
        public string ClipBID { get; set; }
        public string TrackID { get; set; }
    }
}
