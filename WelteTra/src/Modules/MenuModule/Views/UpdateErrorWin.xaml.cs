/*
 * Code-behind for the update-error dialog: it binds a new UpdateErrorWinVM, opens the download
 * page in the default browser, and signals a retry by setting DialogResult to true.
 */
using System.Diagnostics;
using System.Windows;
using WelteTra.Modules.MenuModule.ViewModels;
using SelneTro.Themes;

namespace WelteTra.Modules.MenuModule.Views
{
    /// <summary>
    /// UpdateErrorWin.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateErrorWin : MetroWindow
    {
        public UpdateErrorWinVM ViewModel { get; private set; }

        public UpdateErrorWin()
        {
            InitializeComponent();

            this.ViewModel = new UpdateErrorWinVM();
            this.DataContext = this.ViewModel;
        }

        private void downloadLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://videoeditor.example/");
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }
    }
}
