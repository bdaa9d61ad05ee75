namespace SelneTro.Models.Model.KeyFrameModel
{
    /// <summary>
    /// A custom animation key frame: position and size (percent of the frame) of the clip.
    /// </summary>
    public class CustomAnimationKeyFrameEntity : KeyFrameBaseEntity
    {
        public CustomAnimationKeyFrameEntity()
        {
            KeyFrameType = KeyFrameType.Normal;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
