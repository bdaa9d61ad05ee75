namespace SelneTro.Models.Model.KeyFrameModel
{
    /// <summary>
    /// A key frame of a clip. Offset is its frame within the clip; FrameIndex its frame on the
    /// track, stamped from the clip's begin time.
    /// </summary>
    public class KeyFrameBaseEntity
    {
        public KeyFrameType KeyFrameType { get; set; }
        public int Offset { get; set; }
        public int FrameIndex { get; set; }

        /// <summary>
        /// Stamps the track frame from the begin time of the clip.
        /// </summary>
        public void SetFrameIndex(int clipBeginTime)
        {
            FrameIndex = clipBeginTime + Offset;
        }
    }
}
