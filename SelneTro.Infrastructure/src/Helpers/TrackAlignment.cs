namespace SelneTro.Infrastructure.Helpers
{
    /// <summary>
    /// Side of a clip that an edit keeps in place.
    /// </summary>
    public enum TrackAlignment
    {
        Left,
        Right
    }
}
