namespace SelneTro.Bll.Services
{
    /// <summary>
    /// Preferences of the user for this run.
    /// </summary>
    public static class UserPreferencesService
    {
        #region Properties
        /// <summary>
        /// Whether the advert is shown in the project chooser.
        /// </summary>
        public static bool ShowAD { get; set; }
        #endregion
    }
}
