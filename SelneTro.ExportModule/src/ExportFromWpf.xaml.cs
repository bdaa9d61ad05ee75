/*
 * Hosts the export window and turns its view model's requests into window actions. RequestClose
 * stores the outcome as Result and closes the window, and ShowMessage shows a message box owned by
 * the window. The browse button splits the chosen path into the view model's folder and file name.
 * Closing during an export asks the user first, and cancels the export only on Yes. The view model
 * is disposed once the window has closed.
 */
using Microsoft.Win32;
using SelneTro.ExportModule.ViewModels;
using SelneTro.Translation;
using SelneTro.UICommon.Infrastructure;
using System.ComponentModel;
using System.IO;
using System.Windows;
using EPort = SelneTro.Communication.EPort;

namespace SelneTro.ExportModule
{
    /// <summary>
    /// The export window of a player's project; its result is true once the file is written.
    /// </summary>
    public partial class ExportFromWpf : Window, IModalWindow
    {
        #region Fields
        /// <summary>
        /// Null until the view model requests a close, so closing the window any other way leaves
        /// Result null.
        /// </summary>
        private bool? _result;
        #endregion

        #region Constructor
        /// <param name="ePort">port of the player whose project is exported</param>
        /// <param name="duration">the project's length, "hh:mm:ss:ff"</param>
        /// <param name="isTemplateExport">the movie of the template editor</param>
        public ExportFromWpf(EPort ePort, string duration, bool isTemplateExport = false)
        {
            InitializeComponent();
            ViewModel = new ExportFromWPFVM(ePort, duration, isTemplateExport);
            // Subscribed before DataContext is set, so the window hears these events from the
            // start.
            ViewModel.RequestClose += OnRequestClose;
            ViewModel.ShowMessage += OnShowMessage;
            DataContext = ViewModel;
        }
        #endregion

        #region Properties
        public ExportFromWPFVM ViewModel { get; }

        public bool? Result => _result;
        #endregion

        #region Events
        private void OnRequestClose(bool result)
        {
            // Stored before Close so that Result is already set when the closed window's caller
            // reads it.
            _result = result;
            Close();
        }

        private void OnShowMessage(string message)
        {
            MessageBox.Show(this, message, Title);
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Falls back to mp4 when no platform type is selected. For a "mov" format, the filter
            // becomes "(*.mov)|*.mov".
            var format = ViewModel.SelectedPlatformType?.Format ?? "mp4";
            var dialog = new SaveFileDialog
            {
                FileName = ViewModel.FileName,
                InitialDirectory = Directory.Exists(ViewModel.SaveFolder) ? ViewModel.SaveFolder : null,
                DefaultExt = format,
                Filter = $"(*.{format})|*.{format}"
            };
            if (dialog.ShowDialog(this) == true)
            {
                // The path is split so the view model keeps the folder and the bare name. The
                // extension then comes from the selected format, not from what was typed.
                ViewModel.SaveFolder = Path.GetDirectoryName(dialog.FileName);
                ViewModel.FileName = Path.GetFileNameWithoutExtension(dialog.FileName);
            }
        }

        /// <summary>
        /// Closing while exporting asks first and cancels the export.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (ViewModel.IsExporting)
            {
                if (MessageBox.Show(this, LanguageContents.ExportFromWPFVM_Export_Incomplete_Abort_Message._T(), Title, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    // Any answer but Yes keeps the window open and lets the export go on.
                    e.Cancel = true;
                    return;
                }
                // Unsubscribed first, so a close request that the cancel may raise does not reach
                // this window while it is already closing, and Result keeps its value.
                ViewModel.RequestClose -= OnRequestClose;
                ViewModel.CancelRunningExport();
            }
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // Disposed only after the window has closed, because OnClosing still reads IsExporting
            // and may cancel through it.
            ViewModel.Dispose();
        }
        #endregion
    }
}
