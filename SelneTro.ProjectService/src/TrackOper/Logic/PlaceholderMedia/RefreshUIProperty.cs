namespace SelneTro.ProjectService.TrackOper.Logic.PlaceholderMedia
{
    /// <summary>
    /// Which part of the UI a batch add asks to refresh.
    /// </summary>
    public enum RefreshUIProperty
    {
        ClipContent
    }
}
