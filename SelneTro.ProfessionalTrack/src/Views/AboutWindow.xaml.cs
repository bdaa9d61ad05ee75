/*
 * About dialog whose text comes from an XML file under the application folder, bound through an
 * XmlDataProvider that serves as the DataContext. Its handlers open links in the system browser,
 * close the window, and let the user drag it by its header.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.ProfessionalTrack.ViewModels;
using SelneTro.Translation;

namespace SelneTro.ProfessionalTrack.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        public AboutWindowVM ViewModel { get; private set; }

        public AboutWindow()
        {
            Owner = Application.Current.MainWindow;

            ViewModel = new AboutWindowVM();
            // Stored in resources before InitializeComponent so the XAML finds the
            // "TranslationProvider" resource when it loads.
            Resources["TranslationProvider"] = ViewModel;
            InitializeComponent();
            XmlDataProvider dataProvider = new XmlDataProvider();
            string configPath = Path.Combine(PathUtils.AppPath, "Configs\\About.xml");
            dataProvider.Source = new Uri(configPath, UriKind.Absolute);
            // Bindings in the XAML resolve against the /About root element of the file.
            dataProvider.XPath = "/About";
            DataContext = dataProvider;

        }

        private void SetVersion()
        {
        }

        //打开官网
        private void linkProduct_Click(object sender, RoutedEventArgs e)
        {
	        // The text shown in textAbout is turned into a URL by the analytics service before it
	        // is opened.
	        SystemWebBrowserUtil.Open(Application.Current.GetService<IGAService>().ConvertToUrl(textAbout.Text, ""));
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            SystemWebBrowserUtil.Open((sender as Hyperlink).NavigateUri.AbsoluteUri);
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void headerRow_MouseMove(object sender, MouseEventArgs e)
        {
            try
            { 
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws when the left button is no longer down, so any exception is
                    // swallowed to keep the drag harmless.
                    DragMove();
                    e.Handled = true;
                }
            }
            catch (Exception)
            {}
        }
    }
}
