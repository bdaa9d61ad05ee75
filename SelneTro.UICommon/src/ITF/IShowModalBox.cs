using System;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.UICommon.Infrastructure;

namespace SelneTro.UICommon.ITF
{
    /// <summary>
    /// Shows windows modally over the main window.
    /// </summary>
    public interface IShowModalBox
    {
        /// <summary>
        /// Shows <paramref name="view"/> and completes once it is closed, with true when its result was true.
        /// The returned task is already complete, so reading Result on the UI thread does not block.
        /// </summary>
        Task<bool> ShowModalBoxAsync(IModalWindow view);

        /// <summary>
        /// Shows <paramref name="view"/> and hands its result to <paramref name="closed"/> once it is closed.
        /// </summary>
        Task ShowModalBoxAsync(IModalWindow view, Action<bool> closed);

        /// <summary>
        /// The window the modal boxes are owned by and block.
        /// </summary>
        void SetMainWindow(Window mainWindow);
    }
}
