/*
 * Splash window that, when OnLoaded runs, hosts a LoadingView inside a HostVisual under Player1
 * and lets startup await that view's completion through Complated.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using LogType = SelneTro.LogFactory.LogType;
using Path = System.IO.Path;

namespace WelteTra.AppStart
{
    /// <summary>
    /// Interaction logic for AppStartWindow.xaml
    /// </summary>
    public partial class AppStartWindow : Window
    {
        private ILog _Logger;
        
        private LoadingView _loadingView;
        public AppStartWindow()
        {
            InitializeComponent();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            CreateLoadView();
        }
        
        void CreateLoadView()
        {
            _loadingView = new LoadingView();
            Player1.Child = new HostVisual();
            new VisualTargetPresentationSource((Player1.Child as HostVisual)).RootVisual = _loadingView;
        }

        /// <summary>
        /// Depends on CreateLoadView having run; before that _loadingView is null.
        /// </summary>
        public async Task Complated()
        {
            await _loadingView.ComplatedAsync();
        }
    }
}
