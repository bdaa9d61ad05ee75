namespace SelneTro.Config.Model
{
    /// <summary>
    /// Configs/AppConfig.json of the install folder.
    /// </summary>
    public class AppConfig
    {
        #region Properties
        /// <summary>
        /// Free room in pixels that the timeline shows after its last clip.
        /// </summary>
        public int TimeLineExtensionWidth { get; set; }

        /// <summary>
        /// The page the help menu's video tutorials open.
        /// </summary>
        public string VideoTutorialsUrl { get; set; }
        #endregion
    }
}
