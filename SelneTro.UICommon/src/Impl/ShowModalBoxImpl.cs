using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.UICommon.Infrastructure;
using SelneTro.UICommon.ITF;

namespace SelneTro.UICommon.Impl
{
    /// <summary>
    /// Shows a window over the main window, which is disabled meanwhile, and keeps the UI thread's
    /// messages running until the window closes.
    /// </summary>
    public class ShowModalBoxImpl : IShowModalBox
    {
        #region Fields
        private readonly ILog _logger;
        private Window _mainWindow;
        #endregion

        #region Constructors
        public ShowModalBoxImpl(ILog logger)
        {
            _logger = logger;
        }
        #endregion

        #region IShowModalBox
        /// <inheritdoc />
        public Task<bool> ShowModalBoxAsync(IModalWindow view)
        {
            return Task.FromResult(Application.Current.Dispatcher.Invoke(() => ShowModal(view)));
        }

        /// <inheritdoc />
        public Task ShowModalBoxAsync(IModalWindow view, Action<bool> closed)
        {
            var result = Application.Current.Dispatcher.Invoke(() => ShowModal(view));
            closed?.Invoke(result);
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public void SetMainWindow(Window mainWindow)
        {
            _mainWindow = mainWindow;
        }
        #endregion

        #region Private
        private bool ShowModal(IModalWindow view)
        {
            var window = (Window)view;
            var owner = _mainWindow ?? Application.Current.MainWindow;
            if (owner == window || owner == null || !owner.IsVisible)
            {
                owner = null;
            }
            else
            {
                window.Owner = owner;
                owner.IsEnabled = false;
            }

            var frame = new DispatcherFrame();
            window.Closed += (s, e) => frame.Continue = false;
            _logger?.Log(LogType.Info, "show modal box " + window.GetType().Name);
            view.Show();
            Dispatcher.PushFrame(frame);

            if (owner != null)
            {
                owner.IsEnabled = true;
                owner.Activate();
            }
            var result = view.Result == true;
            _logger?.Log(LogType.Info, "modal box " + window.GetType().Name + " closed, result " + result);
            return result;
        }
        #endregion
    }
}
