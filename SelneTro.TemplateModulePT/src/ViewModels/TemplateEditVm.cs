using System.Windows;
using System.Windows.Input;
using SelneTro.Common.Base;
using SelneTro.DependencyInjection;
using SelneTro.MVVM;
using SelneTro.Models.Base;
using SelneTro.Models.OperationFlow;
using SelneTro.TemplateModulePT.Service;

namespace SelneTro.TemplateModulePT.ViewModels
{
    /// <summary>
    /// Window-level view model for template editing; it becomes the window's DataContext when
    /// constructed.
    /// </summary>
    public class TemplateEditVm : ViewModelBase
    {
        private Window _view;
        private string _templateProjectFile;
        public ICommand CloseButtonCommand { get; private set; }

        public TemplateEditVm(Window view, string templateProjectFile)
        {
            _view = view;
            CloseButtonCommand = new CommandBase(DoCloseButtonCommand);
            _view.DataContext = this;
            _templateProjectFile = templateProjectFile;
        }

        private void DoCloseButtonCommand(object obj)
        {
            _view?.Close();
        }

        internal void OpenTemplate()
        {
            SingletonBase<ServiceFactory>.Instance.TemplateService.OpenTemplate(_templateProjectFile);
            // The media tab's categories are read from the opened template, so they are asked for
            // here; the audio tab asks for its own when it is first shown.
            SingletonBase<ServiceFactory>.Instance.TemplateService.LoadTemplateMaterialCategory(MaterialCategoryType.VideoAndImage);
        }
    }
}
