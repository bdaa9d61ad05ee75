/*
 * Shows a translated success message and the exported file's path, then closes on either button.
 * "Find target" first asks Windows Explorer to open the file's folder with the file selected.
 */
using SelneTro.Translation;
using System.Diagnostics;
using System.Windows;

namespace SelneTro.ExportModule
{
    /// <summary>
    /// Tells that the export finished and can show the file in Explorer.
    /// </summary>
    public partial class Export_promptForm : Window
    {
        #region Fields
        /// <summary>
        /// Full path of the exported file, used both for display and for the Explorer selection
        /// argument.
        /// </summary>
        private readonly string _exportFullName;
        #endregion

        #region Constructor
        /// <param name="exportFullName">the exported file</param>
        public Export_promptForm(string exportFullName)
        {
            InitializeComponent();
            _exportFullName = exportFullName;
            Title = LanguageContents.Export_promptForm_Window_Title._T();
            txtMessage.Text = LanguageContents.Export_promptForm_Success_Message._T();
            txtFile.Text = exportFullName;
            btnFindTarget.Content = LanguageContents.Export_promptForm_Find_Target._T();
            btnClose.Content = LanguageContents.Export_promptForm_Close._T();
        }
        #endregion

        #region Events
        private void BtnFindTarget_Click(object sender, RoutedEventArgs e)
        {
            // The "/select," switch makes Explorer open the folder with this file highlighted. The
            // quotes keep a path with spaces as one argument. The window closes right after the
            // process is started.
            Process.Start("explorer.exe", $"/select,\"{_exportFullName}\"");
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
