/*
 * Holds one instance of each of the module's four service implementations, which views reach
 * through SingletonBase<ServiceFactory>.Instance. Each property is created by its initializer when
 * the factory is constructed, and the private setters keep outside code from replacing them; all
 * four implementations forward their calls to the shared Entry bridge.
 */
using SelneTro.Common.Base;
using SelneTro.TemplateModulePT.Service.PipCommunication;
using SelneTro.TemplateModulePT.Service.PipCommunication.Impl;
using SelneTro.TemplateModulePT.Service.Preview;
using SelneTro.TemplateModulePT.Service.Preview.Impl;
using SelneTro.TemplateModulePT.Service.Register;
using SelneTro.TemplateModulePT.Service.Register.Impl;
using SelneTro.TemplateModulePT.Service.Template;
using SelneTro.TemplateModulePT.Service.Template.Impl;

namespace SelneTro.TemplateModulePT.Service
{
    public class ServiceFactory : SingletonBase<ServiceFactory>
    {
        public IRegisterServer RegisterServer { get; private set; } = new RegisterServerImpl();
        public ITemplateService TemplateService { get; private set; } = new TemplateServiceImpl();
        public ICppCommunication CommunicationService { get; private set; } = new CppCommunicationImpl();
        public IPreviewService PreviewService { get; private set; } = new PreviewServiceImpl();
    }
}
