using System;
using System.Threading.Tasks;
using System.Windows;
using SelneTro.UICommon;
using SelneTro.UICommon.Infrastructure;
using SelneTro.UICommon.ITF;

namespace SelneTro.ProfessionalTrack
{
    /// <summary>
    /// A modal busy window shown while work runs off the UI thread.
    /// </summary>
    internal static class Loading
    {
        #region Methods
        /// <summary>
        /// Runs <paramref name="action"/> on a worker thread and shows <paramref name="message"/> through
        /// the modal box service until it ends. Work that touches controls must go back to the UI thread.
        /// </summary>
        public static void ShowSTAThreadLoadingWait(IShowModalBox showModalBox, Func<Task> action, string message)
        {
            var waitWindow = new LoadingWindow(message);
            // The close is queued on the UI thread, so it runs inside the modal loop even when the
            // work ends before the window is up.
            Task.Run(action).ContinueWith(t => waitWindow.Dispatcher.BeginInvoke(new Action(waitWindow.Close)));
            showModalBox.ShowModalBoxAsync(waitWindow);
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
