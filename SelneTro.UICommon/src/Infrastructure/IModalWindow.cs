namespace SelneTro.UICommon.Infrastructure
{
    /// <summary>
    /// A window the modal box service can show and wait for.
    /// </summary>
    public interface IModalWindow
    {
        /// <summary>
        /// Opens the window.
        /// </summary>
        void Show();

        /// <summary>
        /// The window's answer once closed; true means accepted.
        /// </summary>
        bool? Result { get; }
    }
}
