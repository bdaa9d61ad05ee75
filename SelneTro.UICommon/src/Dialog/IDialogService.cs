namespace SelneTro.UICommon.Dialog
{
    /// <summary>
    /// Shows modal dialogs. The answer is true for OK or Yes, false for Cancel or No, and null when
    /// the dialog was closed without a button.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows <see cref="DialogOptions.DialogMessage"/> with the buttons of <paramref name="options"/>.
        /// </summary>
        bool? ShowMessageDialog(DialogOptions options);

        /// <summary>
        /// Shows <paramref name="message"/> under an error title with an OK button.
        /// </summary>
        void ShowErrorMsgDialog(string message);

        /// <summary>
        /// Shows <paramref name="view"/> as the dialog's content with the title and buttons of <paramref name="options"/>.
        /// </summary>
        bool? ShowView(object view, DialogOptions options);
    }
}
