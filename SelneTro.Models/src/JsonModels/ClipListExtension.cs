using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// Helpers on the clip list of the simple-mode timeline.
    /// </summary>
    public static class ClipListExtension
    {
        /// <summary>
        /// Lays the clips end to end in Index order from frame 0: each clip lasts Out - In + 1
        /// frames and begins after the one before it.
        /// </summary>
        public static void SynchronousData(this List<AddClipContent> clips)
        {
            var beginTime = 0;
            foreach (var clip in clips.OrderBy(t => t.Index))
            {
                int.TryParse(clip.In, out int inFrame);
                int.TryParse(clip.Out, out int outFrame);
                clip.BeginTime = beginTime;
                clip.EndTime = beginTime + outFrame - inFrame;
                beginTime = clip.EndTime + 1;
            }
        }
    }
}
