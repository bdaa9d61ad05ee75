/*
 * Contract for a communication service that can be started and stopped.
 */
namespace SelneTro.TemplateModulePT.Service.PipCommunication
{
    public interface ICppCommunication
    {
        void StartService();
        void StopService();
    }
}
