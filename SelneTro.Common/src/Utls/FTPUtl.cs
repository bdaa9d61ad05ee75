namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Settings of the log report upload and of the online resource addresses.
    /// </summary>
    public static class FTPUtl
    {
        #region Properties
        // The report upload server is an outside service that can't be had here: no address or account.
        public static string Rpt_Url => string.Empty;

        public static string Rpt_User => string.Empty;

        public static string Rpt_Pwd => string.Empty;
        #endregion

        #region Methods
        /// <summary>
        /// Address of an appSettings entry. No key ships with the code, so App.config holds the
        /// addresses in plain text and they are returned as they are.
        /// </summary>
        public static string DesDecrypt(string value)
        {
            return value;
        }
        #endregion
    }
}
