/*
 * A dialog window for replacing music. It shows a ReplaceMusicVM and forwards the play, pause and
 * delete events raised by clip controls to that view model. Closing is controlled in two ways. The
 * close button sets DialogResult to false. The view model's OnRequestColse event copies IsReplaced
 * into DialogResult. In both cases the Closing handler then pauses playback and saves imported
 * music only for a true result. The view model constructor chains to the parameterless one, so the
 * window is sized and the logger is ready before the view model is attached.
 */
using SelneTro.Common;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.MaterialModule;
using SelneTro.MaterialModule.CustomControls;
using SelneTro.MaterialModule.ViewModels;
using SelneTro.UICommon.Dialog;
using MVVMLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelteTra.Components
{
    /// <summary>
    /// ReplaceMusicView.xaml 的交互逻辑
    /// </summary>
    public partial class ReplaceMusicView
    {
        /// <summary>
        /// Assigned only by the view model constructor. It is also the DataContext, so bindings and
        /// the event handlers below use the same instance.
        /// </summary>
        private ReplaceMusicVM _ViewModel;
        private ILog m_logger;
        public ReplaceMusicView()
        {
            this.InitializeComponent();
            // Resolved from the application's service container. Every catch block in this window
            // logs through it.
            m_logger = ApplicationServiceExtensions.GetService<ILog>(Application.Current);
            this.Closing += ReplaceMusicView_Closing;
            // Each dimension is clamped on its own to the screen size measured for the main
            // window. Example: a 900-high window on a 768-high screen becomes 768 high, and its
            // width stays unchanged if it already fits.
            var currentSize = ScreenUtil.GetCurrentScreenSize(Application.Current.MainWindow, true);
            if (currentSize.Height < this.Height)
            {
                this.Height = currentSize.Height;
            }
            if (currentSize.Width < this.Width)
            {
                this.Width = currentSize.Width;
            }
        }

        /// <summary>
        /// Music is paused on every close; the user's imported music is saved only when
        /// DialogResult is true. btnClose and OnRequestColse set it; a close that leaves it null
        /// counts as not replaced, as btnClose does.
        /// </summary>
        private void ReplaceMusicView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Pause is called with a null model here, unlike the per-clip pause handler, which
                // passes the clip's model.
                _ViewModel.PauseMusic(null);
                _ViewModel.SaveUserImportMusic(this.DialogResult ?? false);
            }
            catch (Exception ex)
            {
                m_logger.Log(LogType.Error, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first, which covers InitializeComponent, the logger,
        /// the Closing hook and the size clamp.
        /// </summary>
        public ReplaceMusicView(ReplaceMusicVM viewModel) : this()
        {
            _ViewModel = viewModel;
            this.DataContext = _ViewModel;

            // The view model decides when the dialog ends. IsReplaced becomes the DialogResult
            // that the Closing handler reads to decide whether to save.
            _ViewModel.OnRequestColse += (s, e) =>
            {
                this.DialogResult = _ViewModel.IsReplaced;
                this.Close();
            };
        }

        #region 事件
        private void headerRow_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DragMove is attempted only while the left button is down. Any exception it
                // raises is logged by the catch below.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                    e.Handled = true;
                }
            }
            catch (Exception exp)
            {
                m_logger.Log(LogType.Error, exp.StackTrace, exp);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // An explicit false means the Closing handler discards the user's imported music.
            this.DialogResult = false;
            this.Close();
        }
        #endregion

        #region 素材操作
        private void ClipDisplayControl_OnPlay(object sender, RoutedEventArgs e)
        {
            try
            {
                // The routed args are cast to ClipDisplayRoutedEventArgs. If they are of another
                // type, reading CurrentModel throws, and the exception is only logged.
                this._ViewModel.PlayMusic((e as ClipDisplayRoutedEventArgs).CurrentModel);
            }
            catch (Exception exp)
            {
                m_logger.Log(LogType.Error, exp.StackTrace, exp);
            }
        }

        private void ClipDisplayControl_OnDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                this._ViewModel.DeleteUserImportMusic((e as ClipDisplayRoutedEventArgs).CurrentModel);
            }
            catch (Exception exp)
            {
                m_logger.Log(LogType.Error, exp.StackTrace, exp);
            }
        }

        private void ClipDisplayControl_OnPause(object sender, RoutedEventArgs e)
        {
            try
            {
                this._ViewModel.PauseMusic((e as ClipDisplayRoutedEventArgs).CurrentModel);
            }
            catch (Exception exp)
            {
                m_logger.Log(LogType.Error, exp.StackTrace, exp);
            }
        }
        #endregion
    }
}
