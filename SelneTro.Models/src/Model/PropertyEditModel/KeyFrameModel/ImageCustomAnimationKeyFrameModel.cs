using SelneTro.Models.Model.KeyFrameModel;

namespace SelneTro.Models.Model.PropertyEditModel.KeyFrameModel
{
    /// <summary>
    /// A custom animation key frame of a image clip in the editor: its frame on the track and the
    /// clip's position and size there.
    /// </summary>
    public class ImageCustomAnimationKeyFrameModel
    {
        public int KeyFrameIndex { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// The editor model of a key frame of a clip beginning at clipBeginTime.
        /// </summary>
        public static ImageCustomAnimationKeyFrameModel CreateAnimationKeyFrameModel(int clipBeginTime, CustomAnimationKeyFrameEntity entity)
        {
            return new ImageCustomAnimationKeyFrameModel
            {
                KeyFrameIndex = clipBeginTime + entity.Offset,
                Left = entity.Left,
                Top = entity.Top,
                Width = entity.Width,
                Height = entity.Height
            };
        }

        /// <summary>
        /// The key frame to store on a clip beginning at clipBeginTime.
        /// </summary>
        public CustomAnimationKeyFrameEntity ConvertToCustomAnimationKeyFrameEntity(int clipBeginTime)
        {
            var entity = new CustomAnimationKeyFrameEntity
            {
                Offset = KeyFrameIndex - clipBeginTime,
                Left = Left,
                Top = Top,
                Width = Width,
                Height = Height
            };
            entity.SetFrameIndex(clipBeginTime);
            return entity;
        }
    }
}
