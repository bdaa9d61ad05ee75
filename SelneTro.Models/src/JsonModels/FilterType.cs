namespace SelneTro.Models.JsonModels
{
    /// <summary>
    /// Kinds of clip filter (AddFilterContent.FilterType).
    /// </summary>
    public enum FilterType
    {
        BackgroundCrop,
        ColorCorrection,
        Crop,
        FilterEffects,
    }
}
