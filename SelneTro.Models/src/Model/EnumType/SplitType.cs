namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Ways of splitting a clip.
    /// </summary>
    public enum SplitType
    {
        InOut,
    }
}
