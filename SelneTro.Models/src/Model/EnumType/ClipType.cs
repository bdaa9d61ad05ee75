namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Kinds of clip (the clip "Type" the engine reads).
    /// </summary>
    public enum ClipType
    {
        Video,
        UserClip,
        Common,
        Image,
        Audio,
        VideoAudio,
    }
}
