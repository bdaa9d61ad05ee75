using System.Windows.Threading;

namespace SelneTro.DependencyInjection
{
    /// <summary>
    /// Lets the application and its windows resolve the services the back end registered.
    /// </summary>
    public static class ApplicationServiceExtensions
    {
        /// <summary>
        /// The service registered under <typeparamref name="T"/>, or the default before the back end
        /// has started.
        /// </summary>
        public static T GetService<T>(this DispatcherObject dispatcherObject)
        {
            var host = Host.Current;
            return host == null ? default(T) : host.ServiceContext.GetService<T>();
        }
    }
}
