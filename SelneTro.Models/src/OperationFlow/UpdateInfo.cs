namespace SelneTro.Models.OperationFlow
{
    /// <summary>
    /// The update server's answer as the UI reads it: the newest version.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Newest version, e.g. "1.2.0".
        /// </summary>
        public string LatestVersion { get; set; }
    }
}
