/*
 * Code-behind for a borderless About dialog owned by the main window. Its content is bound to an
 * XML file read through an XmlDataProvider. Hyperlinks open their target URIs through the shell,
 * and dragging the header row moves the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using SelneTro.Bll;
using SelneTro.Common.Utls;
using SelneTro.Config.ITF;
using SelneTro.Themes;

namespace WelteTra.Modules.MenuModule.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;

            XmlDataProvider xmlProvider = new XmlDataProvider();

            // The path is built under the application folder, so it is absolute, as
            // UriKind.Absolute below requires.
            string configPath = Path.Combine(PathUtils.AppPath, "Configs\\About.xml");
            xmlProvider.Source = new Uri(configPath, UriKind.Absolute);

            // Bindings against this DataContext resolve relative to the root About element.
            xmlProvider.XPath = "/About";

            DataContext = xmlProvider;
        }

        private void SetVersion()
        {
        }

        private void linkProduct_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(linkProduct.NavigateUri.AbsoluteUri));
        }

        /// <summary>
        /// Several links share this handler, so the URI comes from whichever Hyperlink raised the
        /// click.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo((sender as Hyperlink).NavigateUri.AbsoluteUri));
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void headerRow_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws if the left button is no longer pressed, and any such
                    // exception is ignored.
                    this.DragMove();

                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
