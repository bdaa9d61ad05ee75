/*
 * A modal wait dialog that runs a piece of work on a BackgroundWorker and closes itself when the
 * work finishes. ShowWait starts the work before it blocks in ShowDialog. The completion handler
 * stores any exception and closes the window. ShowWait then rethrows that exception on the calling
 * thread with its original stack trace.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using SelneTro.Common.Base;
using SelneTro.Common.Utls;
using SelneTro.ElementsManager.ITF;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using SelneTro.LogFactory;

namespace WelteTra.Modules.StoryModule.View
{
    /// <summary>
    /// WaitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WaitWindow : Window
    {
        #region 私有变量

        private BackgroundWorker m_bgWorker;

        private Exception m_workError;

        private ILog m_logger;
        #endregion

        public WaitWindow()
        {
            InitializeComponent();

            this.m_logger = Application.Current.GetService<ILog>();

            this.Owner = Application.Current.MainWindow;
            InitWorker();
        }

        private void btn_Close_Click(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void gridHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                e.Handled = true;
                return;
            }

            try
            {
                this.DragMove();
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.Message, ex);
            }
        }

        #region Private method
        private void InitWorker()
        {
            m_bgWorker = new BackgroundWorker();
            m_bgWorker.RunWorkerCompleted += M_bgWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// This event is raised through the synchronization context that RunWorkerAsync captured,
        /// here the UI thread, so Close may run here and end ShowDialog in ShowWait.
        /// </summary>
        private void M_bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_workError = e.Error;
            this.Close();
        }
        #endregion

        public void DoWork(DoWorkEventHandler workHandler)
        {
            // A second call while work is running is ignored, and its handler is not queued.
            if (m_bgWorker.IsBusy)
                return;

            // Removing the handler before adding it keeps the same delegate instance from being
            // attached twice.
            m_bgWorker.DoWork -= workHandler;
            m_bgWorker.DoWork += workHandler;

            m_bgWorker.RunWorkerAsync();
        }

        private static WaitWindow window;
        public static void ShowWait(Action action)
        {
            window = new WaitWindow();
            window.DoWork(new DoWorkEventHandler((s, o) =>
            {
                action?.Invoke();
            }));
            // Blocks until the window closes, normally when the worker completes; if the user
            // closes it early, ShowWait returns while the work may still be running.
            window.ShowDialog();
            if (window.m_workError != null)
                ExceptionDispatchInfo.Capture(window.m_workError).Throw();
        }
    }
}
