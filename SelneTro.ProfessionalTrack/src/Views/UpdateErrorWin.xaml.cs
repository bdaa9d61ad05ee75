/*
 * Code-behind for the update error window. It creates UpdateErrorWinVM as its DataContext and
 * opens the product web page in the system browser from the link. It answers Retry by setting
 * DialogResult to true, which closes a window shown with ShowDialog.
 */
using SelneTro.Common.Utls;
using SelneTro.ProfessionalTrack.ViewModels;
using SelneTro.Themes;
using System.Windows;

namespace SelneTro.ProfessionalTrack.Views
{
    /// <summary>
    /// Interaction logic for UpdateErrorWin.xaml
    /// </summary>
    public partial class UpdateErrorWin : MetroWindow
    {
        public UpdateErrorWinVM ViewModel { get; private set; }

        public UpdateErrorWin()
        {
            InitializeComponent();
            ViewModel = new UpdateErrorWinVM();
            DataContext = ViewModel;
        }

        private void downloadLink_Click(object sender, RoutedEventArgs e)
        {
            SystemWebBrowserUtil.Open("https://product.example/");
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
