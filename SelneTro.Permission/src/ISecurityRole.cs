namespace SelneTro.Permission
{
    /// <summary>
    /// Keeps the free-trial counters of an unregistered copy.
    /// </summary>
    public interface ISecurityRole
    {
        /// <summary>Number of exports finished so far.</summary>
        int ExportCount { get; }

        /// <summary>Counts one finished export.</summary>
        void AddExportCount();
    }
}
