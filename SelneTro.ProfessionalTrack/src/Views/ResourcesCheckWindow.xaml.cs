/*
 * Modal window that shows ResourcesCheckWindowVM's material list and ties the window's lifetime to
 * the download. The static Show builds the window and awaits the registered IShowModalBox to
 * display it. The constructor wires the view model's CloseWindow to a dispatcher-marshalled Close,
 * loads the list, and cancels the download whenever the window closes.
 */
using SelneTro.Models;
using SelneTro.MVVM;
using SelneTro.ProfessionalTrack.ViewModels;
using SelneTro.UICommon.Dialog;
using SelneTro.UICommon.Infrastructure;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.Generic;
using SelneTro.DependencyInjection;
using SelneTro.UICommon.ITF;

namespace SelneTro.ProfessionalTrack.Views
{
    public partial class ResourcesCheckWindow : MetroView, IModalWindow
    {
        private ResourcesCheckWindowVM _viewModel;

        public static async Task Show(List<MaterialModel> materialModels)
        {
            var dlg = new ResourcesCheckWindow(materialModels);
            var modalService = Application.Current.GetService<IShowModalBox>();
            await modalService?.ShowModalBoxAsync(dlg);
        }

       

        protected override System.Type VMType => typeof(ResourcesCheckWindowVM);
        public bool? Result { get; private set; }

        public ResourcesCheckWindow(List<MaterialModel> materialModels)
        {
            InitializeComponent();

            this.Loaded += ResourcesCheckWindow_Loaded;

            // Runs after InitializeComponent. If DataContext is not a ResourcesCheckWindowVM, the
            // as-cast gives null and the next statement throws.
            _viewModel = this.DataContext as ResourcesCheckWindowVM;
            _viewModel.CloseWindow = () =>
            {
                // Dispatcher.Invoke runs Close on the window's thread, so the download completion
                // callback can close it from whichever thread it runs on.
                base.Dispatcher.Invoke(() => { this.Close(); });
            };
            _viewModel.LoadData(materialModels);
            this.Closed += ResourcesCheckWindow_Closed;
        }

        private void ResourcesCheckWindow_Closed(object sender, System.EventArgs e)
        {
            _viewModel.CancelDownload();
        }

        private void ResourcesCheckWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }

        void IModalWindow.Show()
        {
            base.Show();
        }
    }
}
