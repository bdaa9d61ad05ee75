namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Kinds of video effect material.
    /// </summary>
    public enum VideoEffectType
    {
        Image2,
        Cycle,
        VideoReplace,
    }
}
