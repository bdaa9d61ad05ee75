namespace SelneTro.Permission
{
    /// <summary>
    /// Limits of the free edition that only buying lifts.
    /// </summary>
    public interface IBuyRule
    {
        /// <summary>True when the timeline length (frames) is over the free edition's limit.</summary>
        bool LimitTotalTimeRule(long totalFrame);
    }
}
