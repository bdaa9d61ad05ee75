namespace SelneTro.Models.Model.EnumType
{
    /// <summary>
    /// Help videos.
    /// </summary>
    public enum HelpVideoEnum
    {
        Speed,
        SpeedPreview,
        SpeedCurveVideo,
    }
}
