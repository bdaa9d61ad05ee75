using SelneTro.UICommon;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.TemplateModulePT.Views
{
    /// <summary>
    /// A modal busy window shown while work runs off the UI thread.
    /// </summary>
    internal static class Loading
    {
        #region Methods
        /// <summary>
        /// Runs <paramref name="action"/> on a worker thread and shows <paramref name="message"/> with a
        /// busy bar until it ends. The window is centred on <paramref name="owner"/>, or on the screen
        /// when it is null. Work that touches controls must go back to the UI thread itself.
        /// </summary>
        public static void ShowSTAThreadLoadingWait(Window owner, Action action, string message)
        {
            var waitWindow = new Window
            {
                Owner = owner,
                Title = message,
                Content = new LoadingControl(),
                Width = 240,
                Height = 80,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
            };
            // The close is queued on the UI thread, so it runs inside ShowDialog even when the work
            // ends before the window is up.
            Task.Run(action).ContinueWith(t => waitWindow.Dispatcher.BeginInvoke(new Action(waitWindow.Close)));
            waitWindow.ShowDialog();
        }
        #endregion
    }
}
