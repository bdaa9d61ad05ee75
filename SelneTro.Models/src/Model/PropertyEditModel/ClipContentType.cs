namespace SelneTro.Models.Model.PropertyEditModel
{
    /// <summary>
    /// Kinds of clip a filter is attached to ("clipType" filter property).
    /// </summary>
    public enum ClipContentType
    {
        image,
        SingleMaterial,
        video,
        EffectClip,
        TransitionClip,
    }
}
