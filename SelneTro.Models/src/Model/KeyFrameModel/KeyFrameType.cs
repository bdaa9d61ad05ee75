namespace SelneTro.Models.Model.KeyFrameModel
{
    /// <summary>
    /// Kinds of key frame.
    /// </summary>
    public enum KeyFrameType
    {
        Sticker,
        In,
        BaseKeyFrame,
        Normal,
    }
}
