using System.Collections.Generic;
using SelneTro.Models.PropertyEffects;

namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// Base of every timeline element (clip, filter, transition, audio clip). Times are frame
    /// indexes; EndTime is the last frame of the element.
    /// </summary>
    public class ContentBase
    {
        #region Properties

        public string ID { get; set; }
        public string TrackID { get; set; }
        public string Type { get; set; }
        public MaterialModel RawModel { get; set; }
        public string Resource { get; set; }
        public int BeginTime { get; set; }
        public int EndTime { get; set; }
        public string In { get; set; }
        public string Out { get; set; }
        public int SourceSpeedTotalFrames { get; set; }
        public EffectAttributeModel AttributeInfo { get; set; }
        public List<AddFilterContent> EffectIds { get; set; } = new List<AddFilterContent>();

        /// <summary>
        /// Number of frames from BeginTime to EndTime, both included.
        /// </summary>
        public int Duration => EndTime - BeginTime + 1;

        #endregion

        /// <summary>
        /// Moves the element to the given first and last frame.
        /// </summary>
        public void UpdateBeginEndTime(int beginTime, int endTime)
        {
            BeginTime = beginTime;
            EndTime = endTime;
        }
    }
}
