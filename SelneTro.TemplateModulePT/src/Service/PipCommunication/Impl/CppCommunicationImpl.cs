/*
 * Starts and stops an external service for the PTPreview port by sending named requests through
 * the shared Entry bridge; both calls send the same port value and ignore the response.
 */
using SelneTro.Bridge;
using SelneTro.Communication;

namespace SelneTro.TemplateModulePT.Service.PipCommunication.Impl
{
    internal class CppCommunicationImpl : ICppCommunication
    {
        void ICppCommunication.StartService()
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "AppStart.StartCppService", Data = EPort.PTPreview
            });
        }

        void ICppCommunication.StopService()
        {
            Entry.Instance.CallApi(new RequestEntity
            {
                Path = "AppStart.StopCppService",
                Data = EPort.PTPreview
            });
        }
    }
}
