namespace SelneTro.UICommon.Dialog
{
    /// <summary>
    /// What a dialog shows: title, message and buttons.
    /// </summary>
    public class DialogOptions
    {
        #region Properties
        /// <summary>
        /// The window title.
        /// </summary>
        public string DialogTitle { get; set; }

        /// <summary>
        /// The message text.
        /// </summary>
        public string DialogMessage { get; set; }

        /// <summary>
        /// The buttons; OK when not set.
        /// </summary>
        public ButtonType Buttons { get; set; } = ButtonType.OK;
        #endregion
    }
}
