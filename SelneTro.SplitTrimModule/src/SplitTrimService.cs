using System;
using System.Collections.Generic;

namespace SelneTro.SplitTrimModule
{
    /// <summary>
    /// The result of a <see cref="SplitTrimView"/>: either the slices of a split or the new in/out of a trim.
    /// </summary>
    public class SplitTrimService
    {
        #region Properties
        /// <summary>
        /// The slices of a split: first and last source frame, and the same two as the clip's In/Out strings.
        /// Null until a split is accepted.
        /// </summary>
        public List<Tuple<int, int, string, string>> VideoSliceSource { get; set; }

        /// <summary>
        /// The in and out of a trim; null until a trim is accepted.
        /// </summary>
        public VideoTrimRange VideoTrim { get; set; }
        #endregion
    }

    /// <summary>
    /// In and out source frame of a trimmed clip, written as the clip's In/Out strings.
    /// </summary>
    public class VideoTrimRange
    {
        public string In { get; set; }
        public string Out { get; set; }
    }
}
