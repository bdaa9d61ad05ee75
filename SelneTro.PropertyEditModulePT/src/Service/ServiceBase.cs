/*
 * Gives each derived service a logger taken from the running WPF application's service container
 * when the instance is built.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;

namespace SelneTro.PropertyEditModulePT.Service
{
    public class ServiceBase
    {
        protected readonly ILog Logger =
            System.Windows.Application.Current.GetService<ILog>();
    }
}
