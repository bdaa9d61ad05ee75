/*
 * Code-behind for an audio material view that, on its first Loaded event, takes its
 * AudioMaterialVm from DataContext and asks the template service to load the material category for
 * that view model's type. WPF raises Loaded again when the element re-enters the visual tree, and
 * the _isLoaded flag makes those later events do nothing.
 */
using SelneTro.Common.Base;
using SelneTro.MVVM;
using SelneTro.TemplateModulePT.Service;
using SelneTro.TemplateModulePT.ViewModels.Materials;
using System.Windows;

namespace SelneTro.TemplateModulePT.Views.Materials
{
    /// <summary>
    /// AudioMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class AudioMaterialView : View
    {
        private bool _isLoaded;
        private AudioMaterialVm _viewModel;

        public AudioMaterialView()
        {
            InitializeComponent();
            Loaded += AudioMaterialView_Loaded;
        }

        private void AudioMaterialView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded == false)
            {
                _isLoaded = true;
                _viewModel = this.DataContext as AudioMaterialVm;
                SingletonBase<ServiceFactory>.Instance.TemplateService.LoadTemplateMaterialCategory(_viewModel.CategoryType);
            }
        }
    }
}
