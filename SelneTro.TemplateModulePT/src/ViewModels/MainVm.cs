/*
 * Brings the template module's services up when the view model is built and down when it is
 * disposed, all through the shared ServiceFactory singleton. The constructor first reads the
 * register info, then starts the communication service, then enters template mode. Dispose stops
 * communication and then exits template mode. OpenTemplate keeps the project file path, opens the
 * template through the template service and then asks for the picture material category.
 */
using SelneTro.Common.Base;
using SelneTro.MVVM;
using SelneTro.Common.Utls;
using SelneTro.Models.OperationFlow;
using SelneTro.TemplateModulePT.Service;

namespace SelneTro.TemplateModulePT.ViewModels
{
    public class MainVm : ViewModelBase
    {
        private string _productVersion;

        public string ProductVersion
        {
            get => _productVersion;
            set => SetProperty(ref _productVersion, value);
        }
        private bool _propertyEditEnable = true;
        public bool PropertyEditEnable
        {
            get => _propertyEditEnable;
            set => SetProperty(ref _propertyEditEnable, value);
        }

        public MainVm()
        {
            UpdateAppName();
            SingletonBase<ServiceFactory>.Instance.CommunicationService.StartService();
            SingletonBase<ServiceFactory>.Instance.TemplateService.EnterTemplateModel();
        }
        private string _templateProjectFile;

        private void UpdateAppName()
        {
            SingletonBase<ServiceFactory>.Instance.RegisterServer.GetRegisterInfo();
        }

        internal void OpenTemplate(string templateProjectFile)
        {
            // Within this class the path is only written here, just before the template service
            // opens it.
            _templateProjectFile = templateProjectFile;
            SingletonBase<ServiceFactory>.Instance.TemplateService.OpenTemplate(_templateProjectFile);
            // 템플릿 미디어 클립 Load
            SingletonBase<ServiceFactory>.Instance.TemplateService.LoadTemplateMaterialCategory(MaterialCategoryType.Picture);
        }

        protected override void Dispose(bool disposing)
        {
            // The base dispose runs first, and only then are the services stopped.
            base.Dispose(disposing);
            SingletonBase<ServiceFactory>.Instance.CommunicationService.StopService();
            SingletonBase<ServiceFactory>.Instance.TemplateService.ExitTemplateModel();
        }
    }
}
