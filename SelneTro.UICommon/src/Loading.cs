using System;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.UICommon.Infrastructure;
using SelneTro.UICommon.ITF;

namespace SelneTro.UICommon
{
    /// <summary>
    /// A modal busy window shown while work runs off the UI thread. Work that touches controls must
    /// go back to the UI thread itself.
    /// </summary>
    public static class Loading
    {
        #region Methods
        /// <summary>
        /// Runs <paramref name="action"/> on a worker thread and shows <paramref name="message"/> until it
        /// ends, centred on <paramref name="owner"/>, or on the screen when it is null.
        /// </summary>
        public static void ShowSTAThreadLoadingWait(Window owner, Action action, string message)
        {
            var waitWindow = new LoadingWindow(message) { Owner = owner };
            if (owner == null)
            {
                waitWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            CloseWhenDone(waitWindow, Task.Run(action));
            waitWindow.ShowDialog();
        }

        /// <summary>
        /// Runs <paramref name="action"/> on a worker thread and shows <paramref name="message"/> through
        /// the modal box service until it ends.
        /// </summary>
        public static void ShowSTAThreadLoadingWait(IShowModalBox showModalBox, Func<Task> action, string message)
        {
            var waitWindow = new LoadingWindow(message);
            CloseWhenDone(waitWindow, Task.Run(action));
            showModalBox.ShowModalBoxAsync(waitWindow);
        }

        /// <summary>
        /// The close is queued on the UI thread, so it runs inside the modal loop even when the work
        /// ends before the window is up.
        /// </summary>
        private static void CloseWhenDone(Window waitWindow, Task work)
        {
            work.ContinueWith(t => waitWindow.Dispatcher.BeginInvoke(new Action(waitWindow.Close)));
        }
        #endregion

        private class LoadingWindow : Window, IModalWindow
        {
            public LoadingWindow(string message)
            {
                Title = message;
                Content = new LoadingControl();
                Width = 240;
                Height = 80;
                ResizeMode = ResizeMode.NoResize;
                ShowInTaskbar = false;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            public bool? Result => null;
        }
    }
}
